/*
 * Shows a power supply's monitor values as they arrive. The constructor links each property to an
 * object dictionary entry through AddProperty. Every setter just stores the value and raises a
 * change notification; none writes back, scales or decodes anything. Status words such as
 * Pw_Func_St_Flt_Bits are kept as whole numbers.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel of the MonitorPsu view.
    /// This view shows general monitor data about a Psu.
    /// </summary>
    internal class MonitorPsuViewModel : AbstractViewModel
    {
        #region Declarations

        /// <summary>
        /// Status of the PSU.
        /// </summary>
        private PsuStatusEnum psuStatus;

        /// <summary>
        /// Raw unsigned 16-bit values, stored unchanged, with no scaling applied in this class.
        /// </summary>
        private UInt16 u1phase_Filt_V10;
        private UInt16 u1value_Peak_V10;
        private UInt16 v1phase_Filt_V10;
        private UInt16 v1value_Peak_V10;
        private UInt16 w1phase_Filt_V10;
        private UInt16 w1value_Peak_V10;
        private UInt16 vbus_Filt_V10;
        private UInt16 ntc_Rad_Ohm;
        private UInt16 pw_Func_St_Flt_Bits;
        private UInt16 in_3phase_St;
        private UInt16 vbus_St;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the factor group from drive.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                // Read from the axis on each access rather than stored.
                return this.dataService.Axis.FactorGroup;
            }
        }

        /// <summary>
        /// Gets and sets the Psu status.
        /// </summary>
        public PsuStatusEnum PsuStatus
        {
            get { return psuStatus; }
            set
            {
                // Only displayed here. The fault reset that checks this status runs from
                // InfoPowerSupplyViewModel, which re-synchronizes PSU_STATUS itself before
                // deciding.
                psuStatus = value;
                OnPropertyChanged("PsuStatus");
            }
        }

        public UInt16 U1phase_Filt_V10
        {
            get
            {
                return u1phase_Filt_V10;
            }
            set
            {
                u1phase_Filt_V10 = value;
                OnPropertyChanged("U1phase_Filt_V10");
            }
        }

        public UInt16 U1value_Peak_V10
        {
            get
            {
                return u1value_Peak_V10;
            }
            set
            {
                u1value_Peak_V10 = value;
                OnPropertyChanged("U1value_Peak_V10");
            }
        }

        public UInt16 V1phase_Filt_V10
        {
            get
            {
                return v1phase_Filt_V10;
            }
            set
            {
                v1phase_Filt_V10 = value;
                OnPropertyChanged("V1phase_Filt_V10");
            }
        }

        public UInt16 V1value_Peak_V10
        {
            get
            {
                return v1value_Peak_V10;
            }
            set
            {
                v1value_Peak_V10 = value;
                OnPropertyChanged("V1value_Peak_V10");
            }
        }

        public UInt16 W1phase_Filt_V10
        {
            get
            {
                return w1phase_Filt_V10;
            }
            set
            {
                w1phase_Filt_V10 = value;
                OnPropertyChanged("W1phase_Filt_V10");
            }
        }

        public UInt16 W1value_Peak_V10
        {
            get
            {
                return w1value_Peak_V10;
            }
            set
            {
                w1value_Peak_V10 = value;
                OnPropertyChanged("W1value_Peak_V10");
            }
        }

        public UInt16 Vbus_Filt_V10
        {
            get
            {
                return vbus_Filt_V10;
            }
            set
            {
                vbus_Filt_V10 = value;
                OnPropertyChanged("Vbus_Filt_V10");
            }
        }

        public UInt16 Ntc_Rad_Ohm
        {
            get
            {
                return ntc_Rad_Ohm;
            }
            set
            {
                ntc_Rad_Ohm = value;
                OnPropertyChanged("Ntc_Rad_Ohm");
            }
        }

        public UInt16 Pw_Func_St_Flt_Bits
        {
            get
            {
                return pw_Func_St_Flt_Bits;
            }
            set
            {
                // Kept as the full bit field. No individual bits are split out here, unlike
                // IOStatus in MonitorGenViewModel.
                pw_Func_St_Flt_Bits = value;
                OnPropertyChanged("Pw_Func_St_Flt_Bits");
            }
        }

        public UInt16 In_3phase_St
        {
            get
            {
                return in_3phase_St;
            }
            set
            {
                in_3phase_St = value;
                OnPropertyChanged("In_3phase_St");
            }
        }

        public UInt16 Vbus_St
        {
            get
            {
                return vbus_St;
            }
            set
            {
                vbus_St = value;
                OnPropertyChanged("Vbus_St");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Base constructor of the class.
        /// </summary>
        /// <param name="axis">Wrapped drive axis</param>
        public MonitorPsuViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "Monitor";
            // Twelve properties are linked in all, PsuStatus first. The entry names mostly differ
            // from the property names only in letter case, as with U1phase_Filt_V10 and
            // U1phase_FILT_V10.
            AddProperty("PsuStatus", "PSU_STATUS");
            AddProperty("U1phase_Filt_V10", "U1phase_FILT_V10");
            AddProperty("U1value_Peak_V10", "U1VALUE_PEAK_V10");
            AddProperty("V1phase_Filt_V10", "V1phase_FILT_V10");
            AddProperty("V1value_Peak_V10", "V1VALUE_PEAK_V10");
            AddProperty("W1phase_Filt_V10", "W1phase_FILT_V10");
            AddProperty("W1value_Peak_V10", "W1VALUE_PEAK_V10");
            AddProperty("Vbus_Filt_V10", "VBUS_FILT_V10");
            AddProperty("Ntc_Rad_Ohm", "NTC_RAD_OHM");
            AddProperty("Pw_Func_St_Flt_Bits", "PW_FUNC_ST_FLT_bits");
            AddProperty("In_3phase_St", "IN_3PHASE_ST");
            AddProperty("Vbus_St", "VBUS_ST");
        }
        #endregion;
    }
}
