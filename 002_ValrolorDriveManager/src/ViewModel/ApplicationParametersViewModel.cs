/*
 * Exposes a drive axis's stop and fault reaction codes, following-error and speed-tracking limits,
 * decelerations, an optional parking position with its profile, and optional position-fault
 * settings as bindable properties. The constructor pairs each property name with an
 * object-dictionary entry through AddProperty. The optional groups are registered only when
 * axis.OD.findObject finds their entry, and availability flags for the view record which ones were
 * found. Every setter stores the value, writes it with UpdateObjectDictionary under the paired
 * name, and raises PropertyChanged. Each quantity with physical units comes as a pair: a double in
 * user units for the view, and a uint in drive increments that is the value actually written,
 * converted both ways through the axis FactorGroup.
 */
using Valrolor.DriveManager.Model;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Valrolor.DriveManager.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// One instance serves one DriveAxis, and the entries it maps are fixed when it is constructed.
    /// </summary>
    internal class ApplicationParametersViewModel : AbstractViewModel
    {
        // Summary:
        // Default constructor
        // 
        // Parameters:
        // axis:
        // parent drive axis
        public ApplicationParametersViewModel(DriveAxis axis)
            :
            base(axis)
        {
            ViewModelName = UIStrings.viewNameApplicationParameters;

            #region Code Fault Parameters
            //CiA301 canopen indexes		

            AddProperty("DisableOperation", "disableOperationCode");
            // The first argument is the key that the setters later pass to UpdateObjectDictionary.
            // The second is the dictionary entry name, the same kind of name that findObject
            // checks below.
            AddProperty("ShutDown", "shutdownOptionCode");
            AddProperty("Halt", "haltOptionCode");
            AddProperty("FaultReaction", "faultReactionCode");
			AddProperty("ProfileDec", "profileDeceleration");
			AddProperty("QuickStop", "quickStopOptionCode");
            AddProperty("FollowingErrorWindow", "followingErrorWindow");
            AddProperty("FollowingErrorTimeout", "followingErrorTimeOut");
            AddProperty("QuickStopDec", "quickStopDeceleration");
            // Entries that a given drive may not have are looked up first, so a drive without them
            // never gets a mapping to a missing object.
            if (axis.OD.findObject("speedTrackingErrorWindow") != null)
            {
                AddProperty("VelocityTrackingErrorWindow", "speedTrackingErrorWindow");
                AddProperty("VelocityTrackingErrorTimeout", "speedTrackingErrorTimeOut");
                // The backing field is set directly because IsTrackingErrorAvailable has no
                // setter, so no change notification is raised and views see the value as it stands
                // after construction.
                isTrackingErrorAvailable = true;
            }

            if (axis.OD.findObject("speedTrackingMinimumThreshold") != null)
            {
                AddProperty("VelocityThreshold", "speedTrackingMinimumThreshold");
                // This flag works like the one above, but it guards only the minimum-speed
                // threshold entry.
                isTrackingErrorThresholdAvailable = true;
            }

            //Parking position is managed only if exist in the drive
            if (axis.OD.findObject("parkingPosition") != null)
            {
                // IsParkingCapable raises PropertyChanged, unlike the tracking flags, so a view
                // bound to it is told of the change.
                IsParkingCapable = true;
                AddProperty("ParkingPosition", "parkingPosition");
                AddProperty("ParkingProfileVelocity", "parkingProfileVelocity");
                AddProperty("ParkingProfileAcceleration", "parkingProfileAcceleration");
            }
            if (axis.OD.findObject("faultPositionEnable") != null)
            {
                // The position-fault selector and its threshold are registered together, so one
                // lookup decides both.
                AddProperty("NotSafePositionFault", "faultPositionEnable"); 
                AddProperty("FaultPositionThreshold", "faultPositionThreshold");
                IsSafePositionFaultAvailable = true;
            }
            else IsSafePositionFaultAvailable = false;                    
            #endregion            
        }

        #region Fields
        private bool isParkingCapable;
        private bool isTrackingErrorAvailable;
        private bool isTrackingErrorThresholdAvailable;
        /// <summary>
        /// This is the display text for parkingPosition, kept in step by the ParkingPosition
        /// setter.
        /// </summary>
        private string strParkingPosition;
        private int parkingPosition;
        private ICommand editingCommand;
        private ICommand okCommand;
        private bool isEditingMode;
        #region Pole position profile        
        /// <summary>
        /// The underscored fields hold user units rounded to two decimals, and the plain fields
        /// hold the raw increments written to the drive.
        /// </summary>
        private double _parkingProfileVelocity;
        private uint parkingProfileVelocity;
        private double _parkingProfileAcceleration;
        private uint parkingProfileAcceleration;
        #endregion        
        private DisableOperationEnum disableOperation;
        private ShutDownEnum shutDown;
        private HaltEnum halt;
        private FaultReactionAPEnum faultReaction;
        private QuickStopEnum quickStop;
        /// <summary>
        /// uint.MaxValue here means the following-error check is off, and followingControlEnabled
        /// is derived from that.
        /// </summary>
        private uint followingErrorWindow;
        /// <summary>
        /// The same sentinel rule holds for the speed-tracking window and
        /// velocityTrackingControlEnabled.
        /// </summary>
        private uint velocityTrackingErrorWindow;
        private ushort followingErrorTimeout;
        private ushort velocityTrackingErrorTimeout;
        /// <summary>
        /// This is the user-unit view of velocityThreshold, rounded to two decimals.
        /// </summary>
        private double velocityTrackingErrorThreshold;
        private uint velocityThreshold;
        /// <summary>
        /// profileDeceleration and quickStopDeceleration are user-unit mirrors of profileDec and
        /// quickStopDec.
        /// </summary>
        private double profileDeceleration;
        private uint profileDec;
        private double quickStopDeceleration;
        private uint quickStopDec;
        private bool followingControlEnabled;
        private bool velocityTrackingControlEnabled;
        private NotSafePositionFaultEnum notSafePositionFault;
        private int faultPositionThreshold;
        /// <summary>
        /// This is derived from notSafePositionFault: true for any nonzero selection.
        /// </summary>
        private bool notSafePositionEnabled;
        private bool isSafePositionFaultAvailable;
		#endregion

		#region Properties
		
		/// <summary>
		/// This is true only when the drive has a parkingPosition entry, and it is set once in the
		/// constructor.
		/// </summary>
		public bool IsParkingCapable {
            get
            {
                return isParkingCapable;
            }
            set
            {
                isParkingCapable = value;
                OnPropertyChanged( "IsParkingCapable" );
            }           
        }

        public bool IsTrackingErrorAvailable
        {
            get
            {
                return isTrackingErrorAvailable;
            }
        }

        public bool IsTrackingErrorThresholdAvailable
        {
            get
            {
                return isTrackingErrorThresholdAvailable;
            }
        }

        // Necessario perchè quando si inserisce -1 in edit mode, alla liberazione del WP il numero viene subito ripresentato sotto forma di stringa
        public string StrParkingPosition
        {
            get
            {
                return strParkingPosition;
            }
            set
            {
                strParkingPosition = value;
                OnPropertyChanged( "StrParkingPosition" );      
            }
        }

        /// <summary>
        /// The raw parking position is written to the drive unchanged, while StrParkingPosition
        /// gets the text to show.
        /// </summary>
        public int ParkingPosition
        {
            get
            {
                return parkingPosition;
            }
            set
            {
                parkingPosition = value;
                // A value of -1 is shown as a word instead of a number.
                if (parkingPosition == -1)
                {
                    // Any English UI culture, "en" or a regional one such as "en-US", gets the
                    // English word; every other culture gets the Italian one.
                    if (String.Compare(System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en") == 0)
                    {
                        StrParkingPosition = "None";
                    }
                    else
                    {
                        StrParkingPosition = "Nessuna";
                    }
                }
                else
                    StrParkingPosition = Convert.ToString( parkingPosition );

                // Even -1 is written to the drive as it is, and only its display changes.
                UpdateObjectDictionary("ParkingPosition", value); 
                OnPropertyChanged( "ParkingPosition" );
            }
        }

        /// <summary>
        /// Editing command. Switches to editing mode
        /// </summary>
        public ICommand EditingCommand
        {
            get
            {
                // The command is created on first read and then reused, so every binding shares
                // one instance.
                if (editingCommand == null)
                {
                    editingCommand = new DelegateCommand( EditingCommandExecuted, EditingCommandCanExecute );
                }
                return editingCommand;
            }
        }

        private bool EditingCommandCanExecute()
        {
            return true;
        }

        private void EditingCommandExecuted()
        {
            // This only flips IsEditingMode, and it writes nothing to the drive.
            IsEditingMode = true;
        }

        /// <summary>
        /// Ok command.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand( OkCommandExecuted, OkCommandCanExecute );
                }
                return okCommand;
            }
        }

        private bool OkCommandCanExecute()
        {
            return true;
        }

        private void OkCommandExecuted()
        {
            // Leaving edit mode writes nothing extra, because every setter has already sent its
            // value when it was assigned.
            IsEditingMode = false;
        }

        /// <summary>
        /// The view switches between display and editing through this flag, which EditingCommand
        /// sets and OkCommand clears.
        /// </summary>
        public bool IsEditingMode
        {
            get
            {
                return isEditingMode;
            }
            set
            {
                isEditingMode = value;
                OnPropertyChanged( "IsEditingMode" );
            }
        }

        /// <summary>
        /// This is the user-unit entry point. Assigning it converts to increments and goes through
        /// ParkingProfileVelocity, which then rewrites this value rounded.
        /// </summary>
        public double _ParkingProfileVelocity
        {
            get
            {
                return _parkingProfileVelocity;
            }
            set
            {
                _parkingProfileVelocity = value;
                // The cast truncates toward zero. For example, with a factor of 100, an input of
                // 12.345 gives 1234.5, which is stored as 1234.
                ParkingProfileVelocity =  (uint)( value * FactorGroup.VelocityUser2Incs_trdVel );
            }
        }

        public uint ParkingProfileVelocity
        {
            get
            {
                return parkingProfileVelocity;
            }
            set
            {
                parkingProfileVelocity = value;
                // The user value is rebuilt from the increments and rounded to two decimals.
                // Continuing the example with a reverse factor of 0.01, the view shows 12.34, not
                // the 12.345 typed.
                _parkingProfileVelocity = value * FactorGroup.VelocityIncs2User_trdVel;
                _parkingProfileVelocity = Math.Round( _parkingProfileVelocity, 2 );
                UpdateObjectDictionary("ParkingProfileVelocity", value); 
                // Only the user-unit name is notified, so bindings to the raw
                // ParkingProfileVelocity are not told of the change.
                OnPropertyChanged( "_ParkingProfileVelocity" );
            }
        }

        public double _ParkingProfileAcceleration
        {
            get
            {
                return _parkingProfileAcceleration;
            }
            set
            {
                _parkingProfileAcceleration = value;
                // This uses the same truncating conversion as the velocity pair, and it writes
                // through ParkingProfileAcceleration.
                ParkingProfileAcceleration = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public uint ParkingProfileAcceleration
        {
            get
            {
                return parkingProfileAcceleration;
            }
            set
            {
                parkingProfileAcceleration = value;
                // The value is recomputed from increments and rounded, so the view shows what the
                // drive will actually hold.
                _parkingProfileAcceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                _parkingProfileAcceleration = Math.Round(_parkingProfileAcceleration, 2);
                UpdateObjectDictionary("ParkingProfileAcceleration", value);
                OnPropertyChanged("_ParkingProfileAcceleration");
            }
        }

        /// <summary>
        /// FactorGroup is read from Axis on every access, so each conversion uses the axis's
        /// current factors.
        /// </summary>
        public FactorGroup FactorGroup 
        { 
            get
            {
                return Axis.FactorGroup;
            }
        }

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
                OnPropertyChanged( "DisableOperation" );
            }
        }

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
                OnPropertyChanged( "ShutDown" );
            }
        }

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
                OnPropertyChanged( "Halt" );
            }
        }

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
                OnPropertyChanged( "FaultReaction" );
            }
        }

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
                OnPropertyChanged( "QuickStop" );
            }
        }

        public uint FollowingErrorWindow
        {
            get
            {
                return followingErrorWindow;
            }
            set
            {
                followingErrorWindow = value;        
                // uint.MaxValue disables the check. Any other window enables it, and both property
                // names are notified so a bound checkbox follows the window.
                if (followingErrorWindow == uint.MaxValue)
                {
                    followingControlEnabled = false;
                }
                else
                {
                    followingControlEnabled = true;
                }
                UpdateObjectDictionary("FollowingErrorWindow", value);
                OnPropertyChanged( "FollowingErrorWindow" );
                OnPropertyChanged( "FollowingControlEnabled" );
            }
        }

        public uint VelocityTrackingErrorWindow
        {
            get
            {
                return velocityTrackingErrorWindow;
            }
            set
            {
                velocityTrackingErrorWindow = value;      
                // The sentinel rule here is the same as for FollowingErrorWindow, applied to the
                // speed-tracking window.
                if (velocityTrackingErrorWindow == uint.MaxValue)
                {
                    velocityTrackingControlEnabled = false;
                }
                else
                {
                    velocityTrackingControlEnabled = true;
                }
                UpdateObjectDictionary("VelocityTrackingErrorWindow", value);
                OnPropertyChanged( "VelocityTrackingErrorWindow" );
                OnPropertyChanged("VelocityTrackingControlEnabled");
            }
        }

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
                OnPropertyChanged( "FollowingErrorTimeout" );
            }
        }

        public ushort VelocityTrackingErrorTimeout
        {
            get
            {
                return velocityTrackingErrorTimeout;
            }
            set
            {
                velocityTrackingErrorTimeout = value;
                UpdateObjectDictionary("VelocityTrackingErrorTimeout", value);
                OnPropertyChanged( "VelocityTrackingErrorTimeout" );
            }
        }

        /// <summary>
        /// This is the user-unit form of the minimum speed threshold. Setting it converts through
        /// VelocityUser2Incs_trdVel, truncating, and goes through VelocityThreshold.
        /// </summary>
        public double VelocityTrackingErrorThreshold
        {
            get
            {
                return velocityTrackingErrorThreshold;
            }
            set
            {
                velocityTrackingErrorThreshold = value;
                VelocityThreshold = (uint)(value*FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        public uint VelocityThreshold
        {
            get
            {
                return velocityThreshold;
            }
            set
            {
                velocityThreshold = value;
                // The user value is recomputed from the increments with VelocityIncs2User_trdVel
                // and rounded to two decimals, and only the user-unit name is notified.
                velocityTrackingErrorThreshold = value * FactorGroup.VelocityIncs2User_trdVel;
                velocityTrackingErrorThreshold = Math.Round(velocityTrackingErrorThreshold, 2);
                UpdateObjectDictionary("VelocityThreshold", value);
                OnPropertyChanged("VelocityTrackingErrorThreshold");
            }
        }

        /// <summary>
        /// This is the user-unit form of the profile deceleration, and it is written to the drive
        /// through ProfileDec.
        /// </summary>
        public double ProfileDeceleration
        {
            get
            {
                return profileDeceleration;
            }
            set
            {
                profileDeceleration = value;
                ProfileDec = (uint) (value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public uint ProfileDec
        {
            get
            {
                return profileDec;
            }
            set
            {
                profileDec = value;
                // The user value is rebuilt from the stored increments and rounded, so the
                // displayed deceleration matches the drive value.
                profileDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                profileDeceleration = Math.Round(profileDeceleration, 2);
                UpdateObjectDictionary("ProfileDec", value);
                OnPropertyChanged("ProfileDeceleration");
            }
        }

        /// <summary>
        /// This is the user-unit quick-stop deceleration, and it is converted and written through
        /// QuickStopDec.
        /// </summary>
        public double QuickStopDeceleration
        {
            get
            {
                return quickStopDeceleration;
            }
            set
            {
                quickStopDeceleration = value;
                QuickStopDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public uint QuickStopDec
        {
            get
            {
                return quickStopDec;
            }
            set
            {
                quickStopDec = value;
                quickStopDeceleration = value*FactorGroup.AccelerationIncs2User_trdVel;
                quickStopDeceleration = Math.Round(quickStopDeceleration, 2);
                UpdateObjectDictionary("QuickStopDec", value);
                OnPropertyChanged("QuickStopDeceleration");
            }
        }

        public bool FollowingControlEnabled
        {
            get
            {
                return followingControlEnabled;
            }
            set
            {
                followingControlEnabled = value;
                // When the check is turned on while the window holds the disabled sentinel, a
                // default window is put in its place.
                if(followingControlEnabled && FollowingErrorWindow == uint.MaxValue)
                {
                    // The default is 10.0 converted through PositionDeg2Incs_itf, and the
                    // FollowingErrorWindow setter then re-derives the flag and writes the value to
                    // the drive.
                    FollowingErrorWindow = (uint)(10.0 * FactorGroup.PositionDeg2Incs_itf);
                }
                else if (!followingControlEnabled)
                {
                    FollowingErrorWindow = uint.MaxValue;
                }
                OnPropertyChanged("FollowingControlEnabled");
            }
        }

        public bool VelocityTrackingControlEnabled
        {
            get
            {
                return velocityTrackingControlEnabled;
            }
            set
            {
                velocityTrackingControlEnabled = value;
                // Turning tracking on from the sentinel state puts in a default window in place of
                // the sentinel.
                if(velocityTrackingControlEnabled && VelocityTrackingErrorWindow == uint.MaxValue)
                {
                    // The default is 50.0, converted first with VelocityRpm2User_trdVel and then
                    // with VelocityUser2Incs_trdVel to reach increments.
                    VelocityTrackingErrorWindow = (uint)(50.0 * FactorGroup.VelocityRpm2User_trdVel * FactorGroup.VelocityUser2Incs_trdVel);
                }
                else if (!velocityTrackingControlEnabled)
                {
                    VelocityTrackingErrorWindow = uint.MaxValue;
                }
                OnPropertyChanged("VelocityTrackingControlEnabled");
            }
        }

        public NotSafePositionFaultEnum NotSafePositionFault
        {
            get
            {
                return notSafePositionFault;
            }
            set
            {
                notSafePositionFault = value;
                // Any nonzero selector value counts as enabled. NotSafePositionEnabled raises its
                // own change notification before the selector's.
                NotSafePositionEnabled = ( (UInt32)value != 0);
                UpdateObjectDictionary("NotSafePositionFault", value);
                OnPropertyChanged("NotSafePositionFault");
            }
        }

        public int FaultPositionThreshold
        {
            get
            {
                return faultPositionThreshold;
            }
            set
            {
                faultPositionThreshold = value;
                // The threshold is written as a signed value, so negative positions pass through
                // unchanged.
                UpdateObjectDictionary("FaultPositionThreshold", value);
                OnPropertyChanged("FaultPositionThreshold");
            }
        }

        public bool NotSafePositionEnabled
        {
            get
            {
                return notSafePositionEnabled;
            }
            set
            {
                notSafePositionEnabled = value;
                OnPropertyChanged("NotSafePositionEnabled");
            }
        }

        public bool IsSafePositionFaultAvailable
        {
            get
            {
                return isSafePositionFaultAvailable;
            }
            set
            {
                isSafePositionFaultAvailable = value;
                OnPropertyChanged("IsSafePositionFaultAvailable");
            }
        }
        #endregion        
    }
}
