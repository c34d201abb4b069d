/*
 * Holds the sensorless torque settings of one axis and embeds a current function generator as its
 * child view. Target velocity, soft-start acceleration and sensorless target velocity are written
 * to the parameter dictionary without unit conversion; the last two are registered only when the
 * drive has those objects. The working mode and the masked status word decide when the enable and
 * disable commands are offered, and enabling writes the chosen velocity as the new target. Refresh
 * and reload calls are passed on to the function generator view model that the constructor builds.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    class SensorlessTorqueViewModel : AbstractViewModel
    {
        /// <summary>
        /// Only bits 12 and 13 (0x3000) of the status word are kept.
        /// </summary>
        private const ushort FSM_MASK = 0x3000;

        private DriveStatusEnum driveState;
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private float acceleration;
        private int velocity;
        private int targetVelocity;
        private const int LOCMOD_MASK = 0x000f;
        private const int VOLTAGE_ENABLE_MASK = 0x0010;
        private WorkingModeEnum workingMode;

        private sbyte locmod;
        private ICommand enableCommand;
        private ICommand disableCommand;
        /// <summary>
        /// Starts true; in this class only the IsGenEnable setter changes it.
        /// </summary>
        private bool isGenEnable = true;

        public DriveStatusEnum DriveStatus
        {
            get { return driveState; }
            set
            {
                driveState = (DriveStatusEnum)((ushort)value & FSM_MASK);
                // 12288 is 0x3000, meaning both masked bits are set; that combination is stored as
                // ERROR instead of the raw masked value.
                if ((ushort)driveState == 12288)
                {
                    driveState = DriveStatusEnum.ERROR;
                }
                OnPropertyChanged("DriveStatus");
            }
        }
        /// <summary>
        /// Activ viewmodel
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        /// <summary>
        /// Activ View
        /// </summary>
        public Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public float Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                OnPropertyChanged("Acceleration");
                // The float is written unchanged; it is registered only when the acc_softStart
                // object exists.
                UpdateObjectDictionary("Acceleration", acceleration);
            }
        }

        public int Velocity
        {
            get { return velocity; }
            set
            {
                velocity = value;
                OnPropertyChanged("Velocity");
                UpdateObjectDictionary("Velocity", velocity);
            }
        }

        public int TargetVelocity
        {
            get { return targetVelocity; }
            set
            {
                targetVelocity = value;
                OnPropertyChanged("TargetVelocity");
                UpdateObjectDictionary("TargetVelocity", targetVelocity);
            }
        }

        public bool IsGenEnable
        {
            get { return isGenEnable; }
            set
            {
                isGenEnable = value;
                OnPropertyChanged("IsGenEnable");
            }
        }

        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                workingMode = value;
                if (connectionManager.IsConnected)
                {
                    // Written only while connected: bit 4 of locmod is kept and the mode is added,
                    // so 0x13 with mode 2 becomes 0x12. The Locmod setter writes it and re-derives
                    // workingMode.
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }
                OnPropertyChanged("WorkingMode");               
            }
        }

        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                // Takes the mode from bits 0 to 3 of whatever locmod value arrives.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(
                                         () => EnableCommandExecuted(),
                                         () => EnableCommandCanExecute());
                }
                return enableCommand;
            }
        }

        private bool EnableCommandCanExecute()
        {
            // Enable is offered only when connected, in local mode, and with status INIT (ready),
            // ERROR or FAILED.
            return (connectionManager.IsConnected
                    && WorkingMode == WorkingModeEnum.Local
                    && (DriveStatus == DriveStatusEnum.INIT || DriveStatus == DriveStatusEnum.ERROR || DriveStatus == DriveStatusEnum.FAILED));
        }

        private void EnableCommandExecuted()
        {
            // A non-zero target is first written as 0, so the drive receives zero before the new
            // target. With target 500 and Velocity 300, the writes are 0 and then 300; with target
            // 0, only Velocity is written.
            if (TargetVelocity != 0)
            {
                TargetVelocity = 0;
            }

            TargetVelocity = Velocity;
            // Makes WPF query CanExecute again for the commands.
            CommandManager.InvalidateRequerySuggested();
        }

        public ICommand DisableCommand
        {
            get
            {
                if (disableCommand == null)
                {
                    disableCommand = new DelegateCommand(
                                         () => DisableCommandExecuted(),
                                         () => DisableCommandCanExecute());
                }
                return disableCommand;
            }
        }

        private bool DisableCommandCanExecute()
        {
            // Disable is offered only when connected, in local mode, and with status OK.
            return (connectionManager.IsConnected
                    && WorkingMode == WorkingModeEnum.Local
                    && DriveStatus == DriveStatusEnum.OK);
        }

        private void DisableCommandExecuted()
        {
            TargetVelocity = 0;

            CommandManager.InvalidateRequerySuggested();
        }

        public SensorlessTorqueViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Sensorless Torque Mode";
            AddProperty("TargetVelocity", "targetVelocity");
            AddProperty("Locmod", "locmod");
            AddProperty("DriveStatus", "statusWord");

            // Optional objects are tested through dataService.GetODEntry before their properties
            // are registered.
            if (dataService.GetODEntry("acc_softStart") != null)
            {
                AddProperty("Acceleration", "acc_softStart");
            }

            if (this.dataService.GetODEntry("ssTargetVelocity") != null)
            {
                this.AddProperty("Velocity", "ssTargetVelocity");
            }

            // The function generator view gets its DataContext and first refresh before ActiveItem
            // is set and notified.
            View.CurrentFunctionGenerator view = new View.CurrentFunctionGenerator();
            ActiveViewModel = new FunctionGeneratorViewModel(Axis);
            view.DataContext = ActiveViewModel;
            ActiveViewModel.RefreshContent();
            ActiveItem = view;
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
