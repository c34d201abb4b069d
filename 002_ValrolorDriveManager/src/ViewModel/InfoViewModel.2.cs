/*
 * Backs the Basic Info view for one drive axis. Its properties mirror object dictionary entries,
 * and its commands store, reload, erase or reset parameters on the drive, load a configuration
 * file, save the configuration to disk, and enable, disable or switch axes. The constructor pairs
 * each bindable property with an object dictionary key through AddProperty, registers optional
 * entries only when the drive's dictionary holds them, and sizes the hex buffer and axis name
 * length from the firmware configuration and version. Long drive operations run inside
 * WaitDialogViewModel or ProgressDialogViewModel instances that dialogService shows modally,
 * bracketed by messageBroker notifications so other view models can react. Most drive-changing
 * commands read statusWord first and refuse to act unless its masked value is one of an allowed
 * set.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using LibGIS.Net;
using Valrolor.DriveManager.AbstractClass;
using Valrolor.DriveManager.CommunicationManager;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.DriveManager.Service.FrameworkDialogs.SaveFile;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.Ethernet;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Application = System.Windows.Application;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model for a single DriveAxis. Setters that mirror drive values write through
    /// UpdateObjectDictionary before raising PropertyChanged, so bound controls only show a value
    /// once it has been handed on for the drive. Command objects are built lazily on first access
    /// of their property, and the WaitDialogMethod delegates they run are assigned at that same
    /// moment.
    /// </summary>
    public class InfoViewModel : AbstractViewModel
    {
        /// <summary>
        /// Starts at the 400 V setting until a value arrives through the VBus setter.
        /// </summary>
        private VBusEnum vBus = VBusEnum.SupplyVoltage400V;
        private PWMFrequencyEnum pWMfrequency;
        /// <summary>
        /// Low nibble of locmod holds the working mode; the Locmod setter derives workingMode from
        /// it.
        /// </summary>
        private const int LOCMOD_MASK = 0x0F;
        /// <summary>
        /// Bit 4 of locmod, kept apart from the working mode nibble when WorkingMode rebuilds
        /// locmod.
        /// </summary>
        private const int VOLTAGE_ENABLE_MASK = 0x10;
        private WorkingModeEnum workingMode;
        /// <summary>
        /// Raw value mirrored from the locmod object; workingMode is always recomputed from it in
        /// the Locmod setter.
        /// </summary>
        private sbyte locmod = 0;
        /// <summary>
        /// Chooses between the full and the base working mode lists; only OperatingMode changes it
        /// in this class, setting it for GantryMode.
        /// </summary>
        private bool displayAllWorkingModes = false;
        private OperatingModeEnum operatingMode = 0;
        private float maxCurrentDrive = 0.0f;
        private string driveSize;
        private string hwConfiguration;
        private string swRelease;
        private string deviceName;
        private string axisName;
        /// <summary>
        /// Only written to the drive when the constructor found underVoltageThreshold in the
        /// dictionary and mapped it.
        /// </summary>
        private uint underVoltageTh = 0;
        private uint overVoltageTh = 0;
        /// <summary>
        /// Default limit for axis names; the constructor lowers it to 10 for certain firmware
        /// versions.
        /// </summary>
        private byte stringAxisNameMaxLength = 31;

        /// <summary>
        /// Set in the constructor after IdentifyAxisCurrentSize has already run on the constructor
        /// argument.
        /// </summary>
        private Model.DriveAxis axis;

        /// <summary>
        /// Returns axisName, which is why the AxisName setter raises Title as well.
        /// </summary>
        public override string Title
        {
            get
            {
                return axisName;
            }
        }
        /// <summary>
        /// Each of these value properties stores the field, passes the value to
        /// UpdateObjectDictionary under the property's own name and then notifies the binding.
        /// </summary>
        public VBusEnum VBus
        {
            get
            {
                return vBus;
            }
            set
            {
                vBus = value;
                UpdateObjectDictionary("VBus", value);
                OnPropertyChanged("VBus");
            }
        }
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
        /// Setting WorkingMode writes nothing directly. When bp is true it rebuilds Locmod, and
        /// that setter does the dictionary write. When bp is false only the local field changes.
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

                if (bp)
                {
                    // Keeps only bit 4 of the current locmod and adds the mode in the low nibble.
                    // Any other high bits are dropped. Example: locmod 0x13 and mode 5 give 0x10 +
                    // 5 = 0x15.
                    this.Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }
                OnPropertyChanged("WorkingMode");
            }
        }
        /// <summary>
        /// Reverse direction of WorkingMode: the raw value goes to the drive and the working mode
        /// is re-derived from its low nibble.
        /// </summary>
        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);
                // Example: locmod 0x15 & 0x0F = 5. The field is set directly rather than through
                // WorkingMode, so the setter does not loop back into Locmod.
                workingMode = (Model.WorkingModeEnum)(locmod & LOCMOD_MASK);

                // Only WorkingMode is announced, so bindings on the working mode refresh. A
                // binding on Locmod itself gets no notification from this setter.
                OnPropertyChanged("WorkingMode");

            }
        }
        /// <summary>
        /// True for both wind drive versions. DisplayBaseWorkingModes and DisplayAllWorkingModes
        /// then both return false, so the three flags never select more than one list.
        /// </summary>
        public bool DisplayWindWorkingModes
        {
            get
            {
                return axis.DriveVersion == DriveVersionEnum.WIND_GEN ||
                    axis.DriveVersion == DriveVersionEnum.WIND_GRID;

            }
        }
        /// <summary>
        /// Outside wind drives this is always the opposite of displayAllWorkingModes.
        /// </summary>
        public bool DisplayBaseWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return (!displayAllWorkingModes);
            }
        }
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return displayAllWorkingModes;
            }
            // Raises DisplayBaseWorkingModes too, because that getter is derived from the same
            // field and the view has no other way to learn it changed.
            set
            {
                displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return operatingMode;
            }

            // Besides writing the mode to the drive, this switches the working mode list.
            // GantryMode shows all modes and any other mode shows the base list.
            set
            {
                operatingMode = value;
                UpdateObjectDictionary("OperatingMode", value);
                if (operatingMode == OperatingModeEnum.GantryMode)
                    DisplayAllWorkingModes = true;
                else
                    DisplayAllWorkingModes = false;
                OnPropertyChanged("OperatingMode");
            }
        }
        /// <summary>
        /// MaxCurrentDrive is mapped to driveCurrentPeak in the constructor; the setter follows the
        /// same write-then-notify pattern as VBus.
        /// </summary>
        public Single MaxCurrentDrive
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
        /// DriveSize, HwConfiguration, SwRelease and DeviceName map to drvsizdsc, manhdwver,
        /// mansfwver and mandevnam, and all use the same write-then-notify pattern.
        /// </summary>
        public string DriveSize
        {
            get
            {
                return driveSize;
            }
            set
            {
                driveSize = value;
                UpdateObjectDictionary("DriveSize", value);
                OnPropertyChanged("DriveSize");
            }
        }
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

        public string AxisName
        {
            get
            {
                return axisName;
            }
            // The whole assignment is skipped while the axis is disabled, and then no notification
            // is raised. The view keeps showing the old name.
            set
            {
                if (!axis.IsDisabled)
                {
                    axisName = value;
                    // bo.SetAxisName runs on every accepted change, whether or not the drive
                    // exposes an axisName object.
                    bo.SetAxisName(axisName);

                    // The dictionary write happens only when the constructor registered AxisName,
                    // which it does only if the drive has an axisName entry.
                    if (propertyMap.ContainsKey("AxisName"))
                    {
                        UpdateObjectDictionary("AxisName", value);
                    }
                        
                    OnPropertyChanged("AxisName");
                    // Title returns axisName, so it must be announced together with AxisName.
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Upper bound for the axis name text box. The constructor may set it to 10 for older
        /// firmware.
        /// </summary>
        public byte StringAxisNameMaxLength
        {
            get
            {
                return stringAxisNameMaxLength;
            }
            set
            {
                stringAxisNameMaxLength = value;
                OnPropertyChanged("StringAxisNameMaxLength");
            }
        }

        /// <summary>
        /// Meaningful only when IsUnderVoltageThAvailable is true; otherwise the property was never
        /// mapped to a dictionary key.
        /// </summary>
        public UInt32 UnderVoltageTh
        {
            get
            {
                return underVoltageTh;
            }
            set
            {
                underVoltageTh = value;
                UpdateObjectDictionary("UnderVoltageTh", value);
                OnPropertyChanged("UnderVoltageTh");
            }
        }
        public UInt32 OverVoltageTh
        {
            get
            {
                return overVoltageTh;
            }
            set
            {
                overVoltageTh = value;
                UpdateObjectDictionary("OverVoltageTh", value);
                OnPropertyChanged("OverVoltageTh");
            }
        }

        //------------------------------------
        //
        // Basic Info commands and functions.
        //
        //------------------------------------
        private WaitDialogMethod storeParams;
        /// <summary>
        /// Each WaitDialogMethod holds the bool-returning work run by a WaitDialogViewModel. The
        /// XML ones are rebuilt on every save so they capture the chosen file name.
        /// </summary>
        private WaitDialogMethod storeParamsOnXml;
        private WaitDialogMethod storeParamsOnXmlEsiStyle;
        private WaitDialogMethod resetDevice;
        private WaitDialogMethod eraseParams;
        private WaitDialogMethod reloadConfig;

        // StoreParams
        private DelegateCommand storeParamsCommand;
        private DelegateCommand doNothingCommand;

        private DelegateCommand loadParamsCommand;
        private DelegateCommand saveAllCommand;

        /// <summary>
        /// Called by the progress dialog with the upload logic. It returns a percentage, 100 when
        /// finished and -1 on an SDO failure.
        /// </summary>
        private ProgressDialogMethod uploadBlock;
        private ProgressDialogViewModel progressDialogViewModel;
        /// <summary>
        /// Backing field of FlashEnable. The upload lambda writes it directly after reading the
        /// drive, so FlashReadLen sees the drive's value without writing it back.
        /// </summary>
        private ushort flashEnable;
        /// <summary>
        /// Receives the flash content during a hex save. Its length, 10000 or 20000 bytes, is
        /// chosen in the constructor from the firmware version.
        /// </summary>
        private Byte[] hexFile;
        private MWDriveResources Res = new MWDriveResources();


        /// <summary>
        /// The getter also sets storeParams, so the delegate exists before the command can be
        /// executed.
        /// </summary>
        public ICommand StoreParamsCommand
        {
            get
            {
                if (storeParamsCommand == null)
                {
                    this.storeParams = () => { return bo.StoreParams(); };
                    storeParamsCommand = new DelegateCommand(
                        this.StoreParamsExecuted,
                        this.StoreParamsCanExecute);
                }

                return storeParamsCommand;
            }
        }

        /// <summary>
        /// Storing on the drive needs a live connection, so it is disabled both when disconnected
        /// and in offline mode.
        /// </summary>
        bool StoreParamsCanExecute()
        {
            return ((connectionManager.IsConnected) && (!connectionManager.IsOffLineMode));
        }
        /// <summary>
        /// A command whose action is empty. Its only effect is its CanExecute state, which is true
        /// when connected or in offline mode.
        /// </summary>
        public ICommand DoNothingCommand
        {
            get
            {
                if (doNothingCommand == null)
                {
                    doNothingCommand = new DelegateCommand(
                        this.DoNothingCommandExecuted,
                        this.DoNothingCommandCanExecute);
                }

                return doNothingCommand;
            }
        }

        private void DoNothingCommandExecuted()
        {
        }

        private Boolean DoNothingCommandCanExecute()
        {
            return ((connectionManager.IsConnected) || (connectionManager.IsOffLineMode));
        }

        /// <summary>
        /// Stores the drive parameters once the drive is in an accepted state. It reads statusWord,
        /// checks it, runs storeParams in a modal wait dialog and reports the result. SavingParams
        /// and SaveDone are always sent as a pair around the attempt.
        /// </summary>
        private void StoreParamsExecuted()
        {
            UInt16 statusWord = (UInt16)bo.ReadUpdated("statusWord");

            // Mask 0x6F clears bits 4 and 7, so those bits are ignored here. The stricter 0xEF
            // mask used by the other commands clears bit 4 only. Example: statusWord 0xC0 & 0x6F =
            // 0x40 is accepted here, but 0xC0 & 0xEF = 0xC0 would be refused by reload, erase and
            // reset. The listed software configurations skip the status check entirely.
            if (((statusWord & 0x6F) == 0x40) ||
                ((statusWord & 0x6F) == 0x21) ||
                ((statusWord & 0x6F) == 0x23) ||
                ((statusWord & 0x6F) == 0x08) ||
                (axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) ||
                (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020) ||
                (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020) ||
                (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
                )
            {
                WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                spDialog.Method = storeParams;

                messageBroker.NotifyColleagues("SavingParams");
                Log.Info(Res.GetLabelLogInfoSavingParameters);

                // The work starts before the dialog opens. ShowDialog is modal, so Result is read
                // only after the dialog closes.
                spDialog.BeginAsync();

                dialogService.ShowDialog<WaitDialog>(this, spDialog);

                if (spDialog.Result)
                {
                    Log.Info(Res.GetLabelLogInfoParametersSaved);
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    Log.Warn(Res.GetLabelLogWarnSaveError);
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // Sent after either outcome, so listeners that reacted to SavingParams are always
                // released.
                messageBroker.NotifyColleagues("SaveDone");

            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public ICommand LoadParamsCommand
        {
            get
            {
                if (loadParamsCommand == null)
                {
                    loadParamsCommand = new DelegateCommand(
                        this.LoadParamsExecuted,
                        this.LoadParamsCanExecute);
                }

                return loadParamsCommand;
            }
        }

        /// <summary>
        /// Exclusive or: enabled when connected and not in offline mode, or in offline mode while
        /// not connected. It is disabled when both flags are true or both are false.
        /// </summary>
        Boolean LoadParamsCanExecute()
        {
            return ((connectionManager.IsConnected) ^ (connectionManager.IsOffLineMode));
        }

        /// <summary>
        /// Loads a saved XML configuration into the axis. The file's FirmwareVersion ID is compared
        /// with the drive's mansfwver. A file from the same product line is applied as is when the
        /// versions match, or first converted with ConversionTool and saved to a temporary file.
        /// ConfigurationHandler then writes the chosen file to the device inside a wait dialog.
        /// Every path that gets past the file dialog without an early return ends with a Refresh
        /// notification for the axis.
        /// </summary>
        void LoadParamsExecuted()
        {
            bool writeFWori = false;
            bool writeFWconv = false;

            MWDriveResources res = new MWDriveResources();
            // The fallback folder is a Version subfolder next to the running executable.
            string defaultpath = Process.GetCurrentProcess().MainModule.FileName;
            defaultpath = System.IO.Path.GetDirectoryName(defaultpath) + "\\Version\\";


            IOpenFileDialog openDlg = ServiceLocator.Resolve<IOpenFileDialog>();            // Retrieves the opening file dialog

            // The last used folder is kept in the UpDownDialog setting. A stale folder triggers a
            // warning and falls back to the default without overwriting the setting. An empty
            // setting is seeded with the default and saved.
            if (Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                if (!Directory.Exists(Properties.Settings.Default.UpDownDialog))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, res.GetDlgShowDirectoryNotFoundText, res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    openDlg.InitialDirectory = defaultpath;
                }
                else
                    openDlg.InitialDirectory = Properties.Settings.Default.UpDownDialog;
            }
            else
            {
                openDlg.InitialDirectory = Properties.Settings.Default.UpDownDialog = defaultpath;
                Properties.Settings.Default.Save();
            }

            openDlg.Filter = "Xml File (*.xml)|*.XML";

            if (dialogService.ShowOpenFileDialog(this, openDlg) == DialogResult.OK)              // Opens the OpenFileDialog
            {
                String tempFilePath = String.Empty;
                String tempPath = Path.GetDirectoryName(openDlg.FileName);

                // Remembers the folder of the chosen file for the next open or save dialog, saving
                // settings only when it changed.
                if (tempPath != Properties.Settings.Default.UpDownDialog)
                {
                    Properties.Settings.Default.UpDownDialog = tempPath;
                    Properties.Settings.Default.Save();
                }


                XmlDocument doc = new XmlDocument();
                doc.Load(openDlg.FileName);                                             // Loads the selected configuration file

                // Version of the connected drive, used as the conversion target and for the
                // product line check.
                SoftwareVersion actualVersion = new SoftwareVersion((String)axis.OD.findObject("mansfwver").getValue());
                SoftwareVersion savedVersion = new SoftwareVersion();

                // A file without a FirmwareVersion element is rejected as not valid. Nothing is
                // written to the drive, but Refresh is still sent.
                if (doc.GetElementsByTagName("FirmwareVersion").Count != 0)
                {
                    XmlNode firmwareVersion = doc.GetElementsByTagName("FirmwareVersion")[0];

                    if (firmwareVersion.Attributes.Count != 0)
                    {
                        // Only the first attribute is examined. If it is not named ID,
                        // savedVersion stays the default-constructed SoftwareVersion.
                        XmlAttribute idVersion = firmwareVersion.Attributes[0];

                        if (idVersion.Name.Equals("ID"))
                            savedVersion = new SoftwareVersion(idVersion.Value);            // Retrieves version from saved file
                    }

                    if (actualVersion.ProductLine == savedVersion.ProductLine)              // Checks the firmware family
                    {

                        // Differing versions within one product line force a conversion pass.
                        // Equal versions send the original file path to the configurator
                        // unchanged.
                        if (actualVersion != savedVersion)	                                // Handles conversions cases
                        {   
                            writeFWconv = false;
                            ConversionTool convertionInProgress = new ConversionTool(doc, actualVersion, axis);
                            convertionInProgress.BeginAsync();                              // Modifies the configuration saved in order to make it consistent with the numbers of the nodes
                            // Temporary name under the user's TEMP folder, stamped as
                            // year.month.day_hour.minute.second with zero-padded fields, so saves
                            // from different seconds do not share a file.
                            tempFilePath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) +
                                                        "\\Dx2020\\Gui\\_Converted_" +
                                                        DateTime.Now.Year.ToString("0000") + "." +
                                                        DateTime.Now.Month.ToString("00") + "." +
                                                        DateTime.Now.Day.ToString("00") + "_" +
                                                        DateTime.Now.Hour.ToString("00") + "." +
                                                        DateTime.Now.Minute.ToString("00") + "." +
                                                        DateTime.Now.Second.ToString("00") + ".xml";
                            // BeginAsync is called before the modal dialog, so the conversion runs
                            // while the dialog is shown and its result is read after the dialog
                            // closes.
                            dialogService.ShowDialog<WaitDialog>(this, convertionInProgress);
                            // A null result, or the same document object handed back, counts as a
                            // failed conversion. The method then returns before Refresh is sent.
                            if (convertionInProgress.ConvertedDoc != null
                                && convertionInProgress.ConvertedDoc != doc)
                            {
                                doc = convertionInProgress.ConvertedDoc;
                                doc.Save(tempFilePath);
                                writeFWconv = true;

                            }
                            else
                            {
                                Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }



                        }
                        else
                            writeFWori = true;

                        // Calls the configurator to safe
                        ConfigurationHandler configHandler = new ConfigurationHandler(axis);
                        // Owner is set to this view model before BeginAsync.
                        configHandler.Owner = this;
                        if (writeFWori)
                        {
                            configHandler.FilePath = openDlg.FileName;
                            configHandler.BeginAsync();
                        }
                        else if (writeFWconv)
                        {
                            configHandler.FilePath = tempFilePath;
                            configHandler.BeginAsync();
                        }
                        else
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        // Resolves IDialogService from ServiceLocator into a local variable that
                        // hides the field of the same name for the rest of this block.
                        IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();
                        dialogService.ShowDialog<WaitDialog>(this, configHandler);              // The configurator save to device

                        // ConfigurationHandler reports its outcome through Message, MessageTitle
                        // and Image. An empty message means nothing is shown.
                        if (!String.IsNullOrEmpty(configHandler.Message))
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, configHandler.Message, configHandler.MessageTitle, MessageBoxButton.OK, configHandler.Image);
                        }

                        // Removes the converted copy after it has been applied. When no conversion
                        // happened tempFilePath is empty, and File.Exists returns false for it.
                        if (File.Exists(tempFilePath))
                        {
                            File.Delete(tempFilePath);
                        }
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertDifferentProductLineText, UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowXmlFileNotValidText, UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                messageBroker.NotifyColleagues("Refresh", axis);
            }
        }


        public ICommand SaveAllCommand
        {

            get
            {
                if (saveAllCommand == null)
                {
                    saveAllCommand = new DelegateCommand(
                        this.SaveAllExecuted,
                        this.SaveAllCanExecute);
                }

                return saveAllCommand;
            }
        }

        /// <summary>
        /// Always enabled. The file dialog works without a drive connection, but the actual saves
        /// read through bo and axis.
        /// </summary>
        Boolean SaveAllCanExecute()
        {

            return true;
        }


        /// <summary>
        /// Saves the axis configuration to disk. The filter list offered depends on drive kind and
        /// firmware version, and the selected FilterIndex picks the format: 1 is the formatted XML
        /// configuration, 2 is the flash content written as a hex file and then checked, and 3 is
        /// CoE startup commands in ESI style. hex_len is the flash read length that marks the final
        /// block during a hex upload.
        /// </summary>
        void SaveAllExecuted()
        {
            // Default final-block length of 0x800 (2048). It becomes 4096 for the configurations
            // and versions that enable hex saving below.
            UInt32 hex_len = 0x800U;
            // Get Share Folder from Local(Where GUI Exe is.)
            String defaultpath = Process.GetCurrentProcess().MainModule.FileName;
            defaultpath = System.IO.Path.GetDirectoryName(defaultpath) + "\\Version\\";


            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();                // Retrieves the saving file dialog
            SoftwareVersion versionID08ESIXML = new SoftwareVersion(1, 0, 5);
            SoftwareVersion actualVersion = new SoftwareVersion(axis.SWVersion.MajorVersion,
                                                                axis.SWVersion.MinorVersion,
                                                                axis.SWVersion.Revision);
            // DM2020 drives get the hex and CoE options only from 1.0.5, and from 1.0.6 the final
            // block length becomes 4096. Below 1.0.5 no filter is set at all.
            if (axis.IsDM2020) // DM
            {
                if (axis.SWVersion >= versionID08ESIXML)
                {
                    saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex|CoE Startup Commands (*.xml)| *.xml";
                    SoftwareVersion versionRPDNameChanged = new SoftwareVersion(1, 0, 6);
                    if (axis.SWVersion >= versionRPDNameChanged)
                    {
                        hex_len = 4096;
                    }
                }
            }
            else // DR
            {
                if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
                {
                    if (axis.SWVersion >= new SoftwareVersion(1, 0, 1))
                    {
                        saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                        hex_len = 4096;
                    }
                }
                else // DI
                {
                    if ((axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
                        || (axis.SWVersion.Configuration == SoftwareConfiguration.DE2020))
                    {
                        saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                        hex_len = 4096;
                    }
                    else // Drive Stepper
                    {
                        // Stepper and PUMP_DS drives need 1.0.7 for the hex option; older ones can
                        // only save XML.
                        if ((axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) || (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS))
                        {
                            SoftwareVersion versionHex = new SoftwareVersion(1, 0, 7);
                            if (axis.SWVersion >= versionHex)
                            {
                                saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                                hex_len = 4096;
                            }
                            else
                            {
                                saveDialog.Filter = "Xml Files (*.xml)|*.xml";
                            }
                        }
                        // Pump.DM
                        else
                        {
                            if ((axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER)
                                || (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
                                || (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) || (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS))
                            {
                                saveDialog.Filter = "Xml Files (*.xml)|*.xml|Hex Files (*.hex)|*.hex";
                                hex_len = 4096;
                            }
                            else
                            {
                                saveDialog.Filter = "Xml Files (*.xml)|*.xml";
                            }
                        }
                    }
                }
            }


            // Same last-folder handling as the load command, sharing the UpDownDialog setting so
            // load and save open in the same place.
            if (Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                if (!Directory.Exists(Properties.Settings.Default.UpDownDialog))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDirectoryNotFoundText, Res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    saveDialog.InitialDirectory = defaultpath;
                }
                else
                    saveDialog.InitialDirectory = Properties.Settings.Default.UpDownDialog;
            }
            else
            {
                saveDialog.InitialDirectory = Properties.Settings.Default.UpDownDialog = defaultpath;
                Properties.Settings.Default.Save();
            }
            if ((saveDialog.ShowDialog() == DialogResult.OK))          // Opens the SaveFileDialog
            {
                string tempPath = Path.GetDirectoryName(saveDialog.FileName);

                if (tempPath != Properties.Settings.Default.UpDownDialog)
                {
                    Properties.Settings.Default.UpDownDialog = tempPath;
                    Properties.Settings.Default.Save();
                }
                if (saveDialog.FilterIndex == 1)                                    // In case of Xml file
                {
                    // Builds the XML in memory first, so lines can be reformatted before they
                    // reach the file. Lines holding "Param ID" that split into exactly nine
                    // space-separated tokens are written as left-aligned columns of widths 10, 30,
                    // 15, 10, 5, 10, 10, 10 and 10. All other pieces are copied unchanged.
                    this.storeParamsOnXml = () =>
                    {
                        XmlDocument output = ConfigurationHandler.SaveConfiguration(bo);
                        XmlWriterSettings xmlSettings = new XmlWriterSettings();
                        xmlSettings.Encoding = Encoding.UTF8;
                        xmlSettings.Indent = true;
                        xmlSettings.IndentChars = "\t";
                        xmlSettings.NewLineChars = "\r\n";
                        xmlSettings.NewLineHandling = NewLineHandling.Replace;
                        xmlSettings.NewLineOnAttributes = false;
                        StringBuilder logMessage = new StringBuilder();
                        // StringWriterWithEncoding makes the XmlWriter declare UTF-8 in the XML
                        // declaration instead of the UTF-16 a plain StringWriter reports.
                        using (XmlWriter x = XmlWriter.Create(new StringWriterWithEncoding(logMessage, Encoding.UTF8), xmlSettings))
                        using (StreamWriter logfile = new StreamWriter(saveDialog.FileName, false, Encoding.UTF8))
                        {
                            output.Save(x);
                            // Splitting on '\r' leaves each '\n' at the start of the following
                            // piece, so pieces are written back with their newline and indent
                            // still attached to the first token.
                            string[] substrings = logMessage.ToString().Split('\r');
                            foreach (var substring in substrings)
                            {
                                if (substring.Contains("Param ID"))
                                {
                                    String[] param = substring.Split(' ');
                                    if (param.Length == 9)
                                    {
                                        String temp_value = String.Format("{0,-10} {1,-30} {2,-15} {3,-10} {4,-5} {5,-10} {6,-10} {7,-10} {8,-10}",
                                            param[0], param[1], param[2], param[3],
                                            param[4], param[5], param[6], param[7], param[8]);

                                        logfile.Write(temp_value);
                                    }
                                    else
                                    {
                                        logfile.Write(substring);
                                    }
                                }
                                else
                                {
                                    logfile.Write(substring);
                                }

                            }
                        }
                        return true;
                    };

                    WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                    spDialog.Method = storeParamsOnXml;

                    messageBroker.NotifyColleagues("SavingParams");
                    Log.Info(Res.GetLabelLogInfoSavingParameters);

                    spDialog.BeginAsync();

                    dialogService.ShowDialog<WaitDialog>(this, spDialog);
                    if (spDialog.Result)
                    {
                        Log.Info(Res.GetLabelLogInfoParametersSaved);
                        Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        Log.Warn(Res.GetLabelLogWarnSaveError);
                        Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    messageBroker.NotifyColleagues("SaveDone");
                }
                else
                {
                    // Hex save: unlocks flash reading on the drive, pulls the flash content block
                    // by block in a progress dialog, locks it again, writes the bytes up to the
                    // first zero to the file, then re-reads the file as Intel HEX to confirm it is
                    // complete.
                    if (saveDialog.FilterIndex == 2)                                // In case of Hex file 
                    {
                        int readSize = 0;
                        bool error = false;

                        messageBroker.NotifyColleagues("SavingParams");

                        // Get FLASH memory
                        this.FlashEnable = 0;
                        System.Threading.Thread.Sleep(1);
                        this.FlashEnable = 0x55;
                        System.Threading.Thread.Sleep(1);

                        // The dictionary keys come from the property map, which holds them only if
                        // the constructor found flash_enable on the drive.
                        string key = propertyMap["FlashMemory"];
                        ODEntry flashMemory = axis.OD.findObject(key);

                        key = propertyMap["FlashEnable"];
                        ODEntry flashEnable = axis.OD.findObject(key);

                        this.progressDialogViewModel = new ProgressDialogViewModel();
                        // Each call reads flash_enable from the drive and derives FlashReadLen.
                        // Below hex_len it appends one block: the bytes of flash_memory up to the
                        // first zero go to hexFile at readSize. Equal to hex_len it appends the
                        // last block and reports 100. Above hex_len it reports 100 without
                        // reading. Any SDO failure sets error and returns -1.
                        this.uploadBlock = () =>
                        {
                            if (axis.Handler.SDOUpload(flashEnable) == 0)
                                this.flashEnable = (ushort)flashEnable.getValue();
                            else
                            {
                                error = true;
                                return -1;
                            }
                            

                            if (FlashReadLen < hex_len)
                            {
                                if (axis.Handler.SDOUpload(flashMemory) == 0)
                                    this.flashMemory = (byte[])flashMemory.getValue();
                                else
                                {
                                    error = true;
                                    return -1;
                                }
                                    

                                int i = 0;
                                for (; this.flashMemory[i] != 0; i++) ;
                                Array.Copy(this.flashMemory, 0, this.hexFile, readSize, i);

                                readSize += i;

                                // Progress relative to the whole buffer. Example: 5000 bytes read
                                // into a 20000-byte hexFile give 25. If rounding reaches 100 while
                                // readSize is still short of the buffer length, 99 is reported
                                // instead.
                                int percentage = (int)((readSize * 100.0f) / hexFile.Length);

                                if (percentage >= 100)
                                    if (readSize != hexFile.Length)
                                        percentage = 99;

                                return percentage;
                            }
                            else
                            {
                                // Example: flash_enable reading 0x55 + 0x800 = 0x855 gives
                                // FlashReadLen 2048, which equals the default hex_len and triggers
                                // this final read.
                                if (FlashReadLen == hex_len)
                                {
                                    if (axis.Handler.SDOUpload(flashMemory) == 0)
                                        this.flashMemory = (byte[])flashMemory.getValue();
                                    else
                                    {
                                        error = true;
                                        return -1;
                                    }
                                        
                                         

                                    int i = 0;
                                    for (; this.flashMemory[i] != 0; i++) ;
                                    Array.Copy(this.flashMemory, 0, this.hexFile, readSize, i);

                                    return 100;
                                }
                            }


                            return 100;
                        };



                        MWResources res = new MWResources();

                        progressDialogViewModel.Description = res.getLabelUploadingFlashContent;
                        progressDialogViewModel.Method = uploadBlock;

                        progressDialogViewModel.BeginAsync();

                        // A false dialog result means the user closed it, so the background upload
                        // is stopped synchronously before flash is locked again.
                        if (dialogService.ShowDialog<ProgressDialog>(this, progressDialogViewModel) == false)
                        {
                            progressDialogViewModel.CancelSync();
                        }

                        // Flash reading is switched off after both completion and cancel, before
                        // any error is reported.
                        this.FlashEnable = 0;
                        System.Threading.Thread.Sleep(1);

                        if (error)
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, res.getDlgShowUploadErrorTitle, res.getDlgShowUploadErrorText, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                        BinaryWriter binWriter = null;

                        try
                        {
                            binWriter = new BinaryWriter(File.Create(saveDialog.FileName));

                            int i = 0;
                            // hexFile starts zero-filled, so the first zero byte marks the end of
                            // the received text and only that prefix is written.
                            for (; this.hexFile[i] != 0; i++) ;

                            // 바이너리 데이터를 파일에 기록한다.
                            binWriter.Write(hexFile, 0, i);

                            // 버퍼링 데이터를 기록
                            binWriter.Flush();

                            // 바이너리 파일 Close
                            binWriter.Close();

                        }
                        catch (Exception ex)
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }

                        try
                        {
                            StreamReader hexReader = new StreamReader(saveDialog.FileName);
                            IntelHex ihex = new IntelHex();
                            IntelHexStructure inStructure;
                            int lineIndex = 0;
                            int lastType = 0;

                            // Reads records until the reader's Status leaves 0. lineIndex counts
                            // the reads and is shown as the position in the corrupted-file
                            // message.
                            do
                            {
                                lineIndex++;
                                inStructure = ihex.Read(hexReader);
                                if (inStructure != null)
                                    lastType = inStructure.type;

                            } while (ihex.Status == 0);

                            // The file is accepted only when the reader stops with Status -5 and
                            // the last record read had type 1, the Intel HEX end-of-file record.
                            if (ihex.Status == -5 && lastType == 1)
                            {
                                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowHexCorrectText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);	// HEX file stored message
                            }
                            else
                            {
                                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowHexCorruptedText + lineIndex.ToString() + "!", UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Hand);

                            }
                            hexReader.Close();
                        }
                        catch (Exception ex)
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgShowHexCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }

                        messageBroker.NotifyColleagues("SaveDone");
                    }
                    else
                    {
                        // CoE startup commands are written straight to the chosen file with no
                        // reformatting, inside the same wait dialog and messaging as the XML save.
                        if (saveDialog.FilterIndex == 3) // In case of CoE Configuration
                        {
                            this.storeParamsOnXmlEsiStyle = () =>
                            {
                                XmlDocument output = ConfigurationHandler.SaveConfigurationEsiStyle(bo);

                                output.Save(saveDialog.FileName);
                                return true;
                            };


                            WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                            spDialog.Method = storeParamsOnXmlEsiStyle;

                            messageBroker.NotifyColleagues("SavingParams");
                            Log.Info(Res.GetLabelLogInfoSavingParameters);

                            spDialog.BeginAsync();

                            dialogService.ShowDialog<WaitDialog>(this, spDialog);
                            if (spDialog.Result)
                            {
                                Log.Info(Res.GetLabelLogInfoParametersSaved);
                                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                            else
                            {
                                Log.Warn(Res.GetLabelLogWarnSaveError);
                                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }

                            messageBroker.NotifyColleagues("SaveDone");
                        }
                    }
                }
            }
        }

        //------------------------------------
        //
        // Specific Drive commands and functions.
        //
        //------------------------------------
        private Byte[] rpdFile = new Byte[0x80000];

        /// <summary>
        /// Unlike the other setters, the write uses UpdateObjectDictionary's three-argument form
        /// and checks its result, logging an error on failure while still raising the change.
        /// </summary>
        public Byte[] EpcsMemory
        {
            get { return this.epcsMemory; }
            set
            {
                epcsMemory = value;

                if (!UpdateObjectDictionary("EpcsMemory", value, true))
                {
                    Log.Error("Error Downloading EpcsMemory");
                }

                OnPropertyChanged("EpcsMemory");
            }
        }

        /// <summary>
        /// Writing this property sends the value to the flash_enable object, which is how the hex
        /// save unlocks and relocks flash reading.
        /// </summary>
        public ushort FlashEnable
        {
            get { return this.flashEnable; }
            set
            {
                this.flashEnable = value;
                UpdateObjectDictionary("FlashEnable", value);

                OnPropertyChanged("FlashEnable");
            }
        }
        /// <summary>
        /// Flash read length relative to the 0x55 base written at unlock. Example: 0x855 gives
        /// 2048, and 0 gives -85.
        /// </summary>
        public int FlashReadLen
        {
            get { return (this.flashEnable - 0x55); }
        }

        public Byte[] FlashMemory
        {
            get { return this.flashMemory; }
            set
            {
                this.flashMemory = value;
                UpdateObjectDictionary("FlashMemory", value);
                OnPropertyChanged("FlashMemory");
            }
        }

        /// <summary>
        /// Both buffers start at 64 bytes. The hex upload replaces flashMemory with whatever array
        /// the flash_memory entry returns.
        /// </summary>
        private byte[] epcsMemory = new byte[64];
        private byte[] flashMemory = new byte[64];


        /// <summary>
        /// Reload and reset both require firmware 0.3.1 or later; the CanExecute methods compare
        /// Axis.SWVersion against these fields.
        /// </summary>
        private SoftwareVersion ReloadConfigurationMinVersion = new SoftwareVersion(0, 3, 1);
        public ICommand ReloadConfigurationCommand
        {
            get
            {
                if (reloadConfigurationCommand == null)
                {
                    this.reloadConfig = () => { return bo.ReloadConfiguration(); };
                    reloadConfigurationCommand = new DelegateCommand(
                        this.ReloadConfigurationExecuted,
                        this.ReloadConfigurationCanExecute);
                }

                return reloadConfigurationCommand;
            }
        }
        private DelegateCommand reloadConfigurationCommand;

        /// <summary>
        /// Enabled for firmware at or above the minimum and outside offline mode. It does not check
        /// IsConnected itself.
        /// </summary>
        bool ReloadConfigurationCanExecute()
        {
            if (Axis.SWVersion >= ReloadConfigurationMinVersion)
                return (!connectionManager.IsOffLineMode);
            else
                return false;

        }

        /// <summary>
        /// Reloads the configuration on the drive through reloadConfig in a wait dialog, bracketed
        /// by ReloadingConfiguration and ConfigurationReloaded notifications.
        /// </summary>
        private void ReloadConfigurationExecuted()
        {
            UInt16 statusWord = (UInt16)bo.ReadUpdated("statusWord");

            // Mask 0xEF ignores bit 4 only; the masked value must be exactly 0x40, 0x21, 0x23 or
            // 0x08, otherwise the invalid status message is shown and nothing is sent.
            if (((statusWord & 0xEF) == 0x40) ||
                ((statusWord & 0xEF) == 0x21) ||
                ((statusWord & 0xEF) == 0x23) ||
                ((statusWord & 0xEF) == 0x08))
            {
                WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.ReloadParameters);
                spDialog.Method = reloadConfig;

                messageBroker.NotifyColleagues("ReloadingConfiguration");
                Log.Info(Res.GetLabelLogInfoReloadingConfiguration);

                spDialog.BeginAsync();

                dialogService.ShowDialog<WaitDialog>(this, spDialog);

                // Logged after the dialog closes whatever the result; only the message box depends
                // on spDialog.Result.
                Log.Info(Res.GetLabelLogInfoConfigurationReloaded);

                if (spDialog.Result)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowParametersLoadedText, Res.GetDlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowUnexpectedSDOResponseText, Res.GetDlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                messageBroker.NotifyColleagues("ConfigurationReloaded");
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowInvalidDriveStatusText, Res.GetDlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        public ICommand EraseParamsCommand
        {
            get
            {
                if (eraseParamsCommand == null)
                {
                    this.eraseParams = () => { return bo.EraseParams(); };
                    eraseParamsCommand = new DelegateCommand(
                        this.EraseParamsExecuted,
                        this.EraseParamsCanExecute);
                }

                return eraseParamsCommand;
            }
        }
        private DelegateCommand eraseParamsCommand;


        /// <summary>
        /// Checked in order. DE2020 is always allowed. Double-axis EtherCAT configurations need
        /// firmware 4.0.0 or later and ADVANCED_LEVEL access. Everything else needs both
        /// combicanBaud and canbdr in the dictionary, ADVANCED_LEVEL access and no offline mode.
        /// </summary>
        bool EraseParamsCanExecute()
        {
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                return true;

            if ((Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER) ||
                (Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE))
                return (Axis.SWVersion >= new SoftwareVersion(4, 0, 0)) && AccessMode == AccessLevel.ADVANCED_LEVEL;
            return Axis.OD.findObject("combicanBaud") != null && Axis.OD.findObject("canbdr") != null && AccessMode == AccessLevel.ADVANCED_LEVEL && !connectionManager.IsOffLineMode;
        }

        /// <summary>
        /// Asks for confirmation, then applies the same 0xEF status check as reload before running
        /// eraseParams. It uses the reset notifications, log lines and result messages.
        /// </summary>
        private void EraseParamsExecuted()
        {
            if (Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowEraseParamsText, Res.GetDlgShowEraseParamsTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                UInt16 statusWord = (UInt16)bo.ReadUpdated("statusWord");

                if ((statusWord & 0xEF) == 0x40 ||
                    (statusWord & 0xEF) == 0x21 ||
                    (statusWord & 0xEF) == 0x23 ||
                    (statusWord & 0xEF) == 0x08)
                {
                    WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.EraseParameters);
                    spDialog.Method = eraseParams;

                    messageBroker.NotifyColleagues("ResettingDevice");
                    Log.Info(Res.GetLabelLogInfoEraseingParams);

                    spDialog.BeginAsync();

                    dialogService.ShowDialog<WaitDialog>(this, spDialog);

                    Log.Info(Res.GetLabelLogInfoDeviceResetted);

                    if (spDialog.Result)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeviceResettedText, Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText, Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // Over Ethernet ResetDone carries the parent node; over other connections it
                    // carries just this axis.
                    if (connectionManager.Connection is EthernetConnection)
                        messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    else
                        messageBroker.NotifyColleagues("ResetDone", axis);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

        }

        private SoftwareVersion ResetDeviceMinVersion = new SoftwareVersion(0, 3, 1);

        public ICommand ResetDeviceCommand
        {
            get
            {
                if (resetDeviceCommand == null)
                {
                    this.resetDevice = () => { return bo.ResetDevice(); };
                    resetDeviceCommand = new DelegateCommand(
                        this.ResetDeviceExecuted,
                        this.ResetDeviceCanExecute);
                }

                return resetDeviceCommand;
            }
        }
        private DelegateCommand resetDeviceCommand;

        /// <summary>
        /// Requires firmware of at least 0.3.1, an enabled axis and a live connection.
        /// </summary>
        bool ResetDeviceCanExecute()
        {
            return ((Axis.SWVersion >= ResetDeviceMinVersion) && (!Axis.IsDisabled) && (connectionManager.IsConnected));
        }

        /// <summary>
        /// Confirms with the user, applies the 0xEF status check, runs resetDevice in a wait dialog
        /// and sends ResetDone with the node or the axis depending on the connection type.
        /// </summary>
        private void ResetDeviceExecuted()
        {
            if (Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowResetDeviceText, Res.GetDlgShowResetDeviceTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                UInt16 statusWord = (UInt16)bo.ReadUpdated("statusWord");

                if ((statusWord & 0xEF) == 0x40 ||
                    (statusWord & 0xEF) == 0x21 ||
                    (statusWord & 0xEF) == 0x23 ||
                    (statusWord & 0xEF) == 0x08)
                {
                    WaitDialogViewModel spDialog = new WaitDialogViewModel(DialogTypeEnum.ResetDrive);
                    spDialog.Method = resetDevice;

                    messageBroker.NotifyColleagues("ResettingDevice");
                    Log.Info(Res.GetLabelLogInfoResettingDevice);

                    spDialog.BeginAsync();

                    dialogService.ShowDialog<WaitDialog>(this, spDialog);

                    Log.Info(Res.GetLabelLogInfoDeviceResetted);

                    if (spDialog.Result)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeviceResettedText, Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText, Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    if (connectionManager.Connection is EthernetConnection)
                        messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    else
                        messageBroker.NotifyColleagues("ResetDone", axis);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }


        //------------------------------------
        //
        // Drive Connection Handler commands and functions.
        //
        //------------------------------------	

        public ICommand EnableAxisCommand
        {
            get
            {
                if (enableAxisCommand == null)
                {
                    enableAxisCommand = new DelegateCommand(
                        this.EnableAxisExecuted,
                        this.EnableAxisCanExecute);
                }
                return enableAxisCommand;
            }
        }
        private DelegateCommand enableAxisCommand;

        /// <summary>
        /// Offered only for a disabled axis whose parent node is itself enabled, and only while
        /// connected.
        /// </summary>
        bool EnableAxisCanExecute()
        {
            return (!Axis.ParentNode.IsNodeDisabled && Axis.IsDisabled && connectionManager.IsConnected);
        }

        /// <summary>
        /// Changes only the local IsDisabled flag and asks the tree view to refresh. The false
        /// argument here and in DisableAxisExecuted contrasts with the true sent by
        /// SwitchAxisExecuted.
        /// </summary>
        private void EnableAxisExecuted()
        {
            Axis.IsDisabled = false;

            messageBroker.NotifyColleagues("RefreshTreeView", false);
        }


        // Disabled Axis Functions
        private BitmapImage disabledImage;

        /// <summary>
        /// Builds a BitmapImage from a relative pack URI. BeginInit and EndInit bracket the
        /// UriSource assignment so the image loads after the source is set.
        /// </summary>
        private BitmapImage getDisabledImage()
        {
            BitmapImage tempImg = new BitmapImage();

            tempImg.BeginInit();
            tempImg.UriSource = new Uri("/Images/StopConn.png", UriKind.Relative);
            tempImg.EndInit();

            return tempImg;
        }

        /// <summary>
        /// While the axis is inactive the stop image is shown, created on first use and then
        /// cached; otherwise the base image is returned. The setter always goes to the base, so the
        /// stop image cannot be replaced.
        /// </summary>
        public override BitmapImage Image
        {
            get
            {
                if (this.IsInactive)
                {
                    if (disabledImage == null)
                        disabledImage = getDisabledImage();

                    return disabledImage;
                }

                return base.Image;
            }


            set
            {
                base.Image = value;
            }
        }

        public ICommand DisableAxisCommand
        {
            get
            {
                if (disableAxisCommand == null)
                {
                    disableAxisCommand = new DelegateCommand(
                        this.DisableAxisExecuted,
                        this.DisableAxisCanExecute);
                }
                return disableAxisCommand;
            }
        }
        private DelegateCommand disableAxisCommand;

        bool DisableAxisCanExecute()
        {
            return (!Axis.IsDisabled && connectionManager.IsConnected);
        }

        private void DisableAxisExecuted()
        {
            Axis.IsDisabled = true;

            messageBroker.NotifyColleagues("RefreshTreeView", false);
        }


        public ICommand SwitchAxisCommand
        {
            get
            {
                if (switchAxisCommand == null)
                {
                    switchAxisCommand = new DelegateCommand(
                        this.SwitchAxisExecuted,
                        this.SwitchAxisCanExecute);
                }

                return switchAxisCommand;
            }
        }
        private DelegateCommand switchAxisCommand;

        /// <summary>
        /// Available under the same conditions as EnableAxisCommand, except that the parent node's
        /// state is not checked.
        /// </summary>
        bool SwitchAxisCanExecute()
        {
            return (Axis.IsDisabled && connectionManager.IsConnected);
        }

        /// <summary>
        /// Enables this axis. For Gen4 axes on CAN whose detected axis type is non-zero, it first
        /// writes the axis type when the detected one differs from Gen4_axisType. It then disables
        /// every axis on the parent node whose Gen4_axisType differs from this one. ResetDone is
        /// sent for the node over Ethernet or for the axis otherwise, followed by a tree view
        /// refresh.
        /// </summary>
        private void SwitchAxisExecuted()
        {
            Axis.IsDisabled = false;
            if (Axis.IsGen4 && (connectionManager.Type == InterfaceType.CAN) && Axis.CheckGen4_Axis(connectionManager, Axis.OD) != 0)
            {
                // CheckGen4_Axis is called a second time here, so the value compared is read again
                // rather than reused from the outer condition.
                if ((Axis.IsGen4 && (connectionManager.Type == InterfaceType.CAN) && (Axis.CheckGen4_Axis(connectionManager, Axis.OD)) != Axis.Gen4_axisType))
                {
                    Axis.SetGen4_Axis(connectionManager, Axis.OD);

                }
                // The loop includes this axis, but its Gen4_axisType always equals itself, so only
                // other axis types are disabled.
                foreach (var tempDriveAxis in Axis.ParentNode)
                {
                    if (tempDriveAxis.Gen4_axisType != axis.Gen4_axisType)
                    {
                        tempDriveAxis.IsDisabled = true;
                    }
                }
            }

            if (connectionManager.Connection is EthernetConnection)
                messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
            else
                messageBroker.NotifyColleagues("ResetDone", Axis);

            messageBroker.NotifyColleagues("RefreshTreeView", true);

        }

        //------------------------------------
        //
        // Management windows functions and commands.
        //
        //------------------------------------				


        public ICommand ShowsEEPRomManagment
        {
            get
            {
                if (showsEEPRomManagment == null)
                    showsEEPRomManagment = new DelegateCommand(this.ShowsEEPRomManagmentExecuted);

                return showsEEPRomManagment;
            }
        }
        private DelegateCommand showsEEPRomManagment;


        /// <summary>
        /// Chooses which EEPROM window to open. DI2020 always gets the DI2020 view. DR2020 from
        /// 2.0.0 reads fpgaVersion: example 0x3123 &amp; 0x3800 = 0x3000 opens the DI2020 view,
        /// while 0x3923 &amp; 0x3800 = 0x3800 opens the standard view. Every other configuration
        /// opens the standard view.
        /// </summary>
        void ShowsEEPRomManagmentExecuted()
        {
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                DI2020EEPRomManagmentViewModel temp = new DI2020EEPRomManagmentViewModel(axis);

                dialogService.ShowDialog<DI2020EEPRomManagmentView>(this, temp);
            }
            else
            {
                if ((axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
                    && (axis.SWVersion >= new SoftwareVersion(2, 0, 0)))
                {
                    if ((((UInt16)bo.ReadUpdated("fpgaVersion")) & 0x3800) == 0x3000)
                    {
                        DI2020EEPRomManagmentViewModel temp = new DI2020EEPRomManagmentViewModel(axis);
                        dialogService.ShowDialog<DI2020EEPRomManagmentView>(this, temp);
                    }
                    else
                    {
                        EEPRomManagmentViewModel temp = new EEPRomManagmentViewModel(axis);
                        dialogService.ShowDialog<EEPRomManagmentView>(this, temp);
                    }
                }
                else
                {
                    EEPRomManagmentViewModel temp = new EEPRomManagmentViewModel(axis);
                    dialogService.ShowDialog<EEPRomManagmentView>(this, temp);
                }
            }
        }

        public ICommand ShowsEPCSWindow
        {
            get
            {
                if (showsEPCSWindow == null)
                    showsEPCSWindow = new DelegateCommand(this.ShowsEPCSWindowExecuted);

                return showsEPCSWindow;
            }
        }
        private DelegateCommand showsEPCSWindow;

        void ShowsEPCSWindowExecuted()
        {
            EPCSCheckSumViewModel temp = new EPCSCheckSumViewModel(axis);

            dialogService.ShowDialog<EPCSCheckSumView>(this, temp);
        }


        /// <summary>
        /// Reported as supported exactly when the drive's dictionary has an igbtI2TParams entry.
        /// </summary>
        public Boolean IsI2TSupported
        {
            get
            {
                return (axis.OD.findObject("igbtI2TParams") != null);
            }
        }

        public ICommand ShowsI2TManagement
        {
            get
            {
                if (showsI2TManagement == null)
                    showsI2TManagement = new DelegateCommand(this.ShowsI2TManagementExecuted);

                return showsI2TManagement;
            }
        }
        private DelegateCommand showsI2TManagement;


        void ShowsI2TManagementExecuted()
        {
            IgbtI2TViewModel temp = new IgbtI2TViewModel(axis);

            dialogService.ShowDialog<IgbtI2TView>(this, temp);
        }

        /// <summary>
        /// Replaces AxisCurrentSize with a fresh DriveAxisSize, then, if the drive has drvsizdsc,
        /// reads that text and maps it to nominal and peak currents. Example: "Size 32 Arms" sets
        /// NominalCurrent 16 and PeakCurrent 32. An unlisted string sets both to 0. Without the
        /// entry the new object is left with its defaults.
        /// </summary>
        public void IdentifyAxisCurrentSize(DriveAxis axis)
        {
            UInt16 NUMBER_OF_ARMS = 0;
            UInt16 PEAK_CURRENT = 0;

            axis.AxisCurrentSize = new DriveAxisSize();

            if (axis.OD.findObject("drvsizdsc") != null)
            {
                String drvsizdsc;
        		// Read through bo, so this works from the constructor because the base constructor
        		// has already run.
        		drvsizdsc = (String)bo.ReadUpdated("drvsizdsc");
				switch (drvsizdsc)
            	{
	                case "Size 4 Arms":
	                    NUMBER_OF_ARMS = 2;
	                    PEAK_CURRENT = 4;
	                    break;
	                case "Size 8 Arms":
	                    NUMBER_OF_ARMS = 4;
	                    PEAK_CURRENT = 8;
	                    break;
	                case "Size 16 Arms":
	                    NUMBER_OF_ARMS = 8;
	                    PEAK_CURRENT = 16;
	                    break;
	                case "Size 22 Arms":
	                    NUMBER_OF_ARMS = 12;
	                    PEAK_CURRENT = 22;
	                    break;
	                case "Size 32 Arms":
	                    NUMBER_OF_ARMS = 16;
	                    PEAK_CURRENT = 32;
	                    break;
	                case "Size 48 Arms":
	                    NUMBER_OF_ARMS = 24;
	                    PEAK_CURRENT = 48;
	                    break;
	                case "Size 64 Arms":
	                    NUMBER_OF_ARMS = 32;
	                    PEAK_CURRENT = 64;
	                    break;
	                case "Size 96 Arms":
	                    NUMBER_OF_ARMS = 48;
	                    PEAK_CURRENT = 96;
	                    break;
	                case "Size 128 Arms":
	                    NUMBER_OF_ARMS = 64;
	                    PEAK_CURRENT = 128;
	                    break;
	                case "Size 192 Arms":
	                    NUMBER_OF_ARMS = 96;
	                    PEAK_CURRENT = 192;
	                    break;
	                case "Size 256 Arms":
	                    NUMBER_OF_ARMS = 128;
	                    PEAK_CURRENT = 256;
	                    break;
	                case "Size 256 Arms(H20)":
	                    NUMBER_OF_ARMS = 192;
	                    PEAK_CURRENT = 256;
	                    break;
	                case "Size 288 Arms":
	                    NUMBER_OF_ARMS = 144;
	                    PEAK_CURRENT = 288;
	                    break;
	                case "Size 352 Arms":
	                    NUMBER_OF_ARMS = 192;
	                    PEAK_CURRENT = 352;
	                    break;
	                case "Size 352 Arms (H20)":
	                    NUMBER_OF_ARMS = 232;
	                    PEAK_CURRENT = 352;
	                    break;
	                case "Size 384 Arms":
	                    NUMBER_OF_ARMS = 192;
	                    PEAK_CURRENT = 384;
	                    break;
	                case "Size 464 Arms (H20)":
	                    NUMBER_OF_ARMS = 232;
	                    PEAK_CURRENT = 464;
	                    break;
					default:
						break;
	            }

	            axis.AxisCurrentSize.NominalCurrent = NUMBER_OF_ARMS;
	            axis.AxisCurrentSize.PeakCurrent = PEAK_CURRENT;
            }
        }

        /// <summary>
        /// Set only in the constructor and exposed without change notification, so the view reads
        /// it once.
        /// </summary>
        private bool isUnderVoltageThAvailable = false;
        public bool IsUnderVoltageThAvailable
        {
            get
            {
                return isUnderVoltageThAvailable;
            }
        }

        private bool isOverVoltageThAvailable = false;
        public bool IsOverVoltageThAvailable
        {
            get
            {
                return isOverVoltageThAvailable;
            }
        }

        /// <summary>
        /// Order matters here. The current size is identified before this.axis is stored, which is
        /// why IdentifyAxisCurrentSize takes the axis as a parameter. Properties are then mapped to
        /// dictionary keys, optional keys only when present, so later setters that check
        /// propertyMap or look keys up in it see the right set.
        /// </summary>
        public InfoViewModel(DriveAxis axis) : base(axis)
        {
            IdentifyAxisCurrentSize(axis);

            this.axis = axis;
            ViewModelName = "Basic Info";
            axisName = axis.AxisName;

            AddProperty("DriveSize", "drvsizdsc");
            AddProperty("HwConfiguration", "manhdwver");
            AddProperty("SwRelease", "mansfwver");
            AddProperty("VBus", "dCBusVoltage");
            AddProperty("PWMFrequency", "pwmfrq");
            AddProperty("Locmod", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");
            AddProperty("MaxCurrentDrive", "driveCurrentPeak");
            AddProperty("DeviceName", "mandevnam");

            // The voltage thresholds are mapped, and their availability flags raised, only when
            // the drive's dictionary defines them.
            if(axis.OD.findObject("overVoltageThreshold") != null)
            {
                AddProperty("OverVoltageTh", "overVoltageThreshold");
                isOverVoltageThAvailable = true;
            }

            if (axis.OD.findObject("underVoltageThreshold") != null)
            {
                AddProperty("UnderVoltageTh", "underVoltageThreshold");
                isUnderVoltageThAvailable = true;
            }

            SoftwareVersion ID085_prolin2020 = new SoftwareVersion(1, 0, 5);
            SoftwareVersion ID074_prolin2020 = new SoftwareVersion(2, 0, 7);
            SoftwareVersion ID075_prolin2020 = new SoftwareVersion(2, 0, 8);
            SoftwareVersion versionHex = new SoftwareVersion(1, 0, 6);
            SoftwareVersion ID004_DR2020 = new SoftwareVersion(1, 0, 1);
            SoftwareVersion ID006_DI2020 = new SoftwareVersion(1, 0, 3);
            SoftwareVersion ID008_DI2020 = new SoftwareVersion(1, 0, 8);
            SoftwareVersion actualVersion = new SoftwareVersion(axis.SWVersion.MajorVersion,
                                                                axis.SWVersion.MinorVersion,
                                                                axis.SWVersion.Revision);
            // DM2020 from 1.0.5 gets a hex buffer of 20000 bytes from 1.0.6, otherwise 10000.
            // Exactly 2.0.7 and 2.0.8 limit axis names to 10 characters.
            if (axis.IsDM2020)
            {
                if (axis.SWVersion >= ID085_prolin2020)
                {
                    if (axis.SWVersion >= versionHex)
                    {
                        hexFile = new Byte[20000];
                    }
                    else
                    {
                        hexFile = new Byte[10000];
                    }
                }
                if ((axis.SWVersion == ID074_prolin2020) || (axis.SWVersion == ID075_prolin2020))
                {
                    StringAxisNameMaxLength = 10;
                }
            }
            else
            {
                // DR2020 gets the 20000-byte buffer from 1.0.1 and the 10-character name limit
                // below 1.0.3. DI2020 always gets the buffer, with the same name rule. DS2020 gets
                // the buffer from 1.0.8.
                if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
                {
                    if (axis.SWVersion >= ID004_DR2020)
                    {
                        hexFile = new Byte[20000];
                    }
                    if (axis.SWVersion < ID006_DI2020)
                    {
                        StringAxisNameMaxLength = 10;
                    }
                }
                else
                {
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
                    {
                        hexFile = new Byte[20000];
                        if (axis.SWVersion < ID006_DI2020)
                        {
                            StringAxisNameMaxLength = 10;
                        }
                    }
                    else
                    {
                        if ((axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) && (axis.SWVersion >= ID008_DI2020))
                        {
                            hexFile = new Byte[20000];
                        }
                    }
                }
            }


            // Flash properties are registered only when flash_enable exists, and flash_memory is
            // assumed to exist alongside it. The hex save looks both keys up in propertyMap.
            if (this.bo.GetODEntry("flash_enable") != null)
            {
                AddProperty("FlashEnable", "flash_enable");
                AddProperty("FlashMemory", "flash_memory");
            }

            // Without this mapping the AxisName setter still calls bo.SetAxisName but skips the
            // dictionary write.
            if (this.bo.GetODEntry("axisName") != null)
            {
                AddProperty("AxisName", "axisName");
            }

        }

        /// <summary>
        /// StringWriter whose Encoding property returns the encoding passed in. XmlWriter reads
        /// that property when writing the XML declaration, so output built in a StringBuilder can
        /// declare UTF-8.
        /// </summary>
        public class StringWriterWithEncoding : StringWriter
        {
            private readonly Encoding m_Encoding;
            /// <summary>
            /// The text goes into the caller's StringBuilder, which the XML save then splits and
            /// reformats.
            /// </summary>
            public StringWriterWithEncoding(StringBuilder sb, Encoding encoding) : base(sb)
            {
                this.m_Encoding = encoding;
            }
            public override Encoding Encoding
            {
                get { return this.m_Encoding; }
            }
        }
    }
}
