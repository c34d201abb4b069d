/*
 * Lets the user pick a drive connection interface, port and baud rate, and writes the choice back
 * to the shared connectionManager when OK runs. The constructor first reads the permissions file,
 * so that disabled interfaces are hidden from the interface list. It then seeds the selection from
 * connectionManager. Selection cascades: setting the interface rescans ports and picks the first
 * one, and setting the port reloads the baud rates and picks the first rate. Each step reruns
 * CheckStatus, which leaves either an error text or string.Empty in SelectionStatus, and only
 * string.Empty enables OKCommand.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.Resources;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{
    internal class ConnectionDialogViewModel : AbstractViewModel
    {
        /// <summary>
        /// Display provider for the InterfaceType enum, looked up in the application resources;
        /// AvailableConnection relabels and filters its entries once per instance.
        /// </summary>
        private EnumDisplayer InterfaceDisplayer;

        private InterfaceType selectedInterface;
        private string[] portList;
        private string selectedPort;
        private string[] baudList;
        private string selectedBaud;
        private bool isBaudAvailable;
        private DelegateCommand okCommand;
        /// <summary>
        /// Null until the first CheckStatus call, so OK stays disabled until then; afterwards it
        /// holds either an error label or string.Empty.
        /// </summary>
        private string selectionStatus;

        /// <summary>
        /// Permission flags filled from the permissions file; they stay false when the file is
        /// missing, which hides the matching interfaces.
        /// </summary>
        private bool etherCatAvailable;
        private bool remoteAvailable;
        private bool rS232PsuAvailable;

        public ConnectionDialogViewModel()
        {
            //Lettura file XML permessi utente: vedere quali interfacce sono abilitate
            AvailableConnection();

            // Going through the setter rescans ports for the stored interface. When any port is
            // found it selects the first, which also loads that port's baud rates. The lines below
            // then override the port and baud with the stored values when these exist.
            SelectedInterface = connectionManager.Type;

            // set default port and baud rate. Selezione elementi in lista
            if ((string.IsNullOrEmpty(connectionManager.Port)) && (PortList!=null) && (PortList.Length > 0))
                SelectedPort = PortList[0];
            else
                SelectedPort = connectionManager.Port;

            // Replaces the per-port list set by the SelectedPort setter with the list for the
            // interface alone, so BaudList ends up as the interface-wide list.
            BaudList = connectionManager.GetAvailableBaudRates(selectedInterface);
            isBaudAvailable = true;

            // A stored baud rate wins; the first rate is taken only when none is stored and a rate
            // exists. With no list the stored value is kept and the baud selector is marked
            // unavailable.
            if ((string.IsNullOrEmpty(connectionManager.BaudRate)) && (BaudList != null) && (BaudList.Length > 0))
                SelectedBaud = BaudList[0];
            else
            {
                SelectedBaud = connectionManager.BaudRate;
                if (BaudList == null)
                    isBaudAvailable = false;
            }
            // isBaudAvailable was written through the field and has no setter, so its change is
            // raised by hand.
            OnPropertyChanged("IsBaudAvailable");

            CheckStatus();
        }

        #region Binded Properties

        public InterfaceType SelectedInterface
        {
            get { return selectedInterface; }
            set
            {
                selectedInterface = value;
                // ScanPorts may return null, which CheckStatus reports as no device detected. An
                // empty array keeps the previous port, which then fails the Contains check and is
                // reported as an invalid port. Example: an interface scanning COM3 and COM4
                // selects COM3, loads its rates and clears the status.
                PortList = connectionManager.ScanPorts(selectedInterface);               
                if (PortList != null && PortList.Count() > 0)
                    SelectedPort = PortList[0];
                CheckStatus();
                OnPropertyChanged("SelectedInterface");
            }
        }

        public string[] PortList
        {
            get { return portList; }
            set
            {
                portList = value;
                OnPropertyChanged("PortList");
            }
        }

        public string SelectedPort
        {
            get { return selectedPort; }
            set
            {
                selectedPort = value;
                CheckStatus();

                // Baud rates depend on both interface and port. A null result marks the baud
                // selector unavailable and clears SelectedBaud, and a non-empty result selects its
                // first rate.
                string[] rates = connectionManager.GetAvailableBaudRates(selectedInterface, selectedPort);
                BaudList = rates;
                isBaudAvailable = true;
                if (BaudList == null)
                    isBaudAvailable = false;
                OnPropertyChanged("IsBaudAvailable");

                if (BaudList != null && BaudList.Count() > 0)
                    SelectedBaud = BaudList[0];
                else
                    SelectedBaud = null;
                OnPropertyChanged("SelectedPort");
            }
        }

        public string[] BaudList
        {
            get { return baudList; }
            set
            {
                baudList = value;
                OnPropertyChanged("BaudList");
            }
        }

        public string SelectedBaud
        {
            get { return selectedBaud; }
            set
            {
                selectedBaud = value;
                OnPropertyChanged("SelectedBaud");
            }
        }

        public bool IsBaudAvailable
        {
            get { return isBaudAvailable; }
        }

        /// <summary>
        /// Created on first access and reused afterwards, with OKCanExecute as its enable check.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                return okCommand;
            }
        }

        private bool OKCanExecute()
        {
            // True only when the last CheckStatus found the interface, the port list and the port
            // all valid.
            return (selectionStatus == string.Empty);
        }

        private void OKExecuted()
        {
            connectionManager.Type = this.SelectedInterface;
            connectionManager.Port = this.SelectedPort;
            connectionManager.BaudRate = this.SelectedBaud;

            // Runs only after all three values are stored on connectionManager, and passes the
            // port list from the last scan.
            connectionManager.DetectInterface(PortList);
        }

        public string SelectionStatus
        {
            get { return selectionStatus; }
        }

        /// <summary>
        /// The checks run in order and the first failure wins: no interface, then no port list,
        /// then a selected port absent from the list. A null selectedPort also fails the Contains
        /// check.
        /// </summary>
        private void CheckStatus()
        {
            try
            {
                if (selectedInterface == InterfaceType.None)
                    selectionStatus = UIStrings.labelInvalidInterface;
                else if (portList == null)
                    selectionStatus = UIStrings.labelNoUsbDeviceDetected;
                else if (!portList.Contains(selectedPort))
                    selectionStatus = UIStrings.labelInvalidPort;
                else
                    selectionStatus = string.Empty;
            }
            catch (FileNotFoundException)
            {
                // A FileNotFoundException raised while checking is shown as a device-not-installed
                // message instead of propagating.
                selectionStatus = UIStrings.labelDeviceNotInstalled;
            }
            OnPropertyChanged("SelectionStatus");
        }

        #endregion

        /// <summary>
        /// Reads Version/Permissions.xml beside the executing assembly and sets the three
        /// availability flags from the Available attribute of each EtherCat, Remote and RS232Psu
        /// element. When several elements match, the last one decides. Convert.ToBoolean accepts
        /// only true or false text, ignoring case, so any other value throws out of the
        /// constructor.
        /// </summary>
        private void AvailableConnection()
        {
            //Lettura file XML delle connessioni
            string fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                        + Path.DirectorySeparatorChar
                        + "Version" + Path.DirectorySeparatorChar
                        + "Permissions.xml";
            if (File.Exists(fileName))
            {
                XmlDocument xdocument = new XmlDocument();
                xdocument.Load(fileName);

                // EtherCat Interface
                XmlNodeList etherCatNodes = xdocument.SelectNodes("//Permissions/" + "EtherCat");

                foreach (XmlNode node in etherCatNodes)
                {
                    if (Convert.ToBoolean(((XmlElement)node).GetAttribute("Available")))
                        EtherCatAvailable = true;
                    else
                        EtherCatAvailable = false;
                }

                // Remote Interface
                XmlDocument xdocument1 = new XmlDocument();
                xdocument1.Load(fileName);

                XmlNodeList remoteNodes = xdocument.SelectNodes("//Permissions/" + "Remote");

                foreach (XmlNode node in remoteNodes)
                {
                    if (Convert.ToBoolean(((XmlElement)node).GetAttribute("Available")))
                        RemoteAvailable = true;
                    else
                        RemoteAvailable = false;
                }

                // RS232V2 Psu Interface
                XmlDocument xdocument2 = new XmlDocument();
                xdocument1.Load(fileName);
                
                XmlNodeList rs232PsuNodes = xdocument.SelectNodes("//Permissions/" + "RS232Psu");

                foreach (XmlNode node in rs232PsuNodes)
                {
                    if (Convert.ToBoolean(((XmlElement)node).GetAttribute("Available")))
                        RS232PsuAvailable = true;
                    else
                        RS232PsuAvailable = false;
                }
            }

            // Relabels each InterfaceType entry and hides the interfaces the flags do not enable.
            // Values not in the switch keep their display text, and the RS232_FTDI_Interface entry
            // is always hidden.
            if (InterfaceDisplayer == null)
            {
                // find the display provider for InterfaceType enum
                InterfaceDisplayer = (EnumDisplayer)Application.Current.FindResource("InterfaceDisplayer");
                // override display provider to give custom name
                foreach (EnumDisplayEntry entry in InterfaceDisplayer.OverriddenDisplayEntries)
                {
                    switch (entry.EnumValue)
                    {
                        case "None":
                            entry.DisplayString = UIStrings.enumInterfaceTypesNone;
                            break;
                        case "RS232_Interface":
                            entry.DisplayString = UIStrings.enumInterfaceTypesRS232;
                            break;
                        case "RS232V2_Interface":
                            entry.DisplayString = "Interfaccia RS232 PSU";
                            break;
                        case "Ftdi_Interface":
                            entry.DisplayString = "USB";
                            break;
                        case "IXXAT_Interface":
                            entry.DisplayString = UIStrings.enumInterfaceTypesCAN;
                            break;
                        case "Remote_Interface":
                            entry.DisplayString = UIStrings.enumInterfaceTypesRemote;
                            break;
                        case "EtherCAT_Interface":
                            entry.DisplayString = UIStrings.enumInterfaceTypesEtherCat;
                            break;
                        case "Ethernet_Interface":
                            entry.DisplayString = UIStrings.enumInterfaceTypesEthernet;
                            break;
                    }

                    // Se Interfaccia non abilitata removerla dalla lista
                    if (entry.EnumValue == "Remote_Interface")
                    {
                        if (RemoteAvailable)
                            entry.ExcludeFromDisplay = false;
                        else
                            entry.ExcludeFromDisplay = true;
                    }
                    if (entry.EnumValue == "EtherCAT_Interface")
                    {
                        if (EtherCatAvailable)
                            entry.ExcludeFromDisplay = false;
                        else
                            entry.ExcludeFromDisplay = true;
                    }
                    if (entry.EnumValue == "RS232V2_Interface")
                    {
                        if (RS232PsuAvailable)
                            entry.ExcludeFromDisplay = false;
                        else
                            entry.ExcludeFromDisplay = true;
                    }
                    // Escludo la vecchia interfaccia FTDI
                    if (entry.EnumValue == "RS232_FTDI_Interface")
                    {
                        entry.ExcludeFromDisplay = true;
                    }
                }
            }
        }

        /// <summary>
        /// Plain properties without change notification; AvailableConnection writes them and reads
        /// them while filtering the interface list.
        /// </summary>
        public bool EtherCatAvailable
        {
            get { return etherCatAvailable; }
            set { etherCatAvailable = value; }
        }

        public bool RemoteAvailable
        {
            get { return remoteAvailable; }
            set { remoteAvailable = value; }
        }

        public bool RS232PsuAvailable
        {
            get { return rS232PsuAvailable; }
            set { rS232PsuAvailable = value; }
        }
    }
}
