/*
 * Exposes ProfiDrive position-mode parameters of one drive axis as pairs of properties: a raw
 * value in drive increments that is registered against an object-dictionary entry, and a double in
 * user units derived through the axis FactorGroup and rounded to two decimals. Setting either side
 * of a pair updates the other. The user-unit setter converts to increments and calls the raw
 * setter, which recomputes the user value, writes the raw value through UpdateObjectDictionary and
 * raises change notification for the user-unit property. Velocities and accelerations use the
 * _trdPos factors, while positions and the following error window use the _itf factors. Which
 * acceleration entry gets registered depends on whether the drive's object dictionary has a
 * jog-acceleration object.
 */
using System;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    class ProfiDrivePositionModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Child view model that receives RefreshContent and ReloadViewSync calls from this one
        /// whenever it is non-null.
        /// </summary>
        AbstractViewModel activeViewModel;
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }


        /// <summary>
        /// Control shown for the active child; its setter raises ActiveItem change notification.
        /// </summary>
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

        private int jogVelocity1;
        /// <summary>
        /// Raw jog velocity 1 in increments. The setter derives SpeedJog1 by multiplying by
        /// VelocityIncs2User_trdPos and rounding to two decimals; with a factor of 0.01, 12345
        /// gives 123.45. Only SpeedJog1 is notified here, not JogVelocity1 itself.
        /// </summary>
        public int JogVelocity1
        {
            get { return jogVelocity1; }
            set
            {
                jogVelocity1 = value;
                speedJog1 = value * FactorGroup.VelocityIncs2User_trdPos;
                speedJog1 = Math.Round(speedJog1, 2);
                OnPropertyChanged("SpeedJog1");
                UpdateObjectDictionary("JogVelocity1", value);
            }
        }

        private double speedJog1;
        /// <summary>
        /// The user value is stored, then converted through JogVelocity1, whose setter overwrites
        /// speedJog1 with the value recomputed from the truncated integer. With a reciprocal factor
        /// of 100, entering 1.239 stores 123 increments and displays 1.23.
        /// </summary>
        public double SpeedJog1
        {
            get { return speedJog1; }
            set
            {
                speedJog1 = value;
                JogVelocity1 = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private int jogVelocity2;
        /// <summary>
        /// Same pattern as JogVelocity1 for the second jog speed, registered against
        /// profiDriveJogVelocity2.
        /// </summary>
        public int JogVelocity2
        {
            get { return jogVelocity2; }
            set
            {
                jogVelocity2 = value;
                speedJog2 = value * FactorGroup.VelocityIncs2User_trdPos;
                speedJog2 = Math.Round(speedJog2, 2);
                OnPropertyChanged("SpeedJog2");
                UpdateObjectDictionary("JogVelocity2", value);
            }
        }

        private double speedJog2;
        /// <summary>
        /// The int cast truncates toward zero, so negative inputs also move toward zero: -1.239
        /// becomes -123 increments with a factor of 100.
        /// </summary>
        public double SpeedJog2
        {
            get { return speedJog2; }
            set
            {
                speedJog2 = value;
                JogVelocity2 = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private float maxAcceleration;
        /// <summary>
        /// Stored without unit conversion, and registered against maximumAcceleration only when the
        /// drive has no profiDriveJogAcceleration object. Unlike the converted setters, it notifies
        /// its own name, after the dictionary write.
        /// </summary>
        public float MaxAcceleration
        {
            get { return maxAcceleration; }
            set
            {
                maxAcceleration = value;
                    UpdateObjectDictionary("MaxAcceleration", value);
                OnPropertyChanged("MaxAcceleration");
            }
        }


        private int profileVelocity;
        /// <summary>
        /// Positioning speed in increments, registered against targetVelocity; SpeedPositioning
        /// holds its rounded user-unit copy.
        /// </summary>
        public int ProfileVelocity
        {
            get { return profileVelocity; }
            set
            {
                profileVelocity = value;
                speedPositioning = value * FactorGroup.VelocityIncs2User_trdPos;
                speedPositioning = Math.Round(speedPositioning, 2);
                OnPropertyChanged("SpeedPositioning");
                UpdateObjectDictionary("ProfileVelocity", value);
            }
        }

        private double speedPositioning;
        public double SpeedPositioning
        {
            get { return speedPositioning; }
            set
            {
                speedPositioning = value;
                ProfileVelocity = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private float standstillVelocity;
        /// <summary>
        /// Float held in increments; StandstillThreshold is derived and rounded in the same way as
        /// the velocities.
        /// </summary>
        public float StandstillVelocity
        {
            get { return standstillVelocity; }
            set
            {
                standstillVelocity = value;
                standstillThreshold = value * FactorGroup.VelocityIncs2User_trdPos;
                standstillThreshold = Math.Round(standstillThreshold, 2);
                OnPropertyChanged("StandstillThreshold");
                UpdateObjectDictionary("StandstillVelocity", value);
            }
        }

        private double standstillThreshold;
        public double StandstillThreshold
        {
            get { return standstillThreshold; }
            // The converted value is cast to int before it reaches the float StandstillVelocity,
            // so fractional increments are dropped.
            set
            {
                standstillThreshold = value;
                StandstillVelocity = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private UInt32 profileAcceleration;
        /// <summary>
        /// Unsigned acceleration in increments; multiplying by AccelerationIncs2User_trdPos and
        /// rounding gives PositioningAcc. Here the dictionary write comes before the notification,
        /// the reverse of the velocity setters.
        /// </summary>
        public UInt32 ProfileAcceleration
        {
            get { return profileAcceleration; }
            set
            {
                profileAcceleration = value;
                positioningAcc = value * FactorGroup.AccelerationIncs2User_trdPos;
                positioningAcc = Math.Round(positioningAcc, 2);
                UpdateObjectDictionary("ProfileAcceleration", value);
                OnPropertyChanged("PositioningAcc");
            }
        }

        private double positioningAcc;
        /// <summary>
        /// A user-unit acceleration is truncated to whole increments before ProfileAcceleration
        /// recomputes and rounds this field.
        /// </summary>
        public double PositioningAcc
        {
            get { return positioningAcc; }
            set
            {
                positioningAcc = value;
                ProfileAcceleration = (uint)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        private UInt32 profileDeceleration;
        /// <summary>
        /// Deceleration mirrors ProfileAcceleration with the same factor and notifies
        /// PositioningDec.
        /// </summary>
        public UInt32 ProfileDeceleration
        {
            get { return profileDeceleration; }
            set
            {
                profileDeceleration = value;
                positioningDec = value * FactorGroup.AccelerationIncs2User_trdPos;
                positioningDec = Math.Round(positioningDec, 2);
                UpdateObjectDictionary("ProfileDeceleration", value);
                OnPropertyChanged("PositioningDec");
            }
        }

        private double positioningDec;
        public double PositioningDec
        {
            get { return positioningDec; }
            set
            {
                positioningDec = value;
                ProfileDeceleration = (UInt32)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        private int homingPosition;
        /// <summary>
        /// Positions use the _itf factors instead of _trdPos. This property is registered against
        /// homeOffsetDS402, while HomingOffset uses homeOffset.
        /// </summary>
        public int HomingPosition
        {
            get { return homingPosition; }
            set
            {
                homingPosition = value;
                homePosConverted = value * FactorGroup.PositionIncs2User_itf;
                homePosConverted = Math.Round(homePosConverted, 2);
                UpdateObjectDictionary("HomingPosition", value);
                OnPropertyChanged("HomePosConverted");
            }
        }

        private double homePosConverted;
        public double HomePosConverted
        {
            get { return homePosConverted; }
            set
            {
                homePosConverted = value;
                HomingPosition = (int)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private int homingOffset;
        /// <summary>
        /// Homing offset in increments, with HomeOffsetConverted as its rounded user-unit copy.
        /// </summary>
        public int HomingOffset
        {
            get { return homingOffset; }
            set
            {
                homingOffset = value;
                homeOffsetConverted = value * FactorGroup.PositionIncs2User_itf;
                homeOffsetConverted = Math.Round(homeOffsetConverted, 2);
                UpdateObjectDictionary("HomingOffset", value);
                OnPropertyChanged("HomeOffsetConverted");
            }
        }

        private double homeOffsetConverted;
        public double HomeOffsetConverted
        {
            get { return homeOffsetConverted; }
            set
            {
                homeOffsetConverted = value;
                HomingOffset = (int)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private int swPositionLimitCW;
        /// <summary>
        /// Clockwise software position limit. With a factor of 0.001, 1234567 increments show as
        /// 1234.57 after rounding to two decimals.
        /// </summary>
        public int SwPositionLimitCW
        {
            get { return swPositionLimitCW; }
            set
            {
                swPositionLimitCW = value;
                swPositionLimitCWConverted = value * FactorGroup.PositionIncs2User_itf;
                swPositionLimitCWConverted = Math.Round(swPositionLimitCWConverted, 2);
                UpdateObjectDictionary("SwPositionLimitCW", value);
                OnPropertyChanged("SwPositionLimitCWConverted");
            }
        }

        private double swPositionLimitCWConverted;
        public double SwPositionLimitCWConverted
        {
            get { return swPositionLimitCWConverted; }
            set
            {
                swPositionLimitCWConverted = value;
                SwPositionLimitCW = (int)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private int swPositionLimitCCW;
        /// <summary>
        /// Counterclockwise limit, converted and written exactly like SwPositionLimitCW.
        /// </summary>
        public int SwPositionLimitCCW
        {
            get { return swPositionLimitCCW; }
            set
            {
                swPositionLimitCCW = value;
                swPositionLimitCCWConverted = value * FactorGroup.PositionIncs2User_itf;
                swPositionLimitCCWConverted = Math.Round(swPositionLimitCCWConverted, 2);
                UpdateObjectDictionary("SwPositionLimitCCW", value);
                OnPropertyChanged("SwPositionLimitCCWConverted");
            }
        }

        private double swPositionLimitCCWConverted;
        public double SwPositionLimitCCWConverted
        {
            get { return swPositionLimitCCWConverted; }
            set
            {
                swPositionLimitCCWConverted = value;
                SwPositionLimitCCW = (int)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private UInt32 followingErrorWindow;
        /// <summary>
        /// Unsigned window converted with the position factor; FollowingErrorWindowConverted holds
        /// the user-unit copy.
        /// </summary>
        public UInt32 FollowingErrorWindow
        {
            get { return followingErrorWindow; }
            set
            {
                followingErrorWindow = value;
                followingErrorWindowConverted = value * FactorGroup.PositionIncs2User_itf;
                followingErrorWindowConverted = Math.Round(followingErrorWindowConverted, 2);
                UpdateObjectDictionary("FollowingErrorWindow", value);
                OnPropertyChanged("FollowingErrorWindowConverted");
            }
        }

        private double followingErrorWindowConverted;
        public double FollowingErrorWindowConverted
        {
            get { return followingErrorWindowConverted; }
            set
            {
                followingErrorWindowConverted = value;
                FollowingErrorWindow = (uint)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private UInt16 followingErrorTime;
        /// <summary>
        /// Passed through without conversion and registered against followingErrorTimeOut.
        /// </summary>
        public UInt16 FollowingErrorTime
        {
            get { return followingErrorTime; }
            set
            {
                followingErrorTime = value;
                OnPropertyChanged("FollowingErrorTime");
                UpdateObjectDictionary("FollowingErrorTime", value);
            }
        }

        private UInt32 jogAcceleration;
        /// <summary>
        /// Jog acceleration, registered only when profiDriveJogAcceleration exists; JogAcc holds
        /// its rounded user-unit copy.
        /// </summary>
        public UInt32 JogAcceleration
        {
            get { return jogAcceleration; }
            set
            {
                jogAcceleration = value;
                jogAcc = value * FactorGroup.AccelerationIncs2User_trdPos;
                jogAcc = Math.Round(jogAcc, 2);
                UpdateObjectDictionary("JogAcceleration", value);
                OnPropertyChanged("JogAcc");
            }
        }

        private double jogAcc;
        public double JogAcc
        {
            get { return jogAcc; }
            set
            {
                jogAcc = value;
                JogAcceleration = (UInt32)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        private bool isJogAccelerationAvailable;
        /// <summary>
        /// True when the constructor registered JogAcceleration, false when it registered
        /// MaxAcceleration instead.
        /// </summary>
        public bool IsJogAccelerationAvailable
        {
            get { return isJogAccelerationAvailable; }
            set
            {
                isJogAccelerationAvailable = value;
                OnPropertyChanged("IsJogAccelerationAvailable");
            }
        }

        /// <summary>
        /// Read from the data service's axis on every access, so each conversion uses the factors
        /// in place at the moment of the set.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get { return dataService.Axis.FactorGroup; }
        }

        public ProfiDrivePositionModeViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "ProfiDrive Position Mode";
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Each AddProperty call pairs a property of this class with the named
            // object-dictionary entry.
            AddProperty("JogVelocity1", "profiDriveJogVelocity1");
            AddProperty("JogVelocity2", "profiDriveJogVelocity2");

            AddProperty("ProfileVelocity", "targetVelocity");

            AddProperty("ProfileAcceleration", "profiDriveAcceleration");

            AddProperty("ProfileDeceleration", "profiDriveDeceleration");

            AddProperty("HomingPosition", "homeOffsetDS402");
            AddProperty("HomingOffset", "homeOffset");
            AddProperty("SwPositionLimitCW", "profiDriveSwPosLimitCW");
            AddProperty("SwPositionLimitCCW", "profiDriveSwPosLimitCCW");
            AddProperty("FollowingErrorWindow", "followingErrorWindow");
            AddProperty("FollowingErrorTime", "followingErrorTimeOut");
            AddProperty("StandstillVelocity", "low_speed_actual");
            // Jog acceleration is optional. When the object dictionary lacks
            // profiDriveJogAcceleration, MaxAcceleration is registered instead and the early
            // return skips the JogAcceleration registration.
            if (axis.OD.findObject("profiDriveJogAcceleration") == null)
            {
                AddProperty("MaxAcceleration", "maximumAcceleration");
                IsJogAccelerationAvailable = false;
                return;
            }
            IsJogAccelerationAvailable = true;
            AddProperty("JogAcceleration", "profiDriveJogAcceleration");
        }

        /// <summary>
        /// Refreshes this view model's own content first, then the child when present;
        /// ReloadViewSync below follows the same order.
        /// </summary>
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
