/*
 * Exposes the power supply thresholds of one drive axis as bindable ushort properties, each tied
 * to an entry of the drive's object dictionary. The constructor registers every property name with
 * its dictionary key through AddProperty. Every setter then stores the value, raises change
 * notification and passes the same property name and value to UpdateObjectDictionary. That shared
 * name string is what links the property, its notification and its dictionary entry. Loading and
 * reloading are left entirely to the base class.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Model;

    class PowerSupplyViewModel : AbstractViewModel
    {
        private DriveAxis axis;
        /// <summary>
        /// Backing fields for the bound properties; within this class, only the setters below write
        /// them.
        /// </summary>
        private ushort phase_Max;
        private ushort phase_Min;
        private ushort no_Input_Phase;
        private ushort zero_Input_Phase;
        private ushort vbus_Min;
        private ushort vbus_Undervoltage;
        private ushort vbus_Overvoltage;
        private ushort vbus_On;
        private ushort vbus_Rec_On;
        private ushort vbus_Rec_Off;
        private ushort ntc_Rad_Fault;
        private ushort ntc_Rad_Warning;
        private ushort can_Reset_Fault;
        private ushort can_Rec_Pwsinit;
        private ushort can_Rec_Pwsst8;

        // phase max
        public ushort Phase_Max
        {
            get
            {
                return this.phase_Max;
            }
            set
            {
                // Every setter follows the same order: store, notify, then write to the object
                // dictionary under the property's own name. That name must be the same string
                // registered for it with AddProperty in the constructor.
                phase_Max = value;
                OnPropertyChanged("Phase_Max");
                UpdateObjectDictionary("Phase_Max", value);
            }
        }
        // phase min
        public ushort Phase_Min
        {
            get
            {
                return this.phase_Min;
            }
            set
            {
                phase_Min = value;
                OnPropertyChanged("Phase_Min");
                UpdateObjectDictionary("Phase_Min", value);
            }
        }
        // no input phase
        public ushort No_Input_Phase
        {
            get
            {
                return this.no_Input_Phase;
            }
            set
            {
                no_Input_Phase = value;
                OnPropertyChanged("No_Input_Phase");
                UpdateObjectDictionary("No_Input_Phase", value);
            }
        }
        // zero input phase
        public ushort Zero_Input_Phase
        {
            get
            {
                return this.zero_Input_Phase;
            }
            set
            {
                zero_Input_Phase = value;
                OnPropertyChanged("Zero_Input_Phase");
                UpdateObjectDictionary("Zero_Input_Phase", value);
            }
        }
        // vbus min
        public ushort Vbus_Min
        {
            get
            {
                return this.vbus_Min;
            }
            set
            {
                // The value is stored and written as received, anywhere in the ushort range 0 to
                // 65535; nothing here checks its order against the other bus voltage thresholds.
                vbus_Min = value;
                OnPropertyChanged("Vbus_Min");
                UpdateObjectDictionary("Vbus_Min", value);
            }
        }
        // vbus under voltage
        public ushort Vbus_Undervoltage
        {
            get
            {
                return this.vbus_Undervoltage;
            }
            set
            {
                vbus_Undervoltage = value;
                OnPropertyChanged("Vbus_Undervoltage");
                UpdateObjectDictionary("Vbus_Undervoltage", value);
            }
        }
        // vbus over voltage
        public ushort Vbus_Overvoltage
        {
            get
            {
                return this.vbus_Overvoltage;
            }
            set
            {
                vbus_Overvoltage = value;
                OnPropertyChanged("Vbus_Overvoltage");
                UpdateObjectDictionary("Vbus_Overvoltage", value);
            }
        }
        // vbus on
        public ushort Vbus_On
        {
            get
            {
                return this.vbus_On;
            }
            set
            {
                vbus_On = value;
                OnPropertyChanged("Vbus_On");
                UpdateObjectDictionary("Vbus_On", value);
            }
        }
        // vbus rec on
        public ushort Vbus_Rec_On
        {
            get
            {
                return this.vbus_Rec_On;
            }
            set
            {
                vbus_Rec_On = value;
                OnPropertyChanged("Vbus_Rec_On");
                UpdateObjectDictionary("Vbus_Rec_On", value);
            }
        }
        // vbus rec off
        public ushort Vbus_Rec_Off
        {
            get
            {
                return this.vbus_Rec_Off;
            }
            set
            {
                vbus_Rec_Off = value;
                OnPropertyChanged("Vbus_Rec_Off");
                UpdateObjectDictionary("Vbus_Rec_Off", value);
            }
        }
        // ntc radiator fault
        public ushort Ntc_Rad_Fault
        {
            get
            {
                return this.ntc_Rad_Fault;
            }
            set
            {
                // The radiator fault and warning thresholds follow the same store, notify and
                // write sequence; no relation between the two values is enforced here.
                ntc_Rad_Fault = value;
                OnPropertyChanged("Ntc_Rad_Fault");
                UpdateObjectDictionary("Ntc_Rad_Fault", value);
            }
        }
        // ntc radiator warning
        public ushort Ntc_Rad_Warning
        {
            get
            {
                return this.ntc_Rad_Warning;
            }
            set
            {
                ntc_Rad_Warning = value;
                OnPropertyChanged("Ntc_Rad_Warning");
                UpdateObjectDictionary("Ntc_Rad_Warning", value);
            }
        }
        // can reset fault
        public ushort Can_Reset_Fault
        {
            get
            {
                return this.can_Reset_Fault;
            }
            set
            {
                // As with every setter here, the value goes to the dictionary on each set, even
                // when it equals the current one.
                can_Reset_Fault = value;
                OnPropertyChanged("Can_Reset_Fault");
                UpdateObjectDictionary("Can_Reset_Fault", value);
            }
        }
        // can rec init
        public ushort Can_Rec_Pwsinit
        {
            get
            {
                return this.can_Rec_Pwsinit;
            }
            set
            {
                can_Rec_Pwsinit = value;
                OnPropertyChanged("Can_Rec_Pwsinit");
                UpdateObjectDictionary("Can_Rec_Pwsinit", value);
            }
        }
        // can rec ok
        public ushort Can_Rec_Pwsst8
        {
            get
            {
                return this.can_Rec_Pwsst8;
            }
            set
            {
                can_Rec_Pwsst8 = value;
                OnPropertyChanged("Can_Rec_Pwsst8");
                UpdateObjectDictionary("Can_Rec_Pwsst8", value);
            }
        }

        /// <summary>
        /// constructor - accepts axis to which this view links
        /// </summary>
        /// <param name="axis">axis to which this view links</param>
        public PowerSupplyViewModel(DriveAxis axis)
        : base(axis)
        {
            this.axis = axis;
            ViewModelName = "Power Supply";

            // Pairs each bindable property name with its object dictionary key. Renaming a
            // property means changing this string, the one in its setter's UpdateObjectDictionary
            // call and the one passed to OnPropertyChanged, all together.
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
        /// Defers entirely to the base class, so refreshing this view does only what
        /// AbstractViewModel does.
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
