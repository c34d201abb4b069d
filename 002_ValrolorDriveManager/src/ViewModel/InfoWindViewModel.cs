/*
 * Backs the basic information page of one drive axis. Identity and rating properties are tied to
 * object dictionary entries, so each setter stores the value locally, writes it through to its
 * mapped entry and raises a change notification. Drive operations (store, reload, erase, reset)
 * read the status word first and run only in the accepted states; each runs its dataService call in a wait
 * dialog, then broadcasts messages so other views can refresh. Loading a file compares its
 * firmware version with the drive's, converts it to a temporary file if they differ, and loads it
 * through a ConfigurationHandler.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using System.IO;
using Valrolor.DriveManager.View;
using System.Xml;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO.Ethernet;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Relies on members inherited from AbstractViewModel (dataService, connectionManager, messageBroker,
    /// dialogService, propertyMap, Log, Axis) and must be built with the axis it shows, which is
    /// passed to the base constructor.
    /// </summary>
    public partial class InfoWindViewModel : AbstractViewModel
    {
        #region ** local variables

        /// <summary>
        /// Starts at SupplyVoltage400V; any other value shows only after the VBus setter runs.
        /// </summary>
        VBusEnum vBus = VBusEnum.SupplyVoltage400V;
        /// <summary>
        /// The other three enums keep their default values until their setters are called.
        /// </summary>
        PWMFrequencyEnum pWMfrequency;
        WorkingModeEnum workingMode;
        OperatingModeEnum operatingMode;

        /// <summary>
        /// Backing fields for the float ratings; each is changed only through its property setter,
        /// which also writes to the object dictionary.
        /// </summary>
        float maxCurrentDrive;
        float ratedGridPower;
        float ratedGridVoltage;
        float lCLInductance;
        float lCLCapacitance;
        float dCBusCapacitance;

        string driveSize;
        string hwConfiguration;
        string swRelease;
        string deviceName;
        string axisName;

        /// <summary>
        /// Kept separately from the inherited Axis property because the file loader, the conversion
        /// tool and the parameter manager dialog are all built from this reference.
        /// </summary>
        DriveAxis axis;

        /// <summary>
        /// Operations run inside a wait dialog; each is assigned in the getter of its command, so
        /// it stays null until the view first reads that command.
        /// </summary>
        WaitDialogMethod storeParams;
        WaitDialogMethod resetDevice;
        WaitDialogMethod eraseParams;
        WaitDialogMethod reloadConfig;
        DelegateCommand storeParamsCommand;
        DelegateCommand doNothingCommand;
        DelegateCommand loadParamsCommand;
        DelegateCommand saveAllCommand;
        DelegateCommand reloadConfigurationCommand;
        DelegateCommand eraseParamsCommand;
        DelegateCommand resetDeviceCommand;
        DelegateCommand enableAxisCommand;
        /// <summary>
        /// Cache for the inactive-axis icon, built on the first read of Image while the axis is
        /// inactive and reused afterwards.
        /// </summary>
        BitmapImage disabledImage = null;
        DelegateCommand disableAxisCommand;
        DelegateCommand showsEEPRomManagment;

        /// <summary>
        /// Source of log texts and dialog texts; LoadParamsExecuted creates its own instance for
        /// the same purpose.
        /// </summary>
        MWDriveResources Res = new MWDriveResources();
        /// <summary>
        /// Lowest firmware versions that enable the reload and reset commands; the CanExecute
        /// methods compare the axis version against these with the &gt;= operator.
        /// </summary>
        SoftwareVersion ReloadConfigurationMinVersion = new SoftwareVersion(0, 3, 1);
        SoftwareVersion ResetDeviceMinVersion = new SoftwareVersion((ushort)0, (ushort)3, (ushort)1);
        /// <summary>
        /// Set once in the constructor from the major firmware version; after that it is only read
        /// through IsPecos.
        /// </summary>
        bool isPecos;
        ThermalFeedbackEnum thermalFeedback;
        #endregion

        #region ** constructor
        /// <summary>
        /// inizialize object dictionary
        /// </summary>
        /// <param name="axis"></param>
        public InfoWindViewModel(DriveAxis axis)
            : base(axis)
        {
            // The axis is stored before any AddProperty call, so the mapping logic below can rely
            // on this.axis.
            this.axis = axis;
            ViewModelName = "Basic Info";
            // Filled directly so Title has a value before the view binds, even when the object
            // dictionary has no axisName entry.
            axisName = axis.AxisName;

            // add properties to object dictionary
            AddProperty("DriveSize", "drvsizdsc");
            // Each AddProperty pairs a property name of this class with an object dictionary
            // entry; UpdateObjectDictionary later looks up that pairing by the same property name
            // string.
            AddProperty("HwConfiguration", "manhdwver");
            AddProperty("SwRelease", "mansfwver");

            AddProperty("VBus", "dCBusVoltage");
            AddProperty("PWMFrequency", "pwmfrq");
            AddProperty("WorkingMode", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");
            
            AddProperty("MaxCurrentDrive", "driveCurrentPeak");

            AddProperty("ThermalFeedback", "motorSensorType");
            // Only major version 0x06 sets the flag; every other major version clears it.
            if (axis.SWVersion.MajorVersion == 0x06)
            {
                isPecos = true;
            }
            else
            {
                isPecos = false;
            }

            AddProperty("RatedGridPower", "potenza_nominale");
            AddProperty("RatedGridVoltage", "tensione_nominale");
            // The same LCLInductance property points to a different entry depending on the
            // firmware. Example: a wind grid version with revision 5 or higher, or whose dictionary
            // has it, uses gridFilterInductance, while any other falls back to motorInductance.
            if (IsWindGridVersion && (axis.SWVersion.Revision >= 5 || ObjectExists("gridFilterInductance")))
            {
                AddProperty("LCLInductance", "gridFilterInductance");
            }
            else
            {
                AddProperty("LCLInductance", "motorInductance");
            }

            AddProperty("DeviceName", "mandevnam");
            // The axis name is mapped only when the drive's dictionary has that entry; the
            // AxisName setter checks propertyMap for the same condition.
            if (dataService.GetODEntry("axisName") != null)
                AddProperty("AxisName", "axisName");
        }
        #endregion

        #region ** VM properties

        /// <summary>
        /// Returns the same field that AxisName sets, which is why the AxisName setter also raises
        /// a change for Title.
        /// </summary>
        public override string Title
        {
            get { return axisName; }
        } 
        /// <summary>
        /// get/set drive VBus
        /// </summary>
        public VBusEnum VBus
        {
            get
            {
                return vBus;
            }
            set
            {
                // Every setter follows the same order: store the value, write it to the mapped
                // object dictionary entry, then notify the view, so bindings read the value that
                // was just sent.
                vBus = value;
                UpdateObjectDictionary("VBus", value);
                OnPropertyChanged("VBus");
            }
        }

        /// <summary>
        /// get/set drive PWMFrequency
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
        /// get/set drive WorkingMode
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
                UpdateObjectDictionary("WorkingMode", value);
                OnPropertyChanged("WorkingMode");
            }
        }
        /// <summary>
        /// get/set drive MaxCurrentDrive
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
        /// get/set drive RatedGridPower
        /// </summary>
        public float RatedGridPower
        {
            get
            {
                return ratedGridPower;
            }
            set
            {
                ratedGridPower = value;
                UpdateObjectDictionary("RatedGridPower", value);
                OnPropertyChanged("RatedGridPower");
            }
        }
        /// <summary>
        /// get/set drive RatedGridVoltage
        /// </summary>
        public float RatedGridVoltage
        {
            get
            {
                return ratedGridVoltage;
            }
            set
            {
                ratedGridVoltage = value;
                UpdateObjectDictionary("RatedGridVoltage", value);
                OnPropertyChanged("RatedGridVoltage");
            }
        }
        /// <summary>
        /// get/set drive LCLInductance
        /// </summary>
        public float LCLInductance
        {
            get
            {
                return lCLInductance;
            }
            set
            {
                lCLInductance = value;
                UpdateObjectDictionary("LCLInductance", value);
                OnPropertyChanged("LCLInductance");
            }
        }
        /// <summary>
        /// get/set drive LCLCapacitance
        /// </summary>
        public float LCLCapacitance
        {
            get
            {
                return lCLCapacitance;
            }
            set
            {
                lCLCapacitance = value;
                UpdateObjectDictionary("LCLCapacitance", value);
                OnPropertyChanged("LCLCapacitance");
            }
        }
        /// <summary>
        /// get/set drive DCBusCapacitance
        /// </summary>
        public float DCBusCapacitance
        {
            get
            {
                return dCBusCapacitance;
            }
            set
            {
                dCBusCapacitance = value;
                UpdateObjectDictionary("DCBusCapacitance", value);
                OnPropertyChanged("DCBusCapacitance");
            }
        }
        /// <summary>
        /// get/set drive DriveSize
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
        /// <summary>
        /// get/set drive HwConfiguration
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
        /// get/set drive SwRelease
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
        /// get/set drive DeviceName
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
        /// get/set drive axis name
        /// </summary>
        public string AxisName
        {
            get
            {
                return axisName;
            }
            set
            {
                axisName = value;
                // SetAxisName is called on every set; the object dictionary write below happens
                // only when the constructor mapped AxisName.
                dataService.SetAxisName(axisName);
                // if the axis name is mapped, write it in the object dictionary
                if (propertyMap.ContainsKey("AxisName"))
                    UpdateObjectDictionary("AxisName", value);
                // Both notifications are needed: one for the edit field and one for the window
                // title that shows the same name.
                OnPropertyChanged("AxisName");
                OnPropertyChanged("Title");
            }
        }
        /// <summary>
        /// command for store parameters in the drive
        /// </summary>
        public ICommand StoreParamsCommand
        {
            get
            {
                // The operation delegate and the command are created together on the first read,
                // so StoreParamsExecuted can count on storeParams being set by the time the
                // command runs.
                if (storeParamsCommand == null)
                {
                    storeParams = () => dataService.StoreParams();
                    storeParamsCommand = new DelegateCommand(StoreParamsExecuted, StoreParamsCanExecute);
                }
                return storeParamsCommand;
            }
        }

        /// <summary>
        /// check if can execute store parameters
        /// </summary>
        /// <returns></returns>
        private bool StoreParamsCanExecute()
        {
            // Storing needs a live connection; offline mode alone does not enable it.
            return connectionManager.IsConnected;
        }
        /// <summary>
        /// execute Store parameters command
        /// </summary>
        private void StoreParamsExecuted()
        {
            // ReadUpdated fetches a current status word instead of a cached one, so the check
            // below reflects the drive's state at the moment of the click.
            UInt16 statusWord = (UInt16)dataService.ReadUpdated("statusWord");


            // Masking with 0x6F drops bits 0x10 and 0x80 before comparing with the four accepted
            // values. Example: 0x0231 & 0x6F = 0x21, which is accepted; 0x0237 & 0x6F = 0x27,
            // which is rejected and shows the invalid status message.
            if ((statusWord & 0x6F) == 0x40 || (statusWord & 0x6F) == 0x21 || (statusWord & 0x6F) == 0x23 || (statusWord & 0x6F) == 0x08)
            {
                // A new wait dialog model is created for each run, so a Result from an earlier run
                // is never read again.
                WaitDialogViewModel dvmStore = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                dvmStore.Method = storeParams;

                // SavingParams is broadcast before the work starts, and SaveDone is broadcast at
                // the end on both the success and the failure path.
                messageBroker.NotifyColleagues(MessageEnum.SavingParams.ToString());
                Log.Info(Res.GetLabelLogInfoSavingParameters);
                // The operation is started before the dialog is shown; the dialog then shows its
                // progress, and Result is read only after ShowDialog returns.
                dvmStore.BeginAsync();
                dialogService.ShowDialog<WaitDialog>(this, dvmStore);
                // A false Result is reported to the user as an unexpected SDO response.
                if (dvmStore.Result)
                {
                    Log.Info(Res.GetLabelLogInfoParametersSaved);
                    MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersStoredText,
                      Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    Log.Warn(Res.GetLabelLogWarnSaveError);
                    MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowUnexpectedSDOResponseText,
                       Valrolor.DriveManager.Resources.UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                messageBroker.NotifyColleagues(MessageEnum.SaveDone.ToString());
            }

            else
            {
                // Nothing is sent to the drive when the masked status word is not one of the
                // accepted values.
                MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusText,
                       Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This command is just to show message on StatusBar
        /// </summary>
        public ICommand DoNothingCommand
        {
            get
            {
                if (doNothingCommand == null)
                {
                    // Its execute method is empty; only its CanExecute result, which follows the
                    // connection state, has any effect.
                    doNothingCommand = new DelegateCommand(DoNothingCommandExecuted, DoNothingCommandCanExecute);
                }
                return doNothingCommand;
            }
        }
        /// <summary>
        /// //This command is just to show message on StatusBar
        /// </summary>
        private void DoNothingCommandExecuted()
        {
            //do nothing
        }
        /// <summary>
        /// command can execute
        /// </summary>
        /// <returns></returns>
        private bool DoNothingCommandCanExecute()
        {
            // Follows the connection state, so anything bound to this command is enabled only
            // while connected.
            return connectionManager.IsConnected;
        }
        /// <summary>
        /// command for load  parameters in the drive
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
        /// check if can execute load parameters
        /// </summary>
        /// <returns></returns>
        private bool LoadParamsCanExecute()
        {
            // The exclusive or enables loading when exactly one of the two flags is true:
            // connected and not offline, or offline and not connected. When both are true or both
            // are false, loading is disabled.
            return connectionManager.IsConnected ^ connectionManager.IsOffLineMode;
        }
        /// <summary>
        /// execute load parameters  from  PC to drive
        /// </summary>
        private void LoadParamsExecuted()
        {
            // needInit selects a direct load of the chosen file and needStore selects a load of
            // the converted temporary file; if neither is set, the load is refused.
            bool needStore = false;
            bool needInit = false;
            MWDriveResources res = new MWDriveResources();
            // Default folder: the Version subfolder next to the running executable, with a
            // trailing backslash.
            string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";
            IOpenFileDialog ofdlg = ServiceLocator.Resolve<Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile.IOpenFileDialog>();
            // The last used folder is kept in the UpDownDialog setting, which the save command
            // uses too.
            if (Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                // A saved folder that no longer exists is not overwritten; the user is warned and
                // the dialog opens in the default folder for this run only.
                if (Directory.Exists(Properties.Settings.Default.UpDownDialog))
                {
                    ofdlg.InitialDirectory = Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, res.GetDlgShowDirectoryNotFoundText, res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    ofdlg.InitialDirectory = path;
                }
            }
            else
            {
                // When the setting is empty, it is set to the default folder and saved, so later
                // runs start there.
                ofdlg.InitialDirectory = Properties.Settings.Default.UpDownDialog = path;
                Properties.Settings.Default.Save();
            }

            ofdlg.Filter = "Xml File (*.xml)|*.XML";
            // Everything below runs only when the user confirms a file; cancelling leaves all
            // state as it was and broadcasts nothing.
            if (dialogService.ShowOpenFileDialog(this, ofdlg) == System.Windows.Forms.DialogResult.OK)
            {
                string convertedFileName = string.Empty;

                String directory = Path.GetDirectoryName(ofdlg.FileName);
                // The setting is saved only when the chosen folder differs from the stored one.
                if (directory != Properties.Settings.Default.UpDownDialog)
                {
                    Properties.Settings.Default.UpDownDialog = directory;
                    Properties.Settings.Default.Save();
                }
                XmlDocument doc = new XmlDocument();
                // Load throws on a missing or malformed file, and nothing here catches it, so the
                // exception leaves the method.
                doc.Load(ofdlg.FileName);

                // The drive's version comes from the mansfwver entry of the axis object dictionary
                // and is parsed from its string value.
                SoftwareVersion currentVersion = new SoftwareVersion((String)axis.OD.findObject("mansfwver").getValue());
                SoftwareVersion importVersion = new SoftwareVersion();

                // The file's version is read from the first FirmwareVersion element, and only when
                // that element's first attribute is named ID. In any other case importVersion
                // keeps its default-constructed value.
                if (doc.GetElementsByTagName("FirmwareVersion").Count != 0)
                {
                    XmlNode genericVersionNode = doc.GetElementsByTagName("FirmwareVersion")[0];
                    if (genericVersionNode.Attributes.Count != 0)
                    {
                        XmlAttribute caneopenIDNode = genericVersionNode.Attributes[0];
                        if (caneopenIDNode.Name.Equals("ID"))
                        {
                            importVersion = new SoftwareVersion(caneopenIDNode.Value);
                        }
                    }
                }

                // Files from another product line are never converted or loaded; the user gets a
                // warning and only the final Refresh broadcast runs.
                if (currentVersion.ProductLine == importVersion.ProductLine)
                {
                    // convert if necessary
                    if (currentVersion != importVersion)
                    {
                        // A version mismatch always goes through conversion; only an exact match
                        // loads the file as chosen.
                        needInit = false;
                        ConversionTool conversionTool = new ConversionTool(doc, currentVersion, this.axis);
                        // The conversion is started here and its wait dialog is shown below;
                        // ConvertedDoc is read only after that dialog returns.
                        conversionTool.BeginAsync();

                        // The temporary file name is stamped with the current time as
                        // year.month.day_hour.minute.second with zero padding, so each load writes
                        // its own file under the user's TEMP folder.
                        convertedFileName = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User)
                            + "\\Dx2020\\Gui\\_Converted_" +
                            DateTime.Now.Year.ToString("0000") + "."
                            + DateTime.Now.Month.ToString("00") + "."
                            + DateTime.Now.Day.ToString("00") + "_"
                            + DateTime.Now.Hour.ToString("00") + "."
                            + DateTime.Now.Minute.ToString("00") + "."
                            + DateTime.Now.Second.ToString("00") + ".xml";

                        // The conversion tool also serves as the view model of the wait dialog.
                        dialogService.ShowDialog<WaitDialog>(this, conversionTool);

                        // A null result, or the original document returned unchanged, counts as a
                        // failed conversion; in that case nothing is written, no Refresh is
                        // broadcast, and the method returns.
                        if (conversionTool.ConvertedDoc != null && conversionTool.ConvertedDoc != doc)
                        {
                            doc = conversionTool.ConvertedDoc;
                            // The converted document replaces doc and is saved to disk, because
                            // the loader reads from a file path and not from the document in
                            // memory.
                            doc.Save(convertedFileName);
                            needStore = true;
                        }
                        else
                        {
                            MessageBox.Show(Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertText, Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    else
                    {
                        needInit = true;
                    }

                    // A new loader is created per load and receives this view model as its owner.
                    ConfigurationHandler loader = new ConfigurationHandler(this.axis);
                    loader.Owner = this;
                    // Only one of the two branches starts the loader; the FilePath chosen here
                    // decides whether the original file or the converted one is sent.
                    if (needInit)
                    {
                        // direct download
                        loader.FilePath = ofdlg.FileName;
                        loader.BeginAsync();
                    }

                    else if (needStore)
                    {
                        // conversione avvenuta
                        loader.FilePath = convertedFileName;
                        loader.BeginAsync();
                    }
                    else
                    {
                        // Shown when neither flag is set; the method returns without loading or
                        // broadcasting.
                        MessageBox.Show(Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertText, Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    IDialogService editorDialogService = ServiceLocator.Resolve<IDialogService>();
                    // The loader serves as the view model of the wait dialog; the Message,
                    // MessageTitle and Image properties it exposes are checked after the dialog
                    // closes.
                    dialogService.ShowDialog<WaitDialog>(this, loader);

                    // new warning for entry problems
                    if (!string.IsNullOrEmpty(loader.Message))
                    {
                        // The loader's own message and icon are passed through unchanged, which
                        // lets it report entry problems found during the load.
                        MessageBox.Show(Application.Current.MainWindow, loader.Message, loader.MessageTitle, MessageBoxButton.OK, loader.Image);
                    }

                    // After a direct load convertedFileName is still empty, File.Exists returns
                    // false for it, and nothing is deleted; after a conversion the temporary file
                    // is removed once the load is done.
                    if (File.Exists(convertedFileName))
                    {
                        File.Delete(convertedFileName);
                    }
                }
                else
                {
                    // Different product lines end here without loading, but the Refresh broadcast
                    // below still runs.
                    MessageBox.Show(Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertDifferentProductLineText, Valrolor.DriveManager.Resources.UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
               
                // Refresh is broadcast with the axis after every confirmed file choice that
                // reaches this point, so other views reread their values.
                messageBroker.NotifyColleagues("Refresh", axis);
            }
        }
        /// <summary>
        /// command for save to file all parameters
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

        private bool SaveAllCanExecute()
        {
            // Always true, so saving to a file is available even with no connection and in offline
            // mode.
            return true;
        }
        /// <summary>
        /// save parameters  to file
        /// </summary>
        private void SaveAllExecuted()
        {
            // Uses the same default folder and the same UpDownDialog setting handling as loading,
            // so both commands open in the last folder used.
            string sPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";

            // A Windows Forms save dialog is created and shown directly here, instead of going
            // through dialogService as the open dialog does.
            System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
            saveDlg.Filter = "Xml Files (*.xml)|*.xml";
            if (Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                if (Directory.Exists(Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog))
                {
                    saveDlg.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDirectoryNotFoundText, Res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    saveDlg.InitialDirectory = sPath;
                }
            }
            else
            {
                saveDlg.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = sPath;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }

            // Only an OK result changes the stored folder or writes a file.
            if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String directory = Path.GetDirectoryName(saveDlg.FileName);
                if (directory != Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog)
                {
                    Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = directory;
                    Valrolor.DriveManager.Properties.Settings.Default.Save();
                }
                // SaveConfiguration builds the document from the values reachable through dataService, and
                // the result is written to the chosen path, replacing any existing file.
                ConfigurationHandler.SaveConfiguration(dataService).Save(saveDlg.FileName);
            }
        }
        /// <summary>
        /// command for reload configuration from drive to PC
        /// </summary>
        public ICommand ReloadConfigurationCommand
        {
            get
            {
                if (reloadConfigurationCommand == null)
                {
                    // Same lazy pairing as store: reloadConfig is assigned together with the
                    // command on the first read.
                    reloadConfig = () => { return dataService.ReloadConfiguration(); };
                    reloadConfigurationCommand = new DelegateCommand(ReloadConfigurationExecuted, ReloadConfigurationCanExecute);
                }
                return reloadConfigurationCommand;
            }
        }

        /// <summary>
        /// check if can execute reload configuration
        /// </summary>
        /// <returns></returns>
        private bool ReloadConfigurationCanExecute()
        {
            // Depends only on the firmware version and not on the connection state, unlike store
            // and reset.
            return Axis.SWVersion >= ReloadConfigurationMinVersion;
        }
        /// <summary>
        /// execute Reload configuration
        /// </summary>
        private void ReloadConfigurationExecuted()
        {
            // Uses the same 0x6F mask and the same four accepted values as store and reset.
            UInt16 statusWord = (UInt16)dataService.ReadUpdated("statusWord");
            if ((statusWord & 0x6F) == 0x40 || (statusWord & 0x6F) == 0x21 || (statusWord & 0x6F) == 0x23 || (statusWord & 0x6F) == 0x08)
            {
                WaitDialogViewModel dvmStore = new WaitDialogViewModel(DialogTypeEnum.ReloadParameters);
                dvmStore.Method = reloadConfig;

                messageBroker.NotifyColleagues(MessageEnum.ReloadingConfiguration.ToString());
                Log.Info(Res.GetLabelLogInfoReloadingConfiguration);
                // The reload starts before the dialog appears; its Result decides which message
                // box follows.
                dvmStore.BeginAsync();
                dialogService.ShowDialog<WaitDialog>(this, dvmStore);
                Log.Info(Res.GetLabelLogInfoConfigurationReloaded);
                // On success the user is told parameters were loaded; on failure the unexpected
                // SDO response text is shown with the Hand icon.
                if (dvmStore.Result)
                {
                    MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowParametersLoadedText,
                        Res.GetDlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowUnexpectedSDOResponseText,
                        Res.GetDlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // ConfigurationReloaded is broadcast whether the reload succeeded or failed, but
                // not when the status check rejected the request.
                messageBroker.NotifyColleagues(MessageEnum.ConfigurationReloaded.ToString());
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowInvalidDriveStatusText,
                    Res.GetDlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// command for erase parameters from drive to PC
        /// </summary>
        public ICommand EraseParamsCommand
        {
            get
            {
                if (eraseParamsCommand == null)
                {
                    // Same lazy pairing: eraseParams is assigned when the command is first
                    // requested.
                    eraseParams = () => { return dataService.EraseParams(); };
                    eraseParamsCommand = new DelegateCommand(EraseParamsExecuted, EraseParamsCanExecute);
                }
                return eraseParamsCommand;
            }
        }
        /// <summary>
        /// check if can execute erase parameters
        /// </summary>
        /// <returns></returns>
        private bool EraseParamsCanExecute()
        {
            // The checks are applied in order and the first that decides wins. DE2020
            // configurations can always erase, with no check on access level or connection.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                return true;

            // Gen or grid PECOS versions are allowed here only in advanced access mode; otherwise
            // they fall through to the checks below.
            if (IsGenPecos || IsGridPecos)   
            {    
                if (AbstractViewModel.AccessMode == AccessLevel.ADVANCED_LEVEL)
                {
                    return true;
                }
            }

            // Double-axis EtherCAT master and slave configurations need firmware 4.0.0 or later
            // together with advanced access mode, and no further check applies to them.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER
                || Axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE)
            {
                return Axis.SWVersion >= new SoftwareVersion((ushort)4, (ushort)0, (ushort)0)
                    && AbstractViewModel.AccessMode == AccessLevel.ADVANCED_LEVEL;
            }

            // All other configurations need both CAN baud entries in the object dictionary,
            // advanced access mode and an active (non-offline) mode.
            return (Axis.OD.findObject("combicanBaud") != null) && (Axis.OD.findObject("canbdr") != null) &&
                AbstractViewModel.AccessMode == AccessLevel.ADVANCED_LEVEL && !connectionManager.IsOffLineMode;
        }
        /// <summary>
        /// execute Erase Parameters Command
        /// </summary>
        private void EraseParamsExecuted()
        {
            // The user must confirm first; answering No returns without reading the status word.
            if (MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowEraseParamsText, Res.GetDlgShowEraseParamsTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                UInt16 statusWord = (UInt16)dataService.ReadUpdated("statusWord");
                // This check masks with 0xEF, which keeps bit 0x80, unlike the 0x6F mask used
                // elsewhere. Example: a status word of 0xC0 gives 0x40 under 0x6F but 0xC0 under
                // 0xEF, so the same state passes the store check and fails here.
                if ((statusWord & 0xEF) == 0x40 || (statusWord & 0xEF) == 0x21 || (statusWord & 0xEF) == 0x23 || (statusWord & 0xEF) == 0x08)
                {
                    WaitDialogViewModel dvmStore = new WaitDialogViewModel(DialogTypeEnum.EraseParameters);
                    dvmStore.Method = eraseParams;

                    // The erase broadcasts the same ResettingDevice and ResetDone messages as a
                    // device reset, and shows the same result dialogs.
                    messageBroker.NotifyColleagues(MessageEnum.ResettingDevice.ToString());
                    Log.Info(Res.GetLabelLogInfoEraseingParams);
                    dvmStore.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, dvmStore);
                    Log.Info(Res.GetLabelLogInfoDeviceResetted);
                    if (dvmStore.Result)
                    {
                        MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeviceResettedText,
                            Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText,
                            Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // reset view
                    if (connectionManager.Connection is EthernetConnection)
                        messageBroker.NotifyColleagues(MessageEnum.ResetDone.ToString(), Axis.ParentNode);
                    else
                        messageBroker.NotifyColleagues(MessageEnum.ResetDone.ToString(), axis);
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusText,
                              Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// command for reset drive 
        /// </summary>
        public ICommand ResetDeviceCommand
        {
            get
            {
                if (resetDeviceCommand == null)
                {
                    // Same lazy pairing: resetDevice is assigned when the command is first
                    // requested.
                    resetDevice = () => { return dataService.ResetDevice(); };
                    resetDeviceCommand = new DelegateCommand(ResetDeviceExecuted, ResetDeviceCanExecute);
                }
                return resetDeviceCommand;
            }
        }
        /// <summary>
        /// check if can execute Reset command from pc to drive
        /// </summary>
        /// <returns></returns>
        private bool ResetDeviceCanExecute()
        {
            // Requires both the minimum firmware version and a live connection.
            return Axis.SWVersion >= ResetDeviceMinVersion && connectionManager.IsConnected;
        }
        private void ResetDeviceExecuted()
        {
            // Confirmation comes first; the status word is read only after the user answers Yes.
            if (MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowResetDeviceText, Res.GetDlgShowResetDeviceTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                UInt16 statusWord = (UInt16)dataService.ReadUpdated("statusWord");
                // Uses the same 0x6F mask as store and reload, so bits 0x10 and 0x80 do not affect
                // which states are accepted.
                if ((statusWord & 0x6F) == 0x40 || (statusWord & 0x6F) == 0x21 || (statusWord & 0x6F) == 0x23 || (statusWord & 0x6F) == 0x08)
                {
                    WaitDialogViewModel dvmStore = new WaitDialogViewModel(DialogTypeEnum.ResetDrive);
                    dvmStore.Method = resetDevice;

                    messageBroker.NotifyColleagues(MessageEnum.ResettingDevice.ToString());
                    Log.Info(Res.GetLabelLogInfoResettingDevice);
                    dvmStore.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(this, dvmStore);
                    Log.Info(Res.GetLabelLogInfoDeviceResetted);
                    if (dvmStore.Result)
                    {
                        MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeviceResettedText,
                            Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText,
                            Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // reset view
                    if (connectionManager.Connection is EthernetConnection)
                        messageBroker.NotifyColleagues(MessageEnum.ResetDone.ToString(), Axis.ParentNode);
                    else
                        messageBroker.NotifyColleagues(MessageEnum.ResetDone.ToString(), axis);
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusText,
                                Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// command for enable axis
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
        /// getter Disable image 
        /// </summary>
        /// <returns></returns>
        private BitmapImage getDisabledImage()
        {
            // BeginInit and EndInit bracket the UriSource assignment so the image is created with
            // that source; the path is relative to the application.
            BitmapImage retValue = new BitmapImage();
            retValue.BeginInit();
            retValue.UriSource = new Uri(@"/Images/StopConn.png", UriKind.Relative);
            retValue.EndInit();
            return retValue;
        }

        /// <summary>
        /// get/set enable/disable axis icon
        /// </summary>
        public override BitmapImage Image
        {
            get
            {
                // While the axis is inactive the getter ignores whatever image was set and always
                // returns the cached disabled icon.
                if (IsInactive)
                {
                    // The bitmap is built on the first inactive read only, then reused for every
                    // later read.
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
            set
            {
                // Setting the image while the axis is inactive stores it in the base class, and it
                // becomes visible only once IsInactive is false.
                base.Image = value;
            }
        }
        /// <summary>
        /// check if can execute enable axis command
        /// </summary>
        /// <returns></returns>
        private bool EnableAxisCanExecute()
        {
            // Enable and disable are mutually exclusive, since each depends on the opposite value
            // of IsDisabled; both also need a live connection.
            return Axis.IsDisabled && connectionManager.IsConnected;
        }
        /// <summary>
        /// execute enable axis command
        /// </summary>
        private void EnableAxisExecuted()
        {
            // Only the local IsDisabled flag changes; the RefreshTreeView broadcast tells other
            // views to redraw the axis state.
            Axis.IsDisabled = false;
            messageBroker.NotifyColleagues(MessageEnum.RefreshTreeView.ToString(), false);
        }

        /// <summary>
        /// command for disable axis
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
        /// check if can execute disable axis command
        /// </summary>
        /// <returns></returns>
        private bool DisableAxisCanExecute()
        {
            // The mirror of EnableAxisCanExecute: available only while connected and while the
            // axis is enabled.
            return !Axis.IsDisabled && connectionManager.IsConnected;
        }
        /// <summary>
        /// execute disable axis command
        /// </summary>
        private void DisableAxisExecuted()
        {
            // Sets the flag and broadcasts the same tree refresh as enabling, with the same false
            // argument.
            Axis.IsDisabled = true;
            messageBroker.NotifyColleagues(MessageEnum.RefreshTreeView.ToString(), false);
        }

        /// <summary>
        /// command callback to show parameter Manger View
        /// </summary>
        public ICommand ShowsEEPRomManagment
        {
            get
            {
                if (showsEEPRomManagment == null)
                {
                    // Created without a can-execute method, unlike the other commands here, so it
                    // is not tied to the connection state.
                    showsEEPRomManagment = new DelegateCommand(ShowsEEPRomManagmentExecuted);
                }
                return showsEEPRomManagment;
            }
        }
        /// <summary>
        /// show parameters Manager View
        /// </summary>
        private void ShowsEEPRomManagmentExecuted()
        {
            // A new parameter manager view model is built for the same axis on every call and
            // shown in a dialog owned by this view model.
            EEPRomManagmentViewModel eepromVM = new EEPRomManagmentViewModel(axis);
            dialogService.ShowDialog<EEPRomManagmentView>(this, eepromVM);
        }

        public bool IsPecos
        {
            get
            {
                // Read-only for the view; its value is fixed when the object is constructed.
                return isPecos;
            }
        }
        /// <summary>
        /// get/set drive ThermalFeedback
        /// </summary>
        public ThermalFeedbackEnum ThermalFeedback
        {
            get
            {
                return thermalFeedback;
            }
            set
            {
                thermalFeedback = value;
                // Writes to the motorSensorType entry mapped in the constructor, then notifies the
                // view.
                UpdateObjectDictionary("ThermalFeedback", value);
                OnPropertyChanged("ThermalFeedback");
            }
        }
        #endregion
    }
}
