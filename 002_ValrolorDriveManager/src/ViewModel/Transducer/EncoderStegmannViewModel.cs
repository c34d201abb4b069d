/*
 * Maps one encoder interface's words in the transducer structure drvtrdstc to bindable values:
 * period per revolution, temperature, increments per revolution and a theta offset. The
 * constructor first reads the axis software configuration and version. From these it decides
 * whether period and temperature sit two words later and whether a theta offset is shown. This
 * must happen before the bindings, because the element indices include that shift. Data then
 * arrives either as the whole structure through Strutturona or word by word through
 * TransducerElement1 to 6, each of which patches the local array and reruns the Strutturona
 * decoding.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class EncoderStegmannViewModel : AbstractViewModel
    {
        /// <summary>
        /// Word positions relative to the interface block; period and temperature are additionally
        /// moved by offsetForNewSwVersion, while the increment and theta positions are not.
        /// </summary>
        private const int PERIOD_PER_REV_OFFSET = 80;
        private const int TEMPERATURE_OFFSET = 83;
        private const int THETA_OFFSET_OFFSET = 76;
        private const int INCS_PER_REV_OFFSET = 26;
        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        ushort optionOffset;
        /// <summary>
        /// Either 0 or 2, fixed in the constructor from the software configuration and version.
        /// </summary>
        ushort offsetForNewSwVersion;

        public ushort[] Strutturona
        {
            get { return strutturona; }
            set
            {
                strutturona = value;
                Byte[] bytes = new Byte[4];
                uint incsPerRev = 0;
                {
                    // Period and temperature are single raw words, unlike the two-word increment
                    // count below; for interface 2 with the shift they are read at 104 + 80 + 2 =
                    // 186 and 104 + 83 + 2 = 189.
                    PeriodPerRevolution = strutturona[optionOffset + PERIOD_PER_REV_OFFSET + offsetForNewSwVersion];
                    EncoderTemperature = strutturona[optionOffset + TEMPERATURE_OFFSET + offsetForNewSwVersion];
                    bytes[0] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET] & 255);
                    bytes[1] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET] >> 8) & 255);
                    bytes[2] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] & 255);
                    bytes[3] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] >> 8) & 255);
                    // On a little-endian host this is low word + high word * 65536; in the default
                    // unchecked context the cast from int keeps the bit pattern even when the high
                    // word is 0x8000 or more.
                    incsPerRev = (uint)BitConverter.ToInt32(bytes, 0);
                    IncrementsPerRevolution = incsPerRev;
                }
                {
                    // The separate theta_offset value is used only when all three conditions hold;
                    // it is taken as it stands at this moment, and a later change of
                    // Theta_OffsetForDI2020 does not by itself refresh EncoderThetaOffset.
                    if (Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 && IsThetaOffsetAvailable && Axis.OD.findObject("theta_offset") != null)
                    {
                        EncoderThetaOffset = Theta_OffsetForDI2020;
                    }
                    else
                    {
                        // Otherwise the two words at the theta position are read as a 32-bit
                        // float, reusing the same byte buffer; when no theta offset is available,
                        // EncoderThetaOffset keeps its previous value.
                        if (IsThetaOffsetAvailable)
                        {
                            bytes[0] = (byte)(strutturona[optionOffset + THETA_OFFSET_OFFSET] & 255);
                            bytes[1] = (byte)((strutturona[optionOffset + THETA_OFFSET_OFFSET] >> 8) & 255);
                            bytes[2] = (byte)(strutturona[optionOffset + THETA_OFFSET_OFFSET + 1] & 255);
                            bytes[3] = (byte)((strutturona[optionOffset + THETA_OFFSET_OFFSET + 1] >> 8) & 255);
                            EncoderThetaOffset = BitConverter.ToSingle(bytes, 0);
                        }
                    }
                }

            }
        }

        bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        uint periodPerRevolution;
        public uint PeriodPerRevolution
        {
            get { return periodPerRevolution; }
            set
            {
                periodPerRevolution = value;
                OnPropertyChanged("PeriodPerRevolution");
            }
        }
        uint incrementsPerRevolution;
        public uint IncrementsPerRevolution
        {
            get { return incrementsPerRevolution; }
            set
            {
                incrementsPerRevolution = value;
                OnPropertyChanged("IncrementsPerRevolution");
            }
        }
        uint encoderTemperature;
        public uint EncoderTemperature
        {
            get { return encoderTemperature; }
            set
            {
                encoderTemperature = value;
                OnPropertyChanged("EncoderTemperature");
            }
        }
        float encoderThetaOffset;
        public float EncoderThetaOffset
        {
            get { return encoderThetaOffset; }
            set
            {
                encoderThetaOffset = value;
                OnPropertyChanged("EncoderThetaOffset");
            }
        }
        float theta_OffsetForDI2020;
        public float Theta_OffsetForDI2020
        {
            get { return theta_OffsetForDI2020; }
            set
            {
                theta_OffsetForDI2020 = value;
                OnPropertyChanged("Theta_OffsetForDI2020");
            }
        }
        int actualValue;
        public int ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                // Unlike the other display values, a new ActualValue is also handed to
                // UpdateObjectDictionary under its property name.
                UpdateObjectDictionary("ActualValue", value);
                OnPropertyChanged("ActualValue");
            }
        }
        /// <summary>
        /// The constructor sets it, and the Strutturona setter reads it to decide whether to decode
        /// a theta offset at all.
        /// </summary>
        bool isThetaOffsetAvailable;
        public bool IsThetaOffsetAvailable
        {
            get { return isThetaOffsetAvailable; }
            set
            {
                isThetaOffsetAvailable = value;
                OnPropertyChanged("IsThetaOffsetAvailable");
            }
        }

        ushort transducerElement1;
        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                // Each element setter writes its word to the same position its constructor binding
                // used and reassigns the array to rerun all decoding; elements 3-4 and 5-6 are the
                // low and high halves of the increment count and the theta offset.
                if (Strutturona != null)
                {
                    strutturona[optionOffset + PERIOD_PER_REV_OFFSET + offsetForNewSwVersion] = value;
                    Strutturona = strutturona;
                }
            }
        }
        ushort transducerElement2;
        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + TEMPERATURE_OFFSET + offsetForNewSwVersion] = value;
                    Strutturona = strutturona;
                }
            }
        }
        ushort transducerElement3;
        public ushort TransducerElement3
        {
            get { return transducerElement3; }
            set
            {
                transducerElement3 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        ushort transducerElement4;
        public ushort TransducerElement4
        {
            get { return transducerElement4; }
            set
            {
                transducerElement4 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }
        ushort transducerElement5;
        public ushort TransducerElement5
        {
            get { return transducerElement5; }
            set
            {
                transducerElement5 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + THETA_OFFSET_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        ushort transducerElement6;
        public ushort TransducerElement6
        {
            get { return transducerElement6; }
            set
            {
                transducerElement6 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + THETA_OFFSET_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }

        public EncoderStegmannViewModel(DriveAxis axis, Int16 itfNumber)
            : base(axis)
        {
            ViewModelName = "Encoder Stegmann";
            optionOffset = (ushort)((itfNumber - 1) * 104);

                // Each configuration has its own version threshold from which period and
                // temperature move by two words and a theta offset is decoded: 1.0.6 for DS2020,
                // 1.0.2 for DR2020, 2.0.7 for the CA2020 to CB2020S range.
                if (Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
                {
                    //ViewModelDS2020
                    //sw>1006 il firmware del DS scrive i dati tecnici dell'encoder come gli EnDat trd[12-13], cambia quindi l'offset 
                    if (new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion, Axis.SWVersion.Revision) >= new SoftwareVersion(1, 0, 6))
                    {
                        offsetForNewSwVersion = 2;
                        IsThetaOffsetAvailable = true;
                    }
                }
                else if (Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
                {
                    //ViewModelDR2020
                    if (new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion, Axis.SWVersion.Revision) >= new SoftwareVersion(1, 0, 2))
                    {
                        offsetForNewSwVersion = 2;
                        IsThetaOffsetAvailable = true;
                    }
                }
                else if (Axis.SWVersion.Configuration >= SoftwareConfiguration.CA2020 && Axis.SWVersion.Configuration <= SoftwareConfiguration.CB2020S)
                {
                    //ViewModelCA2020  
                    if (new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion, Axis.SWVersion.Revision) >= new SoftwareVersion(2, 0, 7))
                    {
                        offsetForNewSwVersion = 2;
                        IsThetaOffsetAvailable = true;
                    }
                }
                else
                {
                    //ViewModelDI2020
                    if (Axis.OD.findObject("theta_offset") != null)
                    {
                        // A dedicated theta_offset object enables the theta display even below
                        // 1.0.4, with its value bound to Theta_OffsetForDI2020.
                        AddProperty("Theta_OffsetForDI2020", "theta_offset");
                        IsThetaOffsetAvailable = true;
                    }
                    // From 1.0.4 the two-word shift applies as on the other configurations; even
                    // then, the Strutturona setter prefers theta_offset only when the
                    // configuration is exactly DI2020.
                    if (new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion, Axis.SWVersion.Revision) >= new SoftwareVersion(1, 0, 4))
                    {
                        offsetForNewSwVersion = 2;
                        IsThetaOffsetAvailable = true;
                    }
                }

            AddProperty("Description", "drvtrddsc");
            // Because offsetForNewSwVersion is already fixed here, the per-element indices match
            // the layout the Strutturona setter reads.
            if (axis.OD.findObject("drvtrdstc[0]") != null) //Get drvtrdstc structure by elements
            {
                // Example, interface 1 with the shift: elements 1 to 6 bind to drvtrdstc[82],
                // [85], [26], [27], [76] and [77].
                int i = optionOffset + PERIOD_PER_REV_OFFSET + offsetForNewSwVersion;
                AddProperty("TransducerElement1", "drvtrdstc[" + i + "]");
                i = optionOffset + TEMPERATURE_OFFSET + offsetForNewSwVersion;
                AddProperty("TransducerElement2", "drvtrdstc[" + i + "]");
                i = optionOffset + INCS_PER_REV_OFFSET;
                AddProperty("TransducerElement3", "drvtrdstc[" + i + "]");
                AddProperty("TransducerElement4", "drvtrdstc[" + (i + 1) + "]");
                i = optionOffset + THETA_OFFSET_OFFSET;
                AddProperty("TransducerElement5", "drvtrdstc[" + i + "]");
                AddProperty("TransducerElement6", "drvtrdstc[" + (i + 1) + "]");
            }
            else //Get drvtrdstc entire structure
            {
                AddProperty("Strutturona", "drvtrdstc"); 
            }

            // Scalar object when no indexed element exists, otherwise the element for this
            // interface.
            if (axis.OD.findObject("drvtrditfval[0]") == null)
            {
                AddProperty("ActualValue", "drvtrditfval");
            }
            else
            {
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber - 1) + "]");
            }
        }
    }
}
