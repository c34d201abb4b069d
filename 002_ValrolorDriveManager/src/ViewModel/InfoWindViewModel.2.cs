using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Windows.Input;

using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.DriveManager.Service.FrameworkDialogs.SaveFile;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowser;

using Application = System.Windows.Application;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel of Wind axis info view
    /// </summary>
    public class InfoWindViewModel : AbstractViewModel
    {
        /// <summary>
        /// Local reference to the axis
        /// </summary>
        Model.DriveAxis axis;

        VBusEnum vBus = VBusEnum.SupplyVoltage400V;
        PWMFrequencyEnum pWMfrequency;
        WorkingModeEnum workingMode;
        bool displayAllWorkingModes;
        OperatingModeEnum operatingMode;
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
        /// Delegate to Store Params command execution
        /// </summary>
        WaitDialogMethod storeParams;
        /// <summary>
        /// Delegate to Reset Device command execution
        /// </summary>
        WaitDialogMethod resetDevice;
        /// <summary>
        /// Delegate to Reload Configuration command execution
        /// </summary>
        WaitDialogMethod reloadConfig;

        /// <summary>
        /// Local resource list
        /// </summary>
        MWDriveResources Res = new MWDriveResources();

        /// <summary>
        /// Gets the title of the viewmodel / viewmodel bookmark
        /// </summary>
        public override string Title
        {
            get 
            {
                return this.axisName;
            }
        }

        /// <summary>
        /// Gets or sets VBus
        /// </summary>
        public VBusEnum VBus
        {
            get
            {
                return this.vBus;
            }
            
            set
            {
                this.vBus = value;
                UpdateObjectDictionary("VBus", value);
                OnPropertyChanged("VBus");
            }
        }

        /// <summary>
        /// Gets or sets PWMFrequency
        /// </summary>
        public PWMFrequencyEnum PWMFrequency
        {
            get
            {
                return this.pWMfrequency;
            }

            set
            {
                this.pWMfrequency = value;
                UpdateObjectDictionary("PWMFrequency", value);
                OnPropertyChanged("PWMFrequency");
            }
        }

        /// <summary>
        /// Gets or sets WorkingMode
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get
            {
                return this.workingMode;
            }

            set
            {
                this.workingMode = value;
                UpdateObjectDictionary("WorkingMode", value);
                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Gets a flag representing if WorkingModes supported only by Wind axis have to be displayed or not
        /// </summary>
        public bool DisplayWindWorkingModes
        {
            get
            {
                return Axis.DriveVersion == DriveVersionEnum.WIND_GEN || this.Axis.DriveVersion == DriveVersionEnum.WIND_GRID;
            }
        }

        public bool DisplayBaseWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return !this.displayAllWorkingModes;
            }
        }

        /// <summary>
        /// Gets or sets a flag representing if all the WorkingModes (wind included) have to be displayed or not
        /// </summary>
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return this.displayAllWorkingModes;
            }

            set // Serve solo per attivare/disattivare la visualizzazione dei workingModes su GUI
            {
                this.displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }

        /// <summary>
        /// Gets or sets OperatingMode
        /// </summary>
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return this.operatingMode;
            }

            set
            {
                this.operatingMode = value;
                UpdateObjectDictionary("OperatingMode", value);
                if (this.operatingMode == OperatingModeEnum.GantryMode)
                {
                    this.DisplayAllWorkingModes = true;
                }
                else
                {
                    this.DisplayAllWorkingModes = false;
                }
                OnPropertyChanged("OperatingMode");
            }
        }

        /// <summary>
        /// Gets or sets MaxCurrentDrive
        /// </summary>
        public float MaxCurrentDrive
        {
            get
            {
                return this.maxCurrentDrive;
            }

            set
            {
                this.maxCurrentDrive = value;
                UpdateObjectDictionary("MaxCurrentDrive", value);
                OnPropertyChanged("MaxCurrentDrive");
            }
        }

        /// <summary>
        /// Gets or sets RatedGridPower
        /// </summary>
        public float RatedGridPower
        {
            get
            {
                return this.ratedGridPower;
            }

            set
            {
                this.ratedGridPower = value;
                UpdateObjectDictionary("RatedGridPower", value);
                OnPropertyChanged("RatedGridPower");
            }
        }

        /// <summary>
        /// Gets or sets RatedGridVoltage
        /// </summary>
        public float RatedGridVoltage
        {
            get 
            { 
                return this.ratedGridVoltage; 
            }
            
            set
            {
                this.ratedGridVoltage = value;
                UpdateObjectDictionary("RatedGridVoltage", value);
                OnPropertyChanged("RatedGridVoltage");
            }
        }

        /// <summary>
        /// Gets or sets LCLInductance
        /// </summary>
        public float LCLInductance
        {
            get
            {
                return this.lCLInductance;
            }

            set
            {
                this.lCLInductance = value;
                UpdateObjectDictionary("LCLInductance", value);
                OnPropertyChanged("LCLInductance");
            }
        }

        /// <summary>
        /// Gets or sets LCLCapacitance
        /// </summary>
        public float LCLCapacitance
        {
            get
            {
                return this.lCLCapacitance;
            }

            set
            {
                this.lCLCapacitance = value;
                UpdateObjectDictionary("LCLCapacitance", value);
                OnPropertyChanged("LCLCapacitance");
            }
        }

        /// <summary>
        /// Gets or sets DCBusCapacitance
        /// </summary>
        public float DCBusCapacitance
        {
            get
            {
                return this.dCBusCapacitance;
            }

            set
            {
                this.dCBusCapacitance = value;
                UpdateObjectDictionary("DCBusCapacitance", value);
                OnPropertyChanged("DCBusCapacitance");
            }
        }

        /// <summary>
        /// Gets or sets DriveSize
        /// </summary>
        public string DriveSize
        {
            get
            {
                return this.driveSize;
            }

            set
            {
                this.driveSize = value;
                UpdateObjectDictionary("DriveSize", value);
                OnPropertyChanged("DriveSize");
            }
        }

        /// <summary>
        /// Gets or sets HwConfiguration
        /// </summary>
        public string HwConfiguration
        {
            get
            {
                return this.hwConfiguration;
            }

            set
            {
                this.hwConfiguration = value;
                UpdateObjectDictionary("HwConfiguration", value);
                OnPropertyChanged("HwConfiguration");
            }
        }

        /// <summary>
        /// Gets or sets SwRelease
        /// </summary>
        public string SwRelease
        {
            get
            {
                return this.swRelease;
            }

            set
            {
                this.swRelease = value;
                UpdateObjectDictionary("SwRelease", value);
                OnPropertyChanged("SwRelease");
            }
        }

        /// <summary>
        /// Gets or sets DeviceName
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                deviceName = value;
                UpdateObjectDictionary("DeviceName", value);
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets AxisName
        /// </summary>
        public string AxisName
        {
            get
            {
                return this.axisName;
            }

            set
            {
                axisName = value;
                this.bo.SetAxisName(axisName);
                if (this.propertyMap.ContainsKey("AxisName"))
                    UpdateObjectDictionary("AxisName", value);
                OnPropertyChanged("AxisName");
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets the Store Params command
        /// </summary>
        public ICommand StoreParamsCommand
        {
            get
            {
                if (this.storeParamsCommand == null)
                {
                    storeParams = delegate() { return this.bo.StoreParams(); };
                    this.storeParamsCommand = new DelegateCommand(this.StoreParamsExecuted, this.StoreParamsCanExecute);
                }
                return this.storeParamsCommand;
            }
        }

        /// <summary>
        /// Checks if it's possible to store params in drive
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool StoreParamsCanExecute()
        {
            return connectionManager.IsConnected;
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void StoreParamsExecuted()
        {
            ushort val = (ushort)bo.ReadUpdated("statusWord");
            if (((val & 0x007F) == 0x40) || ((val & 0x007F) == 0x21) || ((val & 0x007F) == 0x23) || ((val & 0x007F) == 0x08))
            {
                // Execution schedule
                // Notify to other viewmodels the saving procedure
                // Show Waiting Dialog
                // Notify commit results after dialog close
                WaitDialogViewModel waitViewModel = new WaitDialogViewModel(DialogTypeEnum.SaveParameters);
                waitViewModel.Method = storeParams;
                this.messageBroker.NotifyColleagues("SavingParams");
                
                Log.Info(Res.GetLabelLogInfoSavingParameters);

                waitViewModel.BeginAsync();
                this.dialogService.ShowDialog<WaitDialog>(this, waitViewModel);

                Log.Info(Res.GetLabelLogInfoParametersSaved);

                if (waitViewModel.Result)
                {
                    Log.Info(Res.GetLabelLogInfoParametersSaved);

                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowParametersStoredText, UIStrings.DlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    Log.Warn(Res.GetLabelLogWarnSaveError);

                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowUnexpectedSDOResponseText, UIStrings.DlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                this.messageBroker.NotifyColleagues("SaveDone");
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
            }                        
        }

        /// <summary>
        /// Gets the Do Nothing Command
        /// </summary>
        public ICommand DoNothingCommand
        {
            get
            {
                if (this.doNothingCommand == null)
                {
                    this.doNothingCommand = new DelegateCommand(this.DoNothingCommandExecuted, this.DoNothingCommandCanExecute);
                }
                return this.doNothingCommand;
            }
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void DoNothingCommandExecuted()
        {
            //Do Nothing
        }

        /// <summary>
        /// Checks if it's possible to do nothing
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool DoNothingCommandCanExecute()
        {
            return connectionManager.IsConnected;
        }

        /// <summary>
        /// Gets the LoadSingleAxisParams command
        /// </summary>
        public ICommand LoadParamsCommand
        {
            get
            {
                if (loadParamsCommand == null)
                {
                    this.loadParamsCommand = new DelegateCommand(this.LoadParamsExecuted, this.LoadParamsCanExecute);
                }
                return this.loadParamsCommand;
            }
        }

        /// <summary>
        /// Checks if it's possible to updload params to drive
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool LoadParamsCanExecute()
        {
            return connectionManager.IsConnected ^ connectionManager.IsOffLineMode;
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void LoadParamsExecuted()
        {
            bool isAlreadyConverted = false;            
            bool uploadAlreadyConfirmed = false;

            MWDriveResources Res = new MWDriveResources();
            string pathToBackupDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";

            //Apertura fiile di Upload
            IOpenFileDialog OpenFileUpDown = ServiceLocator.Resolve<IOpenFileDialog>();
            if (Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                if (System.IO.Directory.Exists(Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog))
                {
                    OpenFileUpDown.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDirectoryNotFoundText, Res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    OpenFileUpDown.InitialDirectory = pathToBackupDirectory;
                }
            }
            else
            {
                OpenFileUpDown.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = pathToBackupDirectory;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }

            OpenFileUpDown.Filter = "Xml File (*.xml)|*.XML";
            if (this.dialogService.ShowOpenFileDialog(this, OpenFileUpDown) == DialogResult.OK)
            {
                string pathOfConvertedFile = String.Empty;

                string dir = Path.GetDirectoryName(OpenFileUpDown.FileName);
                if (dir != Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog)
                {
                    Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = dir;
                    Valrolor.DriveManager.Properties.Settings.Default.Save();
                }
                

                XmlDocument loadedDoc = new XmlDocument(); 
                loadedDoc.Load(OpenFileUpDown.FileName);
                
                SoftwareVersion currentVersionInDrive = new SoftwareVersion((string)axis.OD.findObject("mansfwver").getValue());
                SoftwareVersion backupedVersion = new SoftwareVersion();

                if (loadedDoc.GetElementsByTagName("FirmwareVersion").Count != 0)
                {
                    XmlNode node1 = loadedDoc.GetElementsByTagName("FirmwareVersion")[0];
                    if (node1.Attributes.Count != 0)
                    {
                        XmlAttribute attr = node1.Attributes[0];
                        if (attr.Name.Equals("ID"))
                        {
                            backupedVersion = new SoftwareVersion(attr.Value);
                        }
                    }
                }               

                if (currentVersionInDrive.ProductLine == backupedVersion.ProductLine)
                {

                    if (currentVersionInDrive != backupedVersion)
                    {
                        uploadAlreadyConfirmed = false;
                        ConversionTool conv = new ConversionTool(loadedDoc, currentVersionInDrive, axis);
                        conv.BeginAsync();
                        pathOfConvertedFile = System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\_Converted_" + DateTime.Now.Year.ToString("0000") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Day.ToString("00") + "_" + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00") + ".xml";
                        this.dialogService.ShowDialog<WaitDialog>(this, conv);

                        if (conv.ConvertedDoc != null && conv.ConvertedDoc != loadedDoc)
                        {
                            loadedDoc = conv.ConvertedDoc;
                            loadedDoc.Save(pathOfConvertedFile);

                            isAlreadyConverted = true;
                        }
                        else
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    else
                    {
                        uploadAlreadyConfirmed = true;
                    }

                    ConfigurationHandler worker = new ConfigurationHandler(axis);

                    worker.Owner = this;

                    if (uploadAlreadyConfirmed)
                    {
                        worker.FilePath = OpenFileUpDown.FileName;
                        worker.BeginAsync();
                    }
                    else if (isAlreadyConverted)
                    {
                        worker.FilePath = pathOfConvertedFile;
                        worker.BeginAsync();
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();

                    this.dialogService.ShowDialog<WaitDialog>(this, worker);

                    if (!string.IsNullOrEmpty(worker.Message))
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, worker.Message, worker.MessageTitle, MessageBoxButton.OK, worker.Image);
                    }                    

                    if (System.IO.File.Exists(pathOfConvertedFile))
                    {
                        System.IO.File.Delete(pathOfConvertedFile);
                    }
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowImpossibleToConvertDifferentProductLineText, UIStrings.DlgShowImpossibleToConvertDifferentProductLineTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                messageBroker.NotifyColleagues("Refresh", axis);
            }
        }

        /// <summary>
        /// Gets the Save all command
        /// </summary>
        public ICommand SaveAllCommand
        {
            get
            {
                if (this.saveAllCommand == null)
                {
                    this.saveAllCommand = new DelegateCommand(this.SaveAllExecuted, this.SaveAllCanExecute);
                }
                return this.saveAllCommand;
            }
        }

        /// <summary>
        /// Checks if it's possible to save all drive params on file
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool SaveAllCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void SaveAllExecuted()
        {
            string pathToBackupDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";

            SaveFileDialog SaveFileAll = new SaveFileDialog();
            SaveFileAll.Filter = "Xml Files (*.xml)|*.xml";

            if (Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog != string.Empty)
            {
                if (System.IO.Directory.Exists(Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog))
                {
                    SaveFileAll.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog;
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDirectoryNotFoundText, Res.GetDlgShowErrorTile, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    SaveFileAll.InitialDirectory = pathToBackupDirectory;
                }
            }
            else
            {
                SaveFileAll.InitialDirectory = Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = pathToBackupDirectory;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }

            if (SaveFileAll.ShowDialog() == DialogResult.OK)
            {
                string path = Path.GetDirectoryName(SaveFileAll.FileName);
                if (path != Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog)
                {
                    Valrolor.DriveManager.Properties.Settings.Default.UpDownDialog = path;
                    Valrolor.DriveManager.Properties.Settings.Default.Save();
                }

                ConfigurationHandler.SaveConfiguration(this.bo).Save(SaveFileAll.FileName);
            }
        }

        /// <summary>
        /// Gets the Reload Configuration command
        /// </summary>
        public ICommand ReloadConfigurationCommand
        {
            get
            {
                if (this.reloadConfigurationCommand == null)
                {
                    reloadConfig = delegate() { return this.bo.ReloadConfiguration(); };
                    this.reloadConfigurationCommand = new DelegateCommand(this.ReloadConfigurationExecuted, this.ReloadConfigurationCanExecute);
                }
                return this.reloadConfigurationCommand;
            }
        }

        /// <summary>
        /// Minimal Software Version required to use reload configuration command
        /// </summary>
        SoftwareVersion ReloadConfigurationMinVersion = new SoftwareVersion(0, 3, 1);

        /// <summary>
        /// Checks if it's possible to execute the command to reload configuration on the drive
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool ReloadConfigurationCanExecute()
        {
            return (this.Axis.SWVersion >= ReloadConfigurationMinVersion);
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void ReloadConfigurationExecuted()
        {
            ushort val = (ushort)bo.ReadUpdated("statusWord");
            if (((val & 0x00FF) == 0x40) || ((val & 0x00FF) == 0x21) || ((val & 0x00FF) == 0x23) || ((val & 0x00FF) == 0x08))
            {
                // Execution schedule
                // Notify to other viewmodels the reload procedure
                // Show Waiting Dialog
                // Notify commit results after dialog close
                WaitDialogViewModel waitViewModel = new WaitDialogViewModel(DialogTypeEnum.ReloadParameters);
                waitViewModel.Method = reloadConfig;
                this.messageBroker.NotifyColleagues("ReloadingConfiguration");

                Log.Info(Res.GetLabelLogInfoReloadingConfiguration);

                waitViewModel.BeginAsync();
                this.dialogService.ShowDialog<WaitDialog>(this, waitViewModel);

                Log.Info(Res.GetLabelLogInfoConfigurationReloaded);
                if (waitViewModel.Result)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowParametersLoadedText, Res.GetDlgShowParametersStoredTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowUnexpectedSDOResponseText, Res.GetDlgShowUnexpectedSDOResponseTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                this.messageBroker.NotifyColleagues("ConfigurationReloaded");
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowInvalidDriveStatusText, Res.GetDlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Gets the Reset Device command
        /// </summary>
        public ICommand ResetDeviceCommand
        {
            get
            {
                if (this.resetDeviceCommand == null)
                {
                    resetDevice = delegate()
                    {
                        return this.bo.ResetDevice();
                    };

                    this.resetDeviceCommand = new DelegateCommand(this.ResetDeviceExecuted, this.ResetDeviceCanExecute);
                }
                return this.resetDeviceCommand;
            }
        }

        /// <summary>
        /// Minimal Software Version required to use reset device command
        /// </summary>
        SoftwareVersion ResetDeviceMinVersion = new SoftwareVersion(0, 3, 1);

        /// <summary>
        /// Checks if it's possible to execute the command to reset the device
        /// </summary>
        /// <returns>True if it's possible to execute the command</returns>
        bool ResetDeviceCanExecute()
        {
            return (this.Axis.SWVersion >= ResetDeviceMinVersion && this.connectionManager.IsConnected);
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void ResetDeviceExecuted()
        {
            if (Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowResetDeviceText, Res.GetDlgShowResetDeviceTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                ushort val = (ushort)bo.ReadUpdated("statusWord");
                if (((val & 0x00FF) == 0x40) || ((val & 0x00FF) == 0x21) || ((val & 0x00FF) == 0x23) || ((val & 0x00FF) == 0x08))
                {
                    // Execution schedule
                    // Notify to other viewmodels the reset procedure
                    // Show Waiting Dialog
                    // Notify commit results after dialog close
                    WaitDialogViewModel waitViewModel = new WaitDialogViewModel(DialogTypeEnum.ResetDrive);
                    waitViewModel.Method = resetDevice;
                    this.messageBroker.NotifyColleagues("ResettingDevice");

                    Log.Info(Res.GetLabelLogInfoResettingDevice);

                    waitViewModel.BeginAsync();
                    this.dialogService.ShowDialog<WaitDialog>(this, waitViewModel);

                    Log.Info(Res.GetLabelLogInfoDeviceResetted);

                    if (waitViewModel.Result)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeviceResettedText, Res.GetDlgShowDeviceResettedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorResettingDeviceText, Res.GetDlgShowErrorResettingDeviceTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                    }

                    if(this.connectionManager.Connection is Valrolor.IO.Ethernet.EthernetConnection)
                        this.messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    else
                        this.messageBroker.NotifyColleagues("ResetDone", this.axis);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidDriveStatusText, UIStrings.DlgShowInvalidDriveStatusTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }


        #region Enable/Disable Axis Command

        public ICommand EnableAxisCommand
        {
            get
            {
                if (enableAxisCommand == null)
                {
                    enableAxisCommand = new DelegateCommand(this.EnableAxisExecuted, this.EnableAxisCanExecute);
                }
                return this.enableAxisCommand;
            }
        }

        BitmapImage disabledImage;
        BitmapImage getDisabledImage()
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.UriSource = new Uri("/Images/StopConn.png", UriKind.Relative);
            img.EndInit();

            return img;
        }

        public override BitmapImage Image
        {
            get
            {
                if (this.IsInactive)
                {
                    if (this.disabledImage == null)
                        disabledImage = getDisabledImage();
                    return this.disabledImage;
                }
                else 
                    return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }


        bool EnableAxisCanExecute()
        {
            return this.Axis.IsDisabled && this.connectionManager.IsConnected;
        }

        void EnableAxisExecuted()
        {
            this.Axis.IsDisabled = false;
            this.messageBroker.NotifyColleagues("RefreshTreeView", false);
        }


        public ICommand DisableAxisCommand
        {
            get
            {
                if (disableAxisCommand == null)
                {
                    disableAxisCommand = new DelegateCommand(this.DisableAxisExecuted, this.DisableAxisCanExecute);
                }
                return this.disableAxisCommand;
            }
        }

        bool DisableAxisCanExecute()
        {
            return !this.Axis.IsDisabled && this.connectionManager.IsConnected;
        }

        void DisableAxisExecuted()
        {
            this.Axis.IsDisabled = true;
            this.messageBroker.NotifyColleagues("RefreshTreeView", false);
        }

        #endregion


        #region EEPRomManagment Command
        /// <summary>
        /// Gets the Show EEPRomManagment command
        /// </summary>
        public ICommand ShowsEEPRomManagment
        {
            get
            {
                if (this.showsEEPRomManagment == null)
                {
                    this.showsEEPRomManagment = new DelegateCommand(this.ShowsEEPRomManagmentExecuted);
                }
                return this.showsEEPRomManagment;
            }
        }

        /// <summary>
        /// Method executed when the command is invoked
        /// </summary>
        void ShowsEEPRomManagmentExecuted()
        {
            EEPRomManagmentViewModel eepromvm = new EEPRomManagmentViewModel(axis);
            dialogService.ShowDialog<Valrolor.DriveManager.View.EEPRomManagmentView>(this, eepromvm);
        }
        #endregion

        #region Commands
        /// <summary>
        /// SaveParams command private instance holder.
        /// </summary>
        DelegateCommand storeParamsCommand;
        /// <summary>
        /// Do nothing command private instance holder.
        /// </summary>
        DelegateCommand doNothingCommand;
        /// <summary>
        /// LoadParams command private instance holder.
        /// </summary>
        DelegateCommand loadParamsCommand;
        /// <summary>
        /// Save All command private instance holder.
        /// </summary>
        DelegateCommand saveAllCommand;
        /// <summary>
        /// ReloadConfiguration command private instance holder.
        /// </summary>
        DelegateCommand reloadConfigurationCommand;
        /// <summary>
        /// ResetDevice command private instance holder.
        /// </summary>
        DelegateCommand resetDeviceCommand;
        /// <summary>
        /// Enable Axis command private instance holder.
        /// </summary>
        DelegateCommand enableAxisCommand;
        /// <summary>
        /// Disable Axis command private instance holder.
        /// </summary>
        DelegateCommand disableAxisCommand;
        /// <summary>
        /// Show EEPRom managment command private instance holder.
        /// </summary>
        DelegateCommand showsEEPRomManagment;
        #endregion

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="axis">Associated axis</param>
        public InfoWindViewModel(DriveAxis axis) : base(axis)
        {
            this.axis = axis;
            this.ViewModelName = "Basic Info";

            this.axisName = axis.AxisName;

            this.AddProperty("DriveSize", "drvsizdsc");
            this.AddProperty("HwConfiguration", "manhdwver"); //DSP
            this.AddProperty("SwRelease", "mansfwver");
            this.AddProperty("VBus", "dCBusVoltage");
            this.AddProperty("PWMFrequency", "pwmfrq");
            this.AddProperty("WorkingMode", "locmod");
            this.AddProperty("OperatingMode", "modesOfOperation");
            this.AddProperty("MaxCurrentDrive", "driveCurrentPeak");
            this.AddProperty("RatedGridPower", "potenza_nominale");
            this.AddProperty("RatedGridVoltage", "tensione_nominale");
            if (this.IsWindGridVersion && axis.SWVersion.Revision >= 5)
                this.AddProperty("LCLInductance", "gridFilterInductance");
            else
                this.AddProperty("LCLInductance", "motorInductance");
            
            this.AddProperty("DeviceName", "mandevnam");
            if (bo.GetODEntry("axisName") != null)
                this.AddProperty("AxisName", "axisName");
        }
    }
}
