/*
 * Mirrors a drive axis's live object-dictionary values into bindable properties for a monitor
 * screen. The constructor pairs each property with an object name through AddProperty. Setters
 * scale or mask the raw value, and some getters round it, before OnPropertyChanged announces the
 * change. The IOStatus setter splits one packed word into separate signal flags, and each flag
 * raises its own notification. Each property keeps its value in its own backing field.
 */
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorWindViewModel : AbstractViewModel
    {
        /// <summary>
        /// Keeps bits 0–3, 5 and 6 of the CiA 402 status word, the bits that define the state
        /// machine state, and clears bit 4 and everything above bit 6.
        /// </summary>
        const ushort FSM_MASK = 0b1101111;

        /// <summary>
        /// Passes the axis's unit-conversion factors straight through; no copy is kept here.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                return Axis.FactorGroup;
            }
        }

        Cia402State driveState;
        public Cia402State DriveStatus
        {
            get
            {
                return driveState;
            }
            set
            {
                // Masking lets status words that differ only in unrelated bits map to the same
                // state value, e.g. 0x0237 & 0x6F = 0x27.
                driveState = (Cia402State)((ushort)value & FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        float gridVoltage;
        public float GridVoltage
        {
            get
            {
                // Rounds to whole volts for display, e.g. a stored 229.8 reads as 230.
                return (float)(Math.Round(gridVoltage, 0));
            }
            set
            {
                // Treats the incoming value as a peak and stores the RMS equivalent by dividing by
                // √2, e.g. 325 becomes about 229.8.
                gridVoltage = value / (float)Math.Sqrt(2);
                OnPropertyChanged("GridVoltage");
            }
        }

        float gridFrequency;
        public float GridFrequency
        {
            get
            {
                // Rounds to two decimals, e.g. 49.987 reads as 49.99.
                return (float)Math.Round(gridFrequency, 2);
            }
            set
            {
                gridFrequency = value;
                OnPropertyChanged("GridFrequency");
            }
        }

        uint dCBus;
        public uint DCBus
        {
            get
            {
                return dCBus;
            }
            set
            {
                // Integer division by 1000 truncates rather than rounds, e.g. 565800 becomes 565
                // and anything below 1000 becomes 0.
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }

        bool activeSTO;
        public bool ActiveSTO
        {
            get
            {
                return activeSTO;
            }
            set
            {
                activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }

        float heatsinkTemperature;
        public float HeatsinkTemperature
        {
            get
            {
                return heatsinkTemperature;
            }
            set
            {
                heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
            }
        }

        float realPower;
        public float RealPower
        {
            get
            {
                return realPower;
            }
            set
            {
                // Scales by 1/1000 and rounds to two decimals when written, so the getter returns
                // the scaled value, e.g. 1234.5 becomes 1.23.
                realPower = (float)Math.Round(value / 1000d, 2);
                OnPropertyChanged("RealPower");
            }
        }

        float reactivePower;
        public float ReactivePower
        {
            get
            {
                return reactivePower;
            }
            set
            {
                // Same scaling as RealPower: divide by 1000, then round to two decimals.
                reactivePower = (float)Math.Round(value / 1000d, 2);
                OnPropertyChanged("ReactivePower");
            }
        }

        float measuredIq;
        public double MeasuredIq
        {
            get
            {
                // Unlike the power properties, the raw value is stored and the conversion happens
                // on every read: dividing by √2 and rounding to two decimals, e.g. a stored 10
                // reads as 7.07.
                return (Math.Round(measuredIq / Math.Sqrt(2), 2));
            }
            set
            {
                // Narrowing to float drops precision beyond about seven significant digits before
                // the getter rounds.
                measuredIq = (float)(value);
                OnPropertyChanged("MeasuredIq");
            }
        }

        float measuredId;
        public double MeasuredId
        {
            get
            {
                // Same peak-to-RMS conversion on read as MeasuredIq.
                return (Math.Round(measuredId / Math.Sqrt(2), 2));
            }
            set
            {
                measuredId = (float)(value);
                OnPropertyChanged("MeasuredId");
            }
        }
        float ioutU;

        public double IoutU
        {
            get
            {
                // No scaling here, only rounding to three decimals on read; the V and W phases
                // work the same way.
                return (Math.Round(ioutU, 3));
            }
            set
            {
                ioutU = (float)(value);
                OnPropertyChanged("IoutU");
            }
        }

        float ioutV;
        public double IoutV
        {
            get
            {
                return (Math.Round(ioutV, 3));
            }
            set
            {
                ioutV = (float)(value);
                OnPropertyChanged("IoutV");
            }
        }
        float ioutW;

        public double IoutW
        {
            get
            {
                return (Math.Round(ioutW, 3));
            }
            set
            {
                ioutW = (float)(value);
                OnPropertyChanged("IoutW");
            }
        }

        /// <summary>
        /// Computed on every read from whether the dictionary contains iout_rms[0]. No change
        /// notification is raised for it, so bindings see only the value present when they first
        /// read it.
        /// </summary>
        public bool IsSinglePhaseCurrentVisible
        {
            get
            {
                return Axis.OD.findObject("iout_rms[0]") != null;
            }
        }

        /// <summary>
        /// Each AddProperty call pairs a property name of this class with an object-dictionary
        /// name. The names must match the property names exactly, since they are plain strings.
        /// </summary>
        public MonitorWindViewModel(Model.DriveAxis axis) : base(axis)
        {
            ViewModelName = "Monitor";

            AddProperty("DriveStatus", "statusWord");
            // Grid frequency is paired with freq_rete if the dictionary has it, otherwise with
            // gridFrequency. If neither exists, no pairing is added and GridFrequency stays 0.
            if (axis.OD.findObject("freq_rete")!=null)
            {
                AddProperty("GridFrequency", "freq_rete");
            }
            else if (axis.OD.findObject("gridFrequency") != null) 
            {

                AddProperty("GridFrequency", "gridFrequency");
            }
            // The remaining pairings are added without checking the dictionary for the object.
            AddProperty("GridVoltage", "tri_phase_peakF");
            AddProperty("DCBus", "dcLinkVoltage"); 
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            AddProperty("RealPower", "f_activePower");
            AddProperty("ReactivePower", "f_reactivePower");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            // IOStatus receives the packed digital I/O word, and its setter fills in the
            // individual input, output, STO, IOA–IOC and drive-OK flags below.
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("IoutU", "iout_rms[0]");
            AddProperty("IoutV", "iout_rms[1]");
            AddProperty("IoutW", "iout_rms[2]");
            AddProperty("MotorTemperature", "motorTemperature");
        }


        bool input01IsHigh;
        public bool Input01IsHigh
        {
            get
            {
                return input01IsHigh;
            }
            set
            {
                input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

        bool input02IsHigh;
        public bool Input02IsHigh
        {
            get
            {
                return input02IsHigh;
            }
            set
            {
                input02IsHigh = value;
                OnPropertyChanged("Input02IsHigh");
            }
        }

        bool output01IsHigh;
        public bool Output01IsHigh
        {
            get
            {
                return output01IsHigh;
            }
            set
            {
                output01IsHigh = value;
                OnPropertyChanged("Output01IsHigh");
            }
        }

        bool output02IsHigh;
        public bool Output02IsHigh
        {
            get
            {
                return output02IsHigh;
            }
            set
            {
                output02IsHigh = value;
                OnPropertyChanged("Output02IsHigh");
            }
        }

        bool sTOIsHigh;
        public bool STOIsHigh
        {
            get
            {
                return sTOIsHigh;
            }
            set
            {
                sTOIsHigh = value;
                OnPropertyChanged("STOIsHigh");
            }
        }
        bool isDriveOK;
        public bool IsDriveOK
        {
            get
            {
                return isDriveOK;
            }
            set
            {
                isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }
        bool iOAIsHigh;
        public bool IOAIsHigh
        {
            get
            {
                return iOAIsHigh;
            }
            set
            {
                iOAIsHigh = value;
                OnPropertyChanged("IOAIsHigh");
            }
        }

        bool iOBIsHigh;
        public bool IOBIsHigh
        {
            get
            {
                return iOBIsHigh;
            }
            set
            {
                iOBIsHigh = value;
                OnPropertyChanged("IOBIsHigh");
            }
        }

        bool iOCIsHigh;
        public bool IOCIsHigh
        {
            get
            {
                return iOCIsHigh;
            }
            set
            {
                iOCIsHigh = value;
                OnPropertyChanged("IOCIsHigh");
            }
        }

        ushort iOStatus;
        public ushort IOStatus
        {
            get
            {
                return iOStatus;
            }
            set
            {
                this.iOStatus = value;
                // Bit layout: 0x01 and 0x02 are inputs 1–2, 0x04 is STO, 0x10–0x40 are IOA–IOC,
                // 0x100 and 0x200 are outputs 1–2, and 0x400 is drive OK. Bit 3 and bits 11–15 are
                // ignored. Example: 0x405 sets Input01IsHigh, STOIsHigh and IsDriveOK, and clears
                // the rest.
                this.Input01IsHigh = (this.iOStatus & 0x01) != 0 ? true : false ;
                this.Input02IsHigh = (this.iOStatus & 0x02) != 0 ? true : false ;
                this.STOIsHigh = (this.iOStatus & 0x04) != 0 ? true : false ;
                this.IOAIsHigh = (this.iOStatus & 0x10) != 0 ? true : false ;
                this.IOBIsHigh = (this.iOStatus & 0x20) != 0 ? true : false ;
                this.IOCIsHigh = (this.iOStatus & 0x40) != 0 ? true : false ;
                this.Output01IsHigh = (this.iOStatus & 0x100) != 0 ? true : false ;
                this.Output02IsHigh = (this.iOStatus & 0x200) != 0 ? true : false ;
                this.IsDriveOK = (this.iOStatus & 0x400) != 0 ? true : false ;
                // Raised after all the flags are updated, so a listener reacting to IOStatus
                // already sees consistent per-signal values.
                OnPropertyChanged("IOStatus");
            }
        }


        ushort motorTemperature;
        public ushort MotorTemperature
        {
            get
            {
                return motorTemperature;
            }
            set
            {
                // Stored as received, with no scaling or rounding, unlike the heatsink
                // temperature's float type.
                motorTemperature = value;
                OnPropertyChanged("MotorTemperature");
            }
        }

    }
}
