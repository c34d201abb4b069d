using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using log4net;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.Parser;

namespace Valrolor.DriveManager.Model
{
    /// <summary>
    /// One axis of a drive: its object dictionary, the SDO handler of its node and what the
    /// program learns about it (software version from the "mansfwver" object, kind of axis, the
    /// view models open on it). 004 keeps its own DriveAxis (BootLoaderEtherCAT.Model) built the
    /// same way; each program builds one.
    /// </summary>
    public class DriveAxis : INotifyPropertyChanged
    {
        public enum AxisType
        {
            SINGLE,
            MASTER,
            SLAVE_TROUGH_MASTER,
            GRID_TROUGH_MASTER
        }

        private static int axisCount;
        private readonly ObjectDictionary od;
        private readonly ObjectDictionary masterOD;
        private readonly SDOhandler sdoHandler;
        private readonly CommunicationNode parentNode;
        private readonly LinkedList<BasicObject> basicObjectList;
        private readonly string axisCounter;
        private string axisName = string.Empty;
        private FactorGroup factorGroup;
        private Service.Eeprom eeprom;

        /// <summary>
        /// Object of a Gen4 drive that selects which of its two axes the node serves (1 or 2,
        /// 0 when the drive runs one axis). No OD file of a Gen4 drive is in the repository, so
        /// this is the name this program looks up.
        /// </summary>
        public const string Gen4AxisTypeObject = "gen4_axis_type";
        /// <summary>Objects through which the drive's EEPROM is read byte by byte (address, value).</summary>
        public const string EepromAddressObject = "eeprom_address";
        public const string EepromValueObject = "eeprom_value";

        public DriveAxis(ObjectDictionary od_arg, LinkedList<BasicObject> basicObjectList) : this(od_arg, basicObjectList, null, null, null) { }

        public DriveAxis(ObjectDictionary od_arg, LinkedList<BasicObject> basicObjectList, SDOhandler handler, ObjectDictionary masterOD, CommunicationNode parent)
        {
            IsDisabled = false;
            axisCounter = Convert.ToString(axisCount = axisCount + 1);
            od = od_arg;
            sdoHandler = handler;
            this.basicObjectList = basicObjectList;
            this.masterOD = masterOD;
            parentNode = parent;
            RelatedVMList = new List<AbstractViewModel>();
            LogAxis = LogManager.GetLogger("Axis " + axisCounter);
            ODEntry version = od == null ? null : od.findObject("mansfwver");
            SWVersion = version == null ? new SoftwareVersion() : new SoftwareVersion((string)version.getValue());
            // Wind drives (dw2020_) of the grid or generator side; every other drive keeps STD.
            string name = SWVersion.CompleteSoftwareName.ToLower();
            if (name.Contains("dw2020_") && (name.Contains("grid") || name.Contains("afe")))
                DriveVersion = DriveVersionEnum.WIND_GRID;
            if (name.Contains("dw2020_") && (name.Contains("gen") || name.Contains("mot")))
                DriveVersion = DriveVersionEnum.WIND_GEN;
        }

        public bool IsDisabled { get; set; }
        public AxisType Type { get; set; }
        public DriveVersionEnum DriveVersion { get; set; }
        public SoftwareVersion SWVersion { get; set; }
        public DriveAxisSize AxisCurrentSize { get; set; }
        public ILog LogAxis { get; private set; }
        public List<AbstractViewModel> RelatedVMList { get; private set; }

        public SDOhandler Handler
        {
            get { return sdoHandler; }
        }

        public CommunicationNode ParentNode
        {
            get { return parentNode; }
        }

        public ObjectDictionary OD
        {
            get { return od; }
        }

        public ObjectDictionary MasterOD
        {
            get { return masterOD; }
        }

        public LinkedList<BasicObject> BasicOL
        {
            get { return basicObjectList; }
        }

        public string AxisName
        {
            get { return axisName; }
            set { axisName = value; OnPropertyChanged("AxisName"); }
        }

        public string AxisCounter
        {
            get { return axisCounter; }
        }

        /// <summary>Operating mode last chosen for this axis (MotionTaskViewModel sets it once the drive took it).</summary>
        public OperatingModeEnum OperatingMode { get; set; }

        /// <summary>Monitor page of the axis and its view model, as chosen by the tree view for this kind of drive.</summary>
        public UserControl MonitorView { get; set; }
        public AbstractViewModel MonitorViewModel { get; set; }

        /// <summary>Unit conversion factors of this axis, built on first use from its object dictionary.</summary>
        public FactorGroup FactorGroup
        {
            get
            {
                if (factorGroup == null)
                    factorGroup = new FactorGroup(this);
                return factorGroup;
            }
        }

        public bool IsDM2020
        {
            get { return SWVersion != null && SWVersion.ProductLine == ProductLineEnum.DM2020; }
        }

        public bool IsDE2020
        {
            get { return SWVersion != null && SWVersion.ProductLine == ProductLineEnum.DE2020; }
        }

        public bool IsPsu
        {
            get { return SWVersion != null && (SWVersion.ProductLine == ProductLineEnum.PSU || SWVersion.Configuration == SoftwareConfiguration.POWER_SUPPLY); }
        }

        /// <summary>Servo-pump software (the "sp" versions of DM2020 and DS2020).</summary>
        public bool IsSPVersion
        {
            get
            {
                if (SWVersion == null)
                    return false;
                switch (SWVersion.Configuration)
                {
                    case SoftwareConfiguration.PUMP_DM_SINGLE:
                    case SoftwareConfiguration.PUMP_DM_MASTER:
                    case SoftwareConfiguration.PUMP_DM_SLAVE:
                    case SoftwareConfiguration.PUMP_DS:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool SupportsFPGAUpdates
        {
            get { return SWVersion != null && SWVersion.SupportFPGAUpdates; }
        }

        /// <summary>A linear motor drive carries the linear homing objects (lm_...), as MotionTaskViewModel tests.</summary>
        public bool IsLinearMotor
        {
            get { return od != null && od.findObject("lm_homing_status") != null; }
        }

        /// <summary>The password object ("pwd") of the drive; null when the dictionary has none.</summary>
        public ODEntry Password
        {
            get { return od == null ? null : od.findObject("pwd"); }
        }

        /// <summary>The drive's EEPROM, read and written over the axis's SDO handler; null when the dictionary lacks the EEPROM objects.</summary>
        public Service.Eeprom EEPRom
        {
            get
            {
                if (eeprom == null && od != null)
                {
                    ODEntry address = od.findObject(EepromAddressObject);
                    ODEntry value = od.findObject(EepromValueObject);
                    if (address != null && value != null)
                        eeprom = new Service.Eeprom(sdoHandler, address, value);
                }
                return eeprom;
            }
        }

        #region Gen4

        /// <summary>Axis (1 or 2) of a Gen4 drive this DriveAxis stands for; 0 for a drive with one axis.</summary>
        public int Gen4_axisType { get; set; }

        /// <summary>A Gen4 drive is one whose dictionary holds the axis selector object.</summary>
        public bool IsGen4
        {
            get { return od != null && od.findObject(Gen4AxisTypeObject) != null; }
        }

        /// <summary>
        /// Reads the axis selector of the drive behind od: 0 when the drive runs a single axis, when
        /// the object is missing or when the read fails; otherwise the axis (1, 2) it is set to.
        /// Off line the value held in the dictionary is taken.
        /// </summary>
        public int CheckGen4_Axis(ConnectionManager conMana, ObjectDictionary od)
        {
            ODEntry entry = od == null ? null : od.findObject(Gen4AxisTypeObject);
            if (entry == null)
                return 0;
            if (!conMana.IsOffLineMode && (sdoHandler == null || sdoHandler.SDOUpload(entry) != 0))
                return 0;
            return Convert.ToInt32(entry.getValue());
        }

        /// <summary>Writes Gen4_axisType into the axis selector of the drive behind od (into the dictionary only when off line).</summary>
        public int SetGen4_Axis(ConnectionManager conMana, ObjectDictionary od)
        {
            ODEntry entry = od == null ? null : od.findObject(Gen4AxisTypeObject);
            if (entry == null)
                return -1;
            object value = Convert.ChangeType(Gen4_axisType, entry.getValueType());
            if (conMana.IsOffLineMode || sdoHandler == null)
            {
                entry.setValue(value);
                return 0;
            }
            return sdoHandler.SDODownload(entry, value);
        }

        #endregion

        #region brake displayers

        /// <summary>Brake control choices shown for this axis (DEFAULT is shown as AUTO_FSM_BRAKE, so it is not offered).</summary>
        public List<BrakeControlEnum> BrakeControlDisplayer { get; private set; }

        /// <summary>Brake outputs this axis offers: the standard output, and digital outputs 1 and 2 when their selector can drive the brake.</summary>
        public List<BrakeOutputEnum> BrakeOutputDisplayer { get; private set; }

        public void brakeControlDisplayer_initialize()
        {
            BrakeControlDisplayer = new List<BrakeControlEnum>();
            foreach (BrakeControlEnum value in Enum.GetValues(typeof(BrakeControlEnum)))
                if (value != BrakeControlEnum.DEFAULT)
                    BrakeControlDisplayer.Add(value);
            OnPropertyChanged("BrakeControlDisplayer");
        }

        public void brakeOutputDisplayer_initialize()
        {
            BrakeOutputDisplayer = new List<BrakeOutputEnum> { BrakeOutputEnum.STANDARD };
            // Same rule as BrakeViewModel: a selector whose upper limit reaches 12 can drive the brake.
            if (CanDriveBrake("DO01_select"))
                BrakeOutputDisplayer.Add(BrakeOutputEnum.DIG_OUT_1);
            if (CanDriveBrake("DO02_select"))
                BrakeOutputDisplayer.Add(BrakeOutputEnum.DIG_OUT_2);
            OnPropertyChanged("BrakeOutputDisplayer");
        }

        private bool CanDriveBrake(string selector)
        {
            ODEntry entry = od == null ? null : od.findObject(selector);
            int hiLimit;
            return entry != null && entry.HiLimit != null && int.TryParse(entry.HiLimit.ToString(), out hiLimit) && hiLimit >= 12;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
