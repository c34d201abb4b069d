/*
 * Exposes power-supply measurements and status words to the power-supply monitor page. The
 * constructor pairs each property with an object-dictionary entry name through AddProperty. Every
 * setter only stores the value and raises PropertyChanged, with no scaling, masking or write-back,
 * so the view receives the raw UInt16 and enum values. No setter depends on another, so the order
 * in which values arrive does not matter.
 */
using System;
using System.Timers;

using Valrolor.DriveManager;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Converter;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.IO;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.View;
using System.Windows.Interactivity;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Utilities;

namespace Valrolor.DriveManager.ViewModel
{
    class MonitorPsuViewModel : AbstractViewModel
    {
        public FactorGroup FactorGroup
        {
            get { return dataService.Axis.FactorGroup; }
        }

        /// <summary>
        /// Reads the same PSU_STATUS entry that InfoPowerSupplyViewModel checks before a fault
        /// reset; here the value is only displayed.
        /// </summary>
        PsuStatusEnum psuStatus;
        public PsuStatusEnum PsuStatus
        {
            get { return psuStatus; }

            set
            {
                psuStatus = value;

                OnPropertyChanged("PsuStatus");
            }
        }

        /// <summary>
        /// The phase, peak and bus readings below are stored exactly as received, with no
        /// factor-group scaling.
        /// </summary>
        UInt16 u1phase_Filt_V10;
        public UInt16 U1phase_Filt_V10
        {
            get { return u1phase_Filt_V10; }

            set
            {
                u1phase_Filt_V10 = value;

                OnPropertyChanged("U1phase_Filt_V10");
            }
        }

        UInt16 u1value_Peak_V10;
        public UInt16 U1value_Peak_V10
        {
            get { return u1value_Peak_V10; }

            set
            {
                u1value_Peak_V10 = value;

                OnPropertyChanged("U1value_Peak_V10");
            }
        }

        UInt16 v1phase_Filt_V10;
        public UInt16 V1phase_Filt_V10
        {
            get { return v1phase_Filt_V10; }

            set
            {
                v1phase_Filt_V10 = value;

                OnPropertyChanged("V1phase_Filt_V10");
            }
        }

        UInt16 v1value_Peak_V10;
        public UInt16 V1value_Peak_V10
        {
            get { return v1value_Peak_V10; }

            set
            {
                v1value_Peak_V10 = value;

                OnPropertyChanged("V1value_Peak_V10");
            }
        }

        UInt16 w1phase_Filt_V10;
        public UInt16 W1phase_Filt_V10
        {
            get { return w1phase_Filt_V10; }

            set
            {
                w1phase_Filt_V10 = value;

                OnPropertyChanged("W1phase_Filt_V10");
            }
        }

        UInt16 w1value_Peak_V10;
        public UInt16 W1value_Peak_V10
        {
            get { return w1value_Peak_V10; }

            set
            {
                w1value_Peak_V10 = value;

                OnPropertyChanged("W1value_Peak_V10");
            }
        }

        UInt16 vbus_Filt_V10;
        public UInt16 Vbus_Filt_V10
        {
            get { return vbus_Filt_V10; }

            set
            {
                vbus_Filt_V10 = value;

                OnPropertyChanged("Vbus_Filt_V10");
            }
        }

        UInt16 ntc_Rad_Ohm;
        public UInt16 Ntc_Rad_Ohm
        {
            get { return ntc_Rad_Ohm; }

            set
            {
                ntc_Rad_Ohm = value;

                OnPropertyChanged("Ntc_Rad_Ohm");
            }
        }

        /// <summary>
        /// Kept as one raw word; it is not split into separate flags the way MonitorGenViewModel
        /// splits IOStatus.
        /// </summary>
        UInt16 pw_Func_St_Flt_Bits;
        public UInt16 Pw_Func_St_Flt_Bits
        {
            get { return pw_Func_St_Flt_Bits; }

            set
            {
                pw_Func_St_Flt_Bits = value;

                OnPropertyChanged("Pw_Func_St_Flt_Bits");
            }
        }

        /// <summary>
        /// The two state words below are likewise shown as raw numbers, with no enum or bit
        /// decoding.
        /// </summary>
        UInt16 in_3phase_St;
        public UInt16 In_3phase_St
        {
            get { return in_3phase_St; }

            set
            {
                in_3phase_St = value;

                OnPropertyChanged("In_3phase_St");
            }
        }

        UInt16 vbus_St;
        public UInt16 Vbus_St
        {
            get { return vbus_St; }

            set
            {
                vbus_St = value;

                OnPropertyChanged("Vbus_St");
            }
        }

        /// <summary>
        /// Each property name matches its entry name apart from letter case, except PsuStatus,
        /// which uses PSU_STATUS as the info page does.
        /// </summary>
        public MonitorPsuViewModel(DriveAxis axis) :
            base(axis)
        {
            ViewModelName = "Monitor";

            //General status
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
    }
}
