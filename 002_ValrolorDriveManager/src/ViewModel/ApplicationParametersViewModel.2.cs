/*
 * Holds one drive axis's stop, halt, fault-reaction, parking, tracking-error and not-safe-position
 * settings so that a screen can bind to them. The constructor pairs each property name with a
 * drive object name through AddProperty. Optional groups are registered only when
 * axis.OD.findObject finds their object, and that availability is recorded in flags the view can
 * read. Each setter stores the value, passes it to UpdateObjectDictionary under its own property
 * name, and raises change notifications. Physical quantities are kept twice, as a double in user
 * units and a uint in pulses, and setting either one recomputes the other through FactorGroup.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System;
using System.Windows.Input;
using System.Windows.Forms;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View Model class for 'Application Parameters' screen
    /// </summary>
    internal class ApplicationParametersViewModel : AbstractViewModel
    {
        /// <summary>
        /// Boolean variable to indicate if parking is available
        /// </summary>
        private bool isParkingCapable;

        /// <summary>
        /// Boolean variable to indicate if following error is available
        /// </summary>
        private bool isTrackingErrorAvailable;

        /// <summary>
        /// Boolean variable to indicate if velocity tracking error threshold is available
        /// </summary>
        private bool isTrackingErrorThresholdAvailable;

        /// <summary>
        /// Variable to hold the value of park position
        /// </summary>
        private string strParkingPosition;

        /// <summary>
        /// Variable to hold the value of park position
        /// </summary>
        private int parkingPosition;

        /// <summary>
        /// Variable to hold the requirement of edit button command
        /// </summary>
        private ICommand editingCommand;

        /// <summary>
        /// Variable to hold the requirement of ok button command
        /// </summary>
        private ICommand okCommand;

        /// <summary>
        /// Variable to hold the editing mode
        /// </summary>
        private bool isEditingMode;

        /// <summary>
        /// Variable to hold the value of parking profile velocity in rev/sec
        /// </summary>
        private double _parkingProfileVelocity;

        /// <summary>
        /// Variable to hold the value of parking profile velocity in pulses
        /// </summary>
        private uint parkingProfileVelocity;

        /// <summary>
        /// Variable to hold the value of parking profile acceleration in rev/sec^2
        /// </summary>
        private double _parkingProfileAcceleration;

        /// <summary>
        /// Variable to hold the value of parking profile acceleration in pulses
        /// </summary>
        private uint parkingProfileAcceleration;

        /// <summary>
        /// Variable to hold the value of Disable Operation
        /// </summary>
        private DisableOperationEnum disableOperation;

        /// <summary>
        /// Variable to hold the value of Shutdown Option
        /// </summary>
        private ShutDownEnum shutDown;

        /// <summary>
        /// Variable to hold the value of Halt Option
        /// </summary>
        private HaltEnum halt;

        /// <summary>
        /// Variable to hold the value of Fault Reaction
        /// </summary>
        private FaultReactionAPEnum faultReaction;

        /// <summary>
        /// Variable to hold the value of Quick stop Option
        /// </summary>
        private QuickStopEnum quickStop;

        /// <summary>
        /// Variable to hold the value of Following Error 
        /// </summary>
        private uint followingErrorWindow;

        /// <summary>
        /// Variable to hold the value of velocity tracking error window
        /// </summary>
        private uint velocityTrackingErrorWindow;

        /// <summary>
        /// Variable to hold the value of Following error timeout
        /// </summary>
        private ushort followingErrorTimeout;

        /// <summary>
        /// Variable to hold the value of velocity tracking error timeout
        /// </summary>
        private ushort velocityTrackingErrorTimeout;

        /// <summary>
        /// Variable to hold the value of velocity tracking error threshold in rev/sec
        /// </summary>
        private double velocityTrackingErrorThreshold;

        /// <summary>
        /// Variable to hold the value of velocity tracking error threshold in pulses
        /// </summary>
        private uint velocityThreshold;

        /// <summary>
        /// Variable to hold the value of Profile Deceleration in rev/sec^2
        /// </summary>
        private double profileDeceleration;

        /// <summary>
        /// Variable to hold the value of Profile Deceleration in pulses
        /// </summary>
        private uint profileDec;

        /// <summary>
        /// Variable to hold the value of Quick Stop Deceleration in rev/sec^2
        /// </summary>
        private double quickStopDeceleration;

        /// <summary>
        /// Variable to hold the value of Quick Stop Deceleration in pulses
        /// </summary>
        private uint quickStopDec;

        /// <summary>
        /// Variable to hold the boolean value to enable/disable following error controls
        /// </summary>
        private bool followingControlEnabled;

        /// <summary>
        /// Variable to hold the boolean value to enable/disable velocity tracking error controls
        /// </summary>
        private bool velocityTrackingControlEnabled;

        /// <summary>
        /// Variable to hold the value of Not Safe Position Fault 
        /// </summary>
        private NotSafePositionFaultEnum notSafePositionFault;

        /// <summary>
        /// Variable to hold the value of fault position threshold
        /// </summary>
        private int faultPositionThreshold;

        /// <summary>
        /// Variable to hold the enable status of fault position threshold
        /// </summary>
        private bool notSafePositionEnabled;

        /// <summary>
        /// Variable to hold availability of safe position fault
        /// </summary>
        private bool isSafePositionFaultAvailable;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis"></param>
        public ApplicationParametersViewModel(DriveAxis axis)
            : base(axis)
        {
            /// Setting Tab Header
            this.ViewModelName = UIStrings.viewNameApplicationParameters;

            /// Adding properties to Refresh all/selective
            this.AddProperty("DisableOperation", "disableOperationCode");
            // These stop, fault and deceleration pairs are registered unconditionally, so every
            // axis is assumed to expose their objects; only the groups below are checked first.
            this.AddProperty("ShutDown", "shutdownOptionCode");
            this.AddProperty("Halt", "haltOptionCode");
            this.AddProperty("FaultReaction", "faultReactionCode");
            this.AddProperty("ProfileDec", "profileDeceleration");
            this.AddProperty("QuickStop", "quickStopOptionCode");
            this.AddProperty("FollowingErrorWindow", "followingErrorWindow");
            this.AddProperty("FollowingErrorTimeout", "followingErrorTimeOut");
            this.AddProperty("QuickStopDec", "quickStopDeceleration");
            // The velocity window and timeout are registered together only when
            // speedTrackingErrorWindow exists. Otherwise isTrackingErrorAvailable stays false and
            // neither property is paired with a drive object.
            if (axis.OD.findObject("speedTrackingErrorWindow") != null)
            {
                this.AddProperty("VelocityTrackingErrorWindow", "speedTrackingErrorWindow");
                this.AddProperty("VelocityTrackingErrorTimeout", "speedTrackingErrorTimeOut");
                isTrackingErrorAvailable = true;
            }
            // The threshold is checked on its own, so an axis can have the velocity window group
            // without the threshold, or the reverse.
            if (axis.OD.findObject("speedTrackingMinimumThreshold") != null)
            {
                this.AddProperty("VelocityThreshold", "speedTrackingMinimumThreshold");
                isTrackingErrorThresholdAvailable = true;
            }
            // The flag is set through the property, which raises a notification. The three parking
            // properties are registered only together.
            if (axis.OD.findObject("parkingPosition") != null)
            {
                IsParkingCapable = true;
                this.AddProperty("ParkingPosition", "parkingPosition");
                this.AddProperty("ParkingProfileVelocity", "parkingProfileVelocity");
                this.AddProperty("ParkingProfileAcceleration", "parkingProfileAcceleration");
            }
            // Both branches go through the property setter, so the view is notified whether or not
            // the fault-position objects exist.
            if (axis.OD.findObject("faultPositionEnable") != null)
            {
                this.AddProperty("NotSafePositionFault", "faultPositionEnable");
                this.AddProperty("FaultPositionThreshold", "faultPositionThreshold");
                IsSafePositionFaultAvailable = true;
            }
            else
                IsSafePositionFaultAvailable = false;
        }

        #region Variables and properties to pass the values

        /// <summary>
        /// Property which indicates if parking is available
        /// </summary>
        public bool IsParkingCapable
        {
            set
            {
                // This is written only in the constructor of this class, and only ever to true.
                isParkingCapable = value;
                OnPropertyChanged("IsParkingCapable");
            }
            get { return isParkingCapable; }
        }

        /// <summary>
        /// Property which indicates if following error is available
        /// </summary>
        public bool IsTrackingErrorAvailable
        {
            // There is no setter and no change notification, because the field is only written in
            // the constructor.
            get
            {
                // value set in contructor                
                return isTrackingErrorAvailable;
            }
        }

        /// <summary>
        /// Property which indicates if velocity tracking error threshold is available
        /// </summary>
        public bool IsTrackingErrorThresholdAvailable
        {
            get
            {
                // value set in contructor
                return isTrackingErrorThresholdAvailable;
            }
        }

        /// <summary>
        /// Property which set the value for Parking Position to interface
        /// </summary>
        public string StrParkingPosition
        {
            set
            {
                // ParkingPosition overwrites this text on every change, so text assigned here
                // directly lasts only until the next position update.
                strParkingPosition = value;
                OnPropertyChanged("StrParkingPosition");
            }
            get { return strParkingPosition; }
        }


        /// <summary>
        /// Property which set the value for Parking Position to interface
        /// </summary>
        public int ParkingPosition
        {
            set
            {
                parkingPosition = value;
                // -1 is shown as a word instead of a number. For example, 250 shows "250", and -1
                // shows "None" under an "en" UI culture.
                if (parkingPosition == -1)
                {
                    // Only a UI culture whose name compares equal to exactly "en" gets the English
                    // word. A regional name such as "en-US" compares unequal and gets the other
                    // text.
                    if (string.Compare(System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), "en") == 0)
                    {
                        StrParkingPosition = "None";
                    }
                    else
                    {
                        StrParkingPosition = "Nessuna";
                    }
                }
                else
                {
                    StrParkingPosition = Convert.ToString(parkingPosition);
                }
                // The raw integer, including -1, is what goes to UpdateObjectDictionary; the text
                // is for display only.
                UpdateObjectDictionary("ParkingPosition", value);
                OnPropertyChanged("ParkingPosition");
            }
            get
            {
                return parkingPosition;
            }
        }

        /// <summary>
        /// Variable for menubar command function for the 'Edit' menu bar
        /// </summary>
        public ICommand EditingCommand
        {
            get
            {
                // The command is created on first access and then reused, so every binding gets
                // the same instance.
                if (editingCommand == null)
                {
                    editingCommand = new DelegateCommand(EditingCommandExecuted, EditingCommandCanExecute);
                }
                return editingCommand;
            }
        }

        /// <summary>
        /// Editing Command can execute
        /// </summary>
        /// <returns></returns>
        private bool EditingCommandCanExecute()
        {
            // Always true, so Edit is never disabled by this view model.
            return true;
        }

        /// <summary>
        /// Editing Command executed
        /// </summary>
        private void EditingCommandExecuted()
        {
            // Edit and Ok only toggle IsEditingMode. No parameter value is written or reverted by
            // either command.
            this.IsEditingMode = true;
        }

        /// <summary>
        /// Variable for menubar command function for the 'Ok' menu bar
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(OkCommandExecuted, OkCommandCanExecute);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Ok Command can execute
        /// </summary>
        /// <returns></returns>
        private bool OkCommandCanExecute()
        {
            // Always true, so Ok is available whether or not editing mode is on.
            return true;
        }

        /// <summary>
        /// Ok Command executed
        /// </summary>
        private void OkCommandExecuted()
        {
            this.IsEditingMode = false;
        }

        /// <summary>
        /// Variable to hold the boolean value to indicate the editing mode
        /// </summary>
        public bool IsEditingMode
        {
            set
            {
                isEditingMode = value;
                OnPropertyChanged("IsEditingMode");
            }
            get
            {
                return isEditingMode;
            }
        }

        /// <summary>
        /// Property which holds the 'Parking Profile Velocity' value
        /// </summary>
        public double _ParkingProfileVelocity
        {
            set
            {
                // The typed value is stored first, but the pulse setter below replaces it with the
                // rounded back-conversion. The field therefore ends up holding what the pulse
                // count represents, not the raw input.
                _parkingProfileVelocity = value;
                // The cast to uint drops the fractional pulses. For example, with a factor of 1000
                // and its inverse going back, 1.2345 becomes 1234 pulses, which converts back to
                // 1.234 and is shown as 1.23.
                ParkingProfileVelocity = (uint)((value) * FactorGroup.VelocityUser2Incs_trdVel);
            }
            get { return _parkingProfileVelocity; }
        }

        /// <summary>
        /// Variable to hold the value of a parameter which defines the profile velocity to be used when the drive is moved to the parking position. 
        /// </summary>
        public uint ParkingProfileVelocity
        {
            set
            {
                parkingProfileVelocity = value;
                // The user-unit value is recomputed from the pulse count and rounded to two
                // decimals, so the screen shows the value the drive will actually receive.
                _parkingProfileVelocity = value * FactorGroup.VelocityIncs2User_trdVel;
                _parkingProfileVelocity = Math.Round(_parkingProfileVelocity, 2);
                UpdateObjectDictionary("ParkingProfileVelocity", value);
                // Only the user-unit name is notified. A binding on ParkingProfileVelocity itself
                // is not told of the change.
                OnPropertyChanged("_ParkingProfileVelocity");
            }
            get { return parkingProfileVelocity; }
        }

        /// <summary>
        /// Property which holds the 'Parking Profile Acceleration' value
        /// </summary>
        public double _ParkingProfileAcceleration
        {
            set
            {
                _parkingProfileAcceleration = value;
                // Same round trip as the velocity: the value is truncated to whole pulses, then
                // recomputed and rounded by the pulse setter.
                ParkingProfileAcceleration = (uint)((value) * FactorGroup.AccelerationUser2Incs_trdVel);
            }
            get { return _parkingProfileAcceleration; }
        }

        /// <summary>
        /// Variable to hold the value of a parameter which defines the parking profile acceleration into the parking position.
        /// </summary>
        public uint ParkingProfileAcceleration
        {
            set
            {
                parkingProfileAcceleration = value;
                // This is rounded to two decimals after conversion, so a pulse value set by the
                // drive is also shown in user units with at most two decimals.
                _parkingProfileAcceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                _parkingProfileAcceleration = Math.Round(_parkingProfileAcceleration, 2);
                UpdateObjectDictionary("ParkingProfileAcceleration", value);
                OnPropertyChanged("_ParkingProfileAcceleration");
            }
            get { return parkingProfileAcceleration; }
        }

        /// <summary>
        /// Variable to hold the value to factor group property of Axis
        /// </summary>
        public FactorGroup FactorGroup
        {
            // The factor group is read from the axis on every access and not cached. Conversions
            // therefore use the axis's current factors at the time of each set.
            get { return dataService.Axis.FactorGroup; }
        }

        /// <summary>
        /// Property which holds the value of 'Disable Operation' combobox
        /// </summary>
        public DisableOperationEnum DisableOperation
        {
            set
            {
                // Each combobox setter stores the enum and passes it unchanged to
                // UpdateObjectDictionary. No range check or conversion happens here.
                disableOperation = value;
                UpdateObjectDictionary("DisableOperation", value);
                OnPropertyChanged("DisableOperation");
            }
            get
            {
                return disableOperation;
            }

        }

        /// <summary>
        /// Property which holds the value of 'ShutDown' combobox
        /// </summary>
        public ShutDownEnum ShutDown
        {
            set
            {
                shutDown = value;
                UpdateObjectDictionary("ShutDown", value);
                OnPropertyChanged("ShutDown");
            }
            get
            {
                return shutDown;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Halt' combobox
        /// </summary>
        public HaltEnum Halt
        {
            set
            {
                halt = value;
                UpdateObjectDictionary("Halt", value);
                OnPropertyChanged("Halt");
            }
            get
            {
                return halt;
            }
        }

        /// <summary>
        /// Property which holds the value of 'FaultReaction' combobox
        /// </summary>
        public FaultReactionAPEnum FaultReaction
        {
            set
            {
                faultReaction = value;
                UpdateObjectDictionary("FaultReaction", value);
                OnPropertyChanged("FaultReaction");
            }
            get
            {
                return faultReaction;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Quick Stop option' combobox
        /// </summary>
        public QuickStopEnum QuickStop
        {
            set
            {
                quickStop = value;
                UpdateObjectDictionary("QuickStop", value);
                OnPropertyChanged("QuickStop");
            }
            get
            {
                return quickStop;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Following Error Window'
        /// </summary>
        public uint FollowingErrorWindow
        {
            set
            {
                followingErrorWindow = value;
                // uint.MaxValue is the "off" value for the window. This setter is where
                // followingControlEnabled is derived, and it raises FollowingControlEnabled so
                // that the checkbox follows any window value written here.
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
                OnPropertyChanged("FollowingControlEnabled");
            }
            get
            {
                return followingErrorWindow;
            }
        }

        /// <summary>
        /// Property which holds the value of velocity tracking error window
        /// </summary>
        public uint VelocityTrackingErrorWindow
        {
            set
            {
                velocityTrackingErrorWindow = value;
                // The same sentinel rule applies: a window of uint.MaxValue turns the velocity
                // tracking controls off, and any other value turns them on.
                if (velocityTrackingErrorWindow == uint.MaxValue)
                {
                    velocityTrackingControlEnabled = false;
                }
                else
                {
                    velocityTrackingControlEnabled = true;
                }
                UpdateObjectDictionary("VelocityTrackingErrorWindow", value);
                OnPropertyChanged("VelocityTrackingErrorWindow");
                OnPropertyChanged("VelocityTrackingControlEnabled");
            }
            get
            {
                return velocityTrackingErrorWindow;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Following Error Timeout'
        /// </summary>
        public ushort FollowingErrorTimeout
        {
            set
            {
                followingErrorTimeout = value;
                // The timeouts are passed through as ushort with no unit conversion, unlike the
                // windows' companion thresholds and decelerations.
                UpdateObjectDictionary("FollowingErrorTimeout", value);
                OnPropertyChanged("FollowingErrorTimeout");
            }
            get
            {
                return followingErrorTimeout;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Velocity Tracking Error Timeout'
        /// </summary>
        public ushort VelocityTrackingErrorTimeout
        {
            set
            {
                velocityTrackingErrorTimeout = value;
                UpdateObjectDictionary("VelocityTrackingErrorTimeout", value);
                OnPropertyChanged("VelocityTrackingErrorTimeout");
            }
            get
            {
                return velocityTrackingErrorTimeout;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Velocity Tracking Error Threshold'
        /// </summary>
        public double VelocityTrackingErrorThreshold
        {
            set
            {
                velocityTrackingErrorThreshold = value;
                // The threshold uses the velocity factors, and the cast truncates to whole pulses
                // before VelocityThreshold rounds the user value back to two decimals.
                VelocityThreshold = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
            get
            {
                return velocityTrackingErrorThreshold;
            }
        }

        /// <summary>
        /// Variable to hold the value of velocity tracking error threshold
        /// </summary>
        public uint VelocityThreshold
        {
            set
            {
                velocityThreshold = value;
                // The rounded back-conversion replaces whatever was typed, so the displayed
                // threshold always matches the stored pulse count.
                velocityTrackingErrorThreshold = value * FactorGroup.VelocityIncs2User_trdVel;
                velocityTrackingErrorThreshold = Math.Round(velocityTrackingErrorThreshold, 2);
                UpdateObjectDictionary("VelocityThreshold", value);
                OnPropertyChanged("VelocityTrackingErrorThreshold");
            }
            get
            {
                return velocityThreshold;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Profile Deceleration'
        /// </summary>
        public double ProfileDeceleration
        {
            set
            {
                profileDeceleration = value;
                // Deceleration follows the same double-to-pulse path: truncate to uint, then let
                // ProfileDec recompute and round the displayed value.
                ProfileDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
            get
            {
                return profileDeceleration;
            }
        }

        /// <summary>
        /// Property which holds the value of profile deceleration in pulses
        /// </summary>
        public uint ProfileDec
        {
            set
            {
                profileDec = value;
                // Setting the pulse value here, for example from the drive, refreshes the
                // user-unit deceleration without going through the double setter.
                profileDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                profileDeceleration = Math.Round(profileDeceleration, 2);
                UpdateObjectDictionary("ProfileDec", value);
                OnPropertyChanged("ProfileDeceleration");
            }
            get
            {
                return profileDec;
            }
        }

        /// <summary>
        /// Property which holds the value of 'Quick Stop Deceleration'
        /// </summary>
        public double QuickStopDeceleration
        {
            set
            {
                quickStopDeceleration = value;
                // Quick-stop deceleration uses the same acceleration factor pair and the same
                // truncate-then-round round trip as ProfileDeceleration.
                QuickStopDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
            get
            {
                return quickStopDeceleration;
            }
        }

        /// <summary>
        /// Property which holds the value of quick stop deceleration in pulses
        /// </summary>
        public uint QuickStopDec
        {
            set
            {
                quickStopDec = value;
                quickStopDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                quickStopDeceleration = Math.Round(quickStopDeceleration, 2);
                // The pulse value is what reaches UpdateObjectDictionary; the rounded double
                // exists only for display.
                UpdateObjectDictionary("QuickStopDec", value);
                OnPropertyChanged("QuickStopDeceleration");
            }
            get
            {
                return quickStopDec;
            }
        }

        /// <summary>
        /// Property which holds the value of boolean to enable/disable following error controls
        /// </summary>
        public bool FollowingControlEnabled
        {
            set
            {
                followingControlEnabled = value;
                // Enabling while the window holds the off value replaces it with a default of 10
                // times FactorGroup.PositionDeg2Incs_itf. The window setter then recomputes
                // followingControlEnabled from that value, overwriting the field assigned just
                // above.
                if (followingControlEnabled && FollowingErrorWindow == uint.MaxValue)
                {
                    FollowingErrorWindow = (uint)(10 * FactorGroup.PositionDeg2Incs_itf);
                }
                else
                    FollowingErrorWindow = uint.MaxValue;
                // The window setter has already raised this notification; it is raised a second
                // time here.
                OnPropertyChanged("FollowingControlEnabled");
            }
            get
            {
                return followingControlEnabled;
            }
        }

        /// <summary>
        /// Property which holds the value of boolean to enable/disable velocity tracking error controls
        /// </summary>
        public bool VelocityTrackingControlEnabled
        {
            set
            {
                velocityTrackingControlEnabled = value;
                if (velocityTrackingControlEnabled && VelocityTrackingErrorWindow == uint.MaxValue)
                {
                    // The default window is 50 converted first through VelocityRpm2User_trdVel and
                    // then through VelocityUser2Incs_trdVel, then truncated to a whole uint.
                    VelocityTrackingErrorWindow = (uint)(50 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else
                    VelocityTrackingErrorWindow = uint.MaxValue;
                OnPropertyChanged("VelocityTrackingControlEnabled");
            }
            get
            {
                return velocityTrackingControlEnabled;
            }
        }
        
        /// <summary>
        /// Property which sets the value for Not Safe Position Fault
        /// </summary>
        public NotSafePositionFaultEnum NotSafePositionFault
        {
            set
            {
                notSafePositionFault = value;                
                // Any nonzero enum value enables the threshold field, and zero disables it. For
                // example, value 0 sets NotSafePositionEnabled to false before the fault value is
                // written.
                NotSafePositionEnabled = (uint)value != 0;
                UpdateObjectDictionary("NotSafePositionFault", value);
                OnPropertyChanged("NotSafePositionFault");
            }
            get
            {
                return notSafePositionFault;
            }
        }
        
        /// <summary>
        /// Property which sets the value for fault position threshold
        /// </summary>
        public int FaultPositionThreshold
        {
            set
            {
                faultPositionThreshold = value;                
                // The threshold is a signed int passed through without unit conversion. It is not
                // cleared when the fault option is turned off.
                UpdateObjectDictionary("FaultPositionThreshold", value);
                OnPropertyChanged("FaultPositionThreshold");                
            }
            get
            {
                return faultPositionThreshold;
            }
        }
        
        /// <summary>
        /// Property which indicates the enable status of fault position threshold
        /// </summary>
        public bool NotSafePositionEnabled
        {
            get
            {
                return notSafePositionEnabled;
            }
            set
            {
                notSafePositionEnabled = value;
                // Only NotSafePositionFault writes this in this class, so the enabled state
                // follows the fault option.
                OnPropertyChanged("NotSafePositionEnabled");
            }
        }

        /// <summary>
        /// Property which indicates availability of safe position fault
        /// </summary>
        public bool IsSafePositionFaultAvailable
        {
            get
            {
                return isSafePositionFaultAvailable;
            }
            set
            {
                // Set once in the constructor, through this setter in both branches, so a
                // notification is always raised.
                isSafePositionFaultAvailable = value;
                OnPropertyChanged("IsSafePositionFaultAvailable");
            }
        }

        #endregion Variables and properties to pass the values
    }
}
