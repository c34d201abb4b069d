/*
 * Represents one controller on the fieldbus, identified by its node ID, with its list of axes and
 * an SDO handler. The constructor chooses the kind of handler once, from the shared connection
 * manager's interface type, and attaches the manager's current connection to it, so the manager
 * must already hold the connection when a node is created. Callers set the name, firmware string,
 * axis list and double-axis flag afterwards, and only replacing the axis list raises a change
 * notification.
 */
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using System.Collections.Generic;
using System.ComponentModel;

namespace BootLoaderEtherCAT.Model
{
    /// <summary>
    /// Classe che rappresenta una centralina sulla rete EtherCAT. Al proprio interno contiene la lista degli assi associati, 
    /// ed è identificata dal proprio NodeID.
    /// </summary>
    public class CommunicationNode : INotifyPropertyChanged
    {
        private SDOhandler sdoHandler;
        private string nodeName;
        private string fw;
        private byte nodeID;
        private List<AxisNode> axisList;
        private bool isDoubleAxis;

        /// <summary>
        /// Read-only, because the handler is fixed by the constructor, so a later change of
        /// interface type in the connection manager leaves existing nodes as they are.
        /// </summary>
        public SDOhandler Handler
        {
            get
            {
                return sdoHandler;
            }
        }

        public string NodeName
        {
            get
            {
                return nodeName;
            }
            set
            {
                nodeName = value;
            }
        }

        public string Fw
        {
            get
            {
                return fw;
            }
            set
            {
                fw = value;
            }
        }

        public byte NodeID
        {
            get
            {
                return nodeID;
            }
            set
            {
                nodeID = value;
            }
        }

        public List<AxisNode> AxisList
        {
            get
            {
                return axisList;
            }
            set
            {
                axisList = value;
                // This is the only setter here that notifies bindings, and only when the whole
                // list is replaced; adding to or removing from the existing list raises nothing.
                OnPropertyChanged("AxisList");
            }
        }

        public bool IsDoubleAxis
        {
            get
            {
                return isDoubleAxis;
            }
            set
            {
                isDoubleAxis = value;
            }
        }

        public CommunicationNode(byte NodeID)
        {
            ConnectionManager connectionManager = ConnectionManager.getInstance();

            this.NodeID = NodeID;

            // Gateway interfaces get an EcatSDOGateway built from the node ID widened to int, and
            // every other interface type gets a plain SDOhandler.
            if (connectionManager.Type == InterfaceType.EtherCAT_Interface)
            {
                sdoHandler = new EcatSDOGateway((int)this.NodeID);
            }
            else
                sdoHandler = new SDOhandler(this.NodeID);

            // Runs after either branch, so both kinds of handler share the manager's current
            // connection.
            sdoHandler.Connection = connectionManager.Connection;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
