/*
 * Edits the drive's IGBT I²T protection: enable flag, temperature threshold, time constant and
 * current limit, each bound to a drive object through AddProperty. The constructor derives nominal
 * and peak current from the drive size description text. It reads the maximum IGBT temperature
 * from the drive, or falls back to 150 °C, and builds the unit labels from both values. The two
 * percentage setters write to the drive first and only then store the value and recompute the
 * absolute label, so a failed write keeps the old percentage.
 */
using System;
using Valrolor.DriveManager.Model;
using System.Linq;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;

namespace Valrolor.DriveManager.ViewModel
{
    class IgbtI2TViewModel : AbstractViewModel
    {
        /// <summary>
        /// Nominal current in amps from the size table; it is the base for the current limit
        /// percentage and its label.
        /// </summary>
        private ushort nominalCurrent;
        /// <summary>
        /// Upper bound for the current limit: peak current as a percentage of nominal, truncated to
        /// a whole number.
        /// </summary>
        private ushort maxCurrentPercentageValue;
        private string currentLimitString;
        private string maxIgbtTempString;
        private string tempStringUnits;
        private string currentStringUnits;
        /// <summary>
        /// Degrees used as 100 percent for the temperature threshold and its label.
        /// </summary>
        private ushort maxIgbtTemp;
        /// <summary>
        /// Flag kept as a ushort and written to the drive exactly as given.
        /// </summary>
        private ushort isI2TEnabled;
        private ushort temperatureThresholdPercentage;
        private ushort currentLimitPercentage;
        private float timeConstant;

        public ushort MaxCurrentPercentageValue
        {
            get
            {
                return this.maxCurrentPercentageValue;
            }
        }

        /// <summary>
        /// The temperature threshold range is fixed at 100 percent of maxIgbtTemp.
        /// </summary>
        public ushort MaxTempPercentageValue
        {
            get
            {
                return 100;
            }
        }

        public string CurrentLimitString
        {
            get { return this.currentLimitString; }
            set
            {
                this.currentLimitString = value;
                OnPropertyChanged("CurrentLimitString");
            }
        }

        public string MaxIgbtTempString
        {
            get { return this.maxIgbtTempString; }
            set
            {
                this.maxIgbtTempString = value;
                OnPropertyChanged("MaxIgbtTempString");
            }
        }

        public string TempStringUnits
        {
            get { return this.tempStringUnits; }
            set
            {
                this.tempStringUnits = value;
                OnPropertyChanged("TempStringUnits");
            }
        }

        public string CurrentStringUnits
        {
            get { return this.currentStringUnits; }
            set
            {
                this.currentStringUnits = value;
                OnPropertyChanged("CurrentStringUnits");
            }
        }

        public ushort MaxIgbtTemp
        {
            get { return this.maxIgbtTemp; }
            set
            {
                this.maxIgbtTemp = value;
                OnPropertyChanged("MaxIgbtTemp");
            }
        }

        public ushort IsI2TEnabled
        {
            get { return this.isI2TEnabled; }
            set
            {
                this.isI2TEnabled = value;
                UpdateObjectDictionary("IsI2TEnabled", this.isI2TEnabled);
                OnPropertyChanged("IsI2TEnabled");
            }
        }

        public ushort TemperatureThresholdPercentage
        {
            get { return this.temperatureThresholdPercentage; }
            set
            {
                // UpdateObjectDictionary runs before the field is set. If it throws, the field
                // keeps its old value and the catch raises PropertyChanged, so a bound control
                // re-reads that old value.
                try
                {
                    UpdateObjectDictionary("TemperatureThresholdPercentage", value);
                    this.temperatureThresholdPercentage = value;
                    // Example: threshold 80 with maxIgbtTemp 150 gives 0.8 × 150 = 120, shown as
                    // "120 °C"; the cast truncates any fraction.
                    ushort myMaxIgbtTemp = (ushort)((this.temperatureThresholdPercentage / 100.0f) * this.maxIgbtTemp);
                    this.MaxIgbtTempString = myMaxIgbtTemp.ToString() + " °C";
                    OnPropertyChanged("TemperatureThresholdPercentage");
                }
                catch
                { OnPropertyChanged("TemperatureThresholdPercentage"); }
            }
        }

        public ushort CurrentLimitPercentage
        {
            get { return this.currentLimitPercentage; }
            set
            {
                // Same write-first order and failure handling as TemperatureThresholdPercentage.
                try
                {
                    UpdateObjectDictionary("CurrentLimitPercentage", value);
                    this.currentLimitPercentage = value;
                    // Example: limit 150 on a 12 A nominal drive gives 1.5 × 12 = 18, shown as "18
                    // A"; 175 gives 21.
                    ushort myCurrentLimit = (ushort)((this.currentLimitPercentage / 100.0f) * this.nominalCurrent);
                    this.CurrentLimitString = myCurrentLimit.ToString() + " A";
                    OnPropertyChanged("CurrentLimitPercentage");
                }
                catch
                { OnPropertyChanged("CurrentLimitPercentage"); }
            }
        }

        public float TimeConstant
        {
            get { return this.timeConstant; }
            set
            {
                this.timeConstant = value;
                UpdateObjectDictionary("TimeConstant", value);
                OnPropertyChanged("TimeConstant");
            }
        }

        public IgbtI2TViewModel(DriveAxis axis)
            :
        base(axis)
        {
            AddProperty("IsI2TEnabled", "igbtI2TEnable");
            AddProperty("TemperatureThresholdPercentage", "igbtI2TThreshold");
            AddProperty("TimeConstant", "igbtI2TTimeConstant");
            AddProperty("CurrentLimitPercentage", "igbtI2TNominalLimit");

            ApplicationSettingsManager sManager = new ApplicationSettingsManager();

            // The size description read from the drive selects the current pair in
            // getNominalAndPeakCurrent.
            string drvSizeDesc = (string)dataService.ReadUpdated("drvsizdsc");

            ushort[] currents = new ushort[2];
            currents = getNominalAndPeakCurrent(drvSizeDesc);
            this.nominalCurrent = currents[0];
            ushort peakCurrent = currents[1];
            // Example: "Size 22 Arms" gives 22 / 12 × 100 = 183.33, truncated to 183; an exact 2:1
            // pair such as "Size 8 Arms" gives 200.
            this.maxCurrentPercentageValue = (ushort)((peakCurrent / (float)this.nominalCurrent) * 100);

            // When the drive has the index/value pair, writing 4 to the index selects what the
            // value object returns, so the write has to come before the read. The read result is
            // unboxed as a float and truncated to whole degrees.
            if (axis.OD.findObject("igbtParamIndex") != null)
            {
                dataService.SilentWrite("igbtParamIndex", (ushort)4);
                this.maxIgbtTemp = (ushort)((float)dataService.ReadUpdated("igbtParamValue"));
            }
            else
            {
                // Fallback used when the drive has no igbtParamIndex object.
                this.maxIgbtTemp = 150;
            }


            // Only "en" gets the "of" wording; every other language setting gets "di". Example for
            // a 12 A drive at 150 °C: "[% of 150 °C]" and "[% of 12 A]".
            if (sManager.GetLanguage() == "en")
            {
                TempStringUnits = "[% of " + this.maxIgbtTemp.ToString() + " °C]";
                CurrentStringUnits = "[% of " + this.nominalCurrent + " A]";
            }
            else
            {
                TempStringUnits = "[% di " + this.maxIgbtTemp.ToString() + " °C]";
                CurrentStringUnits = "[% di " + this.nominalCurrent + " A]";
            }
            // Runs last, after nominalCurrent and maxIgbtTemp are known, because the percentage
            // setters read both.
            RefreshContent();
        }

        /// <summary>
        /// Maps a size description to {nominal, peak} in amps. Matching is exact and
        /// case-sensitive, including spacing: "Size 256 Arms(H20)" has no space before the
        /// parenthesis, while the other H20 entries do. A string not in the table, or null, leaves
        /// both values at 0.
        /// </summary>
        private UInt16[] getNominalAndPeakCurrent(String size)
        {
            UInt16[] current = new UInt16[2];
            UInt16 nominalCurrent = 0;
            UInt16 peakCurrent = 0;

            switch (size)
            {
                case "Size 4 Arms":
                    nominalCurrent = 2;
                    peakCurrent = 4;
                    break;
                case "Size 8 Arms":
                    nominalCurrent = 4;
                    peakCurrent = 8;
                    break;
                case "Size 12 Arms":
                    nominalCurrent = 6;
                    peakCurrent = 12;
                    break;
                case "Size 16 Arms":
                    nominalCurrent = 8;
                    peakCurrent = 16;
                    break;
                case "Size 22 Arms":
                    nominalCurrent = 12;
                    peakCurrent = 22;
                    break;
                case "Size 32 Arms":
                    nominalCurrent = 16;
                    peakCurrent = 32;
                    break;
                case "Size 48 Arms":
                    nominalCurrent = 24;
                    peakCurrent = 48;
                    break;
                case "Size 64 Arms":
                    nominalCurrent = 32;
                    peakCurrent = 64;
                    break;
                case "Size 96 Arms":
                    // The 96 A size has two nominal ratings: 32 A when the axis software name
                    // contains "ZE", otherwise 48 A. The peak current is 96 A in both cases.
                    if(Axis.SWVersion.CompleteSoftwareName.Contains("ZE"))
                    {
                              nominalCurrent = 32;

                    }else{
                           nominalCurrent = 48;
                    }
                
                    peakCurrent = 96;
                    break;
                case "Size 128 Arms":
                    nominalCurrent = 64;
                    peakCurrent = 128;
                    break;
                case "Size 192 Arms":
                    nominalCurrent = 96;
                    peakCurrent = 192;
                    break;
                case "Size 256 Arms":
                    nominalCurrent = 128;
                    peakCurrent = 256;
                    break;
                case "Size 256 Arms(H20)":
                    nominalCurrent = 192;
                    peakCurrent = 256;
                    break;
                case "Size 288 Arms":
                    nominalCurrent = 144;
                    peakCurrent = 288;
                    break;
                case "Size 352 Arms":
                    nominalCurrent = 192;
                    peakCurrent = 352;
                    break;
                case "Size 352 Arms (H20)":
                    nominalCurrent = 232;
                    peakCurrent = 352;
                    break;
                case "Size 384 Arms":
                    nominalCurrent = 192;
                    peakCurrent = 384;
                    break;
                case "Size 464 Arms (H20)":
                    nominalCurrent = 232;
                    peakCurrent = 464;
                    break;
            }

            current[0] = nominalCurrent;
            current[1] = peakCurrent;

            return current;
        }

        

    }
}
