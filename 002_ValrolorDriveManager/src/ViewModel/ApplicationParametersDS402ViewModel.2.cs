/*
 * Holds a drive axis's application parameters as bindable properties: option codes, several window
 * and timeout pairs, software position limits, a home offset and two decelerations. Each writing
 * setter stores the value in its backing field, passes it to UpdateObjectDictionary under the same
 * name that the constructor registered with AddProperty, and raises change notifications. Each
 * window property treats uint.MaxValue as "check off" and keeps a bool flag in step with it.
 * Setting that flag writes a window value back through the window setter, so the flag and the
 * device value are updated on one path. The decelerations are kept both as a rounded double in
 * user units and as a raw uint, converted with the axis's current FactorGroup.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.UI.Terminal;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Backing fields are written directly only when a setter is keeping a derived value in step
    /// with another property. This avoids the notification and device write that the public setter
    /// would trigger.
    /// </summary>
    internal class ApplicationParametersDS402ViewModel: AbstractViewModel
    {
        #region Constructor
        /// <summary>
        /// Initialises an ApplicationParametersDS402ViewModel.
        /// </summary>
        /// <param name="axis">The <see cref="DriveAxis"/></param>
        public ApplicationParametersDS402ViewModel(DriveAxis axis)
            : base(axis)
        {
            // The first argument of each AddProperty is the exact string that the matching setter
            // later passes to UpdateObjectDictionary. Renaming a property therefore means changing
            // both strings, or its writes no longer match the registration.
            ViewModelName = UIStrings.viewNameApplicationParameters;
            AddProperty("DisableOperation", "disableOperationCode");
          AddProperty("ShutDown", "shutdownOptionCode");
          AddProperty("Halt", "haltOptionCode");
          AddProperty("FaultReaction", "faultReactionCode");
          // ProfileDec and QuickStopDec are registered, not their double counterparts. Only the
          // raw unsigned values are sent through UpdateObjectDictionary; the doubles are derived
          // from them.
          AddProperty("ProfileDec", "profileDeceleration");
          AddProperty("QuickStop", "quickStopOptionCode");
          AddProperty("FollowingErrorWindow", "followingErrorWindow");
          AddProperty("FollowingErrorTimeout", "followingErrorTimeOut");
          AddProperty("QuickStopDec", "quickStopDeceleration");
          AddProperty("TargetPositionReachedWindow", "positionWindow");
          AddProperty("TargetPositionReachedTimeout", "positionWindowTime");
          AddProperty("TargetVelocityReachedWindow", "velWindowManSpec");
          AddProperty("TargetVelocityReachedTimeout", "velWindowTimeManSpec");
          AddProperty("ZeroVelocityWindow", "velThresholdManSpec");
          AddProperty("ZeroVelocityTimeout", "velThresholdTimeManSpec");
          AddProperty("MinPositionLimit", "softwareMinPositionLimit");
          AddProperty("MaxPositionLimit", "softwareMaxPositionLimit");
          AddProperty("HomeOffset", "homeOffsetDS402");
        }
        #endregion

        #region Scaling Factors
        /// <summary>
        /// Read from dataService.Axis on every access rather than cached. Each conversion below
        /// uses whatever factors the axis holds at the moment the setter runs.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The option-code properties accept any enum value without checking it. The value goes
        /// straight to UpdateObjectDictionary and is then announced.
        /// </summary>
        private DisableOperationEnum disableOperation;
        public DisableOperationEnum DisableOperation
        {
            get
            {
                return disableOperation;
            }
            set
            {
                disableOperation = value;
                UpdateObjectDictionary("DisableOperation", value);
                OnPropertyChanged("DisableOperation");
            }
        }

        private ShutDownEnum shutDown;
        public ShutDownEnum ShutDown
        {
            get
            {
                return shutDown;
            }
            set
            {
                shutDown = value;
                UpdateObjectDictionary("ShutDown", value);
                OnPropertyChanged("ShutDown");
            }
        }

        private HaltEnum halt;
        public HaltEnum Halt
        {
            get
            {
                return halt;
            }
            set
            {
                halt = value;
                UpdateObjectDictionary("Halt", value);
                OnPropertyChanged("Halt");
            }
        }

        private FaultReactionAPEnum faultReaction;
        public FaultReactionAPEnum FaultReaction
        {
            get
            {
                return faultReaction;
            }
            set
            {
                faultReaction = value;
                UpdateObjectDictionary("FaultReaction", value);
                OnPropertyChanged("FaultReaction");
            }
        }

        private QuickStopEnum quickStop;
        public QuickStopEnum QuickStop
        {
            get
            {
                return quickStop;
            }
            set
            {
                quickStop = value;
                UpdateObjectDictionary("QuickStop", value);
                OnPropertyChanged("QuickStop");
            }
        }


        /// <summary>
        /// uint.MaxValue is the sentinel for "following check off". Any other value, including 0,
        /// counts as enabled.
        /// </summary>
        private uint followingErrorWindow;
        public uint FollowingErrorWindow
        {
            get
            {
                return followingErrorWindow;
            }
            set
            {
                followingErrorWindow = value;
                // The flag is derived here from the field and not from its own setter. Calling
                // FollowingControlEnabled would write FollowingErrorWindow again and recurse.
                if (followingErrorWindow == uint.MaxValue)
                {
                    followingControlEnabled = false;
                }
                else
                {
                    followingControlEnabled = true;
                }
                UpdateObjectDictionary("FollowingErrorWindow", value);
                OnPropertyChanged("FollowingErrorWindow");
                // Both notifications are raised because the flag field changed silently above.
                // Without the second one, a bound checkbox would keep showing its old state.
                OnPropertyChanged("FollowingControlEnabled");
            }
        }


        private ushort followingErrorTimeout;
        public ushort FollowingErrorTimeout
        {
            get
            {
                return followingErrorTimeout;
            }
            set
            {
                followingErrorTimeout = value;
                UpdateObjectDictionary("FollowingErrorTimeout", value);
                OnPropertyChanged("FollowingErrorTimeout");
            }
        }

        private bool followingControlEnabled;
        public bool FollowingControlEnabled
        {
            get
            {
                return followingControlEnabled;
            }
            set
            {
                followingControlEnabled = value;
                // The window is read through the property, not the field. Before this line runs,
                // the flag field has already been overwritten with the incoming value.
                if (followingControlEnabled && FollowingErrorWindow == uint.MaxValue)
                {
                    // Default window is 10.00 times the PositionDeg2Incs_itf factor, truncated by
                    // the cast. For example, a factor of 1000.5 gives 10005, and 10005.9 would
                    // also become 10005.
                    FollowingErrorWindow = (uint)(10.00 * FactorGroup.PositionDeg2Incs_itf);
                }
                else 
                {
                    // When control is turned off, uint.MaxValue goes through the window property.
                    // That setter sends the value to the device, sets the flag field back to false
                    // and raises both notifications.
                    FollowingErrorWindow = uint.MaxValue;
                }
                // This notification follows the one raised inside the window setter, so bindings
                // see the flag event twice.
                OnPropertyChanged("FollowingControlEnabled");
            }
        }



        /// <summary>
        /// Follows the same sentinel scheme as FollowingErrorWindow: uint.MaxValue means the check
        /// is off, and the flag field is re-derived on every set.
        /// </summary>
        private uint targetPositionReachedWindow;
        public uint TargetPositionReachedWindow
        {
            get
            {
                return targetPositionReachedWindow;
            }
            set
            {
                targetPositionReachedWindow = value;
                if (targetPositionReachedWindow == uint.MaxValue)
                {
                    targetPositionControlEnabled = false;
                }
                else
                {
                    targetPositionControlEnabled = true;
                }
                UpdateObjectDictionary("TargetPositionReachedWindow", value);
                OnPropertyChanged("TargetPositionReachedWindow");
                OnPropertyChanged("TargetPositionControlEnabled");
            }
        }

        private ushort targetPositionReachedTimeout;
        public ushort TargetPositionReachedTimeout
        {
            get
            {
                return targetPositionReachedTimeout;
            }
            set
            {
                targetPositionReachedTimeout = value;
                UpdateObjectDictionary("TargetPositionReachedTimeout", value);
                OnPropertyChanged("TargetPositionReachedTimeout");
            }
        }

        private bool targetPositionControlEnabled;
        public bool TargetPositionControlEnabled
        {
            get
            {
                return targetPositionControlEnabled;
            }
            set
            {
                targetPositionControlEnabled = value;
                if (targetPositionControlEnabled && TargetPositionReachedWindow == uint.MaxValue)
                {
                    // This default uses the same position scale as the following-error window,
                    // 10.00 times PositionDeg2Incs_itf.
                    TargetPositionReachedWindow = (uint)(10.00 * FactorGroup.PositionDeg2Incs_itf);
                }
                else {
                    TargetPositionReachedWindow = uint.MaxValue;
                }
                OnPropertyChanged("TargetPositionControlEnabled");
            }
        }



        /// <summary>
        /// Velocity windows use the same uint.MaxValue sentinel, but their defaults pass through
        /// two conversion factors.
        /// </summary>
        private uint targetVelocityReachedWindow;
        public uint TargetVelocityReachedWindow
        {
            get
            {
                return targetVelocityReachedWindow;
            }
            set
            {
                targetVelocityReachedWindow = value;
                if (targetVelocityReachedWindow == uint.MaxValue)
                {
                    targetVelocityControlEnabled = false;
                }
                else
                {
                    targetVelocityControlEnabled = true;
                }
                UpdateObjectDictionary("TargetVelocityReachedWindow", value);
                OnPropertyChanged("TargetVelocityReachedWindow");
                OnPropertyChanged("TargetVelocityControlEnabled");
            }
        }

        private ushort targetVelocityReachedTimeout;
        public ushort TargetVelocityReachedTimeout
        {
            get
            {
                return targetVelocityReachedTimeout;
            }
            set
            {
                targetVelocityReachedTimeout = value;
                UpdateObjectDictionary("TargetVelocityReachedTimeout", value);
                OnPropertyChanged("TargetVelocityReachedTimeout");
            }
        }

        private bool targetVelocityControlEnabled;
        public bool TargetVelocityControlEnabled
        {
            get
            {
                return targetVelocityControlEnabled;
            }
            set
            {
                targetVelocityControlEnabled = value;
                if (targetVelocityControlEnabled && TargetVelocityReachedWindow == uint.MaxValue)
                {
                    // The default is converted in two stages: 50.00 is scaled by
                    // VelocityRpm2User_trdVel, then by VelocityUser2Incs_trdVel, and truncated
                    // once at the end. For example, factors of 2 and 100 give 50 × 2 × 100 =
                    // 10000.
                    TargetVelocityReachedWindow = (uint)(50.00 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else
                {
                    TargetVelocityReachedWindow = uint.MaxValue;
                }
                OnPropertyChanged("TargetVelocityControlEnabled");
            }
        }


        /// <summary>
        /// Same sentinel pattern as the other windows.
        /// </summary>
        private uint zeroVelocityWindow;
        public uint ZeroVelocityWindow
        {
            get
            {
                return zeroVelocityWindow;
            }
            set
            {
                zeroVelocityWindow = value;
                if (zeroVelocityWindow == uint.MaxValue)
                {
                    zeroVelocityControlEnabled = false;
                }
                else
                {
                    zeroVelocityControlEnabled = true;
                }
                UpdateObjectDictionary("ZeroVelocityWindow", value);
                OnPropertyChanged("ZeroVelocityWindow");
                OnPropertyChanged("ZeroVelocityControlEnabled");
            }
        }

        private ushort zeroVelocityTimeout;
        public ushort ZeroVelocityTimeout
        {
            get
            {
                return zeroVelocityTimeout;
            }
            set
            {
                zeroVelocityTimeout = value;
                UpdateObjectDictionary("ZeroVelocityTimeout", value);
                OnPropertyChanged("ZeroVelocityTimeout");
            }
        }

        private bool zeroVelocityControlEnabled;
        public bool ZeroVelocityControlEnabled
        {
            get
            {
                return zeroVelocityControlEnabled;
            }
            set
            {
                zeroVelocityControlEnabled = value;
                if (zeroVelocityControlEnabled && ZeroVelocityWindow == uint.MaxValue)
                {
                    // Same two-factor conversion as the target-velocity default, but starting from
                    // 30.00. With factors of 2 and 100 this gives 6000.
                    ZeroVelocityWindow = (uint)(30.00 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else
                {
                    ZeroVelocityWindow = uint.MaxValue;
                }
                OnPropertyChanged("ZeroVelocityControlEnabled");
            }
        }

        /// <summary>
        /// Unlike the windows, the position limits use "both limits zero" as the off state. Either
        /// limit alone being nonzero turns the flag on.
        /// </summary>
        private int minPositionLimit;
        public int MinPositionLimit
        {
            get
            {
                return minPositionLimit;
            }
            set
            {
                minPositionLimit = value;
                // This reads the other limit's field as it stands now. Setting Min to 0 while Max
                // is still 5000 leaves the flag true until Max is also set to 0.
                if (minPositionLimit == 0 && maxPositionLimit == 0)
                {
                    positionLimitControlEnabled = false;
                }
                else
                {
                    positionLimitControlEnabled = true;
                }
                UpdateObjectDictionary("MinPositionLimit", value);
                OnPropertyChanged("MinPositionLimit");
                OnPropertyChanged("PositionLimitControlEnabled");
            }
        }

        private int maxPositionLimit;
        public int MaxPositionLimit
        {
            get
            {
                return maxPositionLimit;
            }
            set
            {
                maxPositionLimit = value;
                // Mirror of the MinPositionLimit check. Whichever limit is written last decides
                // the final flag value.
                if (maxPositionLimit == 0 && minPositionLimit == 0)
                {
                    positionLimitControlEnabled = false;
                }
                else
                {
                    positionLimitControlEnabled = true;
                }
                UpdateObjectDictionary("MaxPositionLimit", value);
                OnPropertyChanged("MaxPositionLimit");
                OnPropertyChanged("PositionLimitControlEnabled");
            }
        }

        private bool positionLimitControlEnabled;
        public bool PositionLimitControlEnabled
        {
            get
            {
                return positionLimitControlEnabled;
            }
            set
            {
                positionLimitControlEnabled = value;
                if (positionLimitControlEnabled)
                {
                    if (MinPositionLimit == 0)
                    {
                        // The enable defaults are symmetric, at minus and plus 20971520. They are
                        // written through the limit properties, so both reach the device and the
                        // flag is re-derived after each one.
                        MinPositionLimit = -20971520;
                    }
                    else
                    {
                        MinPositionLimit = 0;
                    }
                    if (MaxPositionLimit == 0)
                    {
                        MaxPositionLimit = 20971520;
                    }
                    else
                    {
                        MaxPositionLimit = 0;
                    }
                }
                else
                {
                    // Order matters for the flag. After Min is zeroed, the flag still reflects the
                    // old Max. Only once Max is also zeroed does it end up false.
                    MinPositionLimit = 0;
                    MaxPositionLimit = 0;
                }
                OnPropertyChanged("PositionLimitControlEnabled");
            }
        }
        
        /// <summary>
        /// Home offset is passed through as a signed raw value, with no unit conversion and no
        /// derived flag.
        /// </summary>
        private int homeOffset;
        public int HomeOffset
        {
            get
            {
                return homeOffset;
            }
            set
            {
                homeOffset = value;
                UpdateObjectDictionary("HomeOffset", value);
                OnPropertyChanged("HomeOffset");
            }
        }

        /// <summary>
        /// This is the user-unit view of ProfileDec. Writing it only converts the value and
        /// delegates. Storage to the device and notification happen in the ProfileDec setter.
        /// </summary>
        private double profileDeceleration;
        public double ProfileDeceleration
        {
            get
            {
                return profileDeceleration;
            }
            set
            {
                profileDeceleration = value;
                // The cast truncates toward zero. For example, 1.239 × 1000 gives 1239, but 0.0009
                // × 1000 = 0.9 becomes 0. The ProfileDec setter then recomputes
                // profileDeceleration from that integer, replacing the value just stored.
                ProfileDec = (uint) (value*FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        /// <summary>
        /// This is the raw value sent to the device. Setting it directly, for example when loading
        /// from the drive, also refreshes the user-unit double shown in the UI.
        /// </summary>
        private uint profileDec;
        public uint ProfileDec
        {
            get
            {
                return profileDec;
            }
            set
            {
                profileDec = value;
                // The conversion back uses AccelerationIncs2User_trdVel, not the inverse of the
                // factor used on the way in. A round trip therefore returns whatever these two
                // factors and the rounding give.
                profileDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                // Rounds to two decimals for display. For example, 123 × 0.001234 = 0.151782 is
                // shown as 0.15.
                profileDeceleration = Math.Round(profileDeceleration, 2);
                UpdateObjectDictionary("ProfileDec", value);
                // Only the double's name is announced here, since that is the value the UI shows
                // for this pair.
                OnPropertyChanged("ProfileDeceleration");
            }
        }

        /// <summary>
        /// This is the user-unit view of QuickStopDec and behaves like ProfileDeceleration. The
        /// stored value ends up as the rounded reconversion of the truncated integer.
        /// </summary>
        private double quickStopDeceleration;
        public double QuickStopDeceleration
        {
            get
            {
                return quickStopDeceleration;
            }
            set
            {
                quickStopDeceleration = value;
                // Uses the same acceleration factor as ProfileDeceleration, so both decelerations
                // scale alike when the axis factors change.
                QuickStopDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        private uint quickStopDec;
        public uint QuickStopDec
        {
            get
            {
                return quickStopDec;
            }
            set
            {
                quickStopDec = value;
                // Recomputed from the integer and then rounded to two places. A typed 0.156 can
                // come back displayed as 0.15 or 0.16, depending on truncation and the factors.
                quickStopDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                quickStopDeceleration = Math.Round(quickStopDeceleration, 2);
                UpdateObjectDictionary("QuickStopDec", value);
                OnPropertyChanged("QuickStopDeceleration");
            }
        }


#endregion
    }
}
