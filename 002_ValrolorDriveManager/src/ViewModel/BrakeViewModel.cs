/*
 * Shows and edits one drive axis's brake settings, reading them from the axis object dictionary
 * and writing each edit straight back to it. The constructor first works out which dictionary
 * objects exist, whether the firmware allows manual control, and whether a brake is fitted. It
 * then reads the current values and derives the brake output and the manual-control flag from
 * them. Brake output, command mask and manual flag share one bit scheme: 0x1 for STANDARD, 0x2 for
 * DIG_OUT_1 and 0x4 for DIG_OUT_2. The two commands write that bit, or zero, to BrakeCommand, and
 * each is enabled only when the mask holds exactly the selected output's bit.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Valrolor.IO;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel
{
    internal class BrakeViewModel : AbstractViewModel
    {
        #region Fields

        private Model.DriveAxis axis;
        private Int16 brakeOpeningTime;
        private Int16 brakeClosingTime;
        private BrakeControlEnum brakeControl;
        private BrakeOutputEnum brakeOutput;        //translate to masks

        private Int16 digitalOut1;
        private Int16 digitalOut2;
        private bool isBrakePresent;
        /// <summary>
        /// One bit per brake output (0x1, 0x2, 0x4); manual control counts as active only when this
        /// equals the selected output's bit exactly.
        /// </summary>
        private uint brakeCommandMask;
        private bool isManualBrakeControlActive_Flag;    //translate to brake command mask
        /// <summary>
        /// Holds the bit of the output being driven manually, or 0 after deactivation.
        /// </summary>
        private uint brakeCommand;
        private bool manualBrakeActivatedDeactivated;
        private ICommand manualBrakeActivationCommand;
        private ICommand manualBrakeDeactivationCommand;
        private bool isBrakeDigOutAvailable;
        private bool isManualControlAvailable = true;
        #endregion

        public BrakeViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            this.axis = axis;
            // These indexed names are the defaults and are replaced only when the dictionary has
            // the dedicated value or mask objects.
            string brakeCommandProp = "digitalOutputs[0]";
            string brakeCommandMaskProp = "digitalOutputs[1]";

            // Each AddProperty call pairs a property name with a dictionary object; later
            // UpdateSync and UpdateObjectDictionary calls refer only to the property name.
            AddProperty("BrakeControl", "brakeControl");
            AddProperty("BrakeOpeningTime", "brakeOpeningTime");
            AddProperty("BrakeClosingTime", "brakeClosingTime");

            if (axis.OD.findObject("digitalOutputsValue") != null)
                brakeCommandProp = "digitalOutputsValue";

            if (axis.OD.findObject("digitalOutputsMask") != null)
                brakeCommandMaskProp = "digitalOutputsMask";

            AddProperty("BrakeCommandMask", brakeCommandMaskProp);
            AddProperty("BrakeCommand", brakeCommandProp);

            // legacy not migrated hack
            //
            ODEntry odEntry = axis.OD.findObject("DO01_select");
            // The selectors are registered only when DO01_select's upper limit reaches 12, the
            // selector value this class treats as "drives the brake".
            if (odEntry != null && Int32.Parse(odEntry.HiLimit.ToString()) >= 12)
            {
                AddProperty("DigitalOut1", "DO01_select");
                AddProperty("DigitalOut2", "DO02_select");
                IsBrakeDigOutAvailable = true;
            }
            if (axis.IsDM2020)
            {
                // Only IsDM2020 axes are version-gated: firmware 1.0.4, for example, compares
                // below 1.0.5 and turns manual control off, while 1.0.5 or later keeps it on.
                Model.SoftwareVersion version_1_0_5 = new Model.SoftwareVersion((ushort)0x01, (ushort)0x0, (ushort)0x5);
                Model.SoftwareVersion version_other = new Model.SoftwareVersion(axis.SWVersion.MajorVersion, axis.SWVersion.MinorVersion, axis.SWVersion.Revision);

                if (version_other < version_1_0_5)
                    IsManualControlAvailable = false;
                else
                    IsManualControlAvailable = true;
            }
            else
            {
                IsManualControlAvailable = true;
            }
            // end legacy hack

            CheckIsBrakePresent();
            UpdateSingleProperties();

            axis.brakeControlDisplayer_initialize();
            axis.brakeOutputDisplayer_initialize();
        }

        /// <summary>
        /// Reads the device values and then sets brakeOutput and the manual flag through their
        /// fields rather than their setters, so deriving them writes nothing back to the device.
        /// Example: DigitalOut1 = 12 with mask 2 gives DIG_OUT_1 and flag true; mask 3 gives flag
        /// false, because the test is exact equality.
        /// </summary>
        private void UpdateSingleProperties()
        {
            UpdateSync("BrakeControl");
            UpdateSync("BrakeOpeningTime");
            UpdateSync("BrakeClosingTime");

            // When manual control is unavailable, mask and command are never read, and the flag
            // stays false in every branch below.
            if (IsManualControlAvailable)
            {
                UpdateSync("BrakeCommandMask");
                UpdateSync("BrakeCommand");
            }

            // legacy not migrated hack
            //
            if (IsBrakeDigOutAvailable)
            {
                UpdateSync("DigitalOut1");
                UpdateSync("DigitalOut2");

                // DigitalOut1 is tested first, so if both selectors hold 12, DIG_OUT_1 wins.
                if (DigitalOut1 == 12)
                {
                    brakeOutput = BrakeOutputEnum.DIG_OUT_1;
                    if (IsManualControlAvailable && BrakeCommandMask == 2)
                    {
                        isManualBrakeControlActive_Flag = true;
                    }
                    else
                        isManualBrakeControlActive_Flag = false;
                }
                else if (DigitalOut2 == 12)
                {
                    brakeOutput = BrakeOutputEnum.DIG_OUT_2;
                    if (IsManualControlAvailable && BrakeCommandMask == 4)
                    {
                        isManualBrakeControlActive_Flag = true;
                    }
                    else
                        isManualBrakeControlActive_Flag = false;
                }
                else
                {
                    brakeOutput = BrakeOutputEnum.STANDARD;
                    if (IsManualControlAvailable && BrakeCommandMask == 1)
                    {
                        isManualBrakeControlActive_Flag = true;
                    }
                    else
                        isManualBrakeControlActive_Flag = false;
                }
            }
            else
            {
                brakeOutput = BrakeOutputEnum.STANDARD;
                if (IsManualControlAvailable && BrakeCommandMask == 1)
                {
                    isManualBrakeControlActive_Flag = true;
                }
                else
                    isManualBrakeControlActive_Flag = false;
            }
        }
        #region Public Members

        public Model.DriveAxis Axis
        {
            get { return axis; }
            set
            {
                axis = value;
                OnPropertyChanged("Axis");
            }
        }

        public Int16 BrakeOpeningTime
        {
            get { return brakeOpeningTime; }
            set
            {
                // The value is written to the device on every set, even when it has not changed.
                brakeOpeningTime = value;
                UpdateObjectDictionary("BrakeOpeningTime", value);
                OnPropertyChanged("BrakeOpeningTime");
            }
        }

        public Int16 BrakeClosingTime
        {
            get { return brakeClosingTime; }
            set
            {
                brakeClosingTime = value;
                UpdateObjectDictionary("BrakeClosingTime", value);
                OnPropertyChanged("BrakeClosingTime");
            }
        }

        public BrakeControlEnum BrakeControl
        {
            get { return brakeControl; }
            set
            {
                // DEFAULT is kept locally as AUTO_FSM_BRAKE, so the getter never returns DEFAULT.
                if (value == BrakeControlEnum.DEFAULT)
                {
                    brakeControl = BrakeControlEnum.AUTO_FSM_BRAKE;
                }
                else
                {
                    brakeControl = value;
                }
                UpdateObjectDictionary("BrakeControl", value);
                OnPropertyChanged("BrakeControl");
                // This goes through the flag setter, so the selected output's bit is also cleared
                // from the mask on the device.
                if (brakeControl == BrakeControlEnum.BRAKE_NOT_PRESENT)
                    this.IsManualBrakeControlActive_Flag = false;
            }
        }

        public BrakeOutputEnum BrakeOutput
        {
            get
            {
                return brakeOutput;
            }
            set
            {
                // Moves selector value 12 so that at most one digital output carries the brake and
                // releases the other to 0. When manual control is active, the mask is replaced by
                // the new output's single bit. Example: flag on, changing DIG_OUT_1 to DIG_OUT_2
                // sets DigitalOut1 from 12 to 0, sets DigitalOut2 to 12, and changes the mask from
                // 0x2 to 0x4.
                brakeOutput = value;
                if (value == BrakeOutputEnum.STANDARD)
                {
                    if (IsBrakeDigOutAvailable)
                    {
                        if (DigitalOut1 == 12)
                            DigitalOut1 = 0;
                        if (DigitalOut2 == 12)
                            DigitalOut2 = 0;
                    }
                    if (isManualBrakeControlActive_Flag)
                        BrakeCommandMask = 0x1;
                }
                else if (value == BrakeOutputEnum.DIG_OUT_1)
                {
                    if (IsBrakeDigOutAvailable)
                    {
                        if (DigitalOut2 == 12)
                            DigitalOut2 = 0;
                        DigitalOut1 = 12;
                    }
                    if (isManualBrakeControlActive_Flag)
                        BrakeCommandMask = 0x2;
                }
                else if (value == BrakeOutputEnum.DIG_OUT_2)
                {
                    if (IsBrakeDigOutAvailable)
                    {
                        if (DigitalOut1 == 12)
                            DigitalOut1 = 0;
                        DigitalOut2 = 12;
                    }
                    if (isManualBrakeControlActive_Flag)
                        BrakeCommandMask = 0x4;
                }

                OnPropertyChanged("BrakeOutput");
            }
        }

        /// <summary>
        /// Writes go to the device, but no change notification is raised for this property.
        /// </summary>
        public Int16 DigitalOut1
        {
            get { return digitalOut1; }
            set
            {
                digitalOut1 = value;
                UpdateObjectDictionary("DigitalOut1", value);
            }
        }

        public Int16 DigitalOut2
        {
            get { return digitalOut2; }
            set
            {
                digitalOut2 = value;
                UpdateObjectDictionary("DigitalOut2", value);
            }
        }

        public bool IsBrakePresent
        {
            get { return isBrakePresent; }
            set
            {
                isBrakePresent = value;
                OnPropertyChanged("IsBrakePresent");
            }
        }

        public bool IsManualControlAvailable
        {
            get { return isManualControlAvailable; }
            set
            {
                isManualControlAvailable = value;
                OnPropertyChanged("IsManualControlAvailable");
            }
        }

        public uint BrakeCommandMask
        {
            get
            {
                return brakeCommandMask;
            }
            set
            {
                // Repeated assignments of the same mask skip the dictionary write.
                if (brakeCommandMask != value)
                {
                    brakeCommandMask = value;
                    UpdateObjectDictionary("BrakeCommandMask", value);
                }
            }
        }

        public bool IsManualBrakeControlActive_Flag
        {
            get { return isManualBrakeControlActive_Flag; }
            set
            {
                // Sets or clears only the selected output's bit and keeps any other bits. Example:
                // mask 0x4, output STANDARD, flag turned on gives 0x5. Both manual commands then
                // stay disabled, because they require the mask to equal 0x1.
                if (isManualBrakeControlActive_Flag != value)
                {
                    isManualBrakeControlActive_Flag = value;
                    if (brakeOutput == BrakeOutputEnum.STANDARD)
                    {
                        if (isManualBrakeControlActive_Flag)
                            BrakeCommandMask = BrakeCommandMask | 0x1;
                        else
                            BrakeCommandMask = BrakeCommandMask & (~(uint)0x1);
                    }
                    else if (brakeOutput == BrakeOutputEnum.DIG_OUT_1)
                    {
                        if (isManualBrakeControlActive_Flag)
                            BrakeCommandMask = BrakeCommandMask | 0x2;
                        else
                            BrakeCommandMask = BrakeCommandMask & (~(uint)0x2);
                    }
                    else if (brakeOutput == BrakeOutputEnum.DIG_OUT_2)
                    {
                        if (isManualBrakeControlActive_Flag)
                            BrakeCommandMask = BrakeCommandMask | 0x4;
                        else
                            BrakeCommandMask = BrakeCommandMask & (~(uint)0x4);
                    }
                    OnPropertyChanged("IsManualBrakeControlActive_Flag");
                }
            }
        }

        public uint BrakeCommand
        {
            get
            {
                return brakeCommand;
            }
            set
            {
                // Listeners are notified before the value reaches the dictionary.
                brakeCommand = value;
                OnPropertyChanged("BrakeCommand");
                UpdateObjectDictionary("BrakeCommand", value);
            }
        }

        public bool ManualBrakeActivatedDeactivated
        {
            get { return manualBrakeActivatedDeactivated; }
            set
            {
                manualBrakeActivatedDeactivated = value;
                OnPropertyChanged("ManualBrakeActivatedDeactivated");
            }
        }

        public ICommand ManualBrakeActivationCommand
        {
            get
            {
                // Created once on first access; later calls return the same instance.
                if (manualBrakeActivationCommand == null)
                {
                    manualBrakeActivationCommand = new DelegateCommand(ManualBrakeActivationCommandExecuted, ManualBrakeActivationCommandCanExecute);
                }

                return manualBrakeActivationCommand;
            }
        }

        private bool ManualBrakeActivationCommandCanExecute()
        {
            bool canExecute = false;
            // Activation needs the mask to hold exactly the output's bit and the command not
            // already to carry it. Example: STANDARD with mask 0x1 and command 0 is enabled;
            // command 0x1 is disabled.
            if (brakeOutput == BrakeOutputEnum.STANDARD)
                canExecute = ((brakeCommand != 0x1) && (brakeCommandMask == 0x1));
            else if (BrakeOutput == BrakeOutputEnum.DIG_OUT_1)
                canExecute = ((brakeCommand != 0x2) && (brakeCommandMask == 0x2));
            else if (BrakeOutput == BrakeOutputEnum.DIG_OUT_2)
                canExecute = ((brakeCommand != 0x4) && (brakeCommandMask == 0x4));
            return canExecute;
        }

        private void ManualBrakeActivationCommandExecuted()
        {
            // Any output other than DIG_OUT_1 or DIG_OUT_2 falls through to the STANDARD bit 0x1.
            if (BrakeOutput == BrakeOutputEnum.DIG_OUT_1)
                BrakeCommand = 0x2;
            else if (BrakeOutput == BrakeOutputEnum.DIG_OUT_2)
                BrakeCommand = 0x4;
            else
                BrakeCommand = 0x1;
        }

        public ICommand ManualBrakeDeactivationCommand
        {
            get
            {
                if (manualBrakeDeactivationCommand == null)
                {
                    manualBrakeDeactivationCommand = new DelegateCommand(ManualBrakeDeactivationCommandExecuted, ManualBrakeDeactivationCommandCanExecute);
                }

                return manualBrakeDeactivationCommand;
            }
        }

        private bool ManualBrakeDeactivationCommandCanExecute()
        {
            bool canExecute = false;
            // This mirrors activation: the command must already carry the output's bit, and the
            // mask must equal it exactly.
            if (BrakeOutput == BrakeOutputEnum.STANDARD)
                canExecute = ((brakeCommand == 0x1) && (brakeCommandMask == 0x1));
            else if (BrakeOutput == BrakeOutputEnum.DIG_OUT_1)
                canExecute = ((brakeCommand == 0x2) && (brakeCommandMask == 0x2));
            else if (BrakeOutput == BrakeOutputEnum.DIG_OUT_2)
                canExecute = ((brakeCommand == 0x4) && (brakeCommandMask == 0x4));
            return canExecute;
        }

        private void ManualBrakeDeactivationCommandExecuted()
        {
            // Clears every bit, not just the selected output's.
            BrakeCommand = 0x0;
        }

        public bool IsBrakeDigOutAvailable
        {
            get { return isBrakeDigOutAvailable; }
            set
            {
                isBrakeDigOutAvailable = value;
                OnPropertyChanged("IsBrakeDigOutAvailable");
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Decides brake presence for the three axis kinds. Where it finds no brake, it also sets
        /// the brakeControl field directly to BRAKE_NOT_PRESENT, without the setter, so nothing is
        /// written to the device.
        /// </summary>
        private void CheckIsBrakePresent()
        {
            uint passwordKey = 0x07031622;
            // If the axis has no Password object, this default stays, and presence then depends
            // only on IsBrakeDigOutAvailable.
            string brakesOption = "00";

            if (axis.IsDM2020)
            {
                if (Axis.Password != null)
                {
                    // Upload, conditional download and EEPROM read run under one lock on the
                    // Password object, so other code locking that object cannot interleave.
                    lock (Axis.Password)
                    {
                        // The key is downloaded only when the upload succeeds (returns 0) and the
                        // read value is not 7; the EEPROM read follows either way.
                        if (dataService.Upload(Axis.Password) == 0 && (uint)Axis.Password.getValue() != 7)
                            Axis.Handler.SDODownload(Axis.Password, passwordKey);

                        brakesOption = (String)Axis.EEPRom.Read("DefaultBrake");
                    }
                }

                // Only the second character of the option string is checked: "01" means a brake is
                // present, while "00" means present only if a brake digital output exists.
                if (brakesOption[1] == '1' || IsBrakeDigOutAvailable)
                    IsBrakePresent = true;
                else
                {
                    brakeControl = BrakeControlEnum.BRAKE_NOT_PRESENT;
                    IsBrakePresent = false;
                }
                // IsDM2020 axes end here and never reach the configuration checks below.
                return;
            }

            if (axis.SWVersion.Configuration == Model.SoftwareConfiguration.DR2020)
            {
                if (axis.OD.findObject("module_code") != null)
                {
                    try
                    {
                        // Characters 8 and 9 of the module code equal to "0" and "3" mean no
                        // brake; anything else means a brake is present.
                        char[] moduleCode = ((string)dataService.ReadUpdated("module_code")).ToCharArray();
                        if (moduleCode[8] == '0' && moduleCode[9] == '3')
                        {
                            IsBrakePresent = false;
                            brakeControl = BrakeControlEnum.BRAKE_NOT_PRESENT;
                        }
                        else
                            IsBrakePresent = true;
                    }
                    catch (Exception)
                    {
                        IsBrakePresent = true;
                    }
                }
                else
                {
                    IsBrakePresent = true;
                }
            }
            else
            {
                // Configurations without a specific check are always treated as having a brake.
                IsBrakePresent = true;
            }
        }
        #endregion
    }
}
