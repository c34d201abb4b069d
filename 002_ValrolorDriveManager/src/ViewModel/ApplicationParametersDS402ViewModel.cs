/*
 * Edits one drive axis's stop and fault reaction codes, motion-check windows and timeouts,
 * software position limits, home offset and decelerations, and writes every change to the drive's
 * parameter dictionary. The constructor pairs each property name with a parameter name through
 * AddProperty, and each setter passes that same property name to UpdateObjectDictionary before
 * raising PropertyChanged. The windows use UInt32.MaxValue, and the position limits use both-zero,
 * to mean a check is off. Each of these has a bool that the value setter recomputes, and the
 * bool's setter writes a default or the sentinel back through the value setter. Decelerations keep
 * a user-unit double and an increment uint in step through the FactorGroup factors.
 */
using Valrolor.DriveManager.Resources;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Class That is used to handle the Application parameters UI, 
    /// its update related events are present here.
    /// </summary>
    internal class ApplicationParametersDS402ViewModel : AbstractViewModel
    {
        #region Private Variables
        /// <summary>
        ///  Causes the drive to use the quickstop option code (603Fh = code).  
        /// </summary>
        private DisableOperationEnum disableOperation;

        /// <summary>  
        /// Value/Units both 605B - Shutdown option code
        /// </summary>
        private ShutDownEnum shutDown;

        /// <summary>
        /// Value/Units both 605D - Halt Option Code
        /// </summary>
        private HaltEnum halt;

        /// <summary>
        /// Value/Units both 605Eh - Fault reaction option code
        /// </summary>
        private FaultReactionAPEnum faultReaction;

        /// <summary>
        /// Value/Units both 605A - Quick stop option code
        /// </summary>
        private QuickStopEnum quickStop;

        /// <summary>
        /// Value/Units SU Incs, both 6065h Following Error Window
        /// </summary>
        private uint followingErrorWindow;

        /// <summary>
        /// Value/Units ms, both 3429h Following Error Timeout
        /// </summary>
        private ushort followingErrorTimeout;

        /// <summary>
        /// followingError Control 
        /// </summary>
        private bool followingControlEnabled;

        /// <summary>
        /// Value/Units SU Incs, both 6067h Target position reached window
        /// </summary>
        private uint targetPositionReachedWindow;

        /// <summary>
        /// Value/Units ms, both 6068h Target Position Reached Timeout
        /// </summary>
        private ushort targetPositionReachedTimeout;

        /// <summary>
        /// Target Position Reached Control 
        /// </summary>
        private bool targetPositionControlEnabled;

        /// <summary>
        /// Value/Units SU Incs/s , both  58D7h manufacturer specified target velocity reached window
        /// </summary>
        private uint targetVelocityReachedWindow;

        /// <summary>
        /// Value/Units  ms both 58D8h manufacturer specified target velocity reached window timeout
        /// </summary>
        private ushort targetVelocityReachedTimeout;

        /// <summary>
        /// Target Velocity Reached Control 
        /// </summary>
        private bool targetVelocityControlEnabled;

        /// <summary>
        /// Profile Decelrartion 
        /// </summary>
        private double profileDeceleration;

        /// <summary>
        /// QuickStop Decelration 
        /// </summary>
        private double quickStopDeceleration;

        /// <summary>
        /// SU Incs/s, both Profile Decelration Value 
        /// </summary>
        private uint profileDec;

        /// <summary>
        ///SU Incs/s, both  Quick Stop Decelration Value 
        /// </summary>
        private uint quickStopDec;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationParametersDS402ViewModel(Model.DriveAxis axis) : base(axis)
        {
            // The display name is taken from the UIStrings resource class.
            ViewModelName = UIStrings.viewNameApplicationParameters;

            // The first strings are the same names the setters below pass to
            // UpdateObjectDictionary. The Enabled flags and the double decelerations are not
            // registered; they reach the drive only through the window, limit and Dec properties
            // they assign.
            AddProperty("DisableOperation", "disableOperationCode");
            AddProperty("ShutDown", "shutdownOptionCode");
            AddProperty("Halt", "haltOptionCode");
            AddProperty("FaultReaction", "faultReactionCode");
            // The deceleration is registered under its increment form, ProfileDec, so the
            // dictionary receives increments and not the user-unit double.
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

        #region Properties

        /// <summary>
        /// conversion factors group for the ds402 params.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup { get { return dataService.Axis.FactorGroup; } }

        /// <summary>
        /// Causes the drive to use the quickstop option code (603Fh = code). 
        /// </summary>
        public DisableOperationEnum DisableOperation
        {
            get { return disableOperation; }
            set
            {
                // There is no equality check, so assigning the current value still writes it to
                // the dictionary and raises PropertyChanged; every setter in this class behaves
                // the same way.
                disableOperation = value;
                UpdateObjectDictionary("DisableOperation", value);
                OnPropertyChanged("DisableOperation");
            }
        }

        /// <summary>
        /// Value/Units both 605B - Shutdown option code
        /// </summary>
        public ShutDownEnum ShutDown
        {
            get { return shutDown; }
            set
            {
                shutDown = value;
                UpdateObjectDictionary("ShutDown", value);
                OnPropertyChanged("ShutDown");
            }
        }

        /// <summary>
        /// Value/Units both 605D - Halt Option Code
        /// </summary>
        public HaltEnum Halt
        {
            get { return halt; }
            set
            {
                halt = value;
                UpdateObjectDictionary("Halt", value);
                OnPropertyChanged("Halt");
            }
        }

        /// <summary>
        /// Value/Units both 605Eh - Fault reaction option code
        /// </summary>
        public FaultReactionAPEnum FaultReaction
        {
            get { return faultReaction; }
            set
            {
                faultReaction = value;
                UpdateObjectDictionary("FaultReaction", value);
                OnPropertyChanged("FaultReaction");
            }
        }

        /// <summary>
        /// Value/Units both 605A - Quick stop option code
        /// </summary>
        public QuickStopEnum QuickStop
        {
            get { return quickStop; }
            set
            {
                quickStop = value;
                UpdateObjectDictionary("QuickStop", value);
                OnPropertyChanged("QuickStop");
            }
        }

        /// <summary>
        /// Value/Units SU Incs, both 6065h Following Error Window
        /// </summary>
        public uint FollowingErrorWindow
        {
            get { return followingErrorWindow; }
            set
            {
                // The window doubles as the on/off state. UInt32.MaxValue clears the flag, and any
                // other value, including 0, sets it, so the flag always follows the last window
                // written.
                followingErrorWindow = value;
                //followingErrorWindow 0xFFFFFFFF - tell if controls are enabled
                if (followingErrorWindow == UInt32.MaxValue)
                {
                    followingControlEnabled = false;
                }
                else
                {
                    followingControlEnabled = true;
                }
                UpdateObjectDictionary("FollowingErrorWindow", value);
                OnPropertyChanged("FollowingErrorWindow");
                // Both names are notified because one assignment changes the window and the
                // derived flag together.
                OnPropertyChanged("FollowingControlEnabled");
            }
        }

        /// <summary>
        /// Value/Units ms, both 3429h Following Error Timeout
        /// </summary>
        public UInt16 FollowingErrorTimeout
        {
            get { return followingErrorTimeout; }
            set
            {
                // The timeout has no sentinel and does not affect the enabled flag; being a
                // ushort, it is limited to 0..65535 ms.
                followingErrorTimeout = value;
                UpdateObjectDictionary("FollowingErrorTimeout", value);
                OnPropertyChanged("FollowingErrorTimeout");

            }
        }
        /// <summary>
        /// followingError Control 
        /// </summary>
        public bool FollowingControlEnabled
        {
            get { return followingControlEnabled; }
            set
            {
                // The field is stored first, but the window assignment below runs the window
                // setter, which recomputes this field from the new window. The final flag is
                // therefore decided by the window.
                followingControlEnabled = value;
                if (followingControlEnabled && FollowingErrorWindow == UInt32.MaxValue)
                {
                    // Enabling while the window holds the sentinel seeds a 10-degree default. For
                    // example, with PositionDeg2Incs_itf at 1000 the window becomes 10000
                    // increments, and the cast drops any fraction.
                    FollowingErrorWindow = (uint)(10.0 * FactorGroup.PositionDeg2Incs_itf);
                }
                else if (!followingControlEnabled)
                {
                    // Disabling writes the sentinel, which the window setter sends to the drive
                    // and turns into a false flag.
                    FollowingErrorWindow = uint.MaxValue;
                }
                // PropertyChanged for the flag is raised here a second time, after the window
                // setter has already raised it.
                OnPropertyChanged("FollowingControlEnabled");
            }
        }

        /// <summary>
        /// Value/Units  SU Incs, both 6067h Target position reached window
        /// </summary>
        public uint TargetPositionReachedWindow
        {
            get { return targetPositionReachedWindow; }
            set
            {
                // Same sentinel rule as the following-error window: UInt32.MaxValue turns the
                // position-reached check off, and any other value turns it on.
                targetPositionReachedWindow = value;
                //0xFFFFFFFF - tell if controls are enabled
                if (targetPositionReachedWindow == UInt32.MaxValue)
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

        /// <summary>
        /// Value/Units ms, both 6068h Target Position Reached Timeout
        /// </summary>
        public UInt16 TargetPositionReachedTimeout
        {
            get { return targetPositionReachedTimeout; }
            set
            {
                // This is a plain value with no sentinel, and it leaves the enabled flag
                // untouched.
                targetPositionReachedTimeout = value;
                UpdateObjectDictionary("TargetPositionReachedTimeout", value);
                OnPropertyChanged("TargetPositionReachedTimeout");
            }
        }
        /// <summary>
        /// Target Position Reached Control 
        /// </summary>
        public bool TargetPositionControlEnabled
        {
            get { return targetPositionControlEnabled; }
            set
            {
                targetPositionControlEnabled = value;
                // The window setter runs from either branch and overwrites
                // targetPositionControlEnabled from the value it receives.
                if (targetPositionControlEnabled && TargetPositionReachedWindow == UInt32.MaxValue)
                {
                    // The default is 10 degrees converted to increments, the same seed the
                    // following-error window uses.
                    TargetPositionReachedWindow = (uint)(10.0 * FactorGroup.PositionDeg2Incs_itf);
                }
                else
                {
                    TargetPositionReachedWindow = uint.MaxValue;
                }
                OnPropertyChanged("TargetPositionControlEnabled");
            }
        }

        /// <summary>
        /// Value/Units SU, Incs, both 58D7h manufacturer specified target velocity reached window
        /// </summary>
        public uint TargetVelocityReachedWindow
        {
            get { return targetVelocityReachedWindow; }
            set
            {
                // The sentinel rule again; the window is a velocity in increments per second, not
                // a position.
                targetVelocityReachedWindow = value;
                //0xFFFFFFFF - tell if controls are enabled
                if (targetVelocityReachedWindow == UInt32.MaxValue)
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

        /// <summary>
        /// Value/Units ms, both 58D8h manufacturer specified target velocity reached window timeout
        /// </summary>
        public UInt16 TargetVelocityReachedTimeout
        {
            get { return targetVelocityReachedTimeout; }
            set
            {
                // This is a plain ushort millisecond value with no sentinel.
                targetVelocityReachedTimeout = value;
                UpdateObjectDictionary("TargetVelocityReachedTimeout", value);
                OnPropertyChanged("TargetVelocityReachedTimeout");
            }
        }
        /// <summary>
        /// Target Velocity Reached Control 
        /// </summary>
        public bool TargetVelocityControlEnabled
        {
            get { return targetVelocityControlEnabled; }
            set
            {
                targetVelocityControlEnabled = value;
                // As in the other Enabled setters, the window setter called below decides the
                // stored flag.
                if (targetVelocityControlEnabled && TargetVelocityReachedWindow == UInt32.MaxValue)
                {
                    // The default is 50 rpm, converted first to user units and then to increments
                    // per second. For example, factors of 1.0 and 100 give 5000, and the uint cast
                    // truncates any fraction.
                    TargetVelocityReachedWindow = (uint)(50.0 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else
                {
                    // Writing the sentinel turns the check off on the drive and clears the flag
                    // through the window setter.
                    TargetVelocityReachedWindow = uint.MaxValue;
                }
                OnPropertyChanged("TargetVelocityControlEnabled");
            }
        }

        /// <summary>
        /// This is the backing field for ZeroVelocityWindow; UInt32.MaxValue marks zero-velocity
        /// detection as off.
        /// </summary>
        private uint zeroVelocityWindow;
        /// <summary>
        /// Value/Units SU Incs/s , both 3431h Zero Threshold Speed
        /// </summary>
        public uint ZeroVelocityWindow
        {
            get { return zeroVelocityWindow; }
            set
            {
                // UInt32.MaxValue clears zeroVelocityControlEnabled, and any other value sets it;
                // both properties are notified.
                zeroVelocityWindow = value;
                //0xFFFFFFFF - tell if controls are enabled
                if (zeroVelocityWindow == UInt32.MaxValue)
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

        /// <summary>
        /// This is the backing field for the zero-velocity timeout in ms; it has no sentinel.
        /// </summary>
        private UInt16 zeroVelocityTimeout;
        /// <summary>
        /// Value/Units ms, both 3432h Zero Threshold Timeout
        /// </summary>
        public UInt16 ZeroVelocityTimeout
        {
            get { return zeroVelocityTimeout; }
            set
            {
                zeroVelocityTimeout = value;
                UpdateObjectDictionary("ZeroVelocityTimeout", value);
                OnPropertyChanged("ZeroVelocityTimeout");
            }
        }
        /// <summary>
        /// Zero Velocity Control 
        /// </summary>
        private bool zeroVelocityControlEnabled;
        /// <summary>
        /// Holds the zero-velocity check on/off state. Its setter seeds a default or writes the
        /// sentinel through ZeroVelocityWindow, which then recomputes the flag.
        /// </summary>
        public bool ZeroVelocityControlEnabled
        {
            get { return zeroVelocityControlEnabled; }
            set
            {
                zeroVelocityControlEnabled = value;
                if (zeroVelocityControlEnabled && ZeroVelocityWindow == UInt32.MaxValue)
                {
                    // The default is 30 rpm, converted through the same two velocity factors as
                    // the target-velocity default.
                    ZeroVelocityWindow = (uint)(30.0 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else
                {
                    ZeroVelocityWindow = UInt32.MaxValue;
                }
                OnPropertyChanged("ZeroVelocityControlEnabled");
            }
        }

        /// <summary>
        /// The field starts at 0, as does maxPositionLimit, which the setters read as limits off;
        /// this matches positionLimitControlEnabled starting false.
        /// </summary>
        private Int32 minPositionLimit;
        /// <summary>
        /// Value/Units SU Incs, both 607D-01 Software position limit
        /// </summary>
        public Int32 MinPositionLimit
        {
            get { return minPositionLimit; }
            set
            {
                // The check is off only when both limits are 0. A single zero limit with the other
                // set, for example min 0 and max 5000, still counts as on.
                minPositionLimit = value;
                //0,0 - tell if controls are enabled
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

        /// <summary>
        /// Value/Units SU Incs, both 607D-02 Software position limit
        /// </summary>
        private Int32 maxPositionLimit;
        /// <summary>
        /// Mirrors MinPositionLimit: this value is stored first, then the flag is recomputed from
        /// both limits.
        /// </summary>
        public Int32 MaxPositionLimit
        {
            get { return maxPositionLimit; }
            set
            {
                // The flag is derived from the newly stored maximum and the current minimum.
                maxPositionLimit = value;

                //0,0 - tell if controls are enabled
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

        /// <summary>
        /// position limit Control 
        /// </summary>
        private bool positionLimitControlEnabled;
        /// <summary>
        /// Holds the software-limit on/off state. It drives both limits through their setters, and
        /// each of those setters recomputes this field.
        /// </summary>
        public bool PositionLimitControlEnabled
        {
            get { return positionLimitControlEnabled; }
            set
            {
                positionLimitControlEnabled = value;
                // Each limit is assigned through its property, so each write recomputes the flag
                // and goes to the dictionary on its own.
                if (positionLimitControlEnabled)
                {
                    if (MinPositionLimit == 0)
                    {
                        // A zero minimum is seeded with -20971520 increments. Starting from 0 and
                        // 0, the minimum's setter already sets the flag true, because the minimum
                        // is now nonzero.
                        MinPositionLimit = -20971520;
                    }
                    else
                    {
                        MinPositionLimit = minPositionLimit;
                    }
                    if (MaxPositionLimit == 0)
                    {
                        // A zero maximum is seeded with 20971520 increments, giving a range
                        // symmetric about zero.
                        MaxPositionLimit = 20971520;
                    }
                    else
                    {
                        MaxPositionLimit = maxPositionLimit;
                    }
                }
                else
                {
                    // The minimum is zeroed first, and its setter still sees the old maximum, so
                    // it leaves the flag true. Only the next write, with both limits at 0, clears
                    // the flag, and the drive receives two separate updates.
                    MinPositionLimit = 0;
                    MaxPositionLimit = 0;
                }
                // The flag is notified again after both limit setters have notified it.
                OnPropertyChanged("PositionLimitControlEnabled");
            }
        }

        /// <summary>
        /// Value/Units SU Incs, both 437Ch Home offset
        /// </summary>
        private Int32 homeOffset;
        /// <summary>
        /// The home offset is a signed increment value with no sentinel and no related flag.
        /// </summary>
        public Int32 HomeOffset
        {
            get { return homeOffset; }
            set
            {
                // It is stored, written and notified like the option codes, with no range check.
                homeOffset = value;
                UpdateObjectDictionary("HomeOffset", value);
                OnPropertyChanged("HomeOffset");
            }
        }

        /// <summary>
        /// Profile deceleration values
        /// </summary>
        public double ProfileDeceleration
        {
            get { return profileDeceleration; }
            set
            {
                // The typed value is held only briefly: the ProfileDec assignment below overwrites
                // it with the round-tripped value.
                profileDeceleration = value;
                // The uint cast truncates. For example, 12.345 user units with
                // AccelerationUser2Incs_trdVel at 100 gives 1234.5, which becomes 1234 increments.
                profileDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
                // Assigning through the property rather than the field is what writes the value to
                // the dictionary and notifies the UI.
                ProfileDec = profileDec;
            }
        }
        /// <summary>
        /// profile deceleration's Internal units
        /// </summary>
        public uint ProfileDec
        {
            get { return profileDec; }
            set
            {
                profileDec = value;
                // The increments are converted back to user units. Continuing the example, 1234
                // increments at 0.01 gives 12.34.
                profileDeceleration = (value * FactorGroup.AccelerationIncs2User_trdVel);
                // Rounding to two decimals makes the bound text show the value derived from the
                // increments written, not the digits typed.
                profileDeceleration = Math.Round(profileDeceleration, 2);
                UpdateObjectDictionary("ProfileDec", value);
                // Only ProfileDeceleration is notified, so a binding to ProfileDec itself receives
                // no change notice.
                OnPropertyChanged("ProfileDeceleration");
            }
        }

        /// <summary>
        /// quick stop deceleration values
        /// </summary>
        public double QuickStopDeceleration
        {
            get { return quickStopDeceleration; }
            set
            {
                // Same round trip as ProfileDeceleration: this field is overwritten by the
                // QuickStopDec setter below.
                quickStopDeceleration = value;
                // The value is converted to increments with the same acceleration factor, and the
                // uint cast truncates any fraction.
                quickStopDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
                // The property assignment performs the dictionary write and the notification.
                QuickStopDec = quickStopDec;
            }
        }
        /// <summary>
        /// quick stop deceleration's internal units.
        /// </summary>
        public uint QuickStopDec
        {
            get { return quickStopDec; }
            set
            {
                quickStopDec = value;
                // The increments are converted back to user units and rounded to two decimals,
                // keeping the double consistent with the value sent.
                quickStopDeceleration = (value * FactorGroup.AccelerationIncs2User_trdVel);
                quickStopDeceleration = Math.Round(quickStopDeceleration, 2);
                UpdateObjectDictionary("QuickStopDec", value);
                // Only the user-unit property is notified, as in ProfileDec.
                OnPropertyChanged("QuickStopDeceleration");
            }
        }

        #endregion
    }
}
