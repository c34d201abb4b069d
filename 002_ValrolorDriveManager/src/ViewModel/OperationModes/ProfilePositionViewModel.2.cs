/*
 * Drives profile-position mode of one axis. Acceleration, deceleration and velocity are kept as
 * raw unsigned increments registered against object-dictionary entries, with rounded user-unit
 * doubles derived through the _trdVel factors. Locmod and WorkingMode hold the voltage-enable bit
 * and the working mode in one byte. The send command is available only when connected in local
 * mode, and sending toggles bits of ControlLocal to produce a rising edge for an absolute or
 * relative move.
 */
using System;
using Valrolor.DriveManager.Model;
using System.Windows;
using System.Threading;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    class ProfilePositionViewModel : AbstractViewModel
    {
        private double profileAcceleration;
        private double profileDeceleration;
        private uint profileAcc;
        private uint profileDec;
        private double profileVelocity;
        private uint profileVel;
        private int targetPosition;
        private bool isPositioningTypeAvailable;

        public FactorGroup FactorGroup
        {
            get { return dataService.Axis.FactorGroup; }
        }

        /// <summary>
        /// The user value is truncated into ProfileAcc, whose setter then replaces this field with
        /// the rounded value recomputed from the increments.
        /// </summary>
        public double ProfileAcceleration
        {
            get { return profileAcceleration; }
            set
            {
                profileAcceleration = value;
                ProfileAcc = (uint)(value * this.FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public double ProfileDeceleration
        {
            get { return profileDeceleration; }
            set
            {
                profileDeceleration = value;
                ProfileDec = (uint)(value * this.FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        /// <summary>
        /// Writes the raw value to the object dictionary and notifies ProfileAcceleration rather
        /// than ProfileAcc.
        /// </summary>
        public uint ProfileAcc
        {
            get { return profileAcc; }
            set
            {
                profileAcc = value;
                profileAcceleration = value * this.FactorGroup.AccelerationIncs2User_trdVel;
                profileAcceleration = Math.Round(profileAcceleration, 2);
                UpdateObjectDictionary("ProfileAcc", value);
                OnPropertyChanged("ProfileAcceleration");
            }
        }

        public uint ProfileDec
        {
            get { return profileDec; }
            set
            {
                profileDec = value;
                profileDeceleration = value * this.FactorGroup.AccelerationIncs2User_trdVel;
                profileDeceleration = Math.Round(profileDeceleration, 2);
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
                ProfileVel = (uint)(value * this.FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        /// <summary>
        /// Same conversion as ProfileAcc but with the velocity factor; for a factor of 0.01, 250
        /// increments give 2.5.
        /// </summary>
        public uint ProfileVel
        {
            get { return profileVel; }
            set
            {
                profileVel = value;
                profileVelocity = value * this.FactorGroup.VelocityIncs2User_trdVel;
                profileVelocity = Math.Round(profileVelocity, 2);
                UpdateObjectDictionary("ProfileVel", value);
                OnPropertyChanged("ProfileVelocity");
            }
        }

        public int TargetPosition
        {
            get { return targetPosition; }
            set
            {
                targetPosition = value;
                UpdateObjectDictionary("TargetPosition", value);
                OnPropertyChanged("TargetPosition");
            }
        }

        public bool IsPositioningTypeAvailable
        {
            get { return isPositioningTypeAvailable; }
        }

        public ProfilePositionViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "ProfilePositionMode";

            AddProperty("ProfileAcc", "profileAcceleration");
            AddProperty("ProfileVel", "profileVelocity");
            AddProperty("TargetPosition", "targetPosition");

            AddProperty("ControlLocal", "controlLocal");
            AddProperty("DriveState", "statusWord");
            AddProperty("Locmod", "locmod");
            AddProperty("ProfileDec", "profileDeceleration");

            // Evaluated once at construction, so later changes to the object dictionary do not
            // change it.
            isPositioningTypeAvailable = Axis.OD.findObject("trajectoryTargetPosition") != null;

        }

        //locmod
        const int LOCMOD_MASK = 0x0F;
        /// <summary>
        /// Bit 4 of locmod is the voltage-enable flag, and the low four bits, selected by
        /// LOCMOD_MASK, hold the working mode.
        /// </summary>
        const int VOLTAGE_ENABLE_MASK = 0x10;
        private WorkingModeEnum workingMode;
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;
                // Only when connected is the mode written into locmod, keeping the voltage-enable
                // bit and adding the mode value: locmod 0x13 with a mode of numeric value 1
                // becomes 0x11. Offline, only the field and the notifications change.
                if (connectionManager.IsConnected)
                {
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }

                OnPropertyChanged("WorkingMode");
                OnPropertyChanged("IsLocalMode");

            }
        }

        private sbyte locmod;
        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                // Sets workingMode straight from the low nibble, bypassing the WorkingMode setter
                // so Locmod is not rewritten.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
                OnPropertyChanged("IsLocalMode");
            }
        }

        //controlLocal
        private UInt16 controlLocal;
        public UInt16 ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }

        //StatusWord
        const UInt16 FSM_MASK = 0x6F;
        private Cia402State driveState;
        public Cia402State DriveState
        {
            get { return driveState; }
            set
            {
                // Only bits 0-3, 5 and 6 of the status word are kept; for example, 0x0637 becomes
                // 0x27.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                OnPropertyChanged("DriveState");
            }
        }

        #region Enable&Disable

        private System.Windows.Input.ICommand sendCommand;

        public System.Windows.Input.ICommand SendCommand
        {
            get
            {
                if (sendCommand == null)
                {
                    sendCommand = new DelegateCommand(SendExecuted, SendCanExecute);
                }
                return sendCommand;
            }
        }

        PositioningType positioningType;
        public PositioningType PositioningType
        {
            get { return positioningType; }
            set
            {
                positioningType = value;
                OnPropertyChanged("PositioningType");
            }
        }

        /// <summary>
        /// Gates SendCommand: nothing can be sent while disconnected or outside local mode.
        /// </summary>
        bool SendCanExecute()
        {
            return connectionManager.IsConnected && workingMode.Equals(WorkingModeEnum.Local);
        }

        public bool IsLocalMode
        {
            get
            {
                return workingMode.Equals(WorkingModeEnum.Local);
            }
        }

        const UInt16 BIT4_MASK=0x0010;
        /// <summary>
        /// Complement of bit 4 within 16 bits, used to clear that bit. The unchecked cast is needed
        /// because ~ on an int constant gives a negative value.
        /// </summary>
        const UInt16 BIT4_NOR = unchecked((UInt16)(~BIT4_MASK));

        const UInt16 BIT45_MASK = 0x30;
        /// <summary>
        /// Complement of bits 4 and 5 together, used to clear both bits after a relative move.
        /// </summary>
        const UInt16 BIT45_NOR = unchecked((UInt16)(~BIT45_MASK));

        void SendExecuted()
        {
            // UpdateSync is called for ControlLocal before its bits are changed, so the edits
            // below start from that value.
            UpdateSync("ControlLocal");
            // Absolute moves pulse bit 4 alone. A bit that is already set is cleared first so that
            // a fresh rising edge follows: 0x001F goes to 0x000F, then 0x001F, then 0x000F. Each
            // assignment passes through the ControlLocal setter and so is written to the object
            // dictionary.
            if (positioningType == PositioningType.Absolute)
            {
                ////check bit 4;
                if ((ControlLocal & BIT4_MASK) != 0)
                {
                    ControlLocal &= BIT4_NOR;
                }
                //set bit 4, the rising edge bit4 is significant
                ControlLocal = (UInt16)(ControlLocal | BIT4_MASK);
                // The 1 ms sleeps block the calling thread between edges, so the high and low
                // states are written as separate steps.
                Thread.Sleep(1);
                //clear bit 4
                ControlLocal &= BIT4_NOR;
                Thread.Sleep(1);
            }
            else
            {
                // Relative moves pulse bits 4 and 5 together in the same way: 0x0007 becomes
                // 0x0037 and then 0x0007 again.
                if ((ControlLocal & BIT45_MASK) != 0)
                {
                    ControlLocal &= BIT45_NOR;
                }
                //set bit 4-5, the rising edge bit4-5 is significant
                ControlLocal |= BIT45_MASK;
                Thread.Sleep(1);
                //clear bit 4-5
                ControlLocal &= BIT45_NOR;
                Thread.Sleep(1);
            }
        }

        #endregion

    }
}
