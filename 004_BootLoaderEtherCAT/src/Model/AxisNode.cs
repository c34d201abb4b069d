/*
 * Holds one axis of a controller: its name, firmware version, SDO handler, object dictionary,
 * object list, owning node and the configuration handler built from a chosen XML file. The view
 * binds to OpenCommand, which opens a file dialog in the last chosen location. A non-empty choice
 * becomes SelectedPath, the XML is searched for a FirmwareVersion ID attribute, and a new
 * ConfigurationHandler is built from this axis and the path. Every property setter raises a change
 * notification under its own name, so bound views refresh whenever a value is replaced.
 */
using BootLoaderEtherCAT.ViewModel;
using Microsoft.Win32;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using Valrolor.Parser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;

namespace BootLoaderEtherCAT.Model
{
    /// <summary>
    /// Classe che identifica un asse sulla EtherCAT. Ogni nodo può contenere almeno un asse al proprio interno.
    /// Nella classe sono contenute tutte le informazioni specifiche dell'asse necessarie per l'aggiornamento della configurazione.
    /// </summary>
    public class AxisNode : INotifyPropertyChanged
    {
        private string name;
        private string _selectedPath;
        private SoftwareVersion fw;
        private SDOhandler sdoHandler;
        private LinkedList<BasicObject> boList;
        /// <summary>
        /// Starts as an empty dictionary rather than null, while the object list, SDO handler, node
        /// and configuration handler stay null until they are set.
        /// </summary>
        private ObjectDictionary oDAxis = new ObjectDictionary();
        private CommunicationNode node;
        private ConfigurationHandler cHAxis;
        private bool singleLoadParameterEnabled = true;
        private string _defaultPath;

        private DelegateCommand openCommand;
        

        public AxisNode()
        {
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string SelectedPath
        {
            get
            {
                return _selectedPath;
            }
            set
            {
                _selectedPath = value;
                // Also stores the value as the starting location for the next file dialog, so the
                // dialog reopens where the user last picked a file.
                _defaultPath = _selectedPath;
                OnPropertyChanged("SelectedPath");
            }
        }

        public bool SingleLoadParameterEnabled
        {
            get
            {
                return singleLoadParameterEnabled;
            }
            set
            {
                singleLoadParameterEnabled = value;
                OnPropertyChanged("SingleLoadParameterEnabled");
            }
        }

        public SoftwareVersion Fw
        {
            get
            {
                return fw;
            }
            set
            {
                fw = value;
                OnPropertyChanged("Fw");
            }
        }

        public SDOhandler SdoHandler
        {
            get
            {
                return sdoHandler;
            }
            set
            {
                sdoHandler = value;
                OnPropertyChanged("SdoHandler");
            }
        }

        public ObjectDictionary ODAxis
        {
            get
            {
                return oDAxis;
            }
            set
            {
                oDAxis = value;
                OnPropertyChanged("ODAxis");
            }
        }

        public LinkedList<BasicObject> BOList
        {
            get
            {
                return boList;
            }
            set
            {
                boList = value;
                OnPropertyChanged("BOList");
            }
        }

        public CommunicationNode Node
        {
            get
            {
                return node;
            }
            set
            {
                node = value;
                OnPropertyChanged("Node");
            }
        }

        public ConfigurationHandler CHAxis
        {
            get
            {
                return cHAxis;
            }
            set
            {
                cHAxis = value;
                OnPropertyChanged("CHAxis");
            }
        }

        public ICommand OpenCommand
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command
                // instance, and that command can always execute.
                if (openCommand == null)
                    openCommand = new DelegateCommand(new Action(ExecuteOpenFileDialog), new Func<bool>(CanExecuteOpenFileDialog));

                return openCommand;
            }
        }

        private bool CanExecuteOpenFileDialog()
        {
            return true;
        }

        private void ExecuteOpenFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                InitialDirectory = _defaultPath,
                Filter = "Xml Files (*.xml)|*.xml",
            };

            // The dialog's return value is ignored. If the user cancels, FileName stays empty,
            // which clears SelectedPath and the stored start location and skips the load below.
            openFileDialog.ShowDialog();
            SelectedPath = openFileDialog.FileName;

            if(SelectedPath != string.Empty)
            {
                XmlDocument doc = new XmlDocument();
                // Throws if the file can't be read or isn't well-formed XML, before any
                // configuration handler is replaced.
                doc.Load(SelectedPath);

                SoftwareVersion FwVer = new SoftwareVersion();

                // Only the first FirmwareVersion element is examined, and only its first
                // attribute, which must be named exactly ID; otherwise FwVer keeps its
                // default-constructed value.
                if (doc.GetElementsByTagName("FirmwareVersion").Count != 0)
                {
                    XmlNode FwVersion_node = doc.GetElementsByTagName("FirmwareVersion")[0];

                    if (FwVersion_node.Attributes.Count != 0)
                    {
                        XmlAttribute FW = FwVersion_node.Attributes[0];

                        if (FW.Name.Equals("ID"))
                            FwVer = new SoftwareVersion(FW.Value);
                    }
                }

                // Replaces any earlier configuration handler and notifies bindings through the
                // CHAxis setter, passing this axis together with the chosen path.
                CHAxis = new ConfigurationHandler(this, SelectedPath);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
