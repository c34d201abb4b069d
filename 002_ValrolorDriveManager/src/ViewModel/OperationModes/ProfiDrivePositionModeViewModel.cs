/*
 * Exposes one axis's ProfiDrive positioning parameters in two linked forms: raw drive increments,
 * which go to the parameter dictionary, and user-unit values computed with the axis's FactorGroup
 * and rounded to two decimals. Setting a raw property stores it, derives and rounds the user
 * value, notifies the user-unit property and writes the raw value through UpdateObjectDictionary.
 * Setting a user-unit property converts back and goes through the raw setter, so every edit ends
 * in one dictionary write. The constructor pairs each raw property with a dictionary object name
 * and registers either jog or maximum acceleration, depending on which object the axis has.
 * Refresh and reload calls are passed on to an optional child view model.
 */
using System;
using System.Windows.Controls;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    class ProfiDrivePositionModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Optional child view model; RefreshContent and ReloadViewSync forward to it only when it
        /// is not null. Its setter raises no change notification, unlike ActiveItem's.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;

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

        /// <summary>
        /// Raw jog velocity 1 in increments, the value written to the dictionary; speedJog1 is its
        /// rounded user-unit mirror.
        /// </summary>
        private int jogVelocity1;

        public int JogVelocity1
        {
            get { return jogVelocity1; }
            set
            {
                jogVelocity1 = value;
                // Converts increments to user units with VelocityIncs2User_trdPos and rounds to
                // two decimals. Only SpeedJog1 is notified; JogVelocity1 raises no PropertyChanged
                // under its own name.
                speedJog1 = value * FactorGroup.VelocityIncs2User_trdPos;
                speedJog1 = Math.Round(speedJog1, 2);
                OnPropertyChanged("SpeedJog1");
                UpdateObjectDictionary("JogVelocity1", value);
            }
        }

        private double speedJog1;

        public double SpeedJog1
        {
            get { return speedJog1; }
            set
            {
                speedJog1 = value;
                // Converts back with VelocityUser2Incs_trdPos, and the int cast truncates toward
                // zero. The JogVelocity1 setter then overwrites speedJog1 with the rounded
                // back-converted value. For example, with factors 10 (user to increments) and 0.1
                // (increments to user), entering 12.345 gives (int)123.45 = 123 increments, and
                // the field becomes 12.3. The displayed value can therefore differ from what was
                // typed.
                JogVelocity1 = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private int jogVelocity2;

        public int JogVelocity2
        {
            get { return jogVelocity2; }
            set
            {
                jogVelocity2 = value;
                // Same pattern as JogVelocity1: the user value is derived and rounded, only
                // SpeedJog2 is notified, and the raw value is written.
                speedJog2 = value * FactorGroup.VelocityIncs2User_trdPos;
                speedJog2 = Math.Round(speedJog2, 2);
                OnPropertyChanged("SpeedJog2");
                UpdateObjectDictionary("JogVelocity2", value);
            }
        }

        private double speedJog2;

        public double SpeedJog2
        {
            get { return speedJog2; }
            set
            {
                speedJog2 = value;
                JogVelocity2 = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }
        /// <summary>
        /// Written to the dictionary unchanged, with no unit conversion. It is registered only when
        /// the axis has no profiDriveJogAcceleration object; see the constructor.
        /// </summary>
        private float maxAcceleration;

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

        public int ProfileVelocity
        {
            get { return profileVelocity; }
            set
            {
                // ProfileVelocity is registered against the targetVelocity object. Its user value
                // uses the same _trdPos velocity factors as the jog speeds.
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
                // The truncating cast and the ProfileVelocity setter replace speedPositioning with
                // the value rounded back from the stored increments.
                ProfileVelocity = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private float standstillVelocity;

        public float StandstillVelocity
        {
            get { return standstillVelocity; }
            set
            {
                standstillVelocity = value;
                // The property is a float but holds increments; the user value is derived the same
                // way as for the jog velocities.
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
            set
            {
                standstillThreshold = value;
                // StandstillVelocity is a float, but the int cast here drops any fractional
                // increment that comes from the user-unit side.
                StandstillVelocity = (int)(value * FactorGroup.VelocityUser2Incs_trdPos);
            }
        }

        private uint profileAcceleration;

        public uint ProfileAcceleration
        {
            get { return profileAcceleration; }
            set
            {
                profileAcceleration = value;
                // Acceleration values use the _trdPos acceleration factors and are stored as uint
                // increments.
                positioningAcc = value * FactorGroup.AccelerationIncs2User_trdPos;
                positioningAcc = Math.Round(positioningAcc, 2);
                UpdateObjectDictionary("ProfileAcceleration", value);
                OnPropertyChanged("PositioningAcc");
            }
        }

        private double positioningAcc;

        public double PositioningAcc
        {
            get { return positioningAcc; }
            set
            {
                positioningAcc = value;
                // The uint cast truncates the fraction, and the ProfileAcceleration setter then
                // rewrites positioningAcc from the stored increments.
                ProfileAcceleration = (uint)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        private uint profileDeceleration;

        public uint ProfileDeceleration
        {
            get { return profileDeceleration; }
            set
            {
                profileDeceleration = value;
                // Same conversion as ProfileAcceleration: AccelerationIncs2User_trdPos, then
                // rounding to two decimals before PositioningDec is notified.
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
                ProfileDeceleration = (uint)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        private int homingPosition;

        public int HomingPosition
        {
            get { return homingPosition; }
            set
            {
                homingPosition = value;
                // Position-type values use the _itf position factors rather than the _trdPos
                // factors used for velocities and accelerations.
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
                // Truncates to whole increments through the int cast, then the HomingPosition
                // setter writes the dictionary and recomputes homePosConverted.
                HomingPosition = (int)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private int homingOffset;

        public int HomingOffset
        {
            get { return homingOffset; }
            set
            {
                homingOffset = value;
                // Same _itf position conversion as HomingPosition, written to the object
                // registered for HomingOffset.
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

        public int SwPositionLimitCW
        {
            get { return swPositionLimitCW; }
            set
            {
                swPositionLimitCW = value;
                // The clockwise software limit is converted with the _itf position factor and
                // rounded like the homing values.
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

        public int SwPositionLimitCCW
        {
            get { return swPositionLimitCCW; }
            set
            {
                swPositionLimitCCW = value;
                // The counter-clockwise limit uses the same conversion and notification pattern as
                // the clockwise one.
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

        private uint followingErrorWindow;

        public uint FollowingErrorWindow
        {
            get { return followingErrorWindow; }
            set
            {
                followingErrorWindow = value;
                // The window is held as unsigned increments and shown in user units through the
                // _itf position factor.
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
                // The uint cast truncates the fraction before the FollowingErrorWindow setter
                // writes the dictionary and refreshes the converted value.
                FollowingErrorWindow = (uint)(value * FactorGroup.PositionUser2Incs_itf);
            }
        }

        private ushort followingErrorTime;

        public ushort FollowingErrorTime
        {
            get { return followingErrorTime; }
            set
            {
                // Plain value with no unit conversion; unlike the paired properties, it notifies
                // under its own name.
                followingErrorTime = value;
                OnPropertyChanged("FollowingErrorTime");
                UpdateObjectDictionary("FollowingErrorTime", value);
            }
        }

        private uint jogAcceleration;
        public uint JogAcceleration
        {
            get { return jogAcceleration; }
            set
            {
                jogAcceleration = value;
                // Converted with the _trdPos acceleration factor, like the profile acceleration
                // and deceleration.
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
                JogAcceleration = (uint)(value * FactorGroup.AccelerationUser2Incs_trdPos);
            }
        }

        /// <summary>
        /// Records which acceleration object the constructor registered: true for JogAcceleration,
        /// false for MaxAcceleration. In this class it is set only in the constructor.
        /// </summary>
        private bool isJogAccelerationAvailable;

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
        /// Read from the axis on every access, so each conversion uses the factors the axis holds
        /// at that moment.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup
        {
            get { return Axis.FactorGroup; }
        }

        public ProfiDrivePositionModeViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "ProfiDrive Position Mode";

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Each call pairs a property name of this class with a dictionary object name;
            // UpdateObjectDictionary is later called with the same property name.
            AddProperty("JogVelocity1", "profiDriveJogVelocity1");
            AddProperty("JogVelocity2", "profiDriveJogVelocity2");
            AddProperty("ProfileVelocity", "targetVelocity");
            AddProperty("ProfileAcceleration", "profiDriveAcceleration");
            AddProperty("ProfileDeceleration", "profiDriveDeceleration");
            // HomingPosition maps to homeOffsetDS402, while HomingOffset maps to homeOffset.
            AddProperty("HomingPosition", "homeOffsetDS402");
            AddProperty("HomingOffset", "homeOffset");

            AddProperty("SwPositionLimitCW", "profiDriveSwPosLimitCW");
            AddProperty("SwPositionLimitCCW", "profiDriveSwPosLimitCCW");
            AddProperty("FollowingErrorWindow", "followingErrorWindow");
            AddProperty("FollowingErrorTime", "followingErrorTimeOut");
            // StandstillVelocity maps to low_speed_actual.
            AddProperty("StandstillVelocity", "low_speed_actual");

            // Only one of JogAcceleration and MaxAcceleration is registered, chosen by whether the
            // axis dictionary contains a profiDriveJogAcceleration object.
            if (axis.OD.findObject("profiDriveJogAcceleration") != null)
            {
                IsJogAccelerationAvailable = true;
                AddProperty("JogAcceleration", "profiDriveJogAcceleration");
            }
            else
            {
                AddProperty("MaxAcceleration", "maximumAcceleration");
                IsJogAccelerationAvailable = false;
            }
        }

        public override void RefreshContent()
        {
            // The base content is refreshed first, then the child view model if one is set.
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            // Same order as RefreshContent: base first, then the child if present.
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
