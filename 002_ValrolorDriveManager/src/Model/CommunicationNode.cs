/*
 * Models one bus node as an observable list of DriveAxis items, so adding or removing axes raises
 * collection-change notifications, and holds the SDO handler the PC uses to reach that node. The
 * handler class follows the interface type of the ConnectionManager instance: EtherCAT gives an
 * EcatSDOGateway, Ethernet gives an EoESDOGateway built with the IP address when one is set, and
 * any other type gives a plain SDOhandler. Each handler built here gets the manager's Connection
 * attached after it is created.
 */
using System;
using System.Collections.ObjectModel;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using Valrolor.IO.Ethernet;
using System.Linq;

namespace Valrolor.DriveManager.Model
{
    /// <summary>
    /// This class is the point of view from the PC into the CAN/EtherCAT Node
    /// </summary>
    public class CommunicationNode : ObservableCollection<DriveAxis>
    {

        /// <summary>
        /// Handler built by the constructors; assigning a new one through Handler stores it as is,
        /// without rebuilding it for NodeID or EthIp and without attaching a connection.
        /// </summary>
        private SDOhandler sdoHandler;
        public SDOhandler Handler
        {
            get { return sdoHandler; }
            set { sdoHandler = value; }
        }

        private string nodeName;
        public string NodeName
        {
            get { return nodeName; }
            set { nodeName = value; }
        }

        private byte nodeID;
        public byte NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }

        /// <summary>
        /// IP address for the Ethernet gateway; only the two-argument constructor sets it, and only
        /// on its Ethernet branch, so in every other case it stays null.
        /// </summary>
        private string ethIp;
        public string EthIp
        {
            get { return ethIp; }
            set { ethIp = value; }
        }

        /// <summary>
        /// Variable used to verify if all the nodes in this communication node are in bootloadermode  
        /// </summary>
        private bool isNodeDisabled = false;
        public bool IsNodeDisabled
        {
            get { return isNodeDisabled; }
            set { isNodeDisabled = value; }
        }

        /// <summary>
        /// Variable used to verify if all the nodes in this communication node were in bootloadermode at the begin of the program  
        /// </summary>
        private bool wasNodeDisabled = false;
        public bool WasNodeDisabled
        {
            get { return wasNodeDisabled; }
            set { wasNodeDisabled = value; }
        }

        /// <summary>
        /// Builds a new handler from the current NodeID and ethIp and returns it without storing
        /// it, so both must be set first and the caller chooses where to keep it. For example, with
        /// an Ethernet interface and ethIp still null, the result is an EoESDOGateway holding only
        /// the node ID.
        /// </summary>
        public SDOhandler setSDOHandler(ConnectionManager connectionManager)
        {
            SDOhandler newSDOhandler;

            if (connectionManager.Type == InterfaceType.EtherCAT_Interface)
            {
                newSDOhandler = new EcatSDOGateway(NodeID);
            }
            else if (connectionManager.Type == InterfaceType.Ethernet_Interface)
            {
                if (ethIp != null)
                {
                    newSDOhandler = new EoESDOGateway(ethIp, NodeID);
                }
                else
                {
                    newSDOhandler = new EoESDOGateway(NodeID);
                }
            }
            else
            {
                newSDOhandler = new SDOhandler(NodeID);
            }
            // Each branch creates the handler with only the node ID and, for Ethernet, the IP, so
            // the shared connection is attached here afterwards.
            newSDOhandler.Connection = connectionManager.Connection;

            return newSDOhandler;
        }

        /// <summary>
        /// NodeID is assigned before any handler is made because every handler class takes the ID
        /// at construction. ethIp is never set on this path, so an Ethernet interface always yields
        /// the ID-only EoESDOGateway. The handler that stays in sdoHandler is the one from the if
        /// chain below, which replaces the one setSDOHandler returned.
        /// </summary>
        public CommunicationNode(byte NodeID)
        {
            ConnectionManager connectioManager = ConnectionManager.getInstance();

            this.NodeID = NodeID;

            this.sdoHandler = setSDOHandler(connectioManager);

            if (connectioManager.Type == InterfaceType.EtherCAT_Interface)
            {
                this.sdoHandler = new EcatSDOGateway(this.NodeID);
            }
            else if (connectioManager.Type == InterfaceType.Ethernet_Interface)
            {
                if (ethIp != null)
                {
                    this.sdoHandler = new EoESDOGateway(ethIp, this.NodeID);
                }
                else
                {
                    this.sdoHandler = new EoESDOGateway(this.NodeID);
                }
            }
            else
            {
                this.sdoHandler = new SDOhandler(this.NodeID);
            }
            this.sdoHandler.Connection = connectioManager.Connection;
        }

        /// <summary>
        /// setSDOHandler runs before ip is stored and so sees ethIp as null; the if chain below
        /// then stores ip and builds the gateway with it. On EtherCAT or any other interface, ip is
        /// dropped and EthIp stays null.
        /// </summary>
        public CommunicationNode(string ip, byte NodeID) //ethernet
        {
            ConnectionManager connectioManager = ConnectionManager.getInstance();

            this.NodeID = NodeID;

            this.sdoHandler = setSDOHandler(connectioManager);

            if (connectioManager.Type == InterfaceType.EtherCAT_Interface)
            {
                this.sdoHandler = new EcatSDOGateway(this.NodeID);
            }
            else if (connectioManager.Type == InterfaceType.Ethernet_Interface)
            {
                ethIp = ip;
                if (ethIp != null)
                {
                    this.sdoHandler = new EoESDOGateway(ethIp, this.NodeID);
                }
                else
                {
                    this.sdoHandler = new EoESDOGateway(this.NodeID);
                }
            }
            else
            {
                this.sdoHandler = new SDOhandler(this.NodeID);
            }
            this.sdoHandler.Connection = connectioManager.Connection;
        }
    }
}
