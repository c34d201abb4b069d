/*
 * Decodes one encoder interface's parameters from the transducer structure drvtrdstc: resolutions,
 * turn count, version and command-set flags, linear-encoder lengths, datum shift and cable delay
 * compensation. The constructor chooses the interface block and binds either the whole structure
 * to Strutturona or each available word to one of the TransducerElement properties. Every element
 * setter patches the local array and reassigns it, so all paths meet in the Strutturona setter.
 * That setter is the only place polePitchLen changes, and on a change it pushes the new pitch
 * words back through UpdateObjectDictionary. A PolePitchLen edit therefore flows through the
 * array, the decode and the write-back.
 */
using System;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.SelectTransducerType;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public partial class Endat22ViewModel : AbstractViewModel
    {
        /// <summary>
        /// Word positions relative to the interface block; measuring length, pole pitch and datum
        /// shift span several consecutive words, low word first.
        /// </summary>
        private const int STRES_OFFSET = 30;
        private const int TOTRES_OFFSET = 29;
        private const int VERSION_OFFSET = 38;
        private const int CMDSET_OFFSET = 39;
        private const int DATUM_SHIFT_OFFSET = 64;
        private const int DELAY_COMP_OFFSET = 68;
        private const int TYPE_OFFSET = 88;
        private const int MEASURING_LEN_OFFSET = 90;
        private const int PITCH_LEN_OFFSET = 94;
        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        /// <summary>
        /// Preallocated so element setters and PolePitchLen can patch words before a full structure
        /// arrives.
        /// </summary>
        ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        ushort optionOffset;
        /// <summary>
        /// Last value received for each bound element; decoding reads the array, not these fields.
        /// </summary>
        ushort transducerElement1;
        ushort transducerElement2;
        ushort transducerElement3;
        ushort transducerElement4;
        ushort transducerElement5;
        ushort transducerElement6;
        ushort transducerElement7;
        ushort transducerElement8;
        ushort transducerElement9;
        ushort transducerElement10;
        ushort transducerElement11;
        ushort transducerElement12;
        ushort transducerElement13;
        ushort transducerElement14;
        /// <summary>
        /// Created on the first use of the nameplate command and reused afterwards.
        /// </summary>
        EncoderNameplateViewModel encoderNameplateViewModel;

        public ushort[] Strutturona
        {
            get { return strutturona; }
            set
            {
                // Records whether the decoded pole pitch differs from the cached one, so the
                // write-back at the end runs only on a change.
                bool poleChanged = false;
                strutturona = value;
                // Eight-byte buffer shared by the 32-bit length decodes, which use its first four
                // bytes, and by the 64-bit datum shift.
                Byte[] tmp = new Byte[8];
                SingleTurnResolution = strutturona[optionOffset + STRES_OFFSET];
                // The turn count is 2 raised to total minus single-turn resolution: 37 and 25 give
                // 1 << 12 = 4096 turns, and equal values give 1.
                int totresTmp = strutturona[optionOffset + TOTRES_OFFSET] - strutturona[optionOffset + STRES_OFFSET];
                totresTmp = 1 << totresTmp;
                NumberOfTurns = (uint)totresTmp;
                Version2x = (strutturona[optionOffset + VERSION_OFFSET] == 2);
                // Bits 0-1 select the command set and bits 2-3 the safety flag: a word of 0x05
                // sets both, 0x06 sets only Safety.
                CommandSetType = ((strutturona[optionOffset + CMDSET_OFFSET] & 0x03) == 1);
                Safety = ((strutturona[optionOffset + CMDSET_OFFSET] & 0x0C) == 4);
                // Only a type word of 0 counts as linear; lengths and pole pitch are decoded only
                // in that case, so for other encoders MeasuringLength and polePitchLen keep their
                // earlier values.
                this.IsLinearEncoder = strutturona[optionOffset + TYPE_OFFSET] == 0;
                if (this.IsLinearEncoder)
                {
                    tmp[0] = (byte)(strutturona[optionOffset + MEASURING_LEN_OFFSET] & 0xff);
                    tmp[1] = (byte)((strutturona[optionOffset + MEASURING_LEN_OFFSET] >> 8) & 0xff);
                    tmp[2] = (byte)(strutturona[optionOffset + MEASURING_LEN_OFFSET + 1] & 0xff);
                    tmp[3] = (byte)((strutturona[optionOffset + MEASURING_LEN_OFFSET + 1] >> 8) & 0xff);
                    // Low word, then high word: 0x1000 and 0x0002 give 0x00021000 = 135168 on a
                    // little-endian host.
                    uint measureLenTmp = BitConverter.ToUInt32(tmp, 0);
                    this.MeasuringLength = measureLenTmp;

                    tmp[0] = (byte)(strutturona[optionOffset + PITCH_LEN_OFFSET] & 0xff);
                    tmp[1] = (byte)((strutturona[optionOffset + PITCH_LEN_OFFSET] >> 8) & 0xff);
                    tmp[2] = (byte)(strutturona[optionOffset + PITCH_LEN_OFFSET + 1] & 0xff);
                    tmp[3] = (byte)((strutturona[optionOffset + PITCH_LEN_OFFSET + 1] >> 8) & 0xff);
                    uint pitchLenTmp = BitConverter.ToUInt32(tmp, 0);

                    // The change is detected against the cached pitch, so reassigning an unchanged
                    // structure raises no pitch notification and writes nothing back.
                    if (pitchLenTmp != this.polePitchLen)
                    {
                        this.polePitchLen = pitchLenTmp;
                        poleChanged = true;
                        // In per-element mode the two pitch words are pushed individually right
                        // away; in whole-structure mode the full array is pushed at the end
                        // instead.
                        if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        {
                            // In this mode PolePitchLen is notified here, before datum shift and
                            // delay compensation are decoded, and again at the end.
                            OnPropertyChanged("PolePitchLen");
                            UpdateObjectDictionary("TransducerElement8", strutturona[optionOffset + PITCH_LEN_OFFSET]);
                            UpdateObjectDictionary("TransducerElement9", strutturona[optionOffset + PITCH_LEN_OFFSET + 1]);
                        }
                    }
                    else
                    {
                        poleChanged = false;
                    }
                }

                // Four words, low first, form a signed 64-bit value on a little-endian host, so a
                // top word of 0x8000 or more gives a negative shift.
                tmp[0] = (byte)(strutturona[optionOffset + DATUM_SHIFT_OFFSET] & 0xff);
                tmp[1] = (byte)((strutturona[optionOffset + DATUM_SHIFT_OFFSET] >> 8) & 0xff);
                tmp[2] = (byte)(strutturona[optionOffset + DATUM_SHIFT_OFFSET + 1] & 0xff);
                tmp[3] = (byte)((strutturona[optionOffset + DATUM_SHIFT_OFFSET + 1] >> 8) & 0xff);
                tmp[4] = (byte)(strutturona[optionOffset + DATUM_SHIFT_OFFSET + 2] & 0xff);
                tmp[5] = (byte)((strutturona[optionOffset + DATUM_SHIFT_OFFSET + 2] >> 8) & 0xff);
                tmp[6] = (byte)(strutturona[optionOffset + DATUM_SHIFT_OFFSET + 3] & 0xff);
                tmp[7] = (byte)((strutturona[optionOffset + DATUM_SHIFT_OFFSET + 3] >> 8) & 0xff);
                long datumShiftTmp = BitConverter.ToInt64(tmp, 0);
                DatumShift = datumShiftTmp;
                // The raw word is scaled by 10: a stored 7 shows as 70.
                CableDelayCompensation = (uint)strutturona[optionOffset + DELAY_COMP_OFFSET] * 10;
                if (poleChanged)
                {
                    OnPropertyChanged("PolePitchLen");
                    // Whole-structure mode writes back the entire array, including the new pitch
                    // words.
                    if (Axis.OD.findObject("drvtrdstc[0]") == null)
                    {
                        UpdateObjectDictionary("Strutturona", strutturona);
                    }
                }
            }
        }

        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                // Each element setter stores its word at the position the constructor bound it to
                // and reassigns the array, so the full decoding, including the pitch write-back,
                // runs again.
                if (Strutturona != null)
                {
                    strutturona[optionOffset + STRES_OFFSET] = value;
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
                    strutturona[optionOffset + TOTRES_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement3
        {
            get { return transducerElement3; }
            set
            {
                transducerElement3 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + VERSION_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement4
        {
            get { return transducerElement4; }
            set
            {
                transducerElement4 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + CMDSET_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement5
        {
            get { return transducerElement5; }
            set
            {
                transducerElement5 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + TYPE_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement6
        {
            get { return transducerElement6; }
            set
            {
                transducerElement6 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + MEASURING_LEN_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement7
        {
            get { return transducerElement7; }
            set
            {
                transducerElement7 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + MEASURING_LEN_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement8
        {
            get { return transducerElement8; }
            set
            {
                transducerElement8 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + PITCH_LEN_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement9
        {
            get { return transducerElement9; }
            set
            {
                transducerElement9 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + PITCH_LEN_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement10
        {
            get { return transducerElement10; }
            set
            {
                transducerElement10 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + DATUM_SHIFT_OFFSET] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement11
        {
            get { return transducerElement11; }
            set
            {
                transducerElement11 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + DATUM_SHIFT_OFFSET + 1] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement12
        {
            get { return transducerElement12; }
            set
            {
                transducerElement12 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + DATUM_SHIFT_OFFSET + 2] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement13
        {
            get { return transducerElement13; }
            set
            {
                transducerElement13 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + DATUM_SHIFT_OFFSET + 3] = value;
                    Strutturona = strutturona;
                }
            }
        }
        public ushort TransducerElement14
        {
            get { return transducerElement14; }
            set
            {
                transducerElement14 = value;
                if (Strutturona != null)
                {
                    strutturona[optionOffset + DATUM_SHIFT_OFFSET + 4] = value;
                    Strutturona = strutturona;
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
        int actualValue;
        public int ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                OnPropertyChanged("ActualValue");
            }
        }
        uint singleTurnResolution;
        public uint SingleTurnResolution
        {
            get { return singleTurnResolution; }
            set
            {
                singleTurnResolution = value;
                OnPropertyChanged("SingleTurnResolution");
            }
        }
        uint numberOfTurns;
        public uint NumberOfTurns
        {
            get { return numberOfTurns; }
            set
            {
                numberOfTurns = value;
                OnPropertyChanged("NumberOfTurns");
            }
        }
        long datumShift;
        public long DatumShift
        {
            get { return datumShift; }
            set
            {
                datumShift = value;
                OnPropertyChanged("DatumShift");
            }
        }
        uint cableDelayCompensation;
        public uint CableDelayCompensation
        {
            get { return cableDelayCompensation; }
            set
            {
                cableDelayCompensation = value;
                OnPropertyChanged("CableDelayCompensation");
            }
        }
        bool version2x;
        public bool Version2x
        {
            get { return version2x; }
            set
            {
                version2x = value;
                OnPropertyChanged("Version2x");
            }
        }
        bool commandSetType;
        public bool CommandSetType
        {
            get { return commandSetType; }
            set
            {
                commandSetType = value;
                OnPropertyChanged("CommandSetType");
            }
        }
        bool safety;
        public bool Safety
        {
            get { return safety; }
            set
            {
                safety = value;
                OnPropertyChanged("Safety");
            }
        }
        uint polePitchLen;
        public uint PolePitchLen
        {
            get
            {
                return polePitchLen;
            }
            set
            {
                // The write also runs with an unchanged value when writeEnabled is set.
                if (polePitchLen != value || writeEnabled)
                {
                    // Splits the value into a low and a high word, e.g. 0x00012345 into 0x2345 and
                    // 0x0001; the field itself changes only through the decoding that the
                    // reassignment triggers, and only for a linear encoder.
                    strutturona[optionOffset + PITCH_LEN_OFFSET] = (UInt16)(value & 0xFFFF);
                    strutturona[optionOffset + PITCH_LEN_OFFSET + 1] = (UInt16)((value & 0xFFFF0000) >> 16);
                    Strutturona = strutturona;
                }
                // Raised in every case, including when nothing was written.
                OnPropertyChanged("PolePitchLen");
            }
        }
        uint measuringLength;
        public uint MeasuringLength
        {
            get { return measuringLength; }
            set { measuringLength = value; OnPropertyChanged("MeasuringLength"); }
        }
        bool isLinearEncoder;
        public bool IsLinearEncoder
        {
            get { return isLinearEncoder; }
            set { isLinearEncoder = value; OnPropertyChanged("IsLinearEncoder"); }
        }
        DelegateCommand datumShiftConfig;
        public ICommand DatumShiftConfig
        {
            get
            {
                // Created lazily once and returned for every later binding.
                if (datumShiftConfig == null)
                {
                    datumShiftConfig = new DelegateCommand(DatumShiftConfigExecuted);
                }

                return datumShiftConfig;
            }
        }
        private void DatumShiftConfigExecuted()
        {
            // A new dialog view model is built each time, given the axis and this interface's
            // block start.
            DatumShiftConfigViewModel vm = new DatumShiftConfigViewModel(Axis, optionOffset);
            dialogService.ShowDialog<DatumShiftConfigView>(this, vm);
        }

        DelegateCommand showsEncoderNameplate;
        public ICommand ShowsEncoderNameplate
        {
            get
            {
                if (showsEncoderNameplate == null)
                {
                    showsEncoderNameplate = new DelegateCommand(ShowsEncoderNameplateExecuted);
                }

                return showsEncoderNameplate;
            }
        }

        private bool isNameplateAvailable;

        public bool IsNameplateAvailable
        {
            get { return isNameplateAvailable; }
        }

        private void ShowsEncoderNameplateExecuted()
        {
            // The nameplate view model persists between openings, so each dialog works on the same
            // instance.
            if (encoderNameplateViewModel == null)
            {
                this.encoderNameplateViewModel = new EncoderNameplateViewModel(this.Axis);
            }
            dialogService.ShowDialog<EncoderNameplateView>(this, this.encoderNameplateViewModel);
        }

        public Endat22ViewModel(DriveAxis axis, Int16 itfNumber)
            : base(axis)
        {
            // Example: itfNumber 3 gives 208, so the single-turn resolution word is
            // drvtrdstc[238].
            optionOffset = (ushort)((itfNumber - 1) * 104);
            ViewModelName = "Endat22";

            AddProperty("Description", "drvtrddsc"); // Transducer description

            // Element 1 is bound unconditionally; each later element is bound only when its
            // indexed object exists, so unbound words keep the values held in the local array.
            if (axis.OD.findObject("drvtrdstc[0]") != null) //Get drvtrdstc structure by elements
            {
                int i = optionOffset + STRES_OFFSET; // Transducer elements
                AddProperty("TransducerElement1", "drvtrdstc[" + i + "]");
                i = optionOffset + TOTRES_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement2", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + VERSION_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement3", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + CMDSET_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement4", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + TYPE_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement5", "drvtrdstc[" + i + "]");
                }
                // Measuring length and pole pitch are bound as low and high word pairs, matching
                // the two words each one decodes from.
                i = optionOffset + MEASURING_LEN_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement6", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + MEASURING_LEN_OFFSET + 1;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement7", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + PITCH_LEN_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement8", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + PITCH_LEN_OFFSET + 1;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement9", "drvtrdstc[" + i + "]");
                }
                // The datum shift is bound word by word at four consecutive positions, matching
                // the four words the Strutturona setter combines.
                i = optionOffset + DATUM_SHIFT_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement10", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + DATUM_SHIFT_OFFSET + 1;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement11", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + DATUM_SHIFT_OFFSET + 2;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement12", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + DATUM_SHIFT_OFFSET + 3;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement13", "drvtrdstc[" + i + "]");
                }
                i = optionOffset + DELAY_COMP_OFFSET;
                if (axis.OD.findObject("drvtrdstc[" + i + "]") != null) //Add new drive sw manage...
                {
                    AddProperty("TransducerElement14", "drvtrdstc[" + i + "]");
                }
            }
            else //Get drvtrdstc entire structure
            {
                AddProperty("Strutturona", "drvtrdstc"); // Transducer structure
            }

            // Scalar object when no indexed element exists, otherwise element itfNumber - 1.
            if (axis.OD.findObject("drvtrditfval[0]") == null)
            {
                AddProperty("ActualValue", "drvtrditfval");
            }
            else
            {
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber - 1) + "]");
            }

            // SC-17151 start
            if (axis.OD.findObject("nameplateAddress") != null)
            {
                this.isNameplateAvailable = true;
            }
            // Raised whether or not the nameplate object exists, since the property has no setter
            // that could notify on its own.
            this.OnPropertyChanged("IsNameplateAvailable");
            // SC-17151 end
        }
    }
}
