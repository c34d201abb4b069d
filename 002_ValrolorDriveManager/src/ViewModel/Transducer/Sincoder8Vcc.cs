/*
 * Exposes one sine/cosine encoder interface of a drive axis to the UI. The constructor binds its
 * properties to object dictionary entries, choosing names by interface number and by which entries
 * the axis defines. A 32-bit increments-per-revolution count is stored as two 16-bit words in a
 * shared array. Writing either word, or the whole array, recomputes IncrementsPerRevolution, so
 * optionOffset must be set in the constructor before any of these setters run.
 */
using System;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class Sincoder8Vcc : AbstractViewModel
    {
        const int PERIOD_PER_REV_OFFSET = 80;
        const int TEMPERATURE_OFFSET = 83;
        /// <summary>
        /// Word position of the low half of the increments-per-revolution count within one
        /// interface's 104-word block; the high half follows at +1.
        /// </summary>
        const int INCS_PER_REV_OFFSET = 26;
        /// <summary>
        /// Holds three 104-word blocks: with itfNumber 3 the block starts at 208, so the words read
        /// are 234 and 235, both inside 312.
        /// </summary>
        const int MAX_DRVTRDSTC_ENTRIES = 312;

        #region variables
        private UInt16 transducerElement1;
        private UInt16 transducerElement2;
        private bool isVisible;
        private string description;
        private Int32 actualValue;
        private ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        private Int32 sinesPerMotorTurns;
        private UInt32 incrementsPerRevolution;
        private Single thetaEncoder;
        private float phasingDoneFlag;
        private bool isPhasingDoneAvailable;

        #endregion variables

        #region properties

        /// <summary>
        /// Start of this interface's block, e.g. itfNumber 2 gives 104, so the two count words sit
        /// at 130 and 131.
        /// </summary>
        private ushort optionOffset;

        /// <summary>
        /// The Strutturona is an array with all of the items to be passed to the
        /// drive for used with the DS2051 encoder option.
        /// </summary>
        public ushort[] Strutturona
        {
            get { return strutturona; }
            set
            {
                // A null assignment is ignored and the previous array is kept.
                if (value != null)
                {
                    // Stores the given reference, so the element setters below write into that
                    // same array.
                    strutturona = value;
                    var bytes = new byte[4];
                    UInt32 incsPerRev = 0;

                    // The low word fills bytes 0 and 1 and the high word bytes 2 and 3.
                    // BitConverter reads in machine byte order, so on a little-endian host low
                    // 0x0000 and high 0x0001 give 65536.
                    bytes[0] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET] & 0x00ff);
                    bytes[1] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET] >> 8) & 0x00ff);
                    bytes[2] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] & 0x00ff);
                    bytes[3] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] >> 8) & 0x00ff);
                    // The cast to UInt32 keeps the bit pattern, so counts above Int32.MaxValue
                    // come out unchanged.
                    incsPerRev = (UInt32)BitConverter.ToInt32(bytes, 0);
                    IncrementsPerRevolution = incsPerRev;
                }
            }
        }

        public UInt16 TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET] = value;
                    // Reassigning the same array reruns the setter, so IncrementsPerRevolution
                    // follows the new low word. No change notification is raised for
                    // TransducerElement1 itself.
                    Strutturona = strutturona;
                }
            }
        }

        public UInt16 TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] = value;
                    // Same as above for the high word.
                    Strutturona = strutturona;
                }
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public Int32 ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                OnPropertyChanged("ActualValue");
            }
        }

        public Int32 SinesPerMotorTurns
        {
            get { return sinesPerMotorTurns; }
            set
            {
                // If writeEnabled is false, an unchanged value skips both the dictionary update
                // and the notification. If it is true, every set goes through.
                if (sinesPerMotorTurns != value || writeEnabled)
                {
                    sinesPerMotorTurns = value;
                    UpdateObjectDictionary("SinesPerMotorTurns", value);
                    OnPropertyChanged("SinesPerMotorTurns");
                }
            }
        }

        public UInt32 IncrementsPerRevolution
        {
            get { return incrementsPerRevolution; }
            set
            {
                incrementsPerRevolution = value;
                OnPropertyChanged("IncrementsPerRevolution");
            }
        }

        /// <summary>
        /// This parameter defines the current actual electric angle between the A-Axis and the magnetic field of the motor.
        /// This value is updated cyclically (on the control frequency).
        /// </summary>
        public Single ThetaEncoder
        {
            get { return thetaEncoder; }
            set
            {
                // The lock makes the compare, the store and the dictionary update one step against
                // other writers locking the same object.
                lock (this)
                {
                    if ((thetaEncoder != value) || writeEnabled)
                    {
                        thetaEncoder = value;
                        UpdateObjectDictionary("ThetaEncoder", value);
                        OnPropertyChanged("ThetaEncoder");
                    }
                }
            }
        }

        /// <summary>
        /// Phasing Done Flag (R/W): 0 = Phasing not done, 1 = Phasing done
        /// </summary>
        public float PhasingDoneFlag
        {
            get { return phasingDoneFlag; }
            set
            {
                // Unlike SinesPerMotorTurns and ThetaEncoder, there is no change check, so every
                // set notifies and writes the dictionary.
                phasingDoneFlag = value;
                OnPropertyChanged("PhasingDoneFlag");
                UpdateObjectDictionary("PhasingDoneFlag", value);
            }
        }

        /// <summary>
        /// Read-only; its value is fixed by the constructor's version check.
        /// </summary>
        public bool IsPhasingDoneAvailable
        {
            get { return isPhasingDoneAvailable; }
        }
        #endregion properties

        public Sincoder8Vcc(Model.DriveAxis axis, short itfNumber):base(axis)
        {
            // itfNumber is 1-based: 1 gives offset 0, 3 gives 208.
            optionOffset = (ushort)((itfNumber - 1) * 104);
            ViewModelName = "Sincoder8Vcc";

            AddProperty("Description", "drvtrddsc");
            AddProperty("SinesPerMotorTurns", "drvtrdres");

            // When the axis exposes drvtrdstc element by element, only the two count words are
            // bound. The high word is bound only if its element exists. Otherwise the whole array
            // is bound to Strutturona.
            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                int index = optionOffset + INCS_PER_REV_OFFSET;
                AddProperty("TransducerElement1", "drvtrdstc[" + index + "]");
                index = optionOffset + INCS_PER_REV_OFFSET + 1;
                if (axis.OD.findObject("drvtrdstc[" + index + "]") != null)
                {
                    AddProperty("TransducerElement2", "drvtrdstc[" + index + "]");
                }
            }
            else
            {
                AddProperty("Strutturona", "drvtrdstc");
            }

            AddProperty("ThetaEncoder", "drvtrdpar1");

            // A scalar drvtrditfval is bound directly; an array form is indexed by itfNumber - 1.
            if (axis.OD.findObject("drvtrditfval[0]") == null)
            {
                AddProperty("ActualValue", "drvtrditfval");
            }
            else
            {
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber-1) + "]");
            }

            Model.SoftwareVersion PhaseClosure = new Model.SoftwareVersion(1, 1, 8);
            Model.SoftwareVersion Version = new Model.SoftwareVersion(axis.SWVersion.MajorVersion, axis.SWVersion.MinorVersion, axis.SWVersion.Revision);
            // The phasing flag is bound only for a DS2020 configuration whose major, minor and
            // revision compare at or above 1.1.8.
            if (axis.SWVersion.Configuration == Model.SoftwareConfiguration.DS2020 && Version >= PhaseClosure)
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
