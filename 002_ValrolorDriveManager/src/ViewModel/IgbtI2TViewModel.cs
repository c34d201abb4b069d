/*
 * Sets up the power-stage I2T protection screen: an enable flag, a time constant, and two
 * percentage sliders whose absolute values are shown beside them. The constructor maps the four
 * properties to drive parameters and turns the drive's size description into nominal and peak
 * current. It sets the current slider's top to peak over nominal in percent. It reads the maximum
 * IGBT temperature from the drive when the indexed parameter exists, otherwise uses 150, and
 * builds the unit labels in one of two languages. Each percentage setter converts its value to
 * amps or degrees for display before writing it to the drive.
 */
using Valrolor.DriveManager.Model;
using System;
using System.Linq;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// VM: Igbt I2T ViewModel
    /// </summary>
    internal class IgbtI2TViewModel : AbstractViewModel
    {
        /// <summary>
        /// Nominal current in amps from the size table; it is the base for CurrentLimitPercentage
        /// and for the unit label.
        /// </summary>
        private ushort nominalCurrent;
        /// <summary>
        /// Top of the current limit slider: peak divided by nominal, times 100, truncated.
        /// </summary>
        private ushort maxCurrentPercentageValue;
        private string currentLimitString;
        private string maxIgbtTempString;
        private string tempStringUnits;
        private string currentStringUnits;
        /// <summary>
        /// The temperature that 100 percent on the threshold slider stands for.
        /// </summary>
        private ushort maxIgbtTemp;

        /// <summary>
        /// Get the maximum value of the Current Limit Percentage Slider
        /// </summary>
        public ushort MaxCurrentPercentageValue
        {
            get
            {
                return maxCurrentPercentageValue;
            }
        }

        /// <summary>
        /// Get the maximum value of the Temperature Threshold Percentage Slider
        /// </summary>
        public ushort MaxTempPercentageValue
        {
            // Fixed at 100, so the temperature slider tops out at the full maxIgbtTemp.
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Get and set the Current Limit String
        /// </summary>
        public string CurrentLimitString
        {
            get
            {
                return currentLimitString;
            }
            set
            {
                currentLimitString = value;
                OnPropertyChanged("CurrentLimitString");
            }
        }

        /// <summary>
        /// get and set the Maximum Igbt Temp String
        /// </summary>
        public string MaxIgbtTempString
        {
            get
            {
                return maxIgbtTempString;
            }
            set
            {
                maxIgbtTempString = value;
                OnPropertyChanged("MaxIgbtTempString");
            }
        }

        /// <summary>
        /// get and set temp string units
        /// </summary>
        public string TempStringUnits
        {
            get
            {
                return tempStringUnits;
            }
            set
            {
                tempStringUnits = value;
                OnPropertyChanged("TempStringUnits");
            }
        }

        public string CurrentStringUnits
        {
            get
            {
                return currentStringUnits;
            }
            set
            {
                currentStringUnits = value;
                OnPropertyChanged("CurrentStringUnits");
            }
        }

        /// <summary>
        /// get and set the Maximum Igbt Temp
        /// </summary>
        public ushort MaxIgbtTemp
        {
            get
            {
                return maxIgbtTemp;
            }
            set
            {
                maxIgbtTemp = value;
                OnPropertyChanged("MaxIgbtTemp");
            }
        }

        /// <summary>
        /// Enable I2T model
        /// </summary>
        private ushort isI2TEnabled;
        public ushort IsI2TEnabled
        {
            get
            {
                return this.isI2TEnabled;
            }
            set
            {
                this.isI2TEnabled = value;
                this.UpdateObjectDictionary("IsI2TEnabled", isI2TEnabled);
                OnPropertyChanged("IsI2TEnabled");
            }
        }

        private ushort temperatureThresholdPercentage;
        /// <summary>
        /// Temperature Threshold Percentage
        /// </summary>
        public ushort TemperatureThresholdPercentage
        {
            get
            {
                return temperatureThresholdPercentage;
            }
            set
            {
                // Any exception in this block restores the previous value and display text and is
                // passed on to the caller.
                ushort previousTemperatureThreshold = temperatureThresholdPercentage;
                string previousMaxIgbtTempString = MaxIgbtTempString;
                try 
	            {
                    temperatureThresholdPercentage = value;
                    // Example: 80 percent of 150 °C is 0.8 * 150 = 120, shown as "120 °C"; the
                    // ushort cast drops any fraction.
                    ushort maxIgbtActualValue = (ushort)((temperatureThresholdPercentage / 100f) * maxIgbtTemp);
                    MaxIgbtTempString = maxIgbtActualValue.ToString() + " °C";
                    this.UpdateObjectDictionary("TemperatureThresholdPercentage", value);
                    OnPropertyChanged("TemperatureThresholdPercentage");
	            }
	            catch 
	            {
                    temperatureThresholdPercentage = previousTemperatureThreshold;
                    MaxIgbtTempString = previousMaxIgbtTempString;
                    OnPropertyChanged("TemperatureThresholdPercentage");
                    throw;
	            }
                
            }
        }

        private ushort currentLimitPercentage;
        /// <summary>
        /// CurrentLimitPercentage
        /// </summary>
        public ushort CurrentLimitPercentage
        {
            get
            {
                return currentLimitPercentage;
            }
            set
            {
                ushort previousCurrentLimit = currentLimitPercentage;
                string previousCurrentLimitString = CurrentLimitString;
                try
                {
                    currentLimitPercentage = value;
                    // Example: 150 percent of a 12 A nominal current gives 18, shown as "18 A";
                    // with a nominal current of 0 the result is always 0 A.
                    ushort maxCurrentActualValue = (ushort)((currentLimitPercentage / 100f) * nominalCurrent);
                    CurrentLimitString = maxCurrentActualValue.ToString() + " A";
                    this.UpdateObjectDictionary("CurrentLimitPercentage", value);
                    OnPropertyChanged("CurrentLimitPercentage");
                }
                catch 
                {
                    currentLimitPercentage = previousCurrentLimit;
                    CurrentLimitString = previousCurrentLimitString;
                    OnPropertyChanged("CurrentLimitPercentage");
                    throw;
                }
            }
        }

        private float timeConstant;
        /// <summary>
        /// Time Constant
        /// </summary>
        public float TimeConstant
        {
            get
            {
                return timeConstant;
            }
            set
            {
                this.timeConstant = value;
                this.UpdateObjectDictionary("TimeConstant", value);
                OnPropertyChanged("TimeConstant");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis"></param>
        public IgbtI2TViewModel(DriveAxis axis)
            : base(axis)
        {
            this.AddProperty("IsI2TEnabled", "igbtI2TEnable");
            this.AddProperty("TemperatureThresholdPercentage", "igbtI2TThreshold");
            this.AddProperty("TimeConstant", "igbtI2TTimeConstant");
            this.AddProperty("CurrentLimitPercentage", "igbtI2TNominalLimit");

            Valrolor.DriveManager.Service.ApplicationSettingsManager _applSetting = new Valrolor.DriveManager.Service.ApplicationSettingsManager();
            // The size description read from the drive selects the entry in the current table
            // below.
            string drvSize = (string)dataService.ReadUpdated("drvsizdsc");
            ushort[] nominalPeakValues = new ushort[2];
            nominalPeakValues = getNominalAndPeakCurrent(drvSize);
            this.nominalCurrent = nominalPeakValues[0];
            ushort peakCurrent = nominalPeakValues[1];
            // Example: Size 22 Arms gives 22 / 12 * 100 = 183.3, stored as 183.
            this.maxCurrentPercentageValue = (ushort)(((float)peakCurrent / (float)this.nominalCurrent) * 100f);

            
            // When the drive has igbtParamIndex, 4 is written to it before igbtParamValue is read,
            // so the read returns the entry that index selects. The (ushort)(float) cast unboxes
            // the result, which must therefore be a boxed float or the unbox throws.
            if (axis.OD.findObject("igbtParamIndex") != null)   
            {
                dataService.SilentWrite("igbtParamIndex", (ushort)4);
                this.maxIgbtTemp = (ushort)(float)dataService.ReadUpdated("igbtParamValue");        
            }
            else
            {
                // Drives without the indexed parameter use 150 °C.
                maxIgbtTemp = 150;
            }

            // Only the exact code "en" gets the "% of" label; any other language gets the "% di"
            // form.
            if (_applSetting.GetLanguage() == "en")
            {
                TempStringUnits = "[% of " + maxIgbtTemp.ToString() + " °C]";
                CurrentStringUnits = "[% of " + nominalCurrent.ToString() + " A]";
            }
            else
            {
                TempStringUnits = "[% di " + maxIgbtTemp.ToString() + " °C]";
                CurrentStringUnits = "[% di " + nominalCurrent.ToString() + " A]";
            }
            // Runs last, so anything it triggers sees nominalCurrent and maxIgbtTemp already set.
            this.RefreshContent();
        }


        /// <summary>
        /// Looks up nominal and peak current in amps for a size description; an unlisted string
        /// leaves both at 0. Keys are compared exactly, so spacing such as the space before "(H20)"
        /// must match the drive's text.
        /// </summary>
        private ushort[] getNominalAndPeakCurrent(string size)
        {
            ushort[] nominalAndPeakCurrent = new ushort[2];
            ushort nominal = 0;
            ushort peak = 0;
            switch (size)
            {
                case "Size 4 Arms":
                    nominal = 2;
                    peak = 4;
                    break;
                case "Size 8 Arms":
                    nominal = 4;
                    peak = 8;
                    break;
                case "Size 12 Arms":
                    nominal = 6;
                    peak = 12;
                    break;
                case "Size 16 Arms":
                    nominal = 8;
                    peak = 16;
                    break;
                case "Size 22 Arms":
                    nominal = 12;
                    peak = 22;
                    break;
                case "Size 32 Arms":
                    nominal = 16;
                    peak = 32;
                    break;
                case "Size 48 Arms":
                    nominal = 24;
                    peak = 48;
                    break;
                case "Size 64 Arms":
                    nominal = 32;
                    peak = 64;
                    break;
                case "Size 96 Arms":
                    // Size 96 is the only entry that depends on the software: a software name
                    // containing ZE gives 32 A nominal, otherwise 48 A, so the slider top becomes
                    // 300 or 200 percent.
                    if (this.Axis.SWVersion.CompleteSoftwareName.Contains("ZE"))
                    {
                        nominal = 32;
                    }
                    else
                    {
                        nominal = 48;
                    }
                    peak = 96;
                    break;
                case "Size 128 Arms":
                    nominal = 64;
                    peak = 128;
                    break;
                case "Size 192 Arms":
                    nominal = 96;
                    peak = 192;
                    break;
                case "Size 256 Arms":
                    nominal = 128;
                    peak = 256;
                    break;
                case "Size 256 Arms(H20)":
                    nominal = 192;
                    peak = 256;
                    break;
                case "Size 288 Arms":
                    nominal = 144;
                    peak = 288;
                    break;
                case "Size 352 Arms":
                    nominal = 192;
                    peak = 352;
                    break;
                case "Size 352 Arms (H20)":
                    nominal = 232;
                    peak = 352;
                    break;
                case "Size 384 Arms":
                    nominal = 192;
                    peak = 384;
                    break;
                case "Size 464 Arms (H20)":
                    nominal = 232;
                    peak = 464;
                    break;
            }
            nominalAndPeakCurrent[0] = nominal;
            nominalAndPeakCurrent[1] = peak;
            return nominalAndPeakCurrent;
        }
    }
}
