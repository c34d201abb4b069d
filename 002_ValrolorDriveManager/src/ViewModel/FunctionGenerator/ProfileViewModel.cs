/*
 * Edits the parameters of a two-step test profile and starts or stops it through a single trigger
 * value. Each editable property setter stores its value, passes it with its own name to
 * UpdateObjectDictionary and raises a change notification. The constructor pairs property names
 * with key strings through AddProperty. It picks which of the energy, speed or current pairs takes
 * the fcnvel1 and fcnvel2 keys from the axis type and the torque mode. The start and stop commands
 * only flip FunctionTrigger between 0 and 1, and both check that same field, so the two commands
 * are never enabled together.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{
    internal class ProfileViewModel : AbstractViewModel
    {
        /// <summary>
        /// Set once from the constructor argument. The setter only notifies and registers nothing,
        /// so changing it later does not move the fcnvel1 and fcnvel2 keys from speed to current.
        /// </summary>
        private bool isTorqueMode;
        private float functionEnergy1;
        private float functionEnergy2;
        private float functionSpeed1;
        private float functionSpeed2;
        private float functionCurrent1;
        private float functionCurrent2;
        private float acceleration;
        private float deceleration;
        private Cia402Command selectedCommand;
        private ushort controlLocal;
        private float profileTime1;
        private float profileTime2;
        /// <summary>
        /// Read directly by both CanExecute checks: 0 enables StartProfile, 1 enables StopProfile,
        /// and any other value enables neither.
        /// </summary>
        private sbyte functionTrigger;
        /// <summary>
        /// Set to true only in the constructor, for DE2020 axes; nothing here sets it back to
        /// false.
        /// </summary>
        private bool isDE;
        private ICommand startProfile;
        private ICommand stopProfile;

        public bool IsTorqueMode
        {
            get { return isTorqueMode; }
            set
            {
                isTorqueMode = value;
                OnPropertyChanged("IsTorqueMode");
            }
        }

        public float FunctionEnergy1
        {
            get { return functionEnergy1; }
            set
            {
                functionEnergy1 = value;
                // Registered only for DE2020 axes, under the same fcnvel1 key that the speed and
                // current properties use on other axes.
                UpdateObjectDictionary("FunctionEnergy1", functionEnergy1);
                OnPropertyChanged("FunctionEnergy1");
            }
        }

        public float FunctionEnergy2
        {
            get { return functionEnergy2; }
            set
            {
                functionEnergy2 = value;
                UpdateObjectDictionary("FunctionEnergy2", functionEnergy2);
                OnPropertyChanged("FunctionEnergy2");
            }
        }

        public float FunctionSpeed1
        {
            get { return functionSpeed1; }
            set
            {
                functionSpeed1 = value;
                // Registered against fcnvel1 only when the axis is not DE2020 and the model was
                // built outside torque mode.
                UpdateObjectDictionary("FunctionSpeed1", functionSpeed1);
                OnPropertyChanged("FunctionSpeed1");
            }
        }

        public float FunctionSpeed2
        {
            get { return functionSpeed2; }
            set
            {
                functionSpeed2 = value;
                UpdateObjectDictionary("FunctionSpeed2", functionSpeed2);
                OnPropertyChanged("FunctionSpeed2");
            }
        }

        public float FunctionCurrent1
        {
            get { return functionCurrent1; }
            set
            {
                functionCurrent1 = value;
                // Registered against fcnvel1 only on non-DE2020 axes built in torque mode.
                UpdateObjectDictionary("FunctionCurrent1", functionCurrent1);
                OnPropertyChanged("FunctionCurrent1");
            }
        }

        public float FunctionCurrent2
        {
            get { return functionCurrent2; }
            set
            {
                functionCurrent2 = value;
                UpdateObjectDictionary("FunctionCurrent2", functionCurrent2);
                OnPropertyChanged("FunctionCurrent2");
            }
        }

        public float Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                UpdateObjectDictionary("Acceleration", acceleration);
                OnPropertyChanged("Acceleration");
            }
        }

        public float Deceleration
        {
            get { return deceleration; }
            set
            {
                deceleration = value;
                UpdateObjectDictionary("Deceleration", deceleration);
                OnPropertyChanged("Deceleration");
            }
        }
        public Cia402Command SelectedCommand
        {
            get { return selectedCommand; }
            // Only notifies; the selected command is not passed to UpdateObjectDictionary and has
            // no key registered in the constructor.
            set {
                selectedCommand = value;
                OnPropertyChanged("SelectedCommand");
            }
        }

        public ushort ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }

        /// <summary>
        /// Read through dataService.Axis on every access; nothing is cached in this view model.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }

        public float ProfileTime1
        {
            get { return profileTime1; }
            set
            {
                profileTime1 = value;
                UpdateObjectDictionary("ProfileTime1", profileTime1);
                OnPropertyChanged("ProfileTime1");
            }
        }

        public float ProfileTime2
        {
            get { return profileTime2; }
            set
            {
                profileTime2 = value;
                UpdateObjectDictionary("ProfileTime2", profileTime2);
                OnPropertyChanged("ProfileTime2");
            }
        }

        public sbyte FunctionTrigger
        {
            get { return functionTrigger; }
            set
            {
                functionTrigger = value;
                // Both commands go through this setter rather than the field, so the new trigger
                // value reaches UpdateObjectDictionary under the fcntrg registration as well as
                // being notified.
                UpdateObjectDictionary("FunctionTrigger", functionTrigger);
                OnPropertyChanged("FunctionTrigger");
            }
        }

        public bool IsDE
        {
            get { return isDE; }
            set
            {
                isDE = value;
                OnPropertyChanged("IsDE");
            }
        }
        public ICommand StartProfile
        {
            get
            {
                // Created lazily on first read and then reused, so every binding shares one
                // command instance.
                if (startProfile == null)
                {
                    startProfile = new DelegateCommand(new Action(StartProfileExecuted), new Func<bool>(StartProfileCanExecute));
                }
                return startProfile;
            }
        }

        private bool StartProfileCanExecute()
        {
            // Example: while connected with functionTrigger at 0 this returns true; after
            // StartProfileExecuted sets 1 it turns false and StopProfileCanExecute turns true.
            return connectionManager.IsConnected && functionTrigger == 0;
        }

        private void StartProfileExecuted()
        {
            FunctionTrigger = 1;
        }

        public ICommand StopProfile
        {
            get
            {
                if (stopProfile == null)
                {
                    stopProfile = new DelegateCommand(new Action(StopProfileExecuted), new Func<bool>(StopProfileCanExecute));
                }
                return stopProfile;
            }
        }

        private bool StopProfileCanExecute()
        {
            // Also requires a connection, so with the trigger at 1 and no connection neither
            // command is enabled.
            return connectionManager.IsConnected && functionTrigger == 1;
        }

        private void StopProfileExecuted()
        {
            FunctionTrigger = 0;
        }

        public ProfileViewModel(DriveAxis axis, bool isTorqueMode) : base(axis)
        {
            ViewModelName = "Profile";

            // Assigned to the field rather than the property, so no change notification is raised
            // for it during construction.
            this.isTorqueMode = isTorqueMode;
            this.AddProperty("ControlLocal", "controlLocal");
            this.AddProperty("ProfileTime1", "fcntim1");
            this.AddProperty("ProfileTime2", "fcntim2");
            // Exactly one pair is registered against fcnvel1 and fcnvel2: energies on DE2020 axes,
            // otherwise currents in torque mode and speeds in other modes. For example, a
            // non-DE2020 axis built with isTorqueMode true registers only FunctionCurrent1 and
            // FunctionCurrent2.
            if (axis.IsDE2020)
            {
                IsDE = true;
                this.AddProperty("FunctionEnergy1", "fcnvel1");
                this.AddProperty("FunctionEnergy2", "fcnvel2");
            }
            else
            {
                if (!isTorqueMode)
                {
                    this.AddProperty("FunctionSpeed1", "fcnvel1");
                    this.AddProperty("FunctionSpeed2", "fcnvel2");
                }
                else
                {
                    this.AddProperty("FunctionCurrent1", "fcnvel1");
                    this.AddProperty("FunctionCurrent2", "fcnvel2");
                }
            }
            // The trigger, acceleration and deceleration keys are registered for every axis type.
            this.AddProperty("FunctionTrigger", "fcntrg");
            this.AddProperty("Acceleration", "fcnacc");
            this.AddProperty("Deceleration", "fcndec");
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
        }
    }
}
