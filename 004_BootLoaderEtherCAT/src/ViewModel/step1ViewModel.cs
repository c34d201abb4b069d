/*
 * Acts as the wizard's first step: when the user moves on, it scans RS232 ports and baud rates
 * through the shared connection manager, picks defaults, and copies the lists and selections into
 * the main view model. Its own port and baud setters save each choice to the application settings,
 * and choosing a port reloads the baud list for that port. A helper can also unpack every .zhm
 * archive from a folder under the user's TEMP directory.
 */
using BootLoaderEtherCAT.Properties;
using BootLoaderEtherCAT.Resources;
using Ionic.Zip;
using Valrolor.IO;
using System;
using System.IO;
using System.Linq;

namespace BootLoaderEtherCAT.ViewModel
{
    internal class step1ViewModel : WizardViewModelBase
    {
        #region Public Variables
        public ConnectionManager connectionManager;

        /// <summary>
        /// Main wizard view model; TryGoNext writes the scanned lists and selections into it.
        /// </summary>
        public BootLoaderEcatViewModel bootLoaderViewModel;

        #endregion

        #region Private Variables

        private string[] portList;

        private string selectedPort;

        private string _selectedBaud;

        private string[] baudList;

        #endregion

        #region Constructor

        public step1ViewModel(BootLoaderEcatViewModel bootLoaderViewModel)
        {
            this.bootLoaderViewModel = bootLoaderViewModel;
            connectionManager = bootLoaderViewModel.connectionManager;
        }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the port list displayed in the Welcome page.
        /// </summary>
        /// <value>The port list.</value>
        public string[] PortList
        {
            get
            {
                return portList;
            }
            set
            {
                portList = value;
                OnPropertyChanged("PortList");
            }
        }

        /// <summary>
        /// Gets or sets the selected port displayed in the Welcome page.
        /// </summary>
        /// <value>The selected port.</value>
        public string SelectedPort
        {
            get
            {
                return selectedPort;
            }
            // Unlike the main view model, there is no null or equality check: every assignment
            // saves settings and fetches the rates for that port, replacing BaudList and selecting
            // its first entry when it has one.
            set
            {
                selectedPort = value;

                Settings.Default.PortName = selectedPort;

                //put selected port in settings file
                OnPropertyChanged("SelectedPort");

                //calculate available baud rates for selected port
                BaudList = connectionManager.GetAvailableBaudRates(InterfaceType.EtherCAT_Interface, selectedPort);
                if(BaudList.Count() > 0)
                    SelectedBaud = BaudList[0];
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
                _selectedBaud = value;
                //save default value
                Settings.Default.BaudRate = _selectedBaud;

                //put baud rate in settings file
                OnPropertyChanged("SelectedBaud");
            }
        }

        public string[] BaudList
        {
            get
            {
                return baudList;
            }
            set
            {
                baudList = value;
                OnPropertyChanged("BaudList");
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns false if any step throws, for example when the folder does not exist, and true
        /// otherwise, including when there are no archives.
        /// </summary>
        private bool UnZipAllZhmFiles()
        {
            ZipFile zip;
            string[] pathParts;

            //if the complete unzipped directory is available already do not extract the zip
            //at the same time unzip perfoms overwrite by default
            string zipFileName = string.Empty;
            // TEMP is read from the user's environment scope, not from the current process.
            string Temp = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\Version" + @"\";

            try
            {
                foreach (var file in Directory.GetFiles(Temp, "*.zhm"))
                {
                    zip = ZipFile.Read(file);
                    try
                    {

                    pathParts = file.Split('\\');								   //split file path

                    // Takes the last path segment and drops its final four characters, the .zhm
                    // extension, so ...\Version\pack.zhm is extracted into ...\Version\pack\,
                    // overwriting files already there.
                    zipFileName = pathParts[pathParts.Count() - 1].Substring(0, pathParts[pathParts.Count() - 1].Length - 4);
                    zip.ExtractAll(Temp + zipFileName + @"\", ExtractExistingFileAction.OverwriteSilently);
                    }
                    finally
                    {
                    zip.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }
        #endregion
        /// <summary>
        /// Uses the port the connection manager already holds when there is one, otherwise the
        /// first scanned port. The SelectedPort setter fetches port-specific rates, but the
        /// following line replaces them with the list fetched without a port. SelectedPort is
        /// copied to the main view model last; if it differs from the port held there, that setter
        /// reloads the baud list for the port and resets the baud to the first entry.
        /// </summary>
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            PortList = connectionManager.ScanPorts(Valrolor.IO.InterfaceType.EtherCAT_Interface);
            if (string.IsNullOrEmpty(connectionManager.Port) && PortList != null)
                SelectedPort = PortList[0];
            else
                SelectedPort = connectionManager.Port;

            BaudList = connectionManager.GetAvailableBaudRates(Valrolor.IO.InterfaceType.EtherCAT_Interface);
            if (string.IsNullOrEmpty(connectionManager.BaudRate) && BaudList != null)
                SelectedBaud = BaudList[0];
            else
                SelectedBaud = connectionManager.BaudRate;
            
            // A null scan result ends the step with ERROR and leaves the main view model
            // untouched.
            if (PortList != null)
            {
                bootLoaderViewModel.BaudList = BaudList;
                bootLoaderViewModel.PortList = PortList;
                bootLoaderViewModel.SelectedBaud = SelectedBaud;
                bootLoaderViewModel.SelectedPort = SelectedPort;

                return TryGoNextEnum.OK;

            }
            else
            {
                return TryGoNextEnum.ERROR;
            }
        }
        /// <summary>
        /// Always valid, so Next is enabled on this step unless a page's answer is pending.
        /// </summary>
        internal override bool IsValid()
        {
            return true;
        }
    }
}
