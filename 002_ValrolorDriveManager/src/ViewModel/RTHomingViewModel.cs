/*
 * Starts and stops a homing routine on a drive axis, and shows and edits its status and
 * parameters: angle, position, linear and angular speed, and current limit. The constructor pairs
 * each property name with an rt_homing key through AddProperty. Each setter first passes its name
 * and value to UpdateObjectDictionary and then raises the change. Start writes 1 to HomingControl
 * and Stop writes 0, so both commands go through that same setter.
 */
using System;
using System.Windows.Input;
using Valrolor.IO;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    class RTHomingViewModel : AbstractViewModel
    {
        /// HOMING MEASURES

        private UInt16 homingControl;
        /// <summary>
        /// Has a setter like the other properties, so an assigned status is also passed on to
        /// UpdateObjectDictionary.
        /// </summary>
        private UInt16 homingStatus;

        private float homingAngle;
        private float homingPosition;
        private float homingLinearSpeed;
        private float homingAngularSpeed;
        private float homingCurrentLimit;

        private ICommand startHomingControl;
        private ICommand stopHomingControl;

        public RTHomingViewModel(DriveAxis axis)
            : base(axis)
        {
            // The first string of each pair below must match the property name used in that
            // property's setter.
            ViewModelName = "Roto Trasla Homing";
            
            AddProperty("HomingControl", "rt_homing_control");
            AddProperty("HomingStatus", "rt_homing_status");
            AddProperty("HomingAngle", "rt_homing_angle");
            AddProperty("HomingPosition", "rt_homing_pos");
            AddProperty("HomingLinearSpeed", "rt_homing_linear_speed");
            AddProperty("HomingAngularSpeed", "rt_homing_angular_speed");
            AddProperty("HomingCurrentLimit", "rt_homing_current_limit");

        }

        public UInt16 HomingControl
        {
            get { return homingControl; }
            set
            {
                homingControl = value;
                // Passed on before the notification, unlike in the power-supply screen, where the
                // notification comes first.
                this.UpdateObjectDictionary("HomingControl", value);
                OnPropertyChanged("HomingControl");
            }
        }

        public UInt16 HomingStatus
        {
            get { return homingStatus; }
            set
            {
                homingStatus = value;
                this.UpdateObjectDictionary("HomingStatus", value);
                OnPropertyChanged("HomingStatus");
            }
        }

        public float HomingAngle
        {
            get { return homingAngle; }
            set
            {
                homingAngle = value;
                this.UpdateObjectDictionary("HomingAngle", value);
                OnPropertyChanged("HomingAngle");
            }
        }

        public float HomingPosition
        {
            get { return homingPosition; }
            set
            {
                homingPosition = value;
                this.UpdateObjectDictionary("HomingPosition", value);
                OnPropertyChanged("HomingPosition");
            }
        }

        public float HomingLinearSpeed
        {
            get { return homingLinearSpeed; }
            set
            {
                homingLinearSpeed = value;
                this.UpdateObjectDictionary("HomingLinearSpeed", value);
                OnPropertyChanged("HomingLinearSpeed");
            }
        }

        public float HomingAngularSpeed
        {
            get { return homingAngularSpeed; }
            set
            {
                homingAngularSpeed = value;
                this.UpdateObjectDictionary("HomingAngularSpeed", value);
                OnPropertyChanged("HomingAngularSpeed");
            }
        }

        public float HomingCurrentLimit
        {
            get { return homingCurrentLimit; }
            set
            {
                homingCurrentLimit = value;
                this.UpdateObjectDictionary("HomingCurrentLimit", value);
                OnPropertyChanged("HomingCurrentLimit");
            }
        }



        public ICommand StartHomingControl
        {
            get
            {
                if (startHomingControl == null)
                    startHomingControl = new DelegateCommand(StartHomingExecuted, StartHomingCanExecute);
                return startHomingControl;
            }
        }

        private bool StartHomingCanExecute()
        {
            // Enabled only while connected and with the control at 0. Any value other than 0 or 1
            // disables both Start and Stop.
            return (connectionManager.IsConnected && (HomingControl == 0));
        }

        private void StartHomingExecuted()
        {
            // Goes through the property, so the 1 is passed to UpdateObjectDictionary and the
            // change is raised.
            HomingControl = 1;
        }

        public ICommand StopHomingControl
        {
            get
            {
                if (stopHomingControl == null)
                    stopHomingControl = new DelegateCommand(StopHomingExecuted, StopHomingCanExecute);
                return stopHomingControl;
            }
        }

        private bool StopHomingCanExecute()
        {
            // The mirror of the Start rule: enabled only while connected and with the control at
            // 1.
            return (connectionManager.IsConnected && (HomingControl == 1));
        }

        private void StopHomingExecuted()
        {
            // Writing 0 makes Start available again once the command re-checks its rule.
            HomingControl = 0;
        }

    }
}
