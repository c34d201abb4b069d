/*
 * Keeps one shared manager that loads the interface type, port and baud rate from application
 * settings, probes the hardware, and then opens and closes a drive link obtained from
 * ConnectionFactory for the selected type. Its state sits in static fields, so the single instance
 * from getInstance and the static members share one type, port, baud rate, link and set of flags.
 * Connect must succeed before Connection is non-null, and Disconnect and FastDisconnect close the
 * link only while IsConnected is true. The other methods scan ports, list baud rates and read or
 * set the FTDI latency timer for a given interface type without using the open link.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolor.IO
{
    /// <summary>
    /// Factory class used to maintain connection with drive.
    /// </summary>
    public class ConnectionManager : IDisposable
    {
        #region Variables
        /// <summary>
        /// Created on the first call to getInstance; the constructor is private, so that call is
        /// the only way to obtain the manager.
        /// </summary>
        private static ConnectionManager connectionManager = null;
        /// <summary>
        /// Link opened by the last successful Connect; stays null until then, and is the object
        /// Disconnect, FastDisconnect and ScanNodes lock and call.
        /// </summary>
        private static IDriveConnection connection = null;
        /// <summary>
        /// Set true only after the adapter's Connect returns without throwing; cleared by
        /// Disconnect, FastDisconnect and a failed Connect, and checked by the IsOffLineMode
        /// setter.
        /// </summary>
        private static bool isConnected = false;
        /// <summary>
        /// Set true when a parameterless or port-list DetectInterface finds the configured port; a
        /// failed detection leaves it unchanged, and an exception in the constructor sets it false.
        /// </summary>
        private static bool canConnect = false;
        private static bool isOffLineMode = false;
        /// <summary>
        /// Filled through ref by GetLatencyTimer; SetLatencyTimer compares it with 2 to decide
        /// whether a write is needed.
        /// </summary>
        private byte CurrentLatency = 2;
        private static string connectionPort = String.Empty;
        private static string baudRate = String.Empty;
        private static InterfaceType type;
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Loads the stored settings and resets the link state before probing, because
        /// DetectInterface reads type and Port. Any exception while reading settings or detecting
        /// leaves canConnect false, yet the instance is still created and returned.
        /// </summary>
        private ConnectionManager()
        {
            try
            {
                type = Properties.Settings.Default.CommunicationInterface;
                ConnectionManager.connectionPort = Properties.Settings.Default.CommunicationPort;
                ConnectionManager.baudRate = Properties.Settings.Default.BaudRate;
                connection = null;
                isConnected = false;
                isOffLineMode = false;

                DetectInterface();
            }
            catch (Exception ex)
            {
                canConnect = false;
            }
        }

        /// <summary>
        /// Lazily creates the shared manager, which runs the settings load and hardware probe once,
        /// on the first call only.
        /// </summary>
        public static ConnectionManager getInstance()
        {
            if (ConnectionManager.connectionManager == null)
            {
                ConnectionManager.connectionManager = new ConnectionManager();
            }
            return ConnectionManager.connectionManager;
        }

        public IDriveConnection Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// Closes the open link first, then disposes the adapter the factory yields for the current
        /// type, and finally saves settings so values changed through Type, Port and BaudRate
        /// persist.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            IDriveConnection con = ConnectionFactory.getConnection(type);
            if (con != null)
            {
                con.Dispose();
            }

            Valrolor.IO.Properties.Settings.Default.Save();
        }
        #endregion

        #region public properties
        /// <summary>
        /// The setter updates both the static field and the settings entry, but the settings are
        /// written to disk only when Dispose calls Save; an already open link is not affected.
        /// </summary>
        public InterfaceType Type
        {
            get { return ConnectionManager.type; }
            set
            {
                ConnectionManager.type = value;
                Properties.Settings.Default.CommunicationInterface = ConnectionManager.type;
            }
        }

        public string Port
        {
            get { return ConnectionManager.connectionPort; }
            set
            {
                ConnectionManager.connectionPort = value;
                Properties.Settings.Default.CommunicationPort = ConnectionManager.connectionPort;
            }
        }

        public string BaudRate
        {
            get { return ConnectionManager.baudRate; }
            set
            {
                ConnectionManager.baudRate = value;
                Properties.Settings.Default.BaudRate = ConnectionManager.baudRate;
            }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Lists candidate port names for a type: IXXAT always reports the single fixed name, both
        /// plain RS232 variants share one serial scan, EtherCAT and Ethernet report network
        /// adapters, and any other type yields null.
        /// </summary>
        public string[] ScanPorts(InterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case InterfaceType.IXXAT_Interface:
                    return new string[] { "VCI0" };
                case InterfaceType.RS232_Interface:
                    return RS232.RS232_Adapter.ScanPorts();
                case InterfaceType.RS232_FTDI_Interface:
                    return RS232.RS232_Adapter.ScanFTDIPorts();
                case InterfaceType.RS232V2_Interface:
                    return RS232.RS232_Adapter.ScanPorts();
                case InterfaceType.Ftdi_Interface:
                    return RS232.FtdiAdapter.ScanPorts();
                case InterfaceType.Remote_Interface:
                    return Remote.RemoteConnection.ScanPorts();
                case InterfaceType.EtherCAT_Interface:
                    return EtherCAT.EtherCATConnection.ScanNics();
                case InterfaceType.Ethernet_Interface:
                    return Ethernet.EthernetConnection.ScanNics();
            }
            return null;
        }

        /// <summary>
        /// Returns 0 only for RS232_FTDI_Interface when the adapter's status casts to 0, in which
        /// case CurrentLatency holds the value read; every other type returns 1 without touching
        /// hardware, e.g. Ftdi_Interface gives 1.
        /// </summary>
        public Int32 GetLatencyTimer(InterfaceType interfaceType, string selectedPort)
        {
            int result = 1;
            if (interfaceType == InterfaceType.RS232_FTDI_Interface)
            {
                    if ((int)RS232.RS232_Adapter.GetLatencyTimer(selectedPort, ref this.CurrentLatency) == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 1; 
                    }
            }
           return result;
        }


        /// <summary>
        /// Reads the timer first and writes 2 only when it differs. Example: a read of 16 leads to
        /// a write of 2 and returns 0 if that write's status is 0; a read of 2 returns 0 with no
        /// write; a failed read or another type returns 1.
        /// </summary>
        public Int32 SetLatencyTimer(InterfaceType interfaceType, string selectedPort)
        {
            int result = 1;
            if (interfaceType == InterfaceType.RS232_FTDI_Interface)
            {
                if (this.GetLatencyTimer(InterfaceType.RS232_FTDI_Interface, selectedPort) == 0)
                {
                    if (this.CurrentLatency != 2)
                    {
                        if ((int)RS232.RS232_Adapter.SetLatencyTimer(selectedPort, 2) == 0)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Delegates to the static FTDI helper, which needs the shared FTDI object to have been
        /// created by a scan or connect.
        /// </summary>
        public string GetCOMPort()
        {
            string comPort = String.Empty;
            comPort = RS232.FtdiAdapter.GetCOMPort();
            return comPort;
        }

        /// <summary>
        /// Builds an adapter through the per-interface factory rather than ConnectionFactory; both
        /// RS232 types use RS232Factory. EtherCAT and Ethernet need a port to list rates, so the
        /// stored Port is passed; an unknown type yields null.
        /// </summary>
        public string[] GetAvailableBaudRates(InterfaceType interfaceType)
        {
            IDriveConnection connection; // not the field: that one is the link Connect opened
            switch (interfaceType)
            {
                case InterfaceType.IXXAT_Interface:
                    connection = Interfaces.CANbusFactory.getCANbus();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232_Interface:
                    connection = Interfaces.RS232Factory.getRS232();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232_FTDI_Interface:
                    connection = Interfaces.RS232Factory.getRS232();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232V2_Interface:
                    connection =  Interfaces.RS232V2Factory.getRS232V2();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.Ftdi_Interface:
                    connection = Interfaces.FtdiFactory.getFtdi();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.Remote_Interface:
                    connection = Interfaces.RemoteConnectionFactory.getRemoteConnection();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.EtherCAT_Interface:
                    connection = Interfaces.EtherCATConnectionFactory.getEtherCATConnection();
                    return (connection as EtherCAT.EtherCATConnection).GetAvailableBaudRates(Port);

                case InterfaceType.Ethernet_Interface:
                    connection = Interfaces.EthernetConnectionFactory.getEthernetConnection();
                    return (connection as Ethernet.EthernetConnection).GetAvailableBaudRates(Port);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the other overload, but EtherCAT and Ethernet use the caller's tempPort,
        /// so rates can be listed for a port not yet stored in Port.
        /// </summary>
        public string[] GetAvailableBaudRates(InterfaceType interfaceType, string tempPort) 
        {
            IDriveConnection connection; // not the field: that one is the link Connect opened
            switch (interfaceType)
            {
                case InterfaceType.IXXAT_Interface:
                    connection = Interfaces.CANbusFactory.getCANbus();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232_Interface:
                    connection = Interfaces.RS232Factory.getRS232();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232_FTDI_Interface:
                    connection = Interfaces.RS232Factory.getRS232();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.RS232V2_Interface:
                    connection = Interfaces.RS232V2Factory.getRS232V2();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.Ftdi_Interface:
                    connection = Interfaces.FtdiFactory.getFtdi();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.Remote_Interface:
                    connection = Interfaces.RemoteConnectionFactory.getRemoteConnection();
                    return connection.GetAvailableBaudRates();

                case InterfaceType.EtherCAT_Interface:
                    connection = Interfaces.EtherCATConnectionFactory.getEtherCATConnection();
                    return (connection as EtherCAT.EtherCATConnection).GetAvailableBaudRates(tempPort);

                case InterfaceType.Ethernet_Interface:
                    connection = Interfaces.EthernetConnectionFactory.getEthernetConnection();
                    return (connection as Ethernet.EthernetConnection).GetAvailableBaudRates(tempPort);
            }
            return null;
        }

        /// <summary>
        /// Probes the given type and port without changing canConnect or the stored settings;
        /// returns false when the factory has no adapter for the type.
        /// </summary>
        public bool DetectInterface(InterfaceType interfaceType, string port)
        {
            IDriveConnection con = ConnectionFactory.getConnection(interfaceType);
            if (con == null)
                return false;
            return con.DetectHardware(port);
        }

        /// <summary>
        /// Probes with the stored type and Port; only success changes canConnect, setting it true.
        /// </summary>
        public bool DetectInterface()
        {
            IDriveConnection con = ConnectionFactory.getConnection(type);
            if (con == null)
                return false;
            if (con.DetectHardware(Port))
            {
                canConnect = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For an FtdiAdapter the stored Port is matched against the caller's list instead of
        /// rescanning devices; other adapters probe as the parameterless overload does.
        /// </summary>
        public bool DetectInterface(string[] portList)
        {
            IDriveConnection con = ConnectionFactory.getConnection(type);
            if (con != null)
            {
                if (con is RS232.FtdiAdapter)
                {
                    if (RS232.FtdiAdapter.DetectHardware(Port, portList))
                    {
                        canConnect = true;
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (con.DetectHardware(Port))
                    {
                        canConnect = true;
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// EtherCAT links take their dedicated fast path; others do a normal disconnect.
        /// isConnected is cleared even when nothing was connected.
        /// </summary>
        public void FastDisconnect()
        {
            if (IsConnected)
            {
                // Locking the link object serialises this with Disconnect and ScanNodes, which
                // lock the same instance.
                lock (connection)
                {
                    if (connection is EtherCAT.EtherCATConnection)
                    {
                        (connection as EtherCAT.EtherCATConnection).FastDisconnect();
                    }
                    else
                    {
                        connection.Disconnect();
                    }
                }
            }
            isConnected = false;
        }

        /// <summary>
        /// Only a CAN bus link can search for nodes; the worker is passed through to FindCANNodes,
        /// and other link types return null. Must follow a successful Connect, since lock on a null
        /// reference throws ArgumentNullException.
        /// </summary>
        public LinkedList<uint> ScanNodes( System.ComponentModel.BackgroundWorker bw)
        {
            lock (connection)
            {
                if (connection is CAN.CANbus)
                {
                    return (connection as CAN.CANbus).FindCANNodes(bw);
                }
                return null;
            }
        }

        public void Disconnect()
        {
            if (IsConnected)
            {
                lock (connection)
                {
                    connection.Disconnect();
                }
            }
            isConnected = false;
        }

        /// <summary>
        /// Purges buffers on the adapter the factory yields for the current type, and only for the
        /// two serial adapter classes; other types are left alone.
        /// </summary>
        public void resetChannelBuffer()
        {
            IDriveConnection con = ConnectionFactory.getConnection(type);
            if (con is RS232.RS232_Adapter)
            {
                (con as RS232.RS232_Adapter).resetChannelBuffer();
            }
            else if (con is RS232.FtdiAdapter)
            {
                (con as RS232.FtdiAdapter).resetChannelBuffer();
            }
        }

        /// <summary>
        /// Returns true at once when already connected, even if type or port changed since. Throws
        /// only when the factory has no adapter for the type; an exception from the adapter's own
        /// Connect is caught and the method returns false.
        /// </summary>
        public bool Connect()
        {
            if (isConnected)
            {
                return true;
            }

            IDriveConnection con = ConnectionFactory.getConnection(type);
            if (con == null)
            {
                isConnected = false;
                throw new Exception("No interface selected");
            }
            try
            {
                lock (con)
                {
                    con.Connect(Port, BaudRate);
                }
                // Assigned only after the adapter connected, so a failed attempt leaves the
                // previous link in the field.
                connection = con;
                isConnected = true;
            }
            catch (Exception ex)
            {
                isConnected = false;
            }
            return isConnected;
        }
        #endregion

        #region public properties
        public bool IsConnected
        {
            get { return isConnected; }
        }

        public bool CanConnect
        {
            get
            {
                return canConnect;
            }
            set
            {
                canConnect = value;
            }
        }

        /// <summary>
        /// Turning offline mode on takes effect only while disconnected; turning it off always
        /// applies. Trace: connected with true matches none of the three branches and keeps the old
        /// value; disconnected with true hits the first branch.
        /// </summary>
        public bool IsOffLineMode
        {
            get
            {
                return isOffLineMode;
            }
            set
            {
                if (!IsConnected)
                {
                    if (value == true)
                    {
                        isOffLineMode = value;
                    }
                }
                if (IsConnected && !value)
                {
                    isOffLineMode = value;
                }

                if (!IsConnected && !value)
                {
                    isOffLineMode = value;
                }
            }
        }
        #endregion public properties

    }
    /// <summary>
    /// A class object is created to store the Event received along with data.These data are used by the controller when received event occurs from ConnectionManager
    /// </summary>
    public class ReceiveEventArgs : EventArgs
    {
        /// <summary>
        /// data is fixed at 8 bytes and dataLength says how many are valid; RS232Channel.Receive
        /// leaves COBID at 0.
        /// </summary>
        public int dataLength = 0;
        public UInt32 COBID = 0;
        public byte[] data = new byte[8];

        public ReceiveEventArgs()
        {
        }
    }
}
