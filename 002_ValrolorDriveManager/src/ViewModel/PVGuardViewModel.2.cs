/*
 * Exposes a drive axis's end-dumping settings as pairs of properties: a raw integer "_par" value
 * and a double in user units derived from it through the axis FactorGroup. Setting a user-unit
 * property converts the value to increments and passes it to the raw setter. The raw setter
 * recomputes the user value rounded to two decimals, writes the raw value through
 * UpdateObjectDictionary and raises change notification under the user-unit name. EndDumpingEnable
 * is a bit field whose two low bits back two boolean flags, and the flag setters write back
 * through it.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    class PVGuardViewModel : AbstractViewModel
    {

        /// <summary>
        /// Raw position in increments; the user-unit double beside it is only ever derived from
        /// this value.
        /// </summary>
        int endDumpingLimitPositionRight_par;
        public int EndDumpingLimitPositionRight_par
        {
            get
            {
                return endDumpingLimitPositionRight_par;
            }
            set
            {
                endDumpingLimitPositionRight_par = value;
                // The user value is rebuilt from the raw value on every set. For example, with a
                // factor of 0.01, a raw 12345 becomes 123.45.
                endDumpingLimitPositionRight = value * FactorGroup.PositionIncs2User_trdVel;
                endDumpingLimitPositionRight = Math.Round(endDumpingLimitPositionRight, 2);
                UpdateObjectDictionary("EndDumpingLimitPositionRight_par", value);
                // Notification uses only the user-unit name, so bindings on the raw property name
                // are not told of changes.
                OnPropertyChanged("EndDumpingLimitPositionRight");
            }
        }
        double endDumpingLimitPositionRight;
        public double EndDumpingLimitPositionRight
        {
            get
            {
                return endDumpingLimitPositionRight;
            }
            set
            {
                endDumpingLimitPositionRight = value;
                // The raw setter overwrites the field assigned just above with the round-tripped
                // value. Because the cast truncates toward zero, an entry such as 1.239 can read
                // back lower once converted to increments and back.
                EndDumpingLimitPositionRight_par = (int)(value * FactorGroup.PositionUser2Incs_trdVel);
            }
        }

        int endDumpingLimitPositionLeft_par;
        public int EndDumpingLimitPositionLeft_par
        {
            get
            {
                return endDumpingLimitPositionLeft_par;
            }
            set
            {
                endDumpingLimitPositionLeft_par = value;
                endDumpingLimitPositionLeft = value * FactorGroup.PositionIncs2User_trdVel;
                endDumpingLimitPositionLeft = Math.Round(endDumpingLimitPositionLeft, 2);
                UpdateObjectDictionary("EndDumpingLimitPositionLeft_par", value);
                OnPropertyChanged("EndDumpingLimitPositionLeft");
            }
        }
        double endDumpingLimitPositionLeft;
        public double EndDumpingLimitPositionLeft
        {
            get
            {
                return endDumpingLimitPositionLeft;
            }
            set
            {
                endDumpingLimitPositionLeft = value;
                EndDumpingLimitPositionLeft_par = (int)(value * FactorGroup.PositionUser2Incs_trdVel);
            }
        }

        uint endDumpingLowVelocity_par;
        public uint EndDumpingLowVelocity_par
        {
            get
            {
                return endDumpingLowVelocity_par;
            }
            set
            {
                endDumpingLowVelocity_par = value;
                // The raw velocity is unsigned, unlike the signed position limits above.
                endDumpingLowVelocity = value * FactorGroup.VelocityIncs2User_trdVel;
                endDumpingLowVelocity = Math.Round(endDumpingLowVelocity, 2);
                UpdateObjectDictionary("EndDumpingLowVelocity_par", value);
                OnPropertyChanged("EndDumpingLowVelocity");
            }
        }
        double endDumpingLowVelocity;
        public double EndDumpingLowVelocity
        {
            get
            {
                return endDumpingLowVelocity;
            }
            set
            {
                endDumpingLowVelocity = value;
                EndDumpingLowVelocity_par = (uint)(value * FactorGroup.VelocityUser2Incs_trdVel);
            }
        }

        uint endDumpingacceleration_par;
        public uint EndDumpingacceleration_par
        {
            get
            {
                return endDumpingacceleration_par;
            }
            set
            {
                endDumpingacceleration_par = value;
                // Same pattern as velocity, using the acceleration conversion factors.
                endDumpingacceleration = value * FactorGroup.AccelerationIncs2User_trdVel;
                endDumpingacceleration = Math.Round(endDumpingacceleration, 2);
                UpdateObjectDictionary("EndDumpingacceleration_par", value);
                OnPropertyChanged("EndDumpingacceleration");
            }
        }
        double endDumpingacceleration;
        public double EndDumpingacceleration
        {
            get
            {
                return endDumpingacceleration;
            }
            set
            {
                endDumpingacceleration = value;
                EndDumpingacceleration_par = (uint)(value * FactorGroup.AccelerationUser2Incs_trdVel);
            }
        }


        byte endDumpingEnable;
        public byte EndDumpingEnable
        {
            get
            {
                return endDumpingEnable;
            }
            set
            {
                endDumpingEnable = value;
                // Bit 0 holds the enable state and bit 1 the fault state. The backing fields are
                // set directly, so the flag setters do not run again and cause another write.
                isEndDumpingEnabled_Flag = (value & 0x01) == 0x01;
                isEndDumpingFault_Flag = (value & 0x02) == 0x02;
                UpdateObjectDictionary("EndDumpingEnable", value);
                // Only the enable flag raises a change notification here; the fault flag's state
                // changes silently.
                OnPropertyChanged("IsEndDumpingEnabled_Flag");
            }
        }
        bool isEndDumpingEnabled_Flag;
        public bool IsEndDumpingEnabled_Flag
        {
            get
            {
                return isEndDumpingEnabled_Flag;
            }
            set
            {
                // The no-change check stops the EndDumpingEnable setter, which rewrites this
                // field, from running again for the same value.
                if (isEndDumpingEnabled_Flag != value)
                {
                    isEndDumpingEnabled_Flag = value;
                    if (value)
                    {
                        EndDumpingEnable |= 0x01;
                    }
                    else
                    {
                        // Masking with 0x02 clears bit 0 and every bit above bit 1. For example,
                        // 0x03 becomes 0x02, which the EndDumpingEnable setter decodes as disabled
                        // with the fault bit still set.
                        EndDumpingEnable &= 0x02;
                    }
                }
            }
        }

        bool isEndDumpingFault_Flag;

        public bool IsEndDumpingFault_Flag
        {
            get
            {
                return isEndDumpingFault_Flag;
            }
            set
            {
                if (isEndDumpingFault_Flag != value)
                {
                    isEndDumpingFault_Flag = value;
                    if (value)
                    {
                        EndDumpingEnable |= 0x02;
                    }
                    else
                    {
                        // Masking with 0x01 keeps only bit 0, so 0x03 becomes 0x01 and 0x06
                        // becomes 0x00.
                        EndDumpingEnable &= 0x01;
                    }
                }
            }
        }

        /// <summary>
        /// FactorGroup is read from the axis on each access, so conversions use whatever factors
        /// the axis holds at the moment of the set.
        /// </summary>
        public FactorGroup FactorGroup => dataService.Axis.FactorGroup;

        public PVGuardViewModel(DriveAxis axis) : base(axis)
        {
            // Only the raw property names are registered, and each matches the name passed to
            // UpdateObjectDictionary in its setter. Each is paired with a second key.
            AddProperty("EndDumpingEnable", "endDumpingEnable");
            AddProperty("EndDumpingLimitPositionRight_par", "endDumpingMaxPosition");
            AddProperty("EndDumpingLimitPositionLeft_par", "endDumpingMinPosition");
            AddProperty("EndDumpingLowVelocity_par", "endDumpingMinVelocity");
            AddProperty("EndDumpingacceleration_par", "endDumpingAcceleration");
        }

    }
}
