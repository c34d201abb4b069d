/*
 * Presents one sine-cosine encoder interface to the view and binds its settings to device keys in
 * the constructor. Either TransducerElement1/2 or the whole Strutturona array receives the
 * increments words, depending on whether drvtrdstc[0] is found. Both routes end in the Strutturona
 * setter, which rebuilds IncrementsPerRevolution. SinesPerMotorTurns and ThetaEncoder are written
 * through UpdateObjectDictionary only on change or with writeEnabled. PhasingDoneFlag is bound
 * only for DS2020 software at 1.1.8 or later.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class Sincoder5Vcc : AbstractViewModel
    {
        private ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];

        public ushort[] Strutturona
        {
            get { return strutturona; }

            set
            {
                // A null array is ignored, and the last decoded count stays.
                if (value != null)
                {
                    strutturona = value;

                    /*
                        [26] 0x001A GP=’Step1, LSB Increments’ SY=1 PR=RO
                        [27] 0x001B EP=’Step1, MSB Increments’ SY=1 PR=RO
                        [28] 0x001C GQ=’Step2, LSB Increments’ SY=1 PR=RO
                        [29] 0x001D EQ=’Step2, MSB Increments’ SY=1 PR=RO
                    */
                    byte[] incsPerRev = new byte[4];
                    uint incPerRev = 0;

                    // The low word at optionOffset + INCS_PER_REV_OFFSET fills bytes 0–1 and the
                    // next word bytes 2–3. On little-endian hardware, words 0x0000 and 0x0002 give
                    // 0x00020000 = 131072.
                    incsPerRev[0] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET] & 0x00ff);
                    incsPerRev[1] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET] & 0xff00) >> 8);
                    incsPerRev[2] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] & 0x00ff);
                    incsPerRev[3] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] & 0xff00) >> 8);

                    // In the default unchecked context, the cast to uint keeps the bit pattern, so
                    // a high word with its top bit set reads as a count above int.MaxValue rather
                    // than as a negative number.
                    incPerRev = (uint)BitConverter.ToInt32(incsPerRev, 0);
                    // Going through the property raises its notification. Nothing is sent back to
                    // the device.
                    this.IncrementsPerRevolution = incPerRev;
                }
            }
        }

        private ushort transducerElement1;

        /// <summary>
        /// Low increments word when per-word keys are bound. It is stored in the array, and then
        /// the full decode reruns.
        /// </summary>
        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                if (strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private ushort transducerElement2;

        /// <summary>
        /// Same as TransducerElement1, for the high word.
        /// </summary>
        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if (strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private const int PERIOD_PER_REV_OFFSET = 80;
        private const int TEMPERATURE_OFFSET = 83;
        private const int INCS_PER_REV_OFFSET = 26;

        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        private bool isVisible;

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        private int actualValue;

        public int ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                OnPropertyChanged("ActualValue");
            }
        }

        private int sinesPerMotorTurns;

        public int SinesPerMotorTurns
        {
            get { return sinesPerMotorTurns; }
            set
            {
                // With writeEnabled true, an unchanged value is still written and notified.
                if (this.sinesPerMotorTurns != value || writeEnabled)
                {
                    this.sinesPerMotorTurns = value;
                    UpdateObjectDictionary("SinesPerMotorTurns", value);
                    OnPropertyChanged("SinesPerMotorTurns");
                }
            }
        }

        private uint incrementsPerRevolution;
        
        /// <summary>
        /// Read Only
        /// </summary>
        public uint IncrementsPerRevolution
        {
            get { return incrementsPerRevolution; }
            // Only stores and notifies; the Strutturona decode is what feeds it.
            set
            {
                incrementsPerRevolution = value;
                OnPropertyChanged("IncrementsPerRevolution");
            }
        }

        private float thetaEncoder;

        public float ThetaEncoder
        {
            get { return thetaEncoder; }
            set
            {
                lock (this)
                {
                    if (this.thetaEncoder != value || writeEnabled)
                    {
                        this.thetaEncoder = value;
                        UpdateObjectDictionary("ThetaEncoder", value);
                        OnPropertyChanged("ThetaEncoder");
                    }
                }
            }

        }

        private float phasingDoneFlag;
        public float PhasingDoneFlag
        {
            get { return phasingDoneFlag; }
            set
            {
                // Every assignment notifies first and then writes, even an unchanged value. The
                // property is bound only when IsPhasingDoneAvailable is true.
                this.phasingDoneFlag = value;
                OnPropertyChanged("PhasingDoneFlag");
                UpdateObjectDictionary("PhasingDoneFlag", value);
            }
        }

        private bool isPhasingDoneAvailable;
        /// <summary>
        /// Getter only; the constructor fixes it.
        /// </summary>
        public bool IsPhasingDoneAvailable
        {
            get { return isPhasingDoneAvailable; }
        }

        /// <summary>
        /// Option. The offset varies per option.
        /// </summary>
        private ushort optionOffset;

        public Sincoder5Vcc(DriveAxis axis, short itfNumber)
            : base(axis)
        {
            // Interface 2 gives offset 104, so its increments words are 130 and 131.
            optionOffset = (ushort)((itfNumber - 1) * 104);

            this.ViewModelName = "Sincoder5Vcc";
            AddProperty("Description", "drvtrddsc");

            AddProperty("SinesPerMotorTurns", "drvtrdres");

            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                AddProperty("TransducerElement1", "drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET).ToString() + "]");
                if (axis.OD.findObject("drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET + 1).ToString() + "]") != null)
                    AddProperty("TransducerElement2", "drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET + 1).ToString() + "]");
            }
            else
                AddProperty("Strutturona", "drvtrdstc");

            AddProperty("ThetaEncoder", "drvtrdpar1");


            // Without drvtrditfval[0], the single key is used. Otherwise the entry at itfNumber -
            // 1 is used.
            if (axis.OD.findObject("drvtrditfval[0]") == null)
                AddProperty("ActualValue", "drvtrditfval");
            else
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber - 1).ToString() + "]");

            /*
             * FW >=1.1.8
             * In 2020DS the drvtrdpar2 register e named "PhasingDoneFlag" and need to be drawn
             */
            SoftwareVersion fwVersionToCheck = new SoftwareVersion(1, 1, 8);
            // Rebuilt from only the major, minor and revision parts before the comparison with
            // 1.1.8; the build configuration is checked separately against DS2020.
            SoftwareVersion fwVersionRead = new SoftwareVersion(axis.SWVersion.MajorVersion, axis.SWVersion.MinorVersion, axis.SWVersion.Revision);

            // Both conditions must hold for drvtrdpar2 to be bound as PhasingDoneFlag. Otherwise
            // it stays unbound and IsPhasingDoneAvailable is false.
            if ((axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) && (fwVersionRead >= fwVersionToCheck))
            {
                AddProperty("PhasingDoneFlag", "drvtrdpar2");
                isPhasingDoneAvailable = true;
            }
            else
            {
                isPhasingDoneAvailable = false;
            }
        }

    }
}
