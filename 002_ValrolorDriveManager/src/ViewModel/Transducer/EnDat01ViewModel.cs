/*
 * Exposes one encoder interface's increments per revolution from the drive's transducer structure
 * drvtrdstc as bindable properties, along with a period count derived from it. The constructor
 * picks a block start of (itfNumber - 1) * 104 words. It then binds either the whole structure to
 * Strutturona or, when the object dictionary offers single elements, the two increment words to
 * TransducerElement1 and TransducerElement2. Both paths end in the Strutturona setter, which
 * rebuilds the 32-bit increment count and sets IncrementsPerRevolution, and that setter in turn
 * updates PeriodPerRevolution. Description, position resolution and the live value are bound
 * directly to their own objects.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View.SelectTransducerType;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class EnDat01ViewModel : AbstractViewModel
    {
        /// <summary>
        /// Word index of the low half of the increment count within an interface's block; the high
        /// half is the next word.
        /// </summary>
        private const int INCS_PER_REV_OFFSET = 26;
        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        /// <summary>
        /// Preallocated so that Strutturona is not null at start, which lets the element setters
        /// patch words and decode before any full structure arrives.
        /// </summary>
        ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        /// <summary>
        /// Start of this interface's block: 0 for interface 1, 104 for interface 2.
        /// </summary>
        ushort optionOffset;
        ushort transducerElement1;
        ushort transducerElement2;

        public ushort[] Strutturona
        {
            get { return strutturona; }
            set
            {
                strutturona = value;
                Byte[] bytes = new Byte[4];
                uint incsPerRev = 0;
                {
                    // Splits the low word and then the high word into little-endian bytes; on a
                    // little-endian host ToInt32 yields low + high * 65536, e.g. words 0x0000 and
                    // 0x0001 give 65536.
                    bytes[0] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET] & 255);
                    bytes[1] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET] >> 8) & 255);
                    bytes[2] = (byte)(strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] & 255);
                    bytes[3] = (byte)((strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] >> 8) & 255);
                    incsPerRev = (uint)BitConverter.ToInt32(bytes, 0);
                    IncrementsPerRevolution = incsPerRev;
                }
            }
        }

        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                // Patches the single received word into the local array and reassigns it, so
                // per-element and whole-structure bindings run the same decoding in the
                // Strutturona setter.
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }

        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + INCS_PER_REV_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }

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

        private uint periodPerRevolution;
        public uint PeriodPerRevolution
        {
            get { return periodPerRevolution; }
            set
            {
                periodPerRevolution = value;
                OnPropertyChanged("PeriodPerRevolution");
            }
        }

        private uint incrementsPerRevolution;
        public uint IncrementsPerRevolution
        {
            get { return incrementsPerRevolution; }
            set
            {
                incrementsPerRevolution = value;
                // The division is done in double and truncated by the cast: 4096 increments give
                // 2, 3000 give 1 (3000 / 2048 = 1.46); the period is updated before the increments
                // notification is raised.
                PeriodPerRevolution = (uint)(incrementsPerRevolution / Math.Pow(2, 11));
                OnPropertyChanged("IncrementsPerRevolution");
            }
        }

        private float endatPositionResolution;
        public float EndatPositionResolution
        {
            get { return endatPositionResolution; }
            set
            {
                endatPositionResolution = value;
                OnPropertyChanged("EndatPositionResolution");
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

        public EnDat01ViewModel(DriveAxis axis, Int16 itfNumber)
            : base(axis)
        {
            // Example: itfNumber 2 gives 104, so the increment words are read at 130 and 131.
            optionOffset = (ushort)((itfNumber - 1) * 104);
            ViewModelName = "Encoder Stegmann";
            AddProperty("Description", "drvtrddsc");

            if (axis.OD.findObject("drvtrdstc[0]") != null) //Get drvtrdstc structure by elements
            {
                int i = optionOffset + INCS_PER_REV_OFFSET;
                AddProperty("TransducerElement1", "drvtrdstc[" + i + "]");
                i = optionOffset + INCS_PER_REV_OFFSET + 1;
                // Only the low word is bound unconditionally; without this element the high word
                // keeps whatever the local array holds.
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement2", "drvtrdstc[" + i + "]");
                }
            }
            else //Get drvtrdstc entire structure
            {
                AddProperty("Strutturona", "drvtrdstc");
            }
            AddProperty("EndatPositionResolution", "drvtrdpar4");
            // A missing indexed element means the drive exposes a single scalar value; otherwise
            // element itfNumber - 1 is used, e.g. index 0 for interface 1.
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
