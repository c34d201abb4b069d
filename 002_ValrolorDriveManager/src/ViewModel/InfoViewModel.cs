/*
 * Exposes one drive axis's basic information tab: drive size, versions, bus voltage, PWM
 * frequency, working and operating mode, thresholds and axis name become bindable properties, each
 * tied through AddProperty to a named object-dictionary entry. The class also offers commands to
 * store, reload and erase parameters, reset the device, load parameters from XML, save them as
 * XML, hex or CoE startup-command XML, and enable, disable or switch the axis. The constructor
 * uses configuration and firmware version to decide which entries are registered, how big the hex
 * buffer is and how long the axis name may be. Setters cache a value, write it back through
 * UpdateObjectDictionary and raise change notifications, and linked properties such as Locmod and
 * WorkingMode keep each other in step. Device operations run inside modal wait or progress
 * dialogs, with broker messages sent before and after so other colleagues can react.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Valrolor.IO.Ethernet;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using System.Xml;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO.CANopen;
using System.Text;
using LibGIS.Net;
using System.Windows.Controls;
using Valrolor.IO;

using System.IO;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
 
namespace Valrolor.DriveManager.ViewModel
{
     
    /// <summary>
    /// Each instance is bound to the one DriveAxis passed to the constructor. It keeps local copies
    /// of drive values in private fields, and the getters return those cached fields without
    /// reading the drive.
    /// </summary>
    public partial class InfoViewModel : AbstractViewModel
    {
        /// <summary>
        /// Same axis the base constructor receives; used for the version checks, object-dictionary
        /// look-ups, handler calls and dialogs below.
        /// </summary>
        DriveAxis axis;

        /// <summary>
        /// Starts at the 400 V value and keeps it until the VBus setter runs.
        /// </summary>
        VBusEnum vBus = VBusEnum.SupplyVoltage400V;
        /// <summary>
        /// Cached PWM frequency; only changes through the PWMFrequency setter.
        /// </summary>
        PWMFrequencyEnum pWMfrequency;

        /// <summary>
        /// Low four bits of locmod hold the working mode; the Locmod setter applies this mask to
        /// derive workingMode, so locmod 0x13 gives mode 3.
        /// </summary>
        const sbyte LOCMOD_MASK = (sbyte)0x0F;
        /// <summary>
        /// Bit 4 of locmod is kept apart from the working mode; the WorkingMode setter keeps this
        /// bit when it rebuilds locmod.
        /// </summary>
        const sbyte VOLTAGE_ENABLE_MASK = (sbyte)0x10;

        /// <summary>
        /// Kept in step with locmod: the Locmod setter derives it from the low bits, and the
        /// WorkingMode setter can write it back into locmod.
        /// </summary>
        WorkingModeEnum workingMode;
        sbyte locmod;
        /// <summary>
        /// Changed through DisplayAllWorkingModes, which the OperatingMode setter drives; it has no
        /// effect on the display flags for wind drive versions.
        /// </summary>
        bool displayAllWorkingModes;

        /// <summary>
        /// Cached operating mode; setting it also decides whether all working modes or only the
        /// base list are offered.
        /// </summary>
        OperatingModeEnum operatingMode;

        float maxCurrentDrive;
        string driveSize;
        string hwConfiguration;
        string swRelease;
        string deviceName;
        string axisName;
        /// <summary>
        /// Default limit for the axis name; the constructor lowers it to 10 for certain
        /// configurations and firmware versions.
        /// </summary>
        byte stringAxisNameMaxLength = 31;

        /// <summary>
        /// Both thresholds are only backed by the drive when the constructor finds their entries;
        /// the availability flags near the end record that.
        /// </summary>
        uint underVoltageTh;
        uint overVoltageTh;

        /// <summary>
        /// internalCanEnabled is the bool view of internalCanEnableObjet, where only 0x01 counts as
        /// enabled; each property setter updates the other field.
        /// </summary>
        bool internalCanEnabled;
        byte internalCanEnableObjet;

        /// <summary>
        /// Resource strings for log entries and message boxes used by the commands.
        /// </summary>
        MWDriveResources Res = new MWDriveResources();

        /// <summary>
        /// Each delegate is given to a WaitDialogViewModel as its Method, and the dialog's Result
        /// is read after the dialog closes. storeParams, resetDevice, eraseParams and reloadConfig
        /// are created in their command getters; the XML ones are created just before use.
        /// </summary>
        WaitDialogMethod storeParams;
        WaitDialogMethod storeParamsOnXml;
        WaitDialogMethod storeParamsOnXmlEsiStyle;
        WaitDialogMethod resetDevice;
        WaitDialogMethod eraseParams;
        WaitDialogMethod reloadConfig;

        /// <summary>
        /// Commands are created on the first read of their property and cached in these fields from
        /// then on.
        /// </summary>
        DelegateCommand storeParamsCommand;
        DelegateCommand doNothingCommand;
        DelegateCommand loadParamsCommand;
        DelegateCommand saveAllCommand;

        /// <summary>
        /// Rebuilt on every hex save; uploadBlock returns a progress percentage, or -1 when an SDO
        /// upload fails.
        /// </summary>
        ProgressDialogMethod uploadBlock;
        ProgressDialogViewModel progressDialogViewModel;
        
        /// <summary>
        /// Last value written through FlashEnable, or read back from the drive during a hex upload;
        /// FlashReadLen is derived from it.
        /// </summary>
        ushort flashEnable;
        /// <summary>
        /// Receives the uploaded flash text during a hex save. It is allocated only in the
        /// constructor, with 10000 or 20000 bytes depending on configuration and firmware; zero
        /// bytes mark its unused tail.
        /// </summary>
        byte[] hexFile;

        DelegateCommand reloadConfigurationCommand;
        DelegateCommand eraseParamsCommand;
        DelegateCommand resetDeviceCommand;
        DelegateCommand enableAxisCommand;

        /// <summary>
        /// Bitmap for the image that represents the view in the tab bar while the axis is disabled.
        /// </summary>
        BitmapImage disabledImage;

        DelegateCommand disableAxisCommand;
        DelegateCommand switchAxisCommand;
        DelegateCommand showsEEPRomManagment;
        DelegateCommand showsEPCSWindow;
        DelegateCommand showsI2TManagement;

        /// <summary>
        /// Overrides the BitmapImage method to return disabledImage when axis is disabled.
        /// </summary>
        public override BitmapImage Image
        {
            // Disabled axes show a stop image that is created on the first request and then
            // reused; enabled axes fall back to the base image.
            get
            {

                if (IsInactive)
                { //May not be instantiated yet
                    if (disabledImage == null)
                    {
                        disabledImage = getDisabledImage();
                    }

                    return disabledImage;

                }
                else
                {

                    return base.Image;
                }
            }
            // Stores into the base only. While the axis is inactive the getter keeps returning the
            // disabled image, so a value set at that time only appears once the axis is active.
            set
            {
                base.Image = value;

            }
        }

        /// <summary>
        /// Constructor for Info view model that maps general drive properties to their respective object dictonary entries and initializes general flash commands for devices.
        /// </summary>
        /// <param name="axis">The axis that owns this information.</param>
        public InfoViewModel(DriveAxis axis)
            : base(axis)
        {
            // Runs before this.axis is assigned, so it works on the parameter; it fills
            // axis.AxisCurrentSize from the drive size description.
            IdentifyAxisCurrentSize(axis);
            this.axis = axis;
            ViewModelName = "Basic Info";
            // Title reads this field, so the tab caption is the axis name captured here until the
            // AxisName setter changes it.
            axisName = axis.AxisName;

            // Each AddProperty pairs a view-model property name with an object-dictionary entry
            // name; setters later call UpdateObjectDictionary with the property name, not the
            // entry name.
            AddProperty("DriveSize", "drvsizdsc");
            AddProperty("HwConfiguration", "manhdwver");
            AddProperty("SwRelease", "mansfwver");
            AddProperty("VBus", "dCBusVoltage");
            AddProperty("PWMFrequency", "pwmfrq");
            AddProperty("Locmod", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");
            AddProperty("MaxCurrentDrive", "driveCurrentPeak");
            AddProperty("DeviceName", "mandevnam");

            // Optional entries are registered only when the axis's object dictionary has them. The
            // availability flags set here let the view know whether the threshold properties are
            // backed.
            if (axis.OD.findObject("overVoltageThreshold") != null)
            {
                AddProperty("OverVoltageTh", "overVoltageThreshold");
                isOverVoltageThAvailable = true;
            }

            if (axis.OD.findObject("underVoltageThreshold") != null)
            {
                AddProperty("UnderVoltageTh", "underVoltageThreshold");
                isUnderVoltageThAvailable = true;
            }

            // Either of two entries can back the internal CAN switch. interCanbusEnable wins when
            // both exist; when neither exists, InternalCanEnableObjet is not registered.
            if (axis.OD.findObject("interCanbusEnable") != null)
            {
                AddProperty("InternalCanEnableObjet", "interCanbusEnable");
            }
            else if (axis.OD.findObject("windCommunicationMaster") != null)
            {
                AddProperty("InternalCanEnableObjet", "windCommunicationMaster");
            }  

            // Version thresholds compared with axis.SWVersion below; each one only applies
            // together with the configuration tested in its branch.
            SoftwareVersion ADV_DRIVE_FLASH_SUPPORTED_SW_VERSION = new SoftwareVersion(1, 0, 5);
            SoftwareVersion DM2020_TOUCHSCREEN = new SoftwareVersion(2, 0, 7);
            SoftwareVersion DM2020_ADGI = new SoftwareVersion(2, 0, 8);
            SoftwareVersion ADV_DRIVE_FLASH_INCREASED_SW_VERSION = new SoftwareVersion(1, 0, 6);
            SoftwareVersion DR2020_FLASH_SUPPORTED_SW_VERSION = new SoftwareVersion(1, 0, 1);
            SoftwareVersion DR2020_FLASH_F3 = new SoftwareVersion(1, 0, 3);
            SoftwareVersion DS2020_FLASH_SUPPORTED_SW_VERSION = new SoftwareVersion(1, 0, 7);

            // Configuration and version pick the hex buffer size and the name limit. Example: a
            // DM2020 axis at 1.0.6 gets 20000 bytes, at 1.0.5 10000 bytes, and below 1.0.5 no
            // buffer; its name limit drops to 10 only for exactly 2.0.7 or 2.0.8.
            if (axis.IsDM2020)
            {
                if (axis.SWVersion >= ADV_DRIVE_FLASH_SUPPORTED_SW_VERSION)
                {              
                    if (axis.SWVersion >= ADV_DRIVE_FLASH_INCREASED_SW_VERSION)
                    {
                        hexFile = new byte[20000];
                    }
                    else
                    {
                        hexFile = new byte[10000];
                    }
                }
                if (axis.SWVersion == DM2020_TOUCHSCREEN || axis.SWVersion == DM2020_ADGI)
                {
                    StringAxisNameMaxLength = 10;
                }
            }
            else if(axis.SWVersion.Configuration== SoftwareConfiguration.DR2020)
            {
                // DR2020 from 1.0.1 gets a 20000-byte buffer, and versions before 1.0.3 get the
                // 10-character name limit; the two checks are independent, so 1.0.2 gets both.
                if (axis.SWVersion >= DR2020_FLASH_SUPPORTED_SW_VERSION)
                {
                    hexFile = new byte[20000];
                }
                if (axis.SWVersion < DR2020_FLASH_F3)
                {
                    StringAxisNameMaxLength = 10;
                }
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {             
                // DI2020 always gets the buffer whatever its version, but uses the same 1.0.3
                // threshold as DR2020 for the name limit.
                hexFile = new byte[20000];
                if (axis.SWVersion < DR2020_FLASH_F3)
                {
                    StringAxisNameMaxLength = 10;
                }
            }
            else if((axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS) && axis.SWVersion>=DS2020_FLASH_SUPPORTED_SW_VERSION)
            {
                // DS2020 and PUMP_DS need 1.0.7 or later for a buffer and keep the 31-character name limit.
                hexFile = new byte[20000];
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
            {
                // DE2020 is offered the hex save at any version, as DI2020 is.
                hexFile = new byte[20000];
            }
             
            // FlashEnable and AxisName are registered only when dataService.GetODEntry returns an entry.
            // The hex save later looks up FlashEnable's entry name through propertyMap, and the
            // AxisName setter checks propertyMap before it writes.
            if (dataService.GetODEntry("flash_enable") != null) {
                AddProperty("FlashEnable", "flash_enable");
            }
            if (dataService.GetODEntry("axisName") != null)
            {
                AddProperty("AxisName", "axisName");
            }
        }

        /// <summary>
        /// Gets the title of the Info view.
        /// </summary>
        public override string Title
        {
            get
            {
                // Follows axisName; the AxisName setter raises Title so the caption refreshes with
                // it.
                return axisName;
            }
        }

        
        /// <summary>
        /// Gets and sets the DC bus voltage.
        /// </summary>
        public VBusEnum VBus
        {
            get
            {
                return vBus;
            }
            set
            {
                // The pattern most setters here follow: cache the value, write it to the mapped
                // entry by property name, then notify the view.
                vBus = value;
                UpdateObjectDictionary("VBus", value);
                OnPropertyChanged("VBus");
            }
        }


        /// <summary>
        /// Gets and sets the PWM Frequency enum.
        /// </summary>
        public PWMFrequencyEnum PWMFrequency
        {
            get
            {
                return pWMfrequency;
            }
            set
            {
                pWMfrequency = value;
                UpdateObjectDictionary("PWMFrequency", value);
                OnPropertyChanged("PWMFrequency");
            }
        }
        
        /// <summary>
        /// Gets and sets the Working Mode enum.
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                workingMode = value;

                // locmod is rebuilt only when writeEnabled is true: bit 4 of the old locmod is kept and the
                // mode goes into the low bits, e.g. locmod 0x13 and mode 5 give 0x10 + 5 = 0x15.
                // When writeEnabled is false only the cached mode changes and nothing is written to the
                // drive.
                if (writeEnabled)
                {
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (sbyte)workingMode);
                }

                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Gets and sets the Locmod value.
        /// </summary>
        public sbyte Locmod
        {
            get
            {
                return locmod;
            }
            set
            {
                // Writes the raw byte to the drive, then sets workingMode from the low four bits
                // directly on the field, so the WorkingMode setter and its own write of locmod are
                // not triggered again.
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                // Only WorkingMode is announced here; no notification is raised for Locmod itself.
                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Checks if drive is a Wind Grid drive and allows Wind Grid Working Modes
        /// </summary>
        public bool DisplayWindGridWorkingModes
        {
            get
            {
                // Depends only on Axis.DriveVersion and raises no change notification, so its
                // value is fixed for as long as the drive version does not change.
                if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks if drive is a Wind Gen drive and allows Wind Gen Working Modes
        /// </summary>
        public bool DisplayWindGenWorkingModes
        {
            get
            {
                if (Axis.DriveVersion == DriveVersionEnum.WIND_GEN)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        ///  Gets whether only the base working modes are displayed.
        /// </summary>
        public bool DisplayBaseWorkingModes
        {
            get
            {
                // Wind drives use their own mode lists, so both the base and the all-modes flag
                // are false for them; for every other drive the two flags are always opposites.
                if (DisplayWindGenWorkingModes || DisplayWindGridWorkingModes)
                {
                    return false;
                }

                return !displayAllWorkingModes; 
            }
        }

        /// <summary>
        ///  Switches the flag for all workingModes.
        /// </summary>
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindGenWorkingModes || DisplayWindGridWorkingModes)
                {
                    return false;
                }

                return displayAllWorkingModes; 
            }
            set
            {
                // Raises both flags because DisplayBaseWorkingModes is derived from the same
                // field.
                displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }
        
        
        /// <summary>
        /// Gets and sets the Operating Mode.
        /// </summary>
        public OperatingModeEnum OperatingMode
        {
            get
            {

                return operatingMode;
            }
            set
            {
                operatingMode = value;
                // Gantry mode switches to the full working-mode list and every other mode switches
                // back to the base list. The flag is set on every assignment, so a choice made
                // earlier through DisplayAllWorkingModes is overwritten.
                UpdateObjectDictionary("OperatingMode", value);

                if (operatingMode == OperatingModeEnum.GantryMode)
                {
                    DisplayAllWorkingModes = true;
                }
                else
                {
                    DisplayAllWorkingModes = false;
                }

                OnPropertyChanged("OperatingMode");
            }
        }
        
        /// <summary>
        /// Gets and sets the Max Current of Drive.
        /// </summary>
        public float MaxCurrentDrive
        {
            get
            {
                return maxCurrentDrive;
            }
            set
            {
                maxCurrentDrive = value;
                UpdateObjectDictionary("MaxCurrentDrive", value);
                OnPropertyChanged("MaxCurrentDrive");
            }
        }

        /// <summary>
        /// Gets and sets the Drive Size.
        /// </summary>
        public string DriveSize
        {
            get
            {
                return driveSize;
            }
            set
            {

                // The value written here does not change axis.AxisCurrentSize; that is computed
                // only once, in the constructor.
                driveSize = value;
                UpdateObjectDictionary("DriveSize", value);
                OnPropertyChanged("DriveSize");
            }
        }

        /// <summary>
        /// Gets and sets the Hardware Configuration.
        /// </summary>
        public string HwConfiguration
        {
            get
            {
                return hwConfiguration;
            }
            set
            {
                hwConfiguration = value;
                UpdateObjectDictionary("HwConfiguration", value);
                OnPropertyChanged("HwConfiguration");
            }
        }

        /// <summary>
        /// Gets and sets the Software Release.
        /// </summary>
        public string SwRelease
        {
            get
            {
                return swRelease;
            }
            set
            {
                swRelease = value;
                UpdateObjectDictionary("SwRelease", value);
                OnPropertyChanged("SwRelease");
            }
        }

        /// <summary>
        /// Gets and sets the Device Name.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                UpdateObjectDictionary("DeviceName", value);
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets and sets the Axis Name.
        /// </summary>
        public string AxisName
        {
            get
            {
                return axisName;
            }
            set
            {
                // For a disabled axis the whole setter is skipped: the field, the drive and the
                // notifications all stay unchanged.
                if (!axis.IsDisabled)
                {
                    axisName = value;
                    // dataService.SetAxisName is called first; the object-dictionary write follows only
                    // when the constructor registered AxisName.
                    dataService.SetAxisName(axisName);

                    if (propertyMap.ContainsKey("AxisName"))
                    {
                        UpdateObjectDictionary("AxisName", value);
                    }

                    OnPropertyChanged("AxisName");
                    // Title returns axisName, so it has to be raised as well for the tab caption
                    // to follow.
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets and sets the Axis Name maximum length.
        /// </summary>
        public byte StringAxisNameMaxLength
        {
            get
            {
                return stringAxisNameMaxLength;
            }
            set
            { 
                // The constructor sets the limit through this property, so the change notification
                // is raised there too.
                stringAxisNameMaxLength = value;
                OnPropertyChanged("StringAxisNameMaxLength");
            }
        }

        /// <summary>
        /// Gets and sets the  Under Voltage threshold.
        /// </summary>
        public uint UnderVoltageTh
        {
            get
            {
                return underVoltageTh;
            }
            set
            {
                // Only registered when the entry exists; IsUnderVoltageThAvailable tells bindings
                // whether this property is backed by the drive.
                underVoltageTh = value;
                UpdateObjectDictionary("UnderVoltageTh", value);
                OnPropertyChanged("UnderVoltageTh");
            }
        }

        /// <summary>
        /// Gets and sets the Over Voltage threshold.
        /// </summary>
        public uint OverVoltageTh
        {
            get
            {
                return overVoltageTh;
            }
            set
            {
                // Only registered when the entry exists; IsOverVoltageThAvailable reports whether
                // this property is backed by the drive.
                overVoltageTh = value;
                UpdateObjectDictionary("OverVoltageTh", value);
                OnPropertyChanged("OverVoltageTh");
            }
        }

        /// <summary>
        /// Gets and sets the Internal CANopen Bus Active flag.
        /// </summary>
        public bool InternalCanEnabled
        {
            get
            {
                return internalCanEnabled;
            }
            set
            {
                internalCanEnabled = value;
                // Turns the bool into the byte 0x01 or 0x00 and writes that byte under
                // InternalCanEnableObjet, the name registered for whichever of the two entries
                // exists.
                if (value)
                {
                    internalCanEnableObjet = 0x01;
                }
                else
                {
                    internalCanEnableObjet = 0x00;
                }
                UpdateObjectDictionary("InternalCanEnableObjet", internalCanEnableObjet);
                OnPropertyChanged("InternalCanEnabled");
            }
        }

        /// <summary>
        /// Gets and sets the Object Dictionary Entry for the Internal CANopen Bus Enabled objet.
        /// </summary>
        public byte InternalCanEnableObjet
        {
            get
            {
                return internalCanEnableObjet;
            }
            set
            {
                internalCanEnableObjet = value;
                UpdateObjectDictionary("InternalCanEnableObjet", value);
                // Any value other than 0x01, such as 0x02, counts as disabled. Only
                // InternalCanEnabled is announced, not this property itself.
                if (internalCanEnableObjet == 0x01)
                {
                    internalCanEnabled = true;
                    
                }
                else
                {
                    internalCanEnabled = false;
                }
               OnPropertyChanged("InternalCanEnabled");
            }
        }

        /// <summary>
        /// Gets and invokes the Store Params command.
        /// </summary>
        public ICommand StoreParamsCommand
        {
            get
            {
                // The storeParams delegate is created here together with the command, so
                // StoreParamsExecuted depends on this getter having run before.
                if (storeParamsCommand == null)
                {
                    storeParams = () =>
                    {
                        return dataService.StoreParams();
                    };
                    storeParamsCommand = new DelegateCommand(StoreParamsExecuted, StoreParamsCanExecute);
                }
                return storeParamsCommand;
            }
        }

        /// <summary>
        /// Checks if the connection is open and the connection type is not OffLine.
        /// </summary>
        /// <returns>Returns true if the connection manager is connected and not in offline mode. Otherwise, returns false.</returns>
        bool StoreParamsCanExecute()
        {
            // Storing is refused in offline sessions even when IsConnected is true.
            return connectionManager.IsConnected && !connectionManager.IsOffLineMode;
        }

        /// <summary>
        /// Gets and invokes the do nothing command.
        /// </summary>
        public ICommand DoNothingCommand
        {
            get
            {
                if (doNothingCommand == null)
                {
                    // Running this command does nothing; its can-execute result is true when
                    // connected or in offline mode.
                    doNothingCommand = new DelegateCommand(DoNothingCommandExecuted, DoNothingCommandCanExecute);
                }
                return doNothingCommand;
            }
        }

        /// <summary>
        /// Executes the DoNothingCommand.
        /// </summary>
        void DoNothingCommandExecuted()
        {
        }

        /// <summary>
        /// Checks if the Connection Manager is connected or session is OFFLINE.
        /// </summary>
        /// <returns>Returns true if the connection is open and false if not.</returns>
        bool DoNothingCommandCanExecute()
        {
            return connectionManager.IsConnected || connectionManager.IsOffLineMode;
        }

        /// <summary>
        /// Executes the StoreParamsCommand.
        /// </summary>
        void StoreParamsExecuted()
        {
            //Checking if the drive's status permits storing the params.
            ushort sw = (ushort)dataService.ReadUpdated("statusWord");
            // Bits 4 and 7 and the high byte are masked out, and the rest must equal one of four
            // values; DS2020, DR2020, DI2020 and PUMP_DS skip the status check altogether.
            // Example: status 0x00C0 masks to 0x40 and is accepted here, while the reload, erase
            // and reset checks use 0xEF, keep bit 7 and reject it as 0xC0.
            if ((sw & 0x6F) == 0x40 || (sw & 0x6F) == 0x21 || (sw & 0x6F) == 0x23 || (sw & 0x6F) == 0x08 
                || axis.SWVersion.Configuration == SoftwareConfiguration.DS2020
                || axis.SWVersion.Configuration == SoftwareConfiguration.DR2020
                || axis.SWVersion.Configuration == SoftwareConfiguration.DI2020
                || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
            {
                // BeginAsync starts storeParams, and ShowDialog is modal, so Result is only read
                // after the dialog has closed.
                WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                wdvm.Method = storeParams;
                // SavingParams and SaveDone surround the operation for other colleagues; SaveDone
                // is sent whether or not storing succeeded.
                messageBroker.NotifyColleagues("SavingParams");
                Log.Info(Res.GetLabelLogInfoSavingParameters);
                wdvm.BeginAsync();
                dialogService.ShowDialog<WaitDialog>(this, wdvm);               
                if (wdvm.Result)
                {
                    Log.Info(Res.GetLabelLogInfoParametersSaved);
                    MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    Log.Warn(Res.GetLabelLogWarnSaveError);
                    MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                messageBroker.NotifyColleagues("SaveDone");
            }
            else
            {
                // No broker messages are sent when the status check fails.
                MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Gets and invokes the Load Params command.
        /// </summary>
        public ICommand LoadParamsCommand
        {
            get
            {
                if (loadParamsCommand == null)
                {
                    loadParamsCommand = new DelegateCommand(LoadParamsExecuted, LoadParamsCanExecute);
                }
                return loadParamsCommand;
            }
        }

        /// <summary>
        /// Checks if the Connection Manager is connected xor session is OFFLINE.
        /// </summary>
        /// <returns>Returns true if the axis is inline with the Connection Manager's Connection.</returns>
        bool LoadParamsCanExecute()
        {
            // Exclusive or: true when connected but not offline, or offline but not connected;
            // false when both or neither hold.
            return connectionManager.IsConnected ^ connectionManager.IsOffLineMode;
        }

        /// <summary>
        /// Executes the LoadParams command.
        /// </summary>
        void LoadParamsExecuted()
        {
            bool converted = false;
            bool sameVersion = false;
            MWDriveResources MWDRes = new MWDriveResources();
            // Fallback folder: the Version subfolder next to the running executable.
            string pathDir = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";
            IOpenFileDialog openFileDialog = ServiceLocator.Resolve<IOpenFileDialog>();
            // The last folder used for loading or saving is kept in the UpDownDialog setting. An
            // empty setting is set to the fallback and saved; a stored folder that no longer
            // exists is reported, and the fallback is used without overwriting the setting.
            if (Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog != String.Empty)
            {
                if (Directory.Exists(Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog))
                {
                    openFileDialog.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    MessageBox.Show(App.Current.MainWindow, MWDRes.GetDlgShowDirectoryNotFoundText, MWDRes.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Information);
                    openFileDialog.InitialDirectory = pathDir;
                }
            }
            else
            {
                openFileDialog.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = pathDir;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }
            openFileDialog.Filter = "Xml File (*.xml)|*.XML";

            // Everything below runs only when the user confirms a file; cancelling does not send
            // the Refresh message.
            if (dialogService.ShowOpenFileDialog(this, openFileDialog) == System.Windows.Forms.DialogResult.OK)
            {
                string convertedFilePath = string.Empty;
                string localPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                // The chosen file's folder becomes the new remembered folder, and the setting is
                // saved only when it changed.
                if (localPath != Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog)
                {
                    Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = localPath;
                    Valrolor.DriveManager.Properties.Settings.Default.Save();
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(openFileDialog.FileName);

                // Version of the connected firmware, read as a string from the mansfwver entry and
                // compared with the file's version below.
                SoftwareVersion swWv = new SoftwareVersion((string)axis.OD.findObject("mansfwver").getValue());

                // Stays default-constructed when the FirmwareVersion element has no attributes or
                // its first attribute is not named ID; only the first attribute is examined.
                SoftwareVersion swVv = new SoftwareVersion();

                if (doc.GetElementsByTagName("FirmwareVersion").Count != 0)
                {
                    XmlNode firmwareVersion = doc.GetElementsByTagName("FirmwareVersion")[0];
                    if (firmwareVersion.Attributes.Count != 0)
                    {
                        XmlAttribute id = firmwareVersion.Attributes[0];
                        if (id.Name.Equals("ID"))
                        {
                            swVv = new SoftwareVersion(id.Value);
                        }
                    }

                    // Files from another product line are refused outright. Within the same line,
                    // an exact version match loads the file as it is, and any other version goes
                    // through the conversion tool first.
                    if (swWv.ProductLine == swVv.ProductLine)
                    {
                        if (swWv != swVv)
                        {
                            sameVersion = false;
                            // ConversionTool receives the parsed document, the drive's version and
                            // the axis, and serves as the view model of its own wait dialog.
                            ConversionTool conversionTool = new ConversionTool(doc, swWv, axis);
                         
                            conversionTool.BeginAsync();
                            // The converted document goes to a Dx2020\Gui folder under the
                            // user-level TEMP variable, with a name stamped down to the second, so
                            // the loader below can read it from a file path like an ordinary file.
                            convertedFilePath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\" + "_Converted_" + DateTime.Now.Year.ToString("0000") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Day.ToString("00") + "_" + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00") + ".xml";
                          
                            dialogService.ShowDialog<WaitDialog>(this, conversionTool);
                            // Conversion counts as successful only when a new document instance
                            // came back. Null or the same instance ends the load with a warning
                            // before ConfigurationHandler is created, and Refresh is not sent.
                            if (conversionTool.ConvertedDoc != null && conversionTool.ConvertedDoc != doc)
                            {
                                doc = conversionTool.ConvertedDoc;
                                doc.Save(convertedFilePath);
                                converted = true;                                
                            }
                            else  //the conversion was impossible(conversionTool.ConvertedDoc==NULL)
                            {
                                MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }
                        else
                        {
                            sameVersion = true;
                        }

                        // ConfigurationHandler reads the parameters from FilePath, either the
                        // chosen file or the converted copy, and reports its outcome through
                        // Message, MessageTitle and Image.
                        ConfigurationHandler configurationHandler = new ConfigurationHandler(axis);
                        configurationHandler.Owner = this;

                        if (sameVersion)
                        {
                        configurationHandler.FilePath = openFileDialog.FileName;
                        configurationHandler.BeginAsync();
                        }
                        else if (converted)
                        {                            
                            configurationHandler.FilePath = convertedFilePath;
                            configurationHandler.BeginAsync();                            
                        }
                        else
                        {
                            MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        ServiceLocator.Resolve<IDialogService>();
                        dialogService.ShowDialog<WaitDialog>(this, configurationHandler);
                        // An empty Message means the handler has nothing to report, so no box is
                        // shown.
                        if (!string.IsNullOrEmpty(configurationHandler.Message))
                        {
                            MessageBox.Show(App.Current.MainWindow, configurationHandler.Message, configurationHandler.MessageTitle, MessageBoxButton.OK, configurationHandler.Image);
                        }

                        // The converted copy is removed once loading is over; if no conversion
                        // ran, convertedFilePath never held a path.
                        if (File.Exists(convertedFilePath))
                        {
                            File.Delete(convertedFilePath);
                        }
                    }
                    else
                    {
                        MessageBox.Show(UIStrings.DlgShowImpossibleToConvertDifferentProductLineText, UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    // A file without a FirmwareVersion element is rejected as invalid before any
                    // version comparison.
                    MessageBox.Show(UIStrings.DlgShowXmlFileNotValidText, UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Refresh is sent for the axis after every outcome that did not return early,
                // including refusals because of product line or missing version.
                messageBroker.NotifyColleagues("Refresh", axis);
            } 
        }

        /// <summary>
        /// Gets and invokes the Save All command.
        /// </summary>
        public ICommand SaveAllCommand
        {
            get
            {
                if (saveAllCommand == null)
                {
                    saveAllCommand = new DelegateCommand(SaveAllExecuted, SaveAllCanExecute);
                }
                return saveAllCommand;
            }
        }

        /// <summary>
        /// Check's the save parameters command's validity.
        /// </summary>
        /// <returns>Returns true if the save parameters command is validated and false if invalid.</returns>
        bool SaveAllCanExecute()
        {
            // Always true, so the save command is available even without a connection.
            return true;
        }

        /// <summary>
        /// Executes the SaveAllCommand.
        /// </summary>
        void SaveAllExecuted()
        {
            //Open a save dialog.
            string pathDir = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";
            // A Windows Forms dialog is created directly here instead of going through
            // dialogService.
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
            SoftwareVersion DI2020_OPEN_LOOP_VERSION = new SoftwareVersion(1, 0, 5);
            SoftwareVersion DR2020_FLASH_SUPPORTED_SW_VERSION = new SoftwareVersion(1, 0, 1);
            SoftwareVersion DS2020_FLASH_SUPPORTED_SW_VERSION = new SoftwareVersion(1,0,7);
            // Upper bound for FlashReadLen during the hex upload; 2048 unless a branch below
            // raises it to 4096.
            uint hex_len = 2048;

            // The filter list decides which save formats are offered, and FilterIndex below is
            // 1-based: index 2 is Hex, and index 3, CoE startup commands, exists only in the
            // DM2020 filter from 1.0.5. Example: a DM2020 axis at 1.0.6 offers all three formats
            // with hex_len 4096, and at 1.0.5 the same formats with hex_len 2048.
            if (axis.IsDM2020)
            {
                if (axis.SWVersion >= DI2020_OPEN_LOOP_VERSION)
                {                    
                    saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex|CoE Startup Commands (*.xml)| *.xml";
                    SoftwareVersion version1_0_6 = new SoftwareVersion(1, 0, 6);                  
                    if (axis.SWVersion >= version1_0_6)
                    {
                        hex_len = 4096;
                    }                   
                }
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
            {
                if (axis.SWVersion >= DR2020_FLASH_SUPPORTED_SW_VERSION)
                {
                    saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";                                                         
                    hex_len = 4096;
                }               
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
            {                
                saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                hex_len = 4096;
                
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
            {
                // DS2020 and PUMP_DS axes below 1.0.7 can only save XML.
                if (axis.SWVersion >= DS2020_FLASH_SUPPORTED_SW_VERSION)
                {
                    saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                    hex_len = 4096;
                }
                else 
                {
                    saveDialog.Filter = "Xml Files (*.xml)|*.xml";
                }               
               
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
            {
                saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                hex_len = 4096;
            }
            else
            {
                saveDialog.Filter = "Xml Files (*.xml)|*.xml";
            }
            
            // Same remembered-folder handling as in LoadParamsExecuted, using the UpDownDialog
            // setting.
            if (Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog != String.Empty)
            {
                if (Directory.Exists(Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog))
                {
                    saveDialog.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowDirectoryNotFoundText, Res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Information);
                    saveDialog.InitialDirectory = pathDir;
                }
            }
            else
            {
                saveDialog.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = pathDir;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }

            //Check if the dialog shows.
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string localPath = System.IO.Path.GetDirectoryName(saveDialog.FileName);
                if (localPath != Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog)
                {
                    Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = localPath;
                    Valrolor.DriveManager.Properties.Settings.Default.Save();
                }
                //Parsing XML File
                if (saveDialog.FilterIndex == 1)
                {
                    // ConfigurationHandler.SaveConfiguration builds the document from dataService; it is
                    // serialised into memory first so that lines can be reformatted before they
                    // reach the file.
                    storeParamsOnXml = () =>
                    {
                        XmlDocument doc = ConfigurationHandler.SaveConfiguration(dataService);

                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Encoding = Encoding.UTF8;
                        settings.Indent = true;
                        settings.IndentChars = "\t";
                        settings.NewLineChars = "\r\n";
                        settings.NewLineHandling = NewLineHandling.Replace;
                        settings.NewLineOnAttributes = false;

                        StringBuilder builder = new StringBuilder();
                        // StringWriterWithEncoding makes the XmlWriter declare UTF-8, matching the
                        // UTF-8 StreamWriter that writes the file, instead of the UTF-16 a plain
                        // StringWriter reports.
                        using (var writer = XmlWriter.Create(new StringWriterWithEncoding(builder, Encoding.UTF8), settings))
                        {
                          
                            using (StreamWriter streamWriter = new StreamWriter(saveDialog.FileName, false, Encoding.UTF8))
                            {
                                doc.Save(writer);
                                string[] lines = builder.ToString().Split('\r');
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    // Only lines containing the text Param ID are reformatted; all
                                    // other pieces are copied unchanged.
                                    if (lines[i].Contains("Param ID"))
                                    {
                                        string[] columns = lines[i].Split(' ');
                                        // A Param ID line is realigned only when it splits on
                                        // single spaces into exactly nine tokens. Each token is
                                        // left-aligned and padded to widths 10, 30, 15, 10, 5, 10,
                                        // 10, 10 and 10, so a five-character first token is
                                        // followed by five padding spaces and the separator. Lines
                                        // with any other token count, for instance a value
                                        // containing a space, are written unchanged.
                                        if (columns.Length == 9)
                                        {
                                            string myLine = String.Format("{0,-10} {1,-30} {2,-15} {3,-10} {4,-5} {5,-10} {6,-10} {7,-10} {8,-10}", columns[0], columns[1], columns[2], columns[3], columns[4], columns[5], columns[6], columns[7], columns[8]);
                                            streamWriter.Write(myLine);
                                        }
                                        else
                                        {
                                            streamWriter.Write(lines[i]);
                                        }
                                    } 
                                    else
                                    {
                                        streamWriter.Write(lines[i]);
                                    }
                                }
                            }
                        }
                        return true;
                    };
                    // From here the XML save follows the same wait-dialog, log, message-box and
                    // broker sequence as StoreParamsExecuted.
                    WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                    wdvm.Method = storeParamsOnXml;
                    messageBroker.NotifyColleagues("SavingParams");
                    Log.Info(Res.GetLabelLogInfoSavingParameters);
                    wdvm.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, wdvm);
                    if (wdvm.Result)
                    {
                        Log.Info(Res.GetLabelLogInfoParametersSaved);
                        MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        Log.Warn(Res.GetLabelLogWarnSaveError);
                        MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    messageBroker.NotifyColleagues("SaveDone");

                }
                // Parsing HEX File
                else if (saveDialog.FilterIndex == 2)
                {
                    int readSize = 0;
                    bool error = false;
                    if (hexFile != null)
                    {
                        Array.Clear(hexFile, 0, hexFile.Length);
                    }
                    messageBroker.NotifyColleagues("SavingParams");
   
                    // The flash upload starts by writing 0x00 and then 0x55 to FlashEnable, with a
                    // short pause after each write; FlashReadLen is counted from 0x55, and 0x00 is
                    // written again once the upload is over.
                    FlashEnable = 0x00;
                    System.Threading.Thread.Sleep(1);

                    FlashEnable = 0x55;
                    System.Threading.Thread.Sleep(1);

                    string flash_enableString=string.Empty;
                    string flash_memoryString="flash_memory";

                    ODEntry flash_memory = axis.OD.findObject(flash_memoryString);
                    // FlashEnable's entry name comes from the mapping registered in the
                    // constructor, so this path needs the axis to have had a flash_enable entry;
                    // flash_memory is looked up by its fixed name.
                    flash_enableString = propertyMap["FlashEnable"];
                    ODEntry flash_enable = axis.OD.findObject(flash_enableString);
                    progressDialogViewModel = new ProgressDialogViewModel();
                    // readSize and error are captured by the lambda, so progress builds up across
                    // invocations and a failure is still visible after the dialog closes.
                    uploadBlock = () =>
                    {
                        //first read flash_enable 
                        if (axis.Handler.SDOUpload(flash_enable) == 0)
                        {
                            // Read into the field, not through the property, so nothing is written
                            // back to the drive.
                            flashEnable = (ushort)flash_enable.getValue();
                        }
                        else
                        {
                            error = true;
                            // -1 signals failure to the progress dialog, and error stops the file
                            // from being written afterwards.
                            return -1;
                        }

                       
                        // FlashReadLen is flashEnable minus 0x55. Below hex_len the next
                        // flash_memory block is appended; equal to hex_len the final block is
                        // copied and 100 is returned; above hex_len 100 is returned without
                        // reading.
                        if (FlashReadLen < hex_len)
                        {
                            if (axis.Handler.SDOUpload(flash_memory) == 0)
                            {
                                flashMemory = (byte[])flash_memory.getValue();
                            }
                            else
	                        {
                                error = true;
                                return -1;
                            }

                            //Async
                            int index = 0;
                            while (flashMemory[index] != 0) index++;
                            // Only the bytes before the first zero in the block are copied, at the
                            // current end of the data in hexFile; readSize then advances by that
                            // count.
                            Array.Copy(flashMemory, 0, hexFile, readSize, index);
                            readSize += index;
                            // Progress is readSize as a percentage of hexFile's length, not of
                            // hex_len. Example: 48 bytes in a 20000-byte buffer gives 0.24,
                            // truncated to 0; 10000 bytes gives 50.
                            index = (int)(readSize * 100f / hexFile.Length);
                            if (index >= 100 && readSize != hexFile.Length)
                            {//report progress doesnt accept 100%
                                // Caps the value at 99 while the buffer is not full, so only a
                                // full buffer or one of the later branches reports 100.
                                index = 99;
                            }
                            return index;
                        }
                        else if (FlashReadLen == hex_len)
                        {
                            if (axis.Handler.SDOUpload(flash_memory) == 0)
                            {
                                flashMemory = (byte[])flash_memory.getValue();
                            }
                            else
                            {
                                error = true;
                                return -1;
                            }

                            //Async
                            int index = 0;
                            while (flashMemory[index] != 0) index++;
                            // The final block is copied at readSize without advancing it.
                            Array.Copy(flashMemory, 0, hexFile, readSize, index);
                            return 100;
                        }
                        else
                        {
                            return 100;
                        }
                    };
                    // The progress dialog shows the uploading-flash label and runs uploadBlock
                    // once BeginAsync has started it.
                    MWResources MWRes = new MWResources();
                    progressDialogViewModel.Description = MWRes.getLabelUploadingFlashContent;
                    progressDialogViewModel.Method = uploadBlock;
                    progressDialogViewModel.BeginAsync();

                    // A false dialog result cancels the background work synchronously before 0x00
                    // is written to FlashEnable.
                    if (dialogService.ShowDialog<ProgressDialog>(this, progressDialogViewModel) == false)
	                {
                        progressDialogViewModel.CancelSync();
                    }            

                    // Flash access is switched off whether the upload finished, failed or was
                    // cancelled.
                    FlashEnable = 0x00;
                    System.Threading.Thread.Sleep(1);

                    if (error)
                    {
                        // On an SDO failure the file is not created and the method ends after this
                        // message.
                        MessageBox.Show(App.Current.MainWindow, MWRes.getDlgShowUploadErrorText, MWRes.getDlgShowUploadErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }


                    // The file receives hexFile up to its first zero byte, so only the text before
                    // that byte is written. Failing to create or write the file is reported with
                    // the exception's message, and the read-back check below still runs.
                    BinaryWriter bw = null;
                    try
                    {
                        //Try to open stream when file is locked
                        bw = new BinaryWriter(File.Create(saveDialog.FileName));
                        //Read Hex to Write
                        int hexFileSize = 0;
                        while (hexFile[hexFileSize] != 0) hexFileSize++;
                        bw.Write(hexFile, 0, hexFileSize);
                        bw.Flush();
                        bw.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(App.Current.MainWindow, ex.Message, UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    try
                    {
                        // The written file is read back record by record with IntelHex; readCount counts
                        // the reads, and last keeps the type of the last record parsed, which is
                        // 1, the Intel HEX end-of-file type, for a complete file.
                        StreamReader reader = new StreamReader(saveDialog.FileName);
                        IntelHex hex = new IntelHex();
                        IntelHexStructure data;
                        int readCount = 0;
                        int last = 0;
                        do
                        {
                            readCount++;
                            data = hex.Read(reader);
                            if (data != null) last = data.type;
                        } while (hex.Status == 0);
                        //check EndOfFile and if all data were copied
                        if (hex.Status == -5 && last == 1)
                        {
                            MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowHexCorrectText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            // The failure message ends with readCount, the number of reads attempted
                            // before parsing stopped.
                            MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowHexCorruptedText + readCount + "!", UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(App.Current.MainWindow, ex.Message, UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // SaveDone is sent after the check whether it passed or not.
                    messageBroker.NotifyColleagues("SaveDone");
                }
                //CoE Params
                else if (saveDialog.FilterIndex == 3)
                {
                    // The CoE startup-command export builds its document with
                    // SaveConfigurationEsiStyle and saves it directly, without the column
                    // realignment used for plain XML.
                    storeParamsOnXmlEsiStyle = () =>
                    {
                        XmlDocument doc = ConfigurationHandler.SaveConfigurationEsiStyle(dataService);
                        doc.Save(saveDialog.FileName);
                        return true;
                    };
                    WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                    wdvm.Method = storeParamsOnXmlEsiStyle;
                    messageBroker.NotifyColleagues("SavingParams");
                    Log.Info(Res.GetLabelLogInfoSavingParameters);
                    wdvm.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, wdvm);
                    if (wdvm.Result)
                    {
                        Log.Info(Res.GetLabelLogInfoParametersSaved);
                        MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        Log.Warn(Res.GetLabelLogWarnSaveError);
                        MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    messageBroker.NotifyColleagues("SaveDone");
                }
            }
        }

        //__________Backup Block________________________

        /// <summary>
        /// Gets and sets the value for the Backup Block.
        /// </summary>
        public byte[] EpcsMemory
        {
            get
            {
                return epcsMemory;
            }
            set
            {
                // The array is replaced, not copied into. This is the only call here that passes
                // true as the third UpdateObjectDictionary argument; when it returns false an
                // error is logged, but the new value stays cached and is still announced.
                epcsMemory = value;
                if (!UpdateObjectDictionary("EpcsMemory", value, true))
                {
                    Log.Error("Error Downloading EpcsMemory");
                }
                OnPropertyChanged("EpcsMemory");
            }
        }
        /// <summary>
        /// Initial 64-byte store, replaced by each assignment to EpcsMemory.
        /// </summary>
        byte[] epcsMemory = new byte[64];



        //___________Flash Managment_______________________________

        /// <summary>
        /// Gets and sets the flash enable.
        /// </summary>
        public ushort FlashEnable
        {
            get
            {
                return flashEnable;
            }
            set
            {
                // Writes through the FlashEnable mapping, so it needs the entry registered in the
                // constructor; the upload lambda sets the field directly so that no write happens.
                flashEnable = value;
                UpdateObjectDictionary("FlashEnable", value);
                OnPropertyChanged("FlashEnable");
            }
        }

        /// <summary>
        /// Gets the Max number of parameters to read
        /// </summary>
        public int FlashReadLen
        {
            get
            {
                // Offset from the 0x55 start value: flashEnable 0x5F gives 10, and a value below
                // 0x55, such as 0x00, gives a negative count of -85.
                return flashEnable - 0x55;
            }
        }

        /// <summary>
        /// Holds the most recent flash_memory block; each upload replaces the array.
        /// </summary>
        byte[] flashMemory = new byte[64];

        //___________________________________________________________


        /// <summary>
        /// Gets and invokes the Reload Configuration command.
        /// </summary>
        public ICommand ReloadConfigurationCommand
        {
            get
            {
                if (reloadConfigurationCommand == null)
                {
                    // reloadConfig is created together with the command, so
                    // ReloadConfigurationExecuted depends on this getter having run before.
                    reloadConfig = () =>
                    {
                        return dataService.ReloadConfiguration();
                    };
                    reloadConfigurationCommand = new DelegateCommand(ReloadConfigurationExecuted, ReloadConfigurationCanExecute);
                }

                return reloadConfigurationCommand;
            }
        }

        /// <summary>
        /// Firmware from 0.3.1 on is needed for reloading.
        /// </summary>
        SoftwareVersion ReloadConfigurationMinVersion = new SoftwareVersion(0, 3, 1);

        /// <summary>
        /// Checks if the axis firmware version is allowed to access this feature.
        /// </summary>
        /// <returns>Returns true if the version is valid to run the command. Otherwise, returns false.</returns>
        bool ReloadConfigurationCanExecute()
        {
            // Offline sessions are excluded even when the version is high enough; the connection
            // state itself is not checked.
            return (Axis.SWVersion >= ReloadConfigurationMinVersion && !connectionManager.IsOffLineMode);
        }

        /// <summary>
        /// Executes the ReloadConfiguration command.
        /// </summary>
        void ReloadConfigurationExecuted()
        {
            // Checking if the drive's status permits reloading the configuration.
            ushort sw = (ushort)dataService.ReadUpdated("statusWord");
            // Same four accepted values as the store check, but mask 0xEF keeps bit 7, so a status
            // with bit 7 set is refused; no configuration skips this check.
            if ((sw & 0xEF) == 0x40 || (sw & 0xEF) == 0x21 || (sw & 0xEF) == 0x23 || (sw & 0xEF) == 0x08)
            {
                WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.ReloadParameters);
                wdvm.Method = reloadConfig;
                messageBroker.NotifyColleagues("ReloadingConfiguration");
                Log.Info(Res.GetLabelLogInfoReloadingConfiguration);
                wdvm.BeginAsync();
                dialogService.ShowDialog<WaitDialog>(this, wdvm);
                // The reloaded log line is written after the dialog closes whether or not Result
                // is true, and ConfigurationReloaded is broadcast in both cases.
                Log.Info(Res.GetLabelLogInfoConfigurationReloaded);
                if (wdvm.Result)
                {
                    MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowParametersLoadedText, Res.GetDlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowUnexpectedSDOResponseText, Res.GetDlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                messageBroker.NotifyColleagues("ConfigurationReloaded");
            }
            else
            {
                MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowInvalidDriveStatusText, Res.GetDlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Gets and invokes the Erase Params command.
        /// </summary>
        public ICommand EraseParamsCommand
        {
            get
            {
                if (eraseParamsCommand == null)
                {

                    eraseParams = () =>
                    {
                        return dataService.EraseParams();
                    };
                    eraseParamsCommand = new DelegateCommand(EraseParamsExecuted, EraseParamsCanExecute);
                }
                return eraseParamsCommand;
            }
        }

        /// <summary>
        /// Checks if the axis firmware version is allowed to access this feature.
        /// </summary>
        /// <returns>Returns true if the version is valid to run the command. Otherwise, returns false.</returns>
        bool EraseParamsCanExecute()
        {
            // Checks run in order and the first match wins: DE2020 always; Gen or Grid PECOS at
            // advanced access; EtherCAT double-axis master or slave from 4.0.0 at advanced access;
            // DS2020 from 1.1.3 at advanced access; anything else is false. Example: a DS2020 at
            // 1.1.2 is refused even at advanced access. Unlike ResetDeviceCanExecute, no
            // connection check is made.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
            {
                return true;
            }
            if (IsGenPecos||IsGridPecos)
            {
                if (AccessMode == AbstractViewModel.AccessLevel.ADVANCED_LEVEL)
                {
                    return true;
                }
            }

            if (Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER || 
                Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE)
            {
                if ((Axis.SWVersion >= new SoftwareVersion(4, 0, 0)) && AccessMode == AbstractViewModel.AccessLevel.ADVANCED_LEVEL)
                {   
                    return true;
                }
            }
            
              if (Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
              {
                  if (Axis.SWVersion >= new SoftwareVersion(1, 1, 3) && AccessMode == AbstractViewModel.AccessLevel.ADVANCED_LEVEL)
                  { 
                  return true;
                  }
              }       
            return false;
        }

        /// <summary>
        /// Executes the EraseParams Command iff the current software version is supported.
        /// </summary>
        void EraseParamsExecuted()
        {
            // The user has to confirm with Yes before the status is even read; answering No leaves
            // without any further message.
            if (MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowEraseParamsText, Res.GetDlgShowEraseParamsTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                ushort sw = (ushort)dataService.ReadUpdated("statusWord");
                if ((sw & 0xEF) == 0x40 || (sw & 0xEF) == 0x21 || (sw & 0xEF) == 0x23 || (sw & 0xEF) == 0x08)
                {
                    WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.EraseParameters);
                    wdvm.Method = eraseParams;
                    // Erasing uses the ResettingDevice broker message, the device-reset log line
                    // after the dialog and the reset result boxes.
                    messageBroker.NotifyColleagues("ResettingDevice");
                    Log.Info(Res.GetLabelLogInfoEraseingParams);
                    wdvm.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, wdvm);
                    Log.Info(Res.GetLabelLogInfoDeviceResetted);
                    if (wdvm.Result)
                    {
                        MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowDeviceResettedText, Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText, Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    if (connectionManager.Connection is EthernetConnection) //In case of ESIconnection the refresh has to be made from the DriveNode.
                    {
                        // Over Ethernet the whole parent node gets ResetDone; on other connections
                        // only this axis does.
                        messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    }
                    else
                    {                                                                 
                        messageBroker.NotifyColleagues("ResetDone", axis);
                    }
                }
                else
                {
                    MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// Gets and invokes the Reset Device command.
        /// </summary>
        public ICommand ResetDeviceCommand
        {
            get
            {
                if (resetDeviceCommand == null)
                {

                    resetDevice = () =>
                    {
                        return dataService.ResetDevice();
                    };
                    resetDeviceCommand = new DelegateCommand(ResetDeviceExecuted, ResetDeviceCanExecute);
                }
                return resetDeviceCommand;
            }
        }

        /// <summary>
        /// Resetting needs firmware 0.3.1 or later, an enabled axis and a live connection.
        /// </summary>
        SoftwareVersion ResetDeviceMinVersion = new SoftwareVersion(0, 3, 1);

        /// <summary>
        /// Checks if the software version of the drive is supported for Reseting.
        /// </summary>
        /// <returns>Returns true if the drive is supported for Reseting. Otherwise, returns false.</returns>
        bool ResetDeviceCanExecute()
        {
            return (Axis.SWVersion >= ResetDeviceMinVersion && !Axis.IsDisabled && connectionManager.IsConnected);
        }

        /// <summary>
        /// Executes the ResetDevice command.
        /// </summary>
        void ResetDeviceExecuted()
        {
            if (MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowResetDeviceText, Res.GetDlgShowResetDeviceTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                //Checking if the drive's status permits resetting the device.
                ushort sw = (ushort)dataService.ReadUpdated("statusWord");
                // Same confirmation, status mask and broker sequence as erasing, with resetDevice
                // as the dialog's method.
                if ((sw & 0xEF) == 0x40 || (sw & 0xEF) == 0x21 || (sw & 0xEF) == 0x23 || (sw & 0xEF) == 0x08)
                {
                    WaitDialogViewModel wdvm = new WaitDialogViewModel(DialogTypeEnum.ResetDrive);
                    wdvm.Method = resetDevice;
                    messageBroker.NotifyColleagues("ResettingDevice");
                    Log.Info(Res.GetLabelLogInfoResettingDevice);
                    wdvm.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, wdvm);
                    Log.Info(Res.GetLabelLogInfoDeviceResetted);
                    if (wdvm.Result)
                    {
                        MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowDeviceResettedText, Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(App.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText, Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    if (connectionManager.Connection is EthernetConnection) //In case of ESIconnection the refresh has to be made from the DriveNode.
                    {
                        messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    }
                    else
                    {
                        messageBroker.NotifyColleagues("ResetDone", axis);
                    } 
                }
                else
                {
                    MessageBox.Show(App.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// Gets and invokes the Enable Axis command.
        /// </summary>
        public ICommand EnableAxisCommand
        {
            get
            {
                if (enableAxisCommand == null)
                {
                    enableAxisCommand = new DelegateCommand(EnableAxisExecuted, EnableAxisCanExecute);
                }
                return enableAxisCommand;
            }
        }

        /// <summary>
        /// Checks if an axis is disabled before enabling it.
        /// </summary>
        /// <returns>Returns true if the axis is disabled. Otherwise, returns false.</returns>
        bool EnableAxisCanExecute()
        {
            // An axis cannot be enabled while its parent node is disabled, and only a disabled
            // axis can be enabled.
            return !Axis.ParentNode.IsNodeDisabled && Axis.IsDisabled && connectionManager.IsConnected;
        }

        /// <summary>
        ///  Executes the EnableAxis command.
        /// </summary>
        void EnableAxisExecuted()
        {
            // Only the local flag changes; RefreshTreeView is broadcast with false, whereas
            // SwitchAxisExecuted sends true.
            Axis.IsDisabled = false;
            messageBroker.NotifyColleagues("RefreshTreeView", false);
        }

   
        /// <summary>
        /// Obtains the stop image for the disabled axis.
        /// </summary>
        BitmapImage getDisabledImage()
        {
            // BeginInit and EndInit surround the UriSource assignment because BitmapImage only
            // accepts it during initialisation; the image comes from the relative
            // Images/StopConn.png path.
            BitmapImage image = new BitmapImage(); 
            image.BeginInit();
            image.UriSource = new Uri("/Images/StopConn.png", UriKind.Relative);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Gets and invokes the Disable Axis command.
        /// </summary>
        public ICommand DisableAxisCommand
        {
            get
            {
                if (disableAxisCommand == null)
                {
                    disableAxisCommand = new DelegateCommand(DisableAxisExecuted, DisableAxisCanExecute);
                }
                return disableAxisCommand;
            }
        }

        /// <summary>
        /// Checks if the axis is enabled before disabling it.
        /// </summary>
        /// <returns>Returns true if the axis is enabled and connected. Otherwise, returns false.</returns>
        bool DisableAxisCanExecute()
        {
            return !Axis.IsDisabled && connectionManager.IsConnected;
        }

        /// <summary>
        /// Executes the DisableAxis command.
        /// </summary>
        void DisableAxisExecuted()
        {
            // Disabling is the mirror image of enabling: the flag is set and RefreshTreeView is
            // broadcast with false.
            Axis.IsDisabled = true;
            messageBroker.NotifyColleagues("RefreshTreeView", false);
        }

        /// <summary>
        /// Gets and invokes the Switch Axis command.
        /// </summary>                      
        public ICommand SwitchAxisCommand
        {
            get
            {
                if (switchAxisCommand== null)
                {
                    switchAxisCommand = new DelegateCommand(SwitchAxisExecuted, SwitchAxisCanExecute);
                }
                return switchAxisCommand;
            }
        }

        /// <summary>
        /// Enables the Switch command for disabled axis.
        /// </summary>                 
        bool SwitchAxisCanExecute()
        {
            // Unlike EnableAxisCanExecute, this ignores whether the parent node is disabled.
            return Axis.IsDisabled && connectionManager.IsConnected;                    
        }

        /// <summary>
        /// Enables an Axis that was disabled and sets the gen4 axis type.
        /// </summary> 
        void SwitchAxisExecuted()
        {
            // The axis is enabled first. For a Gen4 axis on EtherCAT with a non-zero
            // CheckGen4_Axis result, the drive setting is written with SetGen4_Axis when it
            // differs from Gen4_axisType, and every axis of the parent node with another
            // Gen4_axisType is disabled, so no axis of another type stays enabled.
            Axis.IsDisabled = false;
            
            if (Axis.IsGen4 && connectionManager.Type == InterfaceType.EtherCAT_Interface && Axis.CheckGen4_Axis(connectionManager, Axis.OD) != 0)
            {
                if (Axis.IsGen4 && connectionManager.Type == InterfaceType.EtherCAT_Interface && Axis.CheckGen4_Axis(connectionManager, Axis.OD) != Axis.Gen4_axisType)
                {
                    Axis.SetGen4_Axis(connectionManager, Axis.OD);
                }

                foreach (DriveAxis driveAxis in Axis.ParentNode)
                {
                    // This axis and axes of the same type are left as they are; only axes of a
                    // different type are disabled.
                    if (driveAxis.Gen4_axisType != axis.Gen4_axisType) 
                    {
                        driveAxis.IsDisabled = true;
                    }
                }
                    
            }

            // Switching ends like a reset: ResetDone goes to the node over Ethernet and to the
            // axis otherwise, followed by RefreshTreeView with true.
            if (connectionManager.Connection is EthernetConnection) //In case of ESIconnection the refresh has to be made from the DriveNode.
            {
                messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
            }
            else
            {
                messageBroker.NotifyColleagues("ResetDone", Axis);
            }

            messageBroker.NotifyColleagues("RefreshTreeView", true); 
        }

        /// <summary>
        /// Gets and invokes the Show EEPRom management window.
        /// </summary>
        public ICommand ShowsEEPRomManagment
        {
            get
            {
                if (showsEEPRomManagment == null)
                {
                    showsEEPRomManagment = new DelegateCommand(ShowsEEPRomManagmentExecuted);
                }
                return showsEEPRomManagment;
            }
        }

        /// <summary>
        /// Executes the ShowsEEPRomManagment command.
        /// </summary>
        void ShowsEEPRomManagmentExecuted()
        {
            // DI2020 always uses the DI2020 EEPROM dialog; DR2020 from 2.0.0 uses it only when
            // bits 11 to 13 of fpgaVersion equal 0x3000. Example: 0x3012 & 0x3800 is 0x3000 and
            // opens the DI2020 dialog, while 0x2812 gives 0x2800 and opens the generic one. All
            // other axes use the generic dialog.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                DI2020EEPRomManagmentViewModel di2020EEPRomManagmentVM = new DI2020EEPRomManagmentViewModel(axis);
                dialogService.ShowDialog<DI2020EEPRomManagmentView>(this, di2020EEPRomManagmentVM);
            }
            else if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 &&
                axis.SWVersion >= new SoftwareVersion(2, 0, 0))
            {
                if (((ushort)dataService.ReadUpdated("fpgaVersion") & 0x3800) == 0x3000)
                {
                    DI2020EEPRomManagmentViewModel di2020EEPRomManagmentVM = new DI2020EEPRomManagmentViewModel(axis);
                    dialogService.ShowDialog<DI2020EEPRomManagmentView>(this, di2020EEPRomManagmentVM);
                }
                else
                {
                    EEPRomManagmentViewModel eePRomManagmentVM = new EEPRomManagmentViewModel(axis);
                    dialogService.ShowDialog<EEPRomManagmentView>(this, eePRomManagmentVM);
                }
            }
            else
            {
                EEPRomManagmentViewModel eePRomManagmentVM = new EEPRomManagmentViewModel(axis);
                dialogService.ShowDialog<EEPRomManagmentView>(this, eePRomManagmentVM);
            }

        }

   

        /// <summary>
        /// Gets and invokes the Show Epcs window.
        /// </summary>
        public ICommand ShowsEPCSWindow
        {
            get
            {
                if (showsEPCSWindow == null)
                {
                    showsEPCSWindow = new DelegateCommand(ShowsEPCSWindowExecuted);
                }
                return showsEPCSWindow;
            }
        }

        /// <summary>
        /// Executes the ShowsEPCSWindow command.
        /// </summary>
        void ShowsEPCSWindowExecuted()
        {
            // Opens the EPCS checksum dialog for this axis as a modal dialog; the command has no
            // can-execute check.
            EPCSCheckSumViewModel ePCSCheckSumVM = new EPCSCheckSumViewModel(axis);
            dialogService.ShowDialog<EPCSCheckSumView>(this, ePCSCheckSumVM);
        }

        public bool IsI2TSupported
        {
            get
            {
                // Evaluated on every read from the presence of igbtI2TParams and never announced.
                return (axis.OD.findObject("igbtI2TParams") != null);
            }
        }
        /// <summary>
        /// Gets and invokes the Show I2T management window.
        /// </summary>
        public ICommand ShowsI2TManagement
        {
            get
            {
                if (showsI2TManagement == null)
                {
                    showsI2TManagement = new DelegateCommand(ShowsI2TManagementExecuted);
                }
                return showsI2TManagement;
            }
        }

        /// <summary>
        /// Executes the ShowsI2TManagement command.
        /// </summary>
        void ShowsI2TManagementExecuted()
        {
            // Opens the IGBT I2T dialog for this axis through dialogService; the command has no
            // can-execute check.
            IgbtI2TViewModel igbtI2TVM = new IgbtI2TViewModel(axis);
            dialogService.ShowDialog<IgbtI2TView>(this, igbtI2TVM);
        }

        public void IdentifyAxisCurrentSize(DriveAxis axis)
        {
            ushort nomCurrent = 0;
            ushort peakCurrent = 0;
            // AxisCurrentSize is always replaced with a new object; without a drvsizdsc entry that
            // object keeps its defaults.
            axis.AxisCurrentSize = new DriveAxisSize();
            if (axis.OD.findObject("drvsizdsc") != null)
            {
                // The size text is matched exactly, spacing included, so "Size 256 Arms(H20)" and
                // "Size 352 Arms (H20)" have to arrive in exactly those spellings. Example: "Size
                // 22 Arms" gives nominal 12 and peak 22; unknown text leaves both at 0.
                switch ((string)dataService.ReadUpdated("drvsizdsc"))
                {
                    case "Size 4 Arms":
                        nomCurrent = 2;peakCurrent = 4;
                        break;

                    case "Size 8 Arms":
                        nomCurrent = 4; peakCurrent = 8;
                        break;

                    case "Size 16 Arms":
                        nomCurrent = 8; peakCurrent = 16;
                        break;

                    case "Size 22 Arms":
                        nomCurrent = 12; peakCurrent = 22;
                        break;

                    case "Size 32 Arms":
                        nomCurrent = 16; peakCurrent = 32;
                        break;

                    case "Size 48 Arms":
                        nomCurrent = 24; peakCurrent = 48;
                        break;

                    case "Size 64 Arms":
                        nomCurrent = 32; peakCurrent = 64;
                        break;

                    case "Size 96 Arms":
                        nomCurrent = 48; peakCurrent = 96;
                        break;

                    case "Size 128 Arms":
                        nomCurrent = 64; peakCurrent = 128;
                        break;

                    case "Size 192 Arms":
                        nomCurrent = 96; peakCurrent = 192;
                        break;

                    case "Size 256 Arms":
                        nomCurrent = 128; peakCurrent = 256;
                        break;

                    // The H20 variants share the peak of a plain size but have a higher nominal
                    // current, for example 192 instead of 128 at a peak of 256.
                    case "Size 256 Arms(H20)":
                        nomCurrent = 192; peakCurrent = 256;
                        break;

                    case "Size 288 Arms":
                        nomCurrent = 144; peakCurrent = 288;
                        break; 

                    case "Size 352 Arms":
                        nomCurrent = 192; peakCurrent = 352;
                        break;

                    case "Size 352 Arms (H20)":
                        nomCurrent = 232; peakCurrent = 352;
                        break;

                    case "Size 384 Arms":
                        nomCurrent = 192; peakCurrent = 384;
                        break;

                    case "Size 464 Arms (H20)":
                        nomCurrent = 232; peakCurrent = 464;
                        break;
                }
                // Written for every size text, so an unrecognised one sets both currents to 0.
                axis.AxisCurrentSize.NominalCurrent = nomCurrent;
                axis.AxisCurrentSize.PeakCurrent = peakCurrent;
            }
        }

        /// <summary>
        /// Set only by the constructor when the threshold entry exists; the property is read-only
        /// and raises no notification.
        /// </summary>
        private bool isUnderVoltageThAvailable = false;
        public bool IsUnderVoltageThAvailable
        {
            get
            {
                return isUnderVoltageThAvailable;
            }
        }

        /// <summary>
        /// Set only by the constructor when the over-voltage entry exists; read-only and never
        /// announced.
        /// </summary>
        private bool isOverVoltageThAvailable = false;
        public bool IsOverVoltageThAvailable
        {
            get
            {
                return isOverVoltageThAvailable;
            }
        }

        /// <summary>
        /// String writer that reports the given encoding.
        /// </summary>
        public class StringWriterWithEncoding : StringWriter
        {
            private readonly Encoding m_Encoding;

            public StringWriterWithEncoding(StringBuilder sb, Encoding encoding)
                : base(sb)
            {
                // Stores the encoding the writer reports; the underlying StringBuilder still holds
                // .NET strings.
                m_Encoding = encoding;
            }

            /// <summary>
            /// XmlWriter takes the encoding for its XML declaration from the TextWriter's Encoding,
            /// so overriding this property is what makes the declaration say UTF-8.
            /// </summary>
            public override Encoding Encoding
            {
                get
                {
                    return m_Encoding;
                }
            }
        }
    }
}
