/*
 * Edits the homing parameters and chooses which of two digital inputs acts as the emergency input.
 * Speeds and acceleration each exist twice: as a user-unit double shown in the view and as a raw
 * uint registered with AddProperty. The two are converted into each other with the FactorGroup
 * factors. Every edit ends in the raw setter, which calls UpdateObjectDictionary and recomputes
 * the rounded user value. DigitalInput, Dig1Input and Dig2Input are kept in step so that at most
 * one input holds WIND_EMERGENCY, and RefreshContent rebuilds DigitalInput from the two input
 * selections.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using Valrolor.DriveManager.ViewModel.OperationModes;
using log4net;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    internal class HomingViewModelDs402 : AbstractViewModel
    {

        /// <summary>
        /// Derived from Dig1Input and Dig2Input and not registered with AddProperty. The input
        /// setters and RefreshContent assign this field directly, without running the DigitalInput
        /// setter.
        /// </summary>
        private DigitalInputFeedbackEnum digitalInput;
        private DigitalIOSelectEnum dig1Input;
        private DigitalIOSelectEnum dig2Input;

        private AbstractViewModel activeViewModel;
        private System.Windows.Controls.Control activeItem;
        private HomingMethodDs402Enum homingMethod;
        private double homingAcceleration;
        private uint homeAcceleration_par;
        private int homeOffsetDs402;
        private double homingSpeedZero;
        private uint homingSpeedZero_par;
        private double homingSpeedSwitch;
        private uint homingSpeedSwitch_par;
        private HomingStatusEnum homingStatus;


        // Digital Input Sensor

        public DigitalInputFeedbackEnum DigitalInput
        {
            get { return digitalInput; }
            set
            {
                digitalInput = value;
                OnPropertyChanged("DigitalInput");

                // The other input is cleared before this one is set, so the two never hold
                // WIND_EMERGENCY together. Clearing to NONE leaves digitalInput untouched.
                // Example: with Dig2Input at WIND_EMERGENCY, choosing Digital_Input1 writes NONE
                // to Dig2Input and then WIND_EMERGENCY to Dig1Input.
                switch (digitalInput)
                {
                    case DigitalInputFeedbackEnum.Digital_Input1:
                        if (Dig2Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                        {
                            Dig2Input = DigitalIOSelectEnum.NONE;
                        }
                        Dig1Input = DigitalIOSelectEnum.WIND_EMERGENCY;
                        break;
                    case DigitalInputFeedbackEnum.Digital_Input2:
                        if (Dig1Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                        {
                            Dig1Input = DigitalIOSelectEnum.NONE;
                        }
                        Dig2Input = DigitalIOSelectEnum.WIND_EMERGENCY;
                        break;
                    // Any other choice, such as None, clears whichever input held WIND_EMERGENCY
                    // and leaves an input with another function as it is.
                    default:
                        if (Dig2Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                        {
                            Dig2Input = DigitalIOSelectEnum.NONE;
                        }
                        if (Dig1Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                        {
                            Dig1Input = DigitalIOSelectEnum.NONE;
                        }
                        break;
                }
            }
        }

        public DigitalIOSelectEnum Dig1Input
        {
            get
            {
                return dig1Input;
            }
            set
            {
                dig1Input = value;

                // Only WIND_EMERGENCY moves the sensor choice here. Assigning any other function
                // keeps digitalInput as it was until RefreshContent recomputes it.
                if (dig1Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                {
                    digitalInput = DigitalInputFeedbackEnum.Digital_Input1;
                }

                UpdateObjectDictionary("Dig1Input", value);
                // Raises DigitalInput rather than Dig1Input, so the sensor selector in the view
                // picks up the change.
                OnPropertyChanged("DigitalInput");
            }
        }

        public DigitalIOSelectEnum Dig2Input
        {
            get
            {
                return dig2Input;
            }
            set
            {
                dig2Input = value;

                if (dig2Input == DigitalIOSelectEnum.WIND_EMERGENCY)
                {
                    digitalInput = DigitalInputFeedbackEnum.Digital_Input2;
                }

                UpdateObjectDictionary("Dig2Input", value);
                OnPropertyChanged("DigitalInput");
            }
        }

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return activeViewModel;
            }
            set
            {
                activeViewModel = value;
            }
        }

        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        // For the factors
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }

        public HomingMethodDs402Enum HomingMethod
        {
            get { return homingMethod; }
            set
            {
                // The equality check skips the write and the notifications when the same method is
                // chosen again.
                if (homingMethod != value)
                {
                    this.homingMethod = value;
                    UpdateObjectDictionary("HomingMethod", value);                    

                    //Update dependencies lines
                    OnPropertyChanged("HomingMethod");
                    // The IsMethodNNSelected flags are computed from HomingMethod, so each one
                    // must be notified here for bound views to re-read it.
                    OnPropertyChanged("IsMethod19Selected");
                    OnPropertyChanged("IsMethod20Selected");
                    OnPropertyChanged("IsMethod21Selected");
                    OnPropertyChanged("IsMethod22Selected");
                    OnPropertyChanged("IsMethod35Selected");
                   
                }
            }
        }

        public double HomingAcceleration
        {
            get { return homingAcceleration; }
            set
            {
                this.homingAcceleration = value;
                // This setter raises no notification itself; HomeAcceleration_par does. The cast
                // to uint drops the fraction. Example: with a User2Incs factor of 10 and an
                // Incs2User factor of 0.1, entering 12.345 gives 123.45, which is stored as 123,
                // and the shown value becomes 12.3.
                HomeAcceleration_par = (uint)(value * (FactorGroup.AccelerationUser2Incs_trdVel));
            }
        }

        public uint HomeAcceleration_par
        {
            get { return homeAcceleration_par; }
            set
            {
                this.homeAcceleration_par = value;
                // Recomputed from the raw value and rounded to two decimals, so the shown value
                // reflects the stored raw value rather than the typed one.
                homingAcceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                homingAcceleration = Math.Round(homingAcceleration, 2);
                UpdateObjectDictionary("HomeAcceleration_par", value);
                OnPropertyChanged("HomingAcceleration");
            }
        }

        public int HomeOffsetDs402
        {
            get { return homeOffsetDs402; }
            set
            {
                // Guarded like HomingMethod, so setting the same offset again causes no write or
                // notification.
                if (homeOffsetDs402 != value)
                {
                    this.homeOffsetDs402 = value;

                    UpdateObjectDictionary("HomeOffsetDs402", value);
                    OnPropertyChanged("HomeOffsetDs402");
                }
            }
        }

        public double HomingSpeedZero
        {
            get { return homingSpeedZero; }
            set
            {
                this.homingSpeedZero = value;
                // Same round trip as the acceleration, using the velocity factors. The fraction in
                // increments is dropped, and HomingSpeedZero_par replaces the typed value with the
                // rounded result.
                HomingSpeedZero_par = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        public uint HomingSpeedZero_par
        {
            get { return homingSpeedZero_par; }
            set
            {
                this.homingSpeedZero_par = value;
                homingSpeedZero = value * FactorGroup.VelocityIncs2User_trdVel;
                homingSpeedZero = Math.Round(homingSpeedZero, 2);
                UpdateObjectDictionary("HomingSpeedZero_par", value);
                OnPropertyChanged("HomingSpeedZero");
            }
        }

        public double HomingSpeedSwitch
        {
            get { return homingSpeedSwitch; }
            set
            {
                this.homingSpeedSwitch = value;
                // Same conversion as HomingSpeedZero, using the same velocity factors.
                HomingSpeedSwitch_par = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        public uint HomingSpeedSwitch_par
        {
            get { return homingSpeedSwitch_par; }
            set
            {
                this.homingSpeedSwitch_par = value;
                homingSpeedSwitch = value * FactorGroup.VelocityIncs2User_trdVel;
                homingSpeedSwitch = Math.Round(homingSpeedSwitch, 2);
                UpdateObjectDictionary("HomingSpeedSwitch_par", value);
                OnPropertyChanged("HomingSpeedSwitch");
            }
        }        

        public HomingStatusEnum HomingStatus
        {
            get { return homingStatus; }
            set
            {
                // Only notified; not registered with AddProperty and not passed to
                // UpdateObjectDictionary.
                this.homingStatus = value;
                OnPropertyChanged("HomingStatus");
            }
        }

        public bool IsMethod19Selected
        {
            get { return HomingMethod == HomingMethodDs402Enum.METHOD19; }
        }

        public bool IsMethod20Selected
        {
            get { return HomingMethod == HomingMethodDs402Enum.METHOD20; }
        }

        public bool IsMethod21Selected
        {
            get { return HomingMethod == HomingMethodDs402Enum.METHOD21; }
        }

        public bool IsMethod22Selected
        {
            get { return HomingMethod == HomingMethodDs402Enum.METHOD22; }
        }

        public bool IsMethod35Selected
        {
            get { return HomingMethod == HomingMethodDs402Enum.METHOD35; }
        }

        public override void RefreshContent()
        {
            base.RefreshContent();

            // The factor group is refreshed along with the base content, so later conversions in
            // the speed and acceleration setters use its refreshed factors.
            FactorGroup.RefreshContent();

            // Dig1Input is checked first, so if both inputs hold WIND_EMERGENCY the choice falls
            // on Digital_Input1; if neither does, it becomes None. Assigning the field avoids the
            // DigitalInput setter, which would write both inputs again.
            if (Dig1Input == DigitalIOSelectEnum.WIND_EMERGENCY)
            {
                digitalInput = DigitalInputFeedbackEnum.Digital_Input1;
            }
            else if (Dig2Input == DigitalIOSelectEnum.WIND_EMERGENCY)
            {
                digitalInput = DigitalInputFeedbackEnum.Digital_Input2;
            }
            else
            {
                digitalInput = DigitalInputFeedbackEnum.None;
            }

            OnPropertyChanged("DigitalInput");
        }

        public HomingViewModelDs402(DriveAxis axis) : base(axis)
        {
            ViewModelName = "Homing";

            this.AddProperty("HomingMethod", "homingMethod");
            // The raw _par properties are registered rather than the user-unit ones. The
            // registered values are therefore raw increments, and the double properties follow
            // from them through the factors.
            this.AddProperty("HomingSpeedSwitch_par", "homingSpeedSwitch");
            this.AddProperty("HomingSpeedZero_par", "homingSpeedZero");
            this.AddProperty("HomeAcceleration_par", "homingAcceleration");
            this.AddProperty("HomeOffsetDs402", "homeOffsetDS402");
            // Both input selections are registered, while DigitalInput is only derived from them.
            this.AddProperty("Dig1Input", "DI01_select");
            this.AddProperty("Dig2Input", "DI02_select");
        }
    }
}
