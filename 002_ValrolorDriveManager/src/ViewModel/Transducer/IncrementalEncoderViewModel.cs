/*
 * Presents one incremental-encoder transducer interface, chosen by itfNumber, to the view and
 * binds its properties to device keys through AddProperty in the constructor. The constructor
 * binds either the two words separately (TransducerElement1/2) or the whole drvtrdstc array
 * (Strutturona), depending on whether Axis.OD.findObject finds drvtrdstc[0]. Both routes end in
 * the Strutturona setter, which rebuilds IncrementsPerMotorTurns from two 16-bit words. CodeType,
 * IncrementsPerMotorTurns, EncoderPoles and ThetaEncoder share one pattern: under a lock on the
 * instance they store the value, call UpdateObjectDictionary and notify, but only when the value
 * changed or writeEnabled is set.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class IncrementalEncoderViewModel : AbstractViewModel
    {
        /// <summary>
        /// Local copy of the drvtrdstc words. It starts as MAX_DRVTRDSTC_ENTRIES zeros and is
        /// replaced by reference whenever Strutturona is assigned.
        /// </summary>
        private ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];

        public ushort[] Strutturona
        {
            get { return strutturona; }

            set
            {
                // A null array is ignored, so the previous array and the last decoded count stay
                // in place.
                if (value != null)
                {
                    strutturona = value;
                    
                    /*
                     * [26] GP=’Step1, LSB Incs/Rev’
                     * [27] EP=’St 1, MSB Incs/Rev’
                     * [28] GQ=’Step2, LSB Incs/Rev’
                     * [29] EQ=’St 2, MSB Incs/Rev’
                     */
                    byte[] incsPerRev = new byte[] 
                    {
                        (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET] & 0x00ff),
                        (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET] & 0xff00) >> 8),
                        (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET+1] & 0x00ff),
                        (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET+1] & 0xff00) >> 8)
                    };
                    // The word at optionOffset + INCS_PER_REV_OFFSET supplies bytes 0–1 and the
                    // next word bytes 2–3. On little-endian hardware, words 0x1000 and 0x0001 give
                    // bytes 00 10 01 00, which decode to 0x00011000 = 69632.
                    incrementsPerMotorTurns = BitConverter.ToInt32(incsPerRev, 0);
                    // The field is assigned directly rather than through IncrementsPerMotorTurns,
                    // so the decoded count reaches the view without being passed back to
                    // UpdateObjectDictionary.
                    OnPropertyChanged("IncrementsPerMotorTurns");
                }
            }
        }

        /// <summary>
        /// Receives the low word of the increments count when per-word keys are bound. The value is
        /// written into the array, and reassigning Strutturona reruns the decode so
        /// IncrementsPerMotorTurns follows.
        /// </summary>
        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                if(strutturona!=null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        /// <summary>
        /// Same as TransducerElement1, for the high word at the next index.
        /// </summary>
        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if(strutturona!=null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private EnumDisplayer encoderCodeTypes;

        private const int PERIOD_PER_REV_OFFSET = 80;
        private const int INCS_PER_REV_OFFSET = 26;
        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        private ushort transducerElement1;
        private ushort transducerElement2;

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

        private EncoderCodeTypeEnum codeType;
        public EncoderCodeTypeEnum CodeType
        {
            get { return codeType; }
            set 
            {
                lock (this)
                {
                    // With writeEnabled true, an unchanged value is still written and notified.
                    // Otherwise, repeated equal assignments do nothing.
                    if (this.codeType != value || writeEnabled)
                    {
                        this.codeType = value;
                        UpdateObjectDictionary("CodeType", value);
                        OnPropertyChanged("CodeType");
                    }
                }
            }

        }

        private int actualValue;
        /// <summary>
        /// Only stored and notified; nothing is written back.
        /// </summary>
        public int ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                OnPropertyChanged("ActualValue");
            }
        }

        private int incrementsPerMotorTurns;
        public int IncrementsPerMotorTurns
        {
            get { return incrementsPerMotorTurns; }
            set
            {
                lock (this)
                {
                    if (this.incrementsPerMotorTurns != value || writeEnabled)
                    {
                        this.incrementsPerMotorTurns = value;
                        UpdateObjectDictionary("IncrementsPerMotorTurns", value);
                        OnPropertyChanged("IncrementsPerMotorTurns");
                    }
                }
            }
        }

        private float encoderPoles;
        public float EncoderPoles
        {
            get { return encoderPoles; }
            set
            {
                lock (this)
                {
                    if (this.encoderPoles != value || writeEnabled)
                    {
                        this.encoderPoles = value;
                        UpdateObjectDictionary("EncoderPoles", value);
                        OnPropertyChanged("EncoderPoles");
                    }
                }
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

        /// <summary>
        /// Option. The offset varies per option.
        /// </summary>
        private ushort optionOffset;

        public IncrementalEncoderViewModel(DriveAxis axis, short itfNumber)
            : base(axis)
        {
            // Interface 1 gives offset 0 and interface 2 gives 104, so with INCS_PER_REV_OFFSET =
            // 26 the second interface uses words 130 and 131.
            optionOffset = (ushort)((itfNumber - 1) * 104);
            ViewModelName = Resources.UIStrings.enumTransducerTypesIncrementalEncoder;

            AddProperty("Description", "drvtrddsc");
            AddProperty("IncrementsPerMotorTurns", "drvtrdres");
            // When drvtrdstc[0] is found, each word is bound individually, and TransducerElement2
            // is bound only if its own index is also found. Otherwise the whole array is bound to
            // Strutturona.
            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                AddProperty("TransducerElement1", "drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET).ToString() + "]");
                if (axis.OD.findObject("drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET + 1).ToString() + "]") != null)
                    AddProperty("TransducerElement2", "drvtrdstc[" + (optionOffset + INCS_PER_REV_OFFSET + 1).ToString() + "]");
            }
            else
                AddProperty("Strutturona", "drvtrdstc");
            AddProperty("ThetaEncoder", "drvtrdpar1");
            AddProperty("EncoderPoles", "drvtrdpar2");
            AddProperty("CodeType", "drvtrdpar3");
            
            // Without drvtrditfval[0], the single drvtrditfval key is used. Otherwise the entry at
            // itfNumber - 1 is used, for example drvtrditfval[1] for interface 2.
            if (axis.OD.findObject("drvtrditfval[0]") == null)
                AddProperty("ActualValue", "drvtrditfval");
            else
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber - 1).ToString() + "]");
        }
    }
}
