/*
 * View model for sensorless torque mode on one axis. TargetVelocity, Locmod and the status word
 * are always registered against object-dictionary entries; Acceleration and Velocity are
 * registered only when the drive provides acc_softStart and ssTargetVelocity. Enabling copies the
 * Velocity setpoint into TargetVelocity and disabling writes zero, each gated on connection, local
 * mode and the reduced drive status. A function generator control with its own view model is
 * created at construction and is refreshed and reloaded along with this one.
 */
using System;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using Valrolor.DriveManager.Model;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    class SensorlessTorqueViewModel : AbstractViewModel
    {
        //StatusWord
        const UInt16 FSM_MASK = 0x3000;
        private DriveStatusEnum driveState;
        public DriveStatusEnum DriveStatus
        {
            get { return driveState; }
            set
            {
                // Only bits 12 and 13 of the status word are kept, and both set together maps to
                // ERROR; for example, 0x3005 masks to 0x3000 and becomes ERROR.
                driveState = (DriveStatusEnum)((UInt16)value & FSM_MASK);

                if ((UInt16)driveState == 0x3000)
                    driveState = DriveStatusEnum.ERROR;
                OnPropertyChanged("DriveStatus");
            }
        }

        AbstractViewModel activeViewModel;
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        System.Windows.Controls.Control activeItem;
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        private float acceleration;
        public float Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                OnPropertyChanged("Acceleration");
                UpdateObjectDictionary("Acceleration", acceleration);
            }
        }

        private int velocity;
        public Int32 Velocity
        {
            get { return velocity; }
            set
            {
                velocity = value;
                OnPropertyChanged("Velocity");
                UpdateObjectDictionary("Velocity", velocity);
            }
        }

        private int targetVelocity;
        public Int32 TargetVelocity
        {
            get { return targetVelocity; }
            set
            {
                targetVelocity = value;
                OnPropertyChanged("TargetVelocity");
                UpdateObjectDictionary("TargetVelocity", targetVelocity);
            }
        }

        private bool isGenEnable = true;
        public bool IsGenEnable
        {
            get { return isGenEnable; }
            set
            {
                isGenEnable = value;
                OnPropertyChanged("IsGenEnable");
            }
        }

        //locmod
        const int LOCMOD_MASK = 0x0F;
        const int VOLTAGE_ENABLE_MASK = 0x10;
        private WorkingModeEnum workingMode;
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;
                // Only a connected drive gets the mode written into locmod, with the
                // voltage-enable bit 0x10 preserved and the mode value added to it.
                if (connectionManager.IsConnected)
                {
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }

                OnPropertyChanged("WorkingMode");
            }
        }

        private sbyte locmod;
        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                // The working mode is taken from the low four bits, bypassing the WorkingMode
                // setter so nothing is written back.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        #region Enable&Disable
        private ICommand enableCommand;
        private ICommand disableCommand;

        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(EnableCommandExecuted, EnableCommandCanExecute);
                }
                return enableCommand;
            }
        }

        /// <summary>
        /// Enable is offered only when connected, in local mode, and with the masked status at INIT
        /// or ERROR.
        /// </summary>
        bool EnableCommandCanExecute()
        {
            return connectionManager.IsConnected && WorkingMode == WorkingModeEnum.Local &&
                (DriveStatus == DriveStatusEnum.INIT || DriveStatus == DriveStatusEnum.ERROR);
        }

        void EnableCommandExecuted()
        {
            // A nonzero target is first written as zero, so enabling writes 0 and then the
            // Velocity setpoint; when Velocity is 0, the second write repeats 0.
            if (TargetVelocity != 0)
            {
                TargetVelocity = 0;
            }
            TargetVelocity = Velocity;
            // Asks WPF to re-evaluate CanExecute, so Enable and Disable refresh their enabled
            // state after the write.
            CommandManager.InvalidateRequerySuggested();
        }

        public ICommand DisableCommand
        {
            get
            {
                if (disableCommand == null)
                {
                    disableCommand = new DelegateCommand(DisableCommandExecuted, DisableCommandCanExecute);
                }
                return disableCommand;
            }
        }

        /// <summary>
        /// Disable is offered only when connected, in local mode, and with the masked status
        /// reading OK.
        /// </summary>
        bool DisableCommandCanExecute()
        {
            return connectionManager.IsConnected && WorkingMode == WorkingModeEnum.Local &&
                (DriveStatus == DriveStatusEnum.OK);
        }

        void DisableCommandExecuted()
        {
            TargetVelocity = 0;
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        public SensorlessTorqueViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Sensorless Torque Mode";

            AddProperty("TargetVelocity", "targetVelocity");
            AddProperty("Locmod", "locmod");
            AddProperty("DriveStatus", "statusWord");
            // Optional entries: Acceleration and Velocity stay unregistered when the drive lacks
            // acc_softStart or ssTargetVelocity.
            if (dataService.GetODEntry("acc_softStart") != null)
            {
                AddProperty("Acceleration", "acc_softStart");
            }
            if (dataService.GetODEntry("ssTargetVelocity") != null)
            {
                AddProperty("Velocity", "ssTargetVelocity");
            }
            // FunctionGenerator
            CurrentFunctionGenerator fgv = new CurrentFunctionGenerator();
            // The function generator view model is created for the same axis, set as the control's
            // DataContext and refreshed once, and the control is then exposed through ActiveItem.
            ActiveViewModel = new FunctionGeneratorViewModel(Axis);
            fgv.DataContext = ActiveViewModel;
            ActiveViewModel.RefreshContent();

            this.ActiveItem = fgv;
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                this.ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
