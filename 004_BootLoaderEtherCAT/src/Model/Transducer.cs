/*
 * Parses one interface's 104-word block out of a transducer structure array and renders it back as
 * comma-separated text, keeping only the words relevant to its type. The block for interface n
 * starts at word n × 104, so interface 2 reads words 208-311.
 */
using System;

namespace BootLoaderEtherCAT.Model {
    public class Transducer {
        private TransucerTypeEnum type;         //Transducer Type
        /// <summary>
        /// Holds a local copy of the interface's 104-word block; generateFileValue rewrites it in
        /// place.
        /// </summary>
        private UInt16[] memory;
        private UInt16 reserved;
        private Int32 resolution;
        private UInt16[] specificData;  
        private Int32 pre_calc_func;
        private Int32 calc_func;
        private Int32 itf_num;

        public Int32 ItfNumber {
            get { return itf_num; }       
        }

        public TransucerTypeEnum Type {
            get { return type; }
        }

        /// <summary>
        /// Used for placeholders that carry only a type and an interface number; memory stays
        /// unset.
        /// </summary>
        public Transducer(TransucerTypeEnum type, Int32 itf_num) {
            this.type = type;
            this.itf_num = itf_num;
        }

        /// <summary>
        /// structure must hold at least (itf_num + 1) × 104 words, or Array.Copy throws.
        /// </summary>
        public Transducer(UInt16[] structure, Int32 itf_num) {
            this.itf_num = itf_num;
            memory = new UInt16[104];
            specificData = new UInt16[96];
            //Copy to local the structure that describes the transducer
            Int32 itv_pointer = itf_num * 104;
            Array.Copy(structure, itv_pointer, memory, 0, 104);

            //Parse the transducer configuration
            this.type = (TransucerTypeEnum)memory[0];
            reserved = memory[1];
            byte[] intbuff = new byte[4];
            // Words 2 and 3 form the resolution, low word first: 0x0010 and 0x0001 give the bytes
            // 10 00 01 00, read as 0x00010010 (65552) on a little-endian machine.
            for (int i = 0; i < 2; i++) {
                intbuff[i * 2] = (byte)(memory[2 + i] & 0x00ff);
                intbuff[(i * 2) + 1] = (byte)((memory[2 + i] >> 8) & 0x00ff);}
            resolution = BitConverter.ToInt32(intbuff, 0);
            // Words 5-100 become the 96 words of specific data; words 4 and 101-103 are not
            // parsed.
            for(int i = 5; i < 101; i++) {
                specificData[i - 5] = memory[i];}
        }

        /// <summary>
        /// Rewrites memory according to the type and returns its 104 words joined by ", "; types
        /// not listed here leave memory unchanged.
        /// </summary>
        public string generateFileValue(DriveVersionEnum driveVersion) {
            // Encoder types and NO_TRANSDUCER get an all-zero block; SENSOR_DISABLED keeps only
            // word 0, set to its type code.
            if ((type == TransucerTypeEnum.STEGMANN_ENCODER || type == TransucerTypeEnum.ENDAT22) || (type == TransucerTypeEnum.NO_TRANSDUCER) || (type == TransucerTypeEnum.SENSOR_DISABLED)) {
                memory = new UInt16[104];
                for (int i = 0; i < 104; i++) {
                    memory[i] = 0;}
                if (type == TransucerTypeEnum.SENSOR_DISABLED) {
                    memory[0] = (UInt16)type; }
            }
            else if (type == TransucerTypeEnum.SINCODER_5Vcc || type == TransucerTypeEnum.SINCODER_8Vcc) {
                for (int i = 0; i < 104; i++) {
                    if (i < 4) {
                        memory[i] = memory[i];
                    }
                    else if (i == 76 || i == 77) {
                        memory[i] = memory[i];
                    }
                    else {
                        memory[i] = 0;
                    }
                }
            }
            else if (type == TransucerTypeEnum.RESOLVER) {
                // Resolvers keep words 0-3, 36-37 and 40-43. Word 38 is masked, so 0xFFFF becomes
                // 0x20C1, or 0x60C1 for WIND_GEN, and word 39 and all other words are zeroed.
                int and_d = 0x20C1;
                if(driveVersion == DriveVersionEnum.WIND_GEN) {
                    and_d = 0x60C1;
                }
                for (int i = 0; i < 104; i++) {
                    if (i < 4) {
                        memory[i] = memory[i];
                    }
                    else if (i == 36 || i == 37) {
                        memory[i] = memory[i];
                    }
                    else if (i == 38) {
                        memory[i] = (UInt16)(memory[i] & and_d);
                    }
                    else if (i == 40) {
                        memory[i] = memory[i];
                    }
                    else if (i == 41) {
                        memory[i] = memory[i];
                    }
                    else if (i == 42 || i == 43) {
                        memory[i] = memory[i];
                    }
                    else
                    {
                        memory[i] = 0;
                    }
                }
            }
            return ConvertArray.ArrayToString(memory, ", ");
        }
    }
}
