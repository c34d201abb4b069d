/*
 * Backs a screen with braking torque, soft-start acceleration and target velocity, each linked to
 * a drive table object in the constructor and written back by UpdateObjectDictionary in its
 * setter. Two commands write StartGen as 1 or 0. The local IsGenEnable flag, flipped by each
 * command, makes them alternate: Enable is offered only while the flag is true, and Disable only
 * while it is false. Refresh and reload are passed on to ActiveViewModel when one is set.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.Model;
    using System;

    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    internal class WindEFocusViewModel : AbstractViewModel
    {
        private Dispatcher _dispatcher;
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private Single brakingTorque;
        private Single acceleration;
        private Int32 velocity;
        private Byte startGen;
        /// <summary>
        /// Starts true, so Enable is the first command offered once a connection exists.
        /// </summary>
        private Boolean isGenEnable = true;
        private ICommand enableCommand;
        private ICommand disableCommand;

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return this.activeViewModel;
            }
            set
            {
                this.activeViewModel = value;
            }
        }

        public Control ActiveItem
        {
            get
            {
                return this.activeItem;
            }
            set
            {
                this.activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }

        public Single BrakingTorque
        {
            get
            {
                return this.brakingTorque;
            }

            set
            {
                this.brakingTorque = value;
                this.OnPropertyChanged("BrakingTorque");
                this.UpdateObjectDictionary("BrakingTorque", this.brakingTorque);
            }
        }

        public Single Acceleration
        {
            get
            {
                return this.acceleration;
            }

            set
            {
                this.acceleration = value;
                this.OnPropertyChanged("Acceleration");
                this.UpdateObjectDictionary("Acceleration", this.acceleration);
            }
        }

        public Int32 Velocity
        {
            get
            {
                return this.velocity;
            }

            set
            {
                this.velocity = value;
                this.OnPropertyChanged("Velocity");
                this.UpdateObjectDictionary("Velocity", this.velocity);
            }
        }

        public Byte StartGen
        {
            get
            {
                return this.startGen;
            }

            set
            {
                this.startGen = value;
                this.OnPropertyChanged("StartGen");
                this.UpdateObjectDictionary("StartGen", this.StartGen);
            }
        }

        public Boolean IsGenEnable
        {
            get
            {
                return this.isGenEnable;
            }

            set
            {
                this.isGenEnable = value;
                this.OnPropertyChanged("IsGenEnable");
            }
        }

        public ICommand EnableCommand
        {
            get
            {
                if (this.enableCommand == null)
                {
                    this.enableCommand = new DelegateCommand(this.EnableCommandExecuted,
                                                             this.EnableCommandCanExecute);
                }
                return this.enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // IsGenEnable is held in this view model only; nothing here reads it from the drive,
            // so the check reflects the last command run, not the drive's state.
            return this.connectionManager.IsConnected && this.IsGenEnable;
        }

        private void EnableCommandExecuted()
        {
            // StartGen goes to the drive first, then the flag flips, which hands availability from
            // Enable to Disable.
            this.StartGen = 1;
            this.IsGenEnable = false;
        }

        public ICommand DisableCommand
        {
            get
            {
                if (this.disableCommand == null)
                {
                    this.disableCommand = new DelegateCommand(
                        this.DisableCommandExecuted,
                        this.DisableCommandCanExecute);
                }
                return this.disableCommand;
            }
        }

        private Boolean DisableCommandCanExecute()
        {
            // Offered only after Enable has run, or after something else has cleared IsGenEnable.
            return this.connectionManager.IsConnected && !this.IsGenEnable;
        }

        private void DisableCommandExecuted()
        {
            // Writes 0 to stop, then sets the flag back so Enable is offered again.
            this.StartGen = 0;
            this.IsGenEnable = true;
        }

        // costruttore
        public WindEFocusViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "eFocus Mode";
            // Braking torque is linked on every drive; acceleration and velocity are linked below
            // only if acc_softStart and ssTargetVelocity exist.
            this.AddProperty("BrakingTorque", "brakingTorque");

            if (this.ObjectExists("acc_softStart"))
            {
                this.AddProperty("Acceleration", "acc_softStart");
            }

            if (this.ObjectExists("ssTargetVelocity"))
            {
                this.AddProperty("Velocity", "ssTargetVelocity");
            }
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            // The base refreshes first; the child, when present, refreshes after it.
            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
