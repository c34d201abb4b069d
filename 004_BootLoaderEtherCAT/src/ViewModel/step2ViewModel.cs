/*
 * Backs a wizard step where the user picks an EtherCAT port and baud rate and chooses how drive
 * parameters are handled: entered manually, saved to a folder, or loaded from a file. Choosing a
 * port stores it in the application settings, asks the connection manager for that port's baud
 * rates and selects the first one. The three mode flags are kept mutually exclusive, and a mode's
 * file name is cleared when it no longer applies. IsValid writes the port settings into the
 * connection manager and probes it. TryGoNext then connects with whatever the manager holds and
 * checks that the chosen parameter option is complete.
 */
using BootLoaderEtherCAT;
using BootLoaderEtherCAT.Resources;
using Valrolor.IO;
using Valrolor.IO.EtherCAT;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace BootLoaderEtherCAT.ViewModel
{
    class step2ViewModel : WizardViewModelBase
    {
        #region Member Vars
        /// <summary>
        /// Taken from the step1ViewModel passed to the constructor, together with connectionManager
        /// below.
        /// </summary>
        public BootLoaderEcatViewModel bootLoaderViewModel;
        public ConnectionManager connectionManager;
        private step1ViewModel vm1; 
        private string[] portList;
        private bool bootloadingInProgress;
        private string selectedPort;
        private string errorMessage;
        private string _selectedBaud;
        private string[] baudList;
        /// <summary>
        /// Master switch for the three modes below; switching it off clears all of them and both
        /// file names.
        /// </summary>
        private bool parametersManagement;
        private bool manualConfigurationMode;
        private bool saveConfigurationMode;
        private bool loadConfigurationMode;
        private DelegateCommand loadConfigurationFileNameCommand;
        private DelegateCommand saveConfigurationFileNameCommand;
        /// <summary>
        /// Empty means no file chosen; TryGoNext compares against string.Empty to report a missing
        /// selection.
        /// </summary>
        private string loadConfigurationFileName = string.Empty;
        private string saveConfigurationFileName = string.Empty;
        #endregion Member Vars

        #region Properties

        public step2ViewModel(step1ViewModel vm1)
        {
            this.connectionManager  = vm1.connectionManager;
            this.bootLoaderViewModel = vm1.bootLoaderViewModel;
            this.vm1 = vm1;
        }

        #region Temporary properties
        /// <summary>
        /// Write-only aliases that go through the full setters, so assigning them also raises
        /// notifications and, for the port, refreshes the baud rates.
        /// </summary>
        public string[] TmpPortList
        {
            set { PortList = value; }
        }
        public string[] TmpBaudList
        {
            set { BaudList = value; }
        }
        public string TmpSelectedPort
        {
            set { SelectedPort = value; }
        }
        public string TmpSelectedBaud
        {
            set { SelectedBaud = value; }
        }
        #endregion Temporary properties

        public string[] PortList
        {
            get { return portList; }
            set
            {
                // Arrays are compared by reference, so a new array with the same content still
                // replaces the list and notifies; null is ignored.
                if ( ( value != null ) &&
                     ( value != portList ) )
                {
                    portList = value;
                    OnPropertyChanged( "PortList" );
                }
            }
        }

        public bool BootloadingInProgress
        {
            get
            {
                return bootloadingInProgress;
            }
            set
            {
                bootloadingInProgress = value;
                OnPropertyChanged( "BootloadingInProgress" );
            }
        }

        public string SelectedPort
        {
            get { return selectedPort; }
            set
            {
                // String != compares content, so selecting the same port again does nothing and
                // keeps the current baud instead of resetting it to the first entry.
                if ( value != null &&
                     value != selectedPort )
                {
                    selectedPort = value;
                    // Only assigns the setting; it is not saved from this class.
                    BootLoaderEtherCAT.Properties.Settings.Default.PortName = selectedPort;
                    OnPropertyChanged( "SelectedPort" );
                    BaudList = connectionManager.GetAvailableBaudRates(
                    InterfaceType.EtherCAT_Interface, selectedPort);

                    // If the new port reports no baud rates, SelectedBaud keeps its previous
                    // value.
                    if ( BaudList.Length > 0 )
                        SelectedBaud = BaudList[ 0 ];
                }
            }
        }

        public string ErrorMessage
        {
            set
            {
                errorMessage = value;
                OnPropertyChanged( "ErrorMessage" );
            }
            get
            {
                return errorMessage;
            }
        }

        public string SelectedBaud
        {
            get
            {
                return _selectedBaud;
            }
            set
            {
                // Null and unchanged values are ignored, so no notification or settings write
                // happens for them.
                if ( value != null &&
                     value != _selectedBaud )
                {
                    _selectedBaud = value;
                    BootLoaderEtherCAT.Properties.Settings.Default.BaudRate = _selectedBaud;
                    OnPropertyChanged( "SelectedBaud" );
                }
            }
        }

        public string[] BaudList
        {
            get { return baudList; }
            set
            {
                if ( ( value != null ) &&
                     ( value != baudList ) )
                {
                    baudList = value;
                    OnPropertyChanged( "BaudList" );
                }
            }
        }

        public string LoadConfigurationFileName
        {
            set
            {
                loadConfigurationFileName = value;
                OnPropertyChanged("LoadConfigurationFileName");
            }
            get
            {
                return loadConfigurationFileName;
            }
        }

        public bool ParametersManagement
        {
            get { return parametersManagement; }
            set
            {
                parametersManagement = value;
                // Only the off transition cascades; switching on leaves every mode off until the
                // user picks one.
                if (!parametersManagement)
                {
                    // Each assignment runs that mode's setter with false, which skips the setter's
                    // exclusivity branch, so the chain ends here.
                    SaveConfigurationMode = LoadConfigurationMode = ManualConfigurationMode = parametersManagement;
                    SaveConfigurationFileName = LoadConfigurationFileName = string.Empty;
                }
                OnPropertyChanged("ParametersManagement");
            }
        }

        public bool ManualConfigurationMode
        {
            get { return manualConfigurationMode; }
            set
            {
                manualConfigurationMode = value;
                // Turning manual mode off changes nothing else, so all three modes can end up off
                // together.
                if (manualConfigurationMode)
                {
                    // Setting Save and Load to false does not re-enter their own if branches, so
                    // the setters never recurse back into this one.
                    SaveConfigurationMode = LoadConfigurationMode = !manualConfigurationMode;
                    LoadConfigurationFileName = string.Empty;
                    SaveConfigurationFileName = string.Empty;
                }
                OnPropertyChanged("ManualConfigurationMode");
            }
        }

        public bool SaveConfigurationMode
        {
            get { return saveConfigurationMode; }
            set
            {
                saveConfigurationMode = value;
                // The save path is kept, but a load file name chosen earlier is cleared because
                // load mode is now off.
                if ( saveConfigurationMode )
                {
                    ManualConfigurationMode = LoadConfigurationMode = !saveConfigurationMode;
                    LoadConfigurationFileName = string.Empty;
                }
                OnPropertyChanged("SaveConfigurationMode");
            }
        }

        public string SaveConfigurationFileName
        {
            set
            {
                saveConfigurationFileName = value;
                OnPropertyChanged("SaveConfigurationFileName");
            }
            get
            {
                return saveConfigurationFileName;
            }
        }

        public bool LoadConfigurationMode
        {
            get { return loadConfigurationMode; }
            set
            {
                loadConfigurationMode = value;
                if (loadConfigurationMode)
                {
                    // Mirror of SaveConfigurationMode: the save folder is cleared and the load
                    // file name is kept.
                    ManualConfigurationMode = SaveConfigurationMode = !loadConfigurationMode;
                    SaveConfigurationFileName = string.Empty;
                }
                OnPropertyChanged("LoadConfigurationMode");
            }
        }
        public ICommand LoadConfigurationFileNameCommand
        {
            get
            {
                // Created on first access, so every later read returns the same command instance.
                if (loadConfigurationFileNameCommand== null)
                {
                    loadConfigurationFileNameCommand = new DelegateCommand( new Action( LoadConfigurationFileNameCommandExecuted ), new Func< bool >( LoadConfigurationFileNameCommandCanExecute ) );
                }

                return loadConfigurationFileNameCommand;
            }
        }

        private bool LoadConfigurationFileNameCommandCanExecute()
        {
            // Browsing is only enabled while load mode is on.
            return LoadConfigurationMode;
        }

        private void LoadConfigurationFileNameCommandExecuted()
        {
            using ( OpenFileDialog openFileDialog = new OpenFileDialog() )
            {
                // Filter text is the display label, a pipe, then the pattern, so only .zcm files
                // are listed.
                openFileDialog.Filter = "Valrolor Drive Configuration File (*.zcm)" +
                @"|*.zcm";

                var  result = openFileDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // A chosen name that no longer exists is treated like no selection and turns
                    // load mode off.
                    if ( File.Exists( openFileDialog.FileName ) )
                    {
                        LoadConfigurationFileName = openFileDialog.FileName;
                    }
                    else
                    {
                        LoadConfigurationFileName = string.Empty;
                        LoadConfigurationMode = false;
                    }
                }
                else
                {
                    // Cancelling the dialog turns load mode off entirely, so the user must switch
                    // it on again to retry.
                    LoadConfigurationMode = false;
                }
            }
        }

        public ICommand SaveConfigurationFileNameCommand
        {
            get
            {
                if (saveConfigurationFileNameCommand == null)
                {
                    saveConfigurationFileNameCommand = new DelegateCommand(new Action(SaveConfigurationFileNameCommandExecuted), new Func<bool>(SaveConfigurationFileNameCommandCanExecute));
                }

                return saveConfigurationFileNameCommand;
            }
        }

        private bool SaveConfigurationFileNameCommandCanExecute()
        {
            return SaveConfigurationMode;
        }

        private void SaveConfigurationFileNameCommandExecuted()
        {
            // A folder, not a file, is picked, so SaveConfigurationFileName ends up holding a
            // directory path.
            using ( FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog() )
            {
                folderBrowserDialog.ShowNewFolderButton = true;
                var result = folderBrowserDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    this.SaveConfigurationFileName = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    // Cancelling turns save mode off, just as cancelling the load dialog does.
                    SaveConfigurationMode = false;
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Returns false while bootloading is running, or when either selection is empty, or when
        /// the interface cannot be opened; the last two also set ErrorMessage. A successful check
        /// leaves the manager configured but not connected.
        /// </summary>
        internal override bool IsValid()
        {
            if (BootloadingInProgress)
                return false;

            // Example: a port is chosen but its baud list was empty, so SelectedBaud is still
            // null; the else branch asks the user to select an interface.
            if (!string.IsNullOrEmpty(selectedPort) &&
                !string.IsNullOrEmpty(SelectedBaud))
            {
                // An open connection is closed before Type, Port and BaudRate are rewritten, so
                // the probe below runs on a disconnected manager with the new values.
                if (connectionManager.IsConnected)
                {
                    connectionManager.Disconnect();
                }
                
                connectionManager.Type      = InterfaceType.EtherCAT_Interface;
                connectionManager.Port      = SelectedPort;
                connectionManager.BaudRate  = SelectedBaud;
                // DetectInterface runs before CanConnect is read, and CanConnect is what decides
                // the result.
                connectionManager.DetectInterface();

                if (connectionManager.CanConnect)
                    return true;
                else
                {
                    ErrorMessage = BootLoaderEtherCAT.Resources.UIStrings.labelInfoImpossibleOpenECatInterface;
                    return false;
                }
            }
            else
            {
                ErrorMessage = BootLoaderEtherCAT.Resources.UIStrings.labelInfoSelectECatInterface;
                return false;
            }
        }

        /// <summary>
        /// Connects first, then validates the parameter options. Each failure shows a modal error
        /// box over the main window and returns ERROR; on an option error the connection that was
        /// just opened is left connected.
        /// </summary>
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            connectionManager.Connect();

            if (connectionManager.IsConnected == true)
            {
                var connection = connectionManager.Connection as EtherCATConnection;
                // IsAlive is called on the connection as an EtherCATConnection before the option
                // checks run.
                connection.IsAlive();

                // Example: ParametersManagement is true and all three modes are false, so the user
                // enabled management without picking an option; this is an error. When management
                // is off, the modes were already cleared and this check passes.
                if(ParametersManagement && !SaveConfigurationMode && !LoadConfigurationMode && !ManualConfigurationMode)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, BootLoaderEtherCAT.Resources.UIStrings.dlgShowNoOptionSelected, BootLoaderEtherCAT.Resources.UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return TryGoNextEnum.ERROR;
                }

                // Load mode needs a file; LoadConfigurationFileNameCommandExecuted only sets one
                // when the dialog returns OK and the file exists.
                if (LoadConfigurationMode && LoadConfigurationFileName == string.Empty)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, BootLoaderEtherCAT.Resources.UIStrings.dlgShowNoFileToLoadSelected, BootLoaderEtherCAT.Resources.UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return TryGoNextEnum.ERROR;
                }

                // Save mode needs a destination folder chosen through
                // SaveConfigurationFileNameCommand.
                if (SaveConfigurationMode && SaveConfigurationFileName == string.Empty)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, BootLoaderEtherCAT.Resources.UIStrings.dlgShowNoDestinationPathToSaveFileSelected, BootLoaderEtherCAT.Resources.UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return TryGoNextEnum.ERROR;
                }

                return TryGoNextEnum.OK;
            }
            else
            {
                // Reached when Connect did not leave the manager connected, whatever IsValid
                // reported earlier.
                Xceed.Wpf.Toolkit.MessageBox.Show( System.Windows.Application.Current.MainWindow, BootLoaderEtherCAT.Resources.UIStrings.dlgShowConnectionErrorText, BootLoaderEtherCAT.Resources.UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand );
                return TryGoNextEnum.ERROR;
            }
        }
    }
}
