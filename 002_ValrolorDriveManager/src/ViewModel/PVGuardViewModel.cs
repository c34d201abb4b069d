/*
 * Lets the user edit the end-damping guard of one drive axis: right and left position limits, a
 * low velocity and an acceleration, plus an enable byte that holds an enable bit and a fault bit.
 * The drive side works in increments. Each increment-side setter writes the dictionary and derives
 * a rounded user-unit value through FactorGroup. Each user-unit setter converts back and routes
 * through the increment setter, so the two values stay consistent. The two boolean flags and the
 * enable byte update each other through the byte's setter.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    class PVGuardViewModel : AbstractViewModel
    {   
        /// <summary>
        /// Each quantity is held twice: the _par field in drive increments, which is what is bound
        /// to the dictionary, and a double in user units rounded to two decimals.
        /// </summary>
        private int endDumpingLimitPositionRight_par;
        private double endDumpingLimitPositionRight;
        private int endDumpingLimitPositionLeft_par;
        private double endDumpingLimitPositionLeft;
        private uint endDumpingLowVelocity_par;
        private double endDumpingLowVelocity;
        private uint endDumpingacceleration_par;
        private double endDumpingacceleration;

        private byte endDumpingEnable;
        private bool isEndDumpingEnabled_Flag;
        private bool isEndDumpingFault_Flag;

        #region Nested Properties
        public int EndDumpingLimitPositionRight_par
        {
            get
            {
                return endDumpingLimitPositionRight_par;
            }

            set
            {
                endDumpingLimitPositionRight_par = value;

                //Scaling - EndDumpingLimitPositionRight_par from inc to user
                endDumpingLimitPositionRight = value * FactorGroup.PositionIncs2User_trdVel;
                // Rounding to two decimals lets the displayed value differ slightly from the
                // increments; Math.Round sends midpoints to the even digit by default.
                endDumpingLimitPositionRight = System.Math.Round(endDumpingLimitPositionRight, 2);

                UpdateObjectDictionary("EndDumpingLimitPositionRight_par", value);
                // Only the user-unit property is notified here; the _par property raises no
                // notification of its own.
                OnPropertyChanged("EndDumpingLimitPositionRight");
            }
        }

        public double EndDumpingLimitPositionRight
        {
            get
            {
                return endDumpingLimitPositionRight;
            }
            set
            {
                // The user value is stored first. It is then converted to increments with a cast
                // that truncates toward zero, and the _par setter overwrites the user value with
                // the increments scaled back and rounded. Example with 1000 increments per unit:
                // 1.23456 gives 1234 increments, shown again as 1.23.
                endDumpingLimitPositionRight = value;

                //Scaling - EndDumpingLimitPositionRight_par from user to inc
                EndDumpingLimitPositionRight_par = (int)(value * FactorGroup.PositionUser2Incs_trdVel);
            }
        }

        public int EndDumpingLimitPositionLeft_par
        {
            get
            {
                return endDumpingLimitPositionLeft_par;
            }

            set
            {
                endDumpingLimitPositionLeft_par = value;

                //Scaling - EndDumpingLimitPositionLeft_par from inc to user
                endDumpingLimitPositionLeft = value * FactorGroup.PositionIncs2User_trdVel;
                endDumpingLimitPositionLeft = System.Math.Round(endDumpingLimitPositionLeft, 2);

                UpdateObjectDictionary("EndDumpingLimitPositionLeft_par", value);
                OnPropertyChanged("EndDumpingLimitPositionLeft");
            }
        }

        public double EndDumpingLimitPositionLeft
        {
            get
            {
                return endDumpingLimitPositionLeft;
            }
            set
            {
                endDumpingLimitPositionLeft = value;

                //Scaling - EndDumpingLimitPositionLeft_par from user to inc
                EndDumpingLimitPositionLeft_par = (int)(value * FactorGroup.PositionUser2Incs_trdVel);
            }
        }

        public uint EndDumpingLowVelocity_par
        {
            get
            {
                return endDumpingLowVelocity_par;
            }

            set
            {
                endDumpingLowVelocity_par = value;

                //Scaling - EndDumpingLowVelocity_par from inc to user
                endDumpingLowVelocity = value * FactorGroup.VelocityIncs2User_trdVel;
                endDumpingLowVelocity = System.Math.Round(endDumpingLowVelocity, 2);

                UpdateObjectDictionary("EndDumpingLowVelocity_par", value);
                OnPropertyChanged("EndDumpingLowVelocity");
            }
        }

        public double EndDumpingLowVelocity
        {
            get
            {
                return endDumpingLowVelocity;
            }
            set
            {
                // Same round trip as the position limits, but the cast is to uint, so the
                // increments side carries no sign.
                endDumpingLowVelocity = value;

                //Scaling - EndDumpingLowVelocity_par from user to inc
                EndDumpingLowVelocity_par = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        public uint EndDumpingacceleration_par
        {
            get
            {
                return endDumpingacceleration_par;
            }

            set
            {
                endDumpingacceleration_par = value;

                //Scaling - EndDumpingacceleration_par from inc to user
                endDumpingacceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                endDumpingacceleration = System.Math.Round(endDumpingacceleration, 2);

                UpdateObjectDictionary("EndDumpingacceleration_par", value);
                OnPropertyChanged("EndDumpingacceleration");
            }
        }

        public double EndDumpingacceleration
        {
            get
            {
                return endDumpingacceleration;
            }
            set
            {
                endDumpingacceleration = value;

                //Scaling - EndDumpingacceleration_par from user to inc
                EndDumpingacceleration_par = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }

        public byte EndDumpingEnable
        {
            get
            {
                return endDumpingEnable;
            }
            set
            {
                endDumpingEnable = value;
                // Bit 0 is the enable flag and bit 1 the fault flag; higher bits stay in the byte
                // but neither flag shows them. Both flags are recomputed from every new byte.
                isEndDumpingEnabled_Flag = (value & 0x01) == 0x01;
                isEndDumpingFault_Flag = (value & 0x02) == 0x02;
                UpdateObjectDictionary("EndDumpingEnable", value);
                OnPropertyChanged("IsEndDumpingEnabled_Flag");
                OnPropertyChanged("IsEndDumpingFault_Flag");
            }
        }

        public bool IsEndDumpingEnabled_Flag
        {
            get
            {
                return isEndDumpingEnabled_Flag;
            }

            set
            {
                // Acts only on a change. Setting ORs in 0x01. Clearing masks with 0x02, which
                // keeps the fault bit but drops bit 0 and any higher bits: 0x07 becomes 0x02. The
                // compound assignment goes through EndDumpingEnable, so the byte is written and
                // both flags are derived again.
                if (isEndDumpingEnabled_Flag != value)
                {
                    isEndDumpingEnabled_Flag = value;

                    if (value == true)
                    {
                        EndDumpingEnable |= 0x01;
                    }
                    else
                    {
                        EndDumpingEnable &= 0x02;
                    }
                }
            }
        }

        public bool IsEndDumpingFault_Flag
        {
            get
            {
                return isEndDumpingFault_Flag;
            }

            set
            {
                // Mirrors the enable flag for bit 1: clearing masks with 0x01, so 0x03 becomes
                // 0x01.
                if (isEndDumpingFault_Flag != value)
                {
                    isEndDumpingFault_Flag = value;

                    if (value == true)
                    {
                        EndDumpingEnable |= 0x02;
                    }
                    else
                    {
                        EndDumpingEnable &= 0x01;
                    }
                }
            }
        }

        /// <summary>
        /// Fetched on every access rather than cached, so each conversion uses whatever factor
        /// group is current at that moment.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }

        #endregion

        /// <summary>
        /// Only the enable byte and the four _par properties are registered. The user-unit values
        /// are never bound to the dictionary and exist only as conversions of those properties.
        /// </summary>
        public PVGuardViewModel(DriveAxis axis)
            : base(axis)
        {
            this.AddProperty("EndDumpingEnable", "endDumpingEnable");
            this.AddProperty("EndDumpingLimitPositionRight_par", "endDumpingMaxPosition");
            this.AddProperty("EndDumpingLimitPositionLeft_par", "endDumpingMinPosition");
            this.AddProperty("EndDumpingLowVelocity_par", "endDumpingMinVelocity");
            this.AddProperty("EndDumpingacceleration_par", "endDumpingAcceleration");

        }
    }

}
