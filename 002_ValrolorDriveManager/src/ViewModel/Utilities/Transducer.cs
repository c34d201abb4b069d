/*
 * Holds the setup data for one sensor interface as a block of 104 16-bit words. The block is cut
 * out of a larger array that stores the blocks for all interfaces back to back. The constructor
 * picks out the type, the resolution and the type-specific words. generateFileValue then masks the
 * block according to the sensor type and the drive version, and returns it as a comma-separated
 * text line. The mask is applied to the stored array itself, so the cleared words stay cleared
 * afterwards.
 */
using Valrolor.DriveManager.Model;
using System;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    public class Transducer
    {
        private TransucerTypeEnum type;
        private ushort[] memory;
        private ushort reserved;
        private int resolution;
        private ushort[] specificData;
        private int pre_calc_func;
        private int calc_func;
        private int itf_num;

        public int ItfNumber
        {
            get { return itf_num; }
        }

        public TransucerTypeEnum Type
        {
            get { return type; }
        }


        /// <summary>
        /// This constructor sets only the type and the interface number. The memory array stays
        /// unset until generateFileValue assigns it, which it does only for the types that get a
        /// fresh zeroed block.
        /// </summary>
        public Transducer(TransucerTypeEnum type, int itf_num)
        {
            this.type = type;
            this.itf_num = itf_num;
        }

        /// <summary>
        /// The structure array must hold at least (itf_num + 1) * 104 words, or Array.Copy throws.
        /// For example, interface 2 reads words 208 to 311.
        /// </summary>
        public Transducer(ushort[] structure, int itf_num)
        {
            this.itf_num = itf_num;

            memory = new ushort[104];
            specificData = new ushort[96];

            int index = itf_num * 104;
            Array.Copy(structure, index, memory, 0, 104);

            this.type = (TransucerTypeEnum)memory[0];
            this.reserved = memory[1];

            // Splits words 2 and 3 into bytes, low byte first, and reads them as one 32-bit value.
            // With BitConverter on a little-endian machine, word 2 is the low half: word 2 =
            // 0x0000 and word 3 = 0x0001 give 65536.
            byte[] resolutionBytes = new byte[4];
            for (int i = 0; i < 2; i++)
            {
                resolutionBytes[i * 2] = (byte)(memory[2 + i] & 0xFF);
                resolutionBytes[i * 2 + 1] = (byte)((memory[2 + i] >> 8) & 0xFF);
            }

            this.resolution = BitConverter.ToInt32(resolutionBytes, 0);

            // Words 5 to 100 (96 words) are the type-specific data. Word 4 and words 101 to 103 go
            // into neither field.
            for (int i = 5; i < 101; i++)
            {
                specificData[i - 5] = memory[i];
            }
        }

        /// <summary>
        /// The result always has 104 values, because ArrayToString joins the whole memory array
        /// with ", ".
        /// </summary>
        public string generateFileValue(DriveVersionEnum driveVersion)
        {
            // For these four types the whole block is replaced with zeros. Only the disabled type
            // keeps its type code in word 0.
            if (type == TransucerTypeEnum.STEGMANN_ENCODER || type == TransucerTypeEnum.ENDAT22 || type == TransucerTypeEnum.NO_TRANSDUCER || type == TransucerTypeEnum.SENSOR_DISABLED)
            {
                memory = new ushort[104];
                for (int i = 0; i < 104; i++)
                {
                    memory[i] = 0;
                }
                
                if(type == TransucerTypeEnum.SENSOR_DISABLED)
                {
                    memory[0] = (ushort)type;
                }
            }

            // For these two types, words 0 to 3 and 76 to 79 keep their values and every other
            // word is set to 0.
            if (type == TransucerTypeEnum.SINCODER_5Vcc || type == TransucerTypeEnum.SINCODER_8Vcc)
            {
                for (int i = 0; i < 104; i++)
                {
                    if (i < 4)
                    {
                        memory[i] = memory[i];
                    }
                    else if (i == 76 || i == 77)
                    {
                        memory[i] = memory[i];
                    }
                    else if (i == 78 || i == 79)
                    {
                        memory[i] = memory[i]; //do not change default value 
                    }
                    else
                    {
                        memory[i] = 0;
                    }
                }
            }

            // For this type, words 0 to 3, 36, 37 and 40 to 43 keep their values. Word 38 is
            // masked, and every other word is set to 0.
            if (type == TransucerTypeEnum.RESOLVER)
            {
                // The mask used on word 38 depends on the drive version. For example, a stored
                // 0xFFFF becomes 0x20C1 with the default mask, or 0x60C1 with the WIND_GEN mask.
                ushort word38Mask = 0x20C1;
                if (driveVersion == DriveVersionEnum.WIND_GEN)
                {
                    word38Mask = 0x60C1;
                }

                for (int i = 0; i < 104; i++)
                {
                    if (i < 4)
                    {
                        memory[i] = memory[i];
                    }
                    else if (i == 36 || i == 37)
                    {
                        memory[i] = memory[i]; // maintain default values
                    }
                    else if (i == 38)
                    {
                        memory[i] = (ushort)(memory[i] & word38Mask);
                    }
                    else if (i == 40)
                    {
                        memory[i] = memory[i]; // maintain default value
                    }
                    else if (i == 41)
                    {
                        memory[i] = memory[i];  // maintain default value
                    }
                    else if (i == 42 || i == 43)
                    {
                        memory[i] = memory[i]; // maintain default values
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
