/*
 * Edits fifteen 16-bit power-supply and fault thresholds for one drive axis. Each property setter
 * stores the value, raises its change, and passes the property's name and value to
 * UpdateObjectDictionary. The constructor pairs each property name with an upper-case key through
 * AddProperty. The same name string appears in the property setter and in AddProperty, so renaming
 * a property means changing both strings, or the pairing breaks without any compile error.
 * RefreshContent and ReloadViewSync add nothing beyond the base class.
 */
using Valrolor.DriveManager.Model;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    class PowerSupplyViewModel : AbstractViewModel
    {
        /// <summary>
        /// A copy of the axis given to the constructor, kept alongside the one passed to the base
        /// class.
        /// </summary>
        private DriveAxis axis;

        /// <summary>
        /// Every threshold is a UInt16 in the range 0 to 65535. The setters accept any such value
        /// without comparing related pairs, such as the undervoltage and overvoltage limits or the
        /// temperature warning and fault limits.
        /// </summary>
        private UInt16 phase_Max;
        private UInt16 phase_Min;
        private UInt16 no_Input_Phase;
        private UInt16 zero_Input_Phase;
        private UInt16 vbus_Min;
        private UInt16 vbus_Undervoltage;
        private UInt16 vbus_Overvoltage;
        private UInt16 vbus_On;
        private UInt16 vbus_Rec_On;
        private UInt16 vbus_Rec_Off;
        private UInt16 ntc_Rad_Fault;
        private UInt16 ntc_Rad_Warning;
        private UInt16 can_Reset_Fault;
        private UInt16 can_Rec_Pwsinit;
        private UInt16 can_Rec_Pwsst8;


        public UInt16 Phase_Max
        {
            get { return phase_Max; }
            // The field is stored before the notification, so listeners read the new value. Every
            // assignment is passed on to UpdateObjectDictionary, even when the value has not
            // changed.
            set { phase_Max = value; OnPropertyChanged("Phase_Max"); UpdateObjectDictionary("Phase_Max", value); }
        }

        public UInt16 Phase_Min
        {
            get { return phase_Min; }
            set { phase_Min = value; OnPropertyChanged("Phase_Min"); UpdateObjectDictionary("Phase_Min", value); }
        }

        public UInt16 No_Input_Phase
        {
            get { return no_Input_Phase; }
            set { no_Input_Phase = value; OnPropertyChanged("No_Input_Phase"); UpdateObjectDictionary("No_Input_Phase", value); }
        }

        public UInt16 Zero_Input_Phase
        {
            get { return zero_Input_Phase; }
            set { zero_Input_Phase = value; OnPropertyChanged("Zero_Input_Phase"); UpdateObjectDictionary("Zero_Input_Phase", value); }
        }

        public UInt16 Vbus_Min
        {
            get { return vbus_Min; }
            set { vbus_Min = value; OnPropertyChanged("Vbus_Min"); UpdateObjectDictionary("Vbus_Min", value); }
        }

        public UInt16 Vbus_Undervoltage
        {
            get { return vbus_Undervoltage; }
            set { vbus_Undervoltage = value; OnPropertyChanged("Vbus_Undervoltage"); UpdateObjectDictionary("Vbus_Undervoltage", value); }
        }

        public UInt16 Vbus_Overvoltage
        {
            get { return vbus_Overvoltage; }
            set { vbus_Overvoltage = value; OnPropertyChanged("Vbus_Overvoltage"); UpdateObjectDictionary("Vbus_Overvoltage", value); }
        }

        public UInt16 Vbus_On
        {
            get { return vbus_On; }
            set { vbus_On = value; OnPropertyChanged("Vbus_On"); UpdateObjectDictionary("Vbus_On", value); }
        }

        public UInt16 Vbus_Rec_On
        {
            get { return vbus_Rec_On; }
            set { vbus_Rec_On = value; OnPropertyChanged("Vbus_Rec_On"); UpdateObjectDictionary("Vbus_Rec_On", value); }
        }

        public UInt16 Vbus_Rec_Off
        {
            get { return vbus_Rec_Off; }
            set { vbus_Rec_Off = value; OnPropertyChanged("Vbus_Rec_Off"); UpdateObjectDictionary("Vbus_Rec_Off", value); }
        }

        public UInt16 Ntc_Rad_Fault
        {
            get { return ntc_Rad_Fault; }
            set { ntc_Rad_Fault = value; OnPropertyChanged("Ntc_Rad_Fault"); UpdateObjectDictionary("Ntc_Rad_Fault", value); }
        }

        public UInt16 Ntc_Rad_Warning
        {
            get { return ntc_Rad_Warning; }
            set { ntc_Rad_Warning = value; OnPropertyChanged("Ntc_Rad_Warning"); UpdateObjectDictionary("Ntc_Rad_Warning", value); }
        }

        public UInt16 Can_Reset_Fault
        {
            get { return can_Reset_Fault; }
            set { can_Reset_Fault = value; OnPropertyChanged("Can_Reset_Fault"); UpdateObjectDictionary("Can_Reset_Fault", value); }
        }

        public UInt16 Can_Rec_Pwsinit
        {
            get { return can_Rec_Pwsinit; }
            set { can_Rec_Pwsinit = value; OnPropertyChanged("Can_Rec_Pwsinit"); UpdateObjectDictionary("Can_Rec_Pwsinit", value); }
        }

        public UInt16 Can_Rec_Pwsst8
        {
            get { return can_Rec_Pwsst8; }
            set { can_Rec_Pwsst8 = value; OnPropertyChanged("Can_Rec_Pwsst8"); UpdateObjectDictionary("Can_Rec_Pwsst8", value); }
        }

        public PowerSupplyViewModel(DriveAxis axis)
            : base(axis)
        {
            this.axis = axis;

            ViewModelName = "Power Supply";

            // The first string of each pair must be exactly the property's name, the same string
            // its setter uses. The second is the key that goes with it.
            AddProperty("Phase_Max", "PHASE_MAX");
            AddProperty("Phase_Min", "PHASE_MIN");
            AddProperty("No_Input_Phase", "NO_INPUT_PHASE");
            AddProperty("Zero_Input_Phase", "ZERO_INPUT_PHASE");
            AddProperty("Vbus_Min", "VBUS_MIN");
            AddProperty("Vbus_Undervoltage", "VBUS_UNDERVOLTAGE");
            AddProperty("Vbus_Overvoltage", "VBUS_OVERVOLTAGE");
            AddProperty("Vbus_On", "VBUS_ON");
            AddProperty("Vbus_Rec_On", "VBUS_REC_ON");
            AddProperty("Vbus_Rec_Off", "VBUS_REC_OFF");
            AddProperty("Ntc_Rad_Fault", "NTC_RAD_FAULT");
            AddProperty("Ntc_Rad_Warning", "NTC_RAD_WARNING");
            AddProperty("Can_Reset_Fault", "CAN_RESET_FAULT");
            AddProperty("Can_Rec_Pwsinit", "CAN_REC_PWSINIT");
            AddProperty("Can_Rec_Pwsst8", "CAN_REC_PWSST8");
        }

        /// <summary>
        /// Behaves exactly as the base class.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
        }
    }
}
