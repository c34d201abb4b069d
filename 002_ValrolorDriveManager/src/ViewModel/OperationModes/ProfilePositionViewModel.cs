/*
 * Handles profile positioning for one axis. Acceleration, deceleration and velocity are kept both
 * as raw increments written to the parameter dictionary and as rounded user values derived with
 * the _trdVel factors, while the target position is passed through unconverted. The working mode
 * sits in the low four bits of the locmod object. The Send command is available only when
 * connected in local mode, and it pulses bits of the local control word.
 */
using System.Windows.Input;
using System.Threading;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    internal class ProfilePositionViewModel : AbstractViewModel
    {
        private double profileAcceleration;
        private double profileDeceleration;
        private uint profileAcc;
        private uint profileDec;
        private double profileVelocity;
        private uint profileVel;
        private int targetPosition;
        private bool isPositioningTypeAvailable;

        /// <summary>
        /// Read from the axis on every access, so conversions follow the axis's current factors.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get { return Axis.FactorGroup; }
        }

        public double ProfileAcceleration
        {
            get
            {
                return profileAcceleration;
            }
            set
            {
                profileAcceleration = value;
                // Truncates to uint and goes through ProfileAcc, which writes the dictionary and
                // replaces profileAcceleration with the value rounded back from the stored
                // increments.
                ProfileAcc = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public double ProfileDeceleration
        {
            get
            {
                return profileDeceleration;
            }
            set
            {
                profileDeceleration = value;
                ProfileDec = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public uint ProfileAcc
        {
            get
            {
                return profileAcc;
            }
            set
            {
                profileAcc = value;
                // Converts with AccelerationIncs2User_trdVel, rounds to two decimals and notifies
                // only the user-unit property.
                profileAcceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                profileAcceleration = System.Math.Round(profileAcceleration, 2);
                UpdateObjectDictionary("ProfileAcc", value);
                OnPropertyChanged("ProfileAcceleration");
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
                profileDeceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                profileDeceleration = System.Math.Round(profileDeceleration, 2);
                UpdateObjectDictionary("ProfileDec", value);
                OnPropertyChanged("ProfileDeceleration");
            }
        }


        public double ProfileVelocity
        {
            get { return profileVelocity; }
            set
            {
                profileVelocity = value;
                // Same round trip as the acceleration: the uint cast truncates, and the ProfileVel
                // setter recomputes the displayed value.
                ProfileVel = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        public uint ProfileVel
        {
            get { return profileVel; }
            set
            {
                profileVel = value;
                profileVelocity = value * FactorGroup.VelocityIncs2User_trdVel;
                profileVelocity = System.Math.Round(profileVelocity, 2);
                UpdateObjectDictionary("ProfileVel", value);
                OnPropertyChanged("ProfileVelocity");
            }
        }

        public int TargetPosition
        {
            get { return targetPosition; }
            set
            {
                // Written in raw increments; no user-unit conversion is applied to the target
                // position.
                targetPosition = value;
                UpdateObjectDictionary("TargetPosition", value);
                OnPropertyChanged("TargetPosition");
            }
        }

        public bool IsPositioningTypeAvailable
        {
            get { return isPositioningTypeAvailable; }
        }

        /// <summary>
        /// Locmod layout used below: bits 0 to 3 hold the working mode, and bit 4
        /// (VOLTAGE_ENABLE_MASK) is kept when the mode changes.
        /// </summary>
        private const int LOCMOD_MASK = 0x000f;
        private const int VOLTAGE_ENABLE_MASK = 0x0010;

        private WorkingModeEnum workingMode;

        private sbyte locmod;

        /// <summary>
        /// FSM_MASK is written in decimal, so its value is 0x6F; DriveState keeps only those bits
        /// of the status word.
        /// </summary>
        private const ushort FSM_MASK = 111;
        /// <summary>
        /// BIT4_NOR and BIT45_NOR are the 16-bit complements of BIT4_MASK and BIT45_MASK and are
        /// used to clear those bits.
        /// </summary>
        private const ushort BIT4_MASK = 0x0010;
        private const ushort BIT4_NOR = 0xffef;
        private const ushort BIT45_MASK = 0x0030;
        private const ushort BIT45_NOR = 0xffcf;
        private ushort controlLocal;
        private Cia402State driveState;
        private ICommand sendCommand;
        private PositioningType positioningType;

        public ProfilePositionViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "ProfilePositionMode";
            AddProperty("ProfileAcc", "profileAcceleration");
            AddProperty("ProfileVel", "profileVelocity");
            AddProperty("TargetPosition", "targetPosition");
            AddProperty("ControlLocal", "controlLocal");
            // DriveState is fed from statusWord, and its setter masks the value before storing it.
            AddProperty("DriveState", "statusWord");
            AddProperty("Locmod", "locmod");

            AddProperty("ProfileDec", "profileDeceleration");

            // Evaluated once, at construction; the property has no setter and raises no
            // notification.
            isPositioningTypeAvailable = (Axis.OD.findObject("trajectoryTargetPosition") != null);
        }

        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                workingMode = value;
                if (connectionManager.IsConnected)
                {
                    // Written only while connected. The current locmod keeps bit 4 and gets the
                    // mode added in the low nibble; for example, locmod 0x12 with mode value 1
                    // gives 0x10 + 1 = 0x11. The Locmod setter then writes it and re-derives
                    // workingMode. When offline, only the local field changes.
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }
                OnPropertyChanged("WorkingMode");
                OnPropertyChanged("IsLocalMode");
            }
        }

        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                // Derives the mode from bits 0 to 3, so a value from the drive or from WorkingMode
                // updates both WorkingMode and IsLocalMode.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
                OnPropertyChanged("IsLocalMode");
            }
        }

        public ushort ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                // Every assignment, including the compound ones in SendExecuted, writes the
                // dictionary, so each bit change is a separate write.
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }

        public Cia402State DriveState
        {
            get
            {
                return driveState;
            }
            set
            {
                driveState = (Cia402State)(((ushort)value) & FSM_MASK);
                OnPropertyChanged("DriveState");
            }
        }
        public ICommand SendCommand
        {
            get
            {
                if (sendCommand == null)
                {
                    // Created once, on first access. The can-execute check requires a connection
                    // and local mode.
                    sendCommand = new DelegateCommand(
                                         () => SendExecuted(),
                                         () => SendCanExecute());
                }
                return sendCommand;
            }
        }

        public PositioningType PositioningType
        {
            get { return positioningType; }
            set
            {
                positioningType = value;
                OnPropertyChanged("PositioningType");
            }
        }

        private bool SendCanExecute()
        {
            return connectionManager.IsConnected && workingMode.Equals(WorkingModeEnum.Local);
        }

        public bool IsLocalMode
        {
            get { return workingMode.Equals(WorkingModeEnum.Local); }
        }

        private void SendExecuted()
        {
            // Runs before the bit operations so they start from the synchronised ControlLocal
            // value.
            UpdateSync("ControlLocal");
            if (positioningType == PositioningType.COMPLETE_POSITIONING)
            {
                // Produces a rising edge on bit 4: a set bit is cleared first, then set, held for
                // at least 1 ms and cleared again. For example, 0x0013 becomes 0x0003, then
                // 0x0013, then 0x0003.
                if ((ControlLocal & VOLTAGE_ENABLE_MASK) != 0)
                {
                    ControlLocal &= (0xFFEF);
                }
                ControlLocal |= (VOLTAGE_ENABLE_MASK);
                Thread.Sleep(1);
                ControlLocal &= (0xFFEF);
                Thread.Sleep(1);
            }
            else
            {
                // Same pulse on bits 4 and 5 together (0x0030); for example, 0x0031 becomes
                // 0x0001, then 0x0031, then 0x0001. The sleeps block the calling thread.
                if ((ControlLocal & (BIT45_MASK)) != 0)
                {
                    ControlLocal &= (BIT45_NOR);
                }

                ControlLocal |= (BIT45_MASK);
                Thread.Sleep(1);
                ControlLocal &= (BIT45_NOR);
                Thread.Sleep(1);
            }
        }
    }
}
