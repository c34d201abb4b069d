/*
 * Edits the DC-bus sag protection of one drive axis: an enable byte, a bus-voltage threshold with
 * hysteresis, and a velocity range. Each setter stores its value, raises change notification and
 * writes to the dictionary. The enable byte and the boolean flag update each other, so either one
 * can be bound.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{    
    class BusSagViewModel : AbstractViewModel
    {        
        private byte busSagEnable;
        private bool isBusSagEnabled_Flag;
        private uint busSagThreshold;
        private uint busSagHysteresis;
        private short busSagMaxVelocity;
        private short busSagMinVelocity;

        public byte BusSagEnable
        {
            get
            {
                return busSagEnable;
            }
            set
            {
                busSagEnable = value;
                // Only bit 0 decides the flag, so 0x03 reads as enabled and 0x02 as disabled.
                // Notifying IsBusSagEnabled_Flag here keeps a bound flag in step whenever the byte
                // is set.
                isBusSagEnabled_Flag = ((byte)(value & 0x01) == 0x01);                
                OnPropertyChanged("IsBusSagEnabled_Flag");
                OnPropertyChanged("BusSagEnable");
                UpdateObjectDictionary("BusSagEnable", value);
            }
        }

        public bool IsBusSagEnabled_Flag
        {
            get
            {
                return isBusSagEnabled_Flag;
            }

            set
            {
                // The equality check stops the work when the value is unchanged. A change replaces
                // the whole byte with 0x01 or 0x00, which clears any other bits: 0x03 becomes 0x00
                // when the flag is cleared. Going through BusSagEnable writes the dictionary and
                // recomputes the flag from the new byte.
                if (isBusSagEnabled_Flag != value)
                {
                    isBusSagEnabled_Flag = value;

                    if(value == true)
                    {
                        BusSagEnable = 0x01;
                    }
                    else
                    {
                        BusSagEnable = 0x00;
                    }
                }
            }
        }
                
        public uint BusSagThreshold
        {
            get
            {
                return busSagThreshold;
            }
            set
            {
                busSagThreshold = value;

                OnPropertyChanged("BusSagThreshold");
                UpdateObjectDictionary("BusSagThreshold", value);
            }
        }

        public uint BusSagHysteresis
        {
            get
            {
                return busSagHysteresis;
            }
            set
            {
                busSagHysteresis = value;

                OnPropertyChanged("BusSagHysteresis");
                UpdateObjectDictionary("BusSagHysteresis", value);
            }
        }

        public short BusSagMaxVelocity
        {
            get
            {
                return busSagMaxVelocity;
            }
            set
            {
                busSagMaxVelocity = value;

                OnPropertyChanged("BusSagMaxVelocity");
                UpdateObjectDictionary("BusSagMaxVelocity", value);
            }
        }

        public short BusSagMinVelocity
        {
            get
            {
                return busSagMinVelocity;
            }
            set
            {                
                busSagMinVelocity = value;

                OnPropertyChanged("BusSagMinVelocity");
                    UpdateObjectDictionary("BusSagMinVelocity", value);
            }
        }


        /// <summary>
        /// Binds the five properties to their busSag dictionary entries; unlike the optional
        /// power-loop entries, none of them is probed first.
        /// </summary>
        public BusSagViewModel(DriveAxis axis)
            : base(axis)
        {            
            this.AddProperty("BusSagEnable", "busSagSwitch");
            this.AddProperty("BusSagThreshold", "busSagThreshold");
            this.AddProperty("BusSagHysteresis", "busSagHysteresis");
            this.AddProperty("BusSagMaxVelocity", "busSagMaxVelocity");
            this.AddProperty("BusSagMinVelocity", "busSagMinVelocity");
        }
    }
}
