/*
 * Exposes the homing settings and state of a rotary-linear drive axis as bindable properties tied
 * to object dictionary entries, and offers commands to start and stop homing. The constructor
 * registers each property name with its dictionary key. Each setter stores the value, writes it to
 * the dictionary under the same name, then raises change notification. The commands only toggle
 * HomingControl between 0 and 1, so starting or stopping is a dictionary write made through that
 * property. Each command is enabled only while the connection manager reports a connection and
 * HomingControl holds the value that command moves away from.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel
{
    class RTHomingViewModel : AbstractViewModel
    {
        public RTHomingViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Roto Trasla Homing";

            // The first argument is the property name used in the setters' UpdateObjectDictionary
            // calls and the second is the dictionary key; both must stay in step with the property
            // names below.
            AddProperty("HomingControl", "rt_homing_control");
            AddProperty("HomingStatus", "rt_homing_status");
            AddProperty("HomingAngle", "rt_homing_angle");
            AddProperty("HomingPosition", "rt_homing_pos");
            AddProperty("HomingLinearSpeed", "rt_homing_linear_speed");
            AddProperty("HomingAngularSpeed", "rt_homing_angular_speed");
            AddProperty("HomingCurrentLimit", "rt_homing_current_limit");
        }

        /// <summary>
        /// Backing fields: the control and status words are ushort, while the angle, position,
        /// speeds and current limit are float.
        /// </summary>
        private ushort homingControl;
        private ushort homingStatus;
        private float homingAngle;
        private float homingPosition;
        private float homingLinearSpeed;
        private float homingAngularSpeed;
        private float homingCurrentLimit;
       
        /// <summary>
        /// Gets/Sets the Homing Control
        /// </summary>
        public ushort HomingControl
        {
            get
            {
                return this.homingControl;
            }
            set
            {
                this.homingControl = value;
                // Here the dictionary is written before notification, the reverse of the power
                // supply view; every set is written, even one that repeats the current value.
                UpdateObjectDictionary("HomingControl", value);
                OnPropertyChanged("HomingControl");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Status
        /// </summary>
        public ushort HomingStatus
        {
            get
            {
                return this.homingStatus;
            }
            set
            {
                // The status also has a public setter, which writes to the dictionary like the
                // other values.
                this.homingStatus = value;
                UpdateObjectDictionary("HomingStatus", value);
                OnPropertyChanged("HomingStatus");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Angle
        /// </summary>
        public float HomingAngle
        {
            get
            {
                return this.homingAngle;
            }
            set
            {
                this.homingAngle = value;
                UpdateObjectDictionary("HomingAngle", value);
                OnPropertyChanged("HomingAngle");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Position
        /// </summary>
        public float HomingPosition
        {
            get
            {
                return this.homingPosition;
            }
            set
            {
                this.homingPosition = value;
                UpdateObjectDictionary("HomingPosition", value);
                OnPropertyChanged("HomingPosition");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Linear Speed
        /// </summary>
        public float HomingLinearSpeed
        {
            get
            {
                return this.homingLinearSpeed;
            }
            set
            {
                this.homingLinearSpeed = value;
                UpdateObjectDictionary("HomingLinearSpeed", value);
                OnPropertyChanged("HomingLinearSpeed");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Angular Speed
        /// </summary>
        public float HomingAngularSpeed
        {
            get
            {
                return this.homingAngularSpeed;
            }
            set
            {
                this.homingAngularSpeed = value;
                UpdateObjectDictionary("HomingAngularSpeed", value);
                OnPropertyChanged("HomingAngularSpeed");
            }
        }

        /// <summary>
        /// Gets/Sets the Homing Current Limit
        /// </summary>
        public float HomingCurrentLimit
        {
            get
            {
                return this.homingCurrentLimit;
            }
            set
            {
                this.homingCurrentLimit = value;
                UpdateObjectDictionary("HomingCurrentLimit", value);
                OnPropertyChanged("HomingCurrentLimit");
            }
        }

        ICommand startHomingControl;
        public ICommand StartHomingControl
        {
            get
            {
                if (startHomingControl == null)
                {
                    startHomingControl = new DelegateCommand(StartHomingExecuted, StartHomingCanExecute);
                }
                return startHomingControl;
            }
        }
        /// <summary>
        /// Enabled only when connected and HomingControl is 0; e.g. after Start sets it to 1, Start
        /// is disabled and Stop is enabled. A HomingControl value other than 0 or 1 disables both
        /// commands.
        /// </summary>
        private bool StartHomingCanExecute()
        {
            return connectionManager.IsConnected && this.HomingControl == 0;
        }
        private void StartHomingExecuted()
        {
            // Goes through the property so that the value also reaches the object dictionary and
            // bindings are notified.
            this.HomingControl = 1;
        }

        ICommand stopHomingControl;
        public ICommand StopHomingControl
        {
            get
            {
                if (stopHomingControl == null)
                {
                    stopHomingControl = new DelegateCommand(StopHomingExecuted, StopHomingCanExecute); 
                }
                return stopHomingControl;
            }
        }
        private bool StopHomingCanExecute()
        {
            // Mirror of StartHomingCanExecute: requires a connection and a HomingControl value of
            // exactly 1.
            return connectionManager.IsConnected && this.HomingControl == 1;
        }
        private void StopHomingExecuted()
        {
            // Writing 0 through the property sends it to the object dictionary and makes
            // StartHomingCanExecute true again while connected.
            this.HomingControl = 0;
        }
    }
}
