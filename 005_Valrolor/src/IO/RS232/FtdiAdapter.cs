/*
 * Drives an FTDI 232R USB device through FTD2XX_NET as a serial link to the drive: ScanPorts lists
 * 232R serial numbers, Connect opens one by serial number, configures it with retries and starts a
 * background receive thread. The device handle, channel, receive thread and waitingForMessage flag
 * are static, so all instances share them. An exchange runs in order: SendMessage writes a frame
 * and expects a 0x61 byte back, which arms the receive thread; that thread then reads one 8-byte
 * reply, answers 0x61 and hands the reply to the single RS232Channel. Both sides lock the FTDI
 * object so writes and polling never interleave.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Threading;

using FTD2XX_NET;
namespace Valrolor.IO.RS232
{
    /// <summary>
    /// Helps in handling message trasnsfer to and fro between devices
    /// </summary>
    class FtdiAdapter : IRS232Interface
    {

        #region variable

        /// <summary>
        /// Created lazily by ScanPorts or Connect; GetCOMPort, resetChannelBuffer and Disconnect
        /// call it directly and need it to exist.
        /// </summary>
        protected static FTDI ftdi;
        /// <summary>
        /// Set by Connect from the baud string before the device is opened.
        /// </summary>
        int baudrate = defaultBitrate;      
        static FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;
        /// <summary>
        /// One channel serves every node: OpenChannel keeps returning it, and while it is null the
        /// receive thread resets the port whenever bytes arrive.
        /// </summary>
        protected static RS232Channel channel = null;
        private static FTDI.FT_DEVICE_INFO_NODE[] infoNode;
        static int defaultBitrate = 115200;
        private short ec_slaveCount = 0;
        /// <summary>
        /// True until Connect finishes; Disconnect sets it back, and Dispose disconnects only when
        /// it is false.
        /// </summary>
        private static bool isOffLine = true;
        protected byte nodeID;
        protected bool rx_terminate = true;
        /// <summary>
        /// Set by SendMessage after the device acknowledges, cleared by the receive thread when it
        /// takes the reply, so a reply is read only after an acknowledged send.
        /// </summary>
        protected static bool waitingForMessage = false;
        /// <summary>
        /// Milliseconds the receive thread sleeps between polls.
        /// </summary>
        private int timeoutRxThread = 1;

        private string bootingMessage = String.Empty;

        #endregion variable

        #region Constructor
        public FtdiAdapter()
        {
        }
        private static FtdiAdapter ftdiAdapter;

        /// <summary>
        /// The constructor is public, so other instances can exist, but they share all static
        /// device state with this one.
        /// </summary>
        public static FtdiAdapter getInstance()
        {
            if (ftdiAdapter == null)
            {
                ftdiAdapter = new FtdiAdapter();
            }

            return ftdiAdapter;
        }
        #endregion Constructor

        #region public Properities
        /// <summary>
        /// False because one shared channel serves every node.
        /// </summary>
        public virtual bool SupportsMultipleNodes
        {
            get { return false; }
        }

        public short SlaveCount
        {
            get { return ec_slaveCount; }
            set { ec_slaveCount = value; }
        }

        public bool IsOffLine { get { return isOffLine; } }
        private static Thread rxThread = null;
        public int TimeoutRxThread
        {
            get
            {
                return timeoutRxThread;
            }
            set
            {
                timeoutRxThread = value;
            }
        }
        public byte NodeID { get { return nodeID; } }

        #endregion public Properities

        #region INterface Properities

        public ushort TimeoutError { get; set; }
        public ushort TransmitError {get; set; }

        public bool LostSync { get; set; }

        public bool HasErrorOverrun
        {
            get
            {
                return false;
            }
        }

        public bool HasHardwareError
        {
            get
            {
                return false;
            }
        }

        public MsgError? CanErrorFrame { get; set; }

        public string BootingMessage
        {
            get
            {
                return bootingMessage;
            }
            set
            {
                bootingMessage = value;
            }
        }
        #endregion INterface Properities

        #region Public Methods

        /// <summary>
        /// Purges both directions on the open device; the status is kept in ftStatus.
        /// </summary>
        public void resetChannelBuffer()
        {
            ftStatus = ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_TX | FTDI.FT_PURGE.FT_PURGE_RX);
        }

        /// <summary>
        /// Only 115200 is offered, the same as defaultBitrate.
        /// </summary>
        public string[] GetAvailableBaudRates()
        {
            string[] baudRates = { "115200"};
            return baudRates;
        }
        /// <summary>
        /// Flags the receive loop to stop, and disconnects only when the device is online.
        /// </summary>
        public void Dispose()
        {
            rx_terminate = true;
            if (!isOffLine)
            {
                Disconnect();
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The first call creates the channel with its nodeID and channel number 0; later calls
        /// return that same channel whatever arguments they pass.
        /// </summary>
        public virtual IChannel OpenChannel(uint nodeID, uint mask, IChannelDirection direction)
        {
            if (channel == null)
            {
                channel = new RS232Channel(this, nodeID, 0);
            }
            return channel;
        }

        /// <summary>
        /// Drops the only channel whatever number is given; afterwards the receive thread resets
        /// the port on incoming bytes.
        /// </summary>
        public virtual void CloseChannel(byte chnNo)
        {
            if (channel != null)
            {
                lock (channel)
                {
                    channel = null;
                }
            }
        }

        /// <summary>
        /// A null or empty baud string selects 115200; otherwise Int32.Parse throws FormatException
        /// on non-numeric text before the device is touched.
        /// </summary>
        public void Connect(string port, string baud)
        {
            if (baud == null || baud == string.Empty)
            {
                baudrate = defaultBitrate;
            }
            else
            {
                baudrate = Int32.Parse(baud);
            }
            Connect(port);
        }
        /// <summary>
        /// port is a device serial number as returned by ScanPorts.
        /// </summary>
        private void Connect(string port)
        {
            int retryCount = 10;
            ftStatus = FTDI.FT_STATUS.FT_OTHER_ERROR;

            // Closes an open handle first so the same FTDI object can be opened again.
            if ((ftdi != null) && ftdi.IsOpen)
            {
                ftdi.Close();
            }
            if(ftdi == null)
            {
                ftdi = new FTDI();
            }

            // Up to 10 attempts; each attempt runs the setup steps only while the status stays OK
            // and restarts from opening on any failure. The 500 ms sleep also follows a successful
            // attempt, so connecting takes at least 500 ms and ten failures about 5 s.
            while ((ftStatus != FTDI.FT_STATUS.FT_OK) && (retryCount-- > 0))
            {
                ftStatus = ftdi.OpenBySerialNumber(port);

                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    ftStatus = ftdi.SetBaudRate((uint)this.baudrate);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    // 8 data bits, 1 stop bit, odd parity.
                    ftStatus = ftdi.SetDataCharacteristics(FTDI.FT_DATA_BITS.FT_BITS_8, FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTDI.FT_PARITY.FT_PARITY_ODD);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    // Its result is not stored in ftStatus, so it cannot stop the setup chain.
                    ftdi.InTransferSize(64);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    ftStatus = ftdi.SetLatency(1);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    ftStatus = ftdi.SetFlowControl(FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE,0,0);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    // Read timeout 1500 ms, write timeout 200 ms.
                    ftStatus = ftdi.SetTimeouts(1500,200);
                }
                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    ftStatus = ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_TX | FTDI.FT_PURGE.FT_PURGE_RX);
                }

               Thread.Sleep(500);
            }
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to open USB port.");
            }

            TransmitError = 0;
            TimeoutError=0; 

            // Stops and joins any earlier receive thread before starting a new one, so only one
            // thread polls the device; the flag is reset only after that join.
            if (rxThread != null)
            {
                rx_terminate = true;
                rxThread.Join();
            }
            rxThread = new Thread(ReceiveThreadFunc);
            rx_terminate = false;
            rxThread.Start();
            isOffLine = false;
        }

        /// <summary>
        /// Plain string match of the port against the supplied names; a null list yields false.
        /// </summary>
        public static bool DetectHardware(string port, string[] portNames)
        {
            if (portNames != null)
            {
                foreach (String s in portNames)
                {
                    if (port.Equals(s))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rescans the attached devices and looks for the port among their serial numbers.
        /// </summary>
        public bool DetectHardware(string port)
        {
            string[] ports = ScanPorts();
            if (ports != null)
            {
                foreach (String s in ports)
                {
                    if (port.Equals(s))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts 232R devices, allocates exactly that many names and fills them in device order.
        /// No devices at all yields null, while devices of other types only yield an empty array;
        /// e.g. three devices with two 232R give two serial numbers.
        /// </summary>
        public static string[] ScanPorts()
        {
            uint ftdiDeviceCount = 0;
            uint numPorts = 0;
            if (ftdi == null)
            {
                ftdi = new FTDI();
            }
            ftdi.GetNumberOfDevices(ref ftdiDeviceCount);

            if (ftdiDeviceCount <= 0)
            {
                return null;
            }

            infoNode = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
            ftdi.GetDeviceList(infoNode);

            if (infoNode == null)
            {
                ftdiDeviceCount = 0;
            }
           
            foreach (FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE node in infoNode)
            {
                if (node != null)
                {
                    if (node.Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                    {
                        numPorts++;
                    }
                }
            }

            string[] portNames = new string[numPorts];
            int count = 0;
            for (int iDev = 0; iDev < ftdiDeviceCount; iDev++)
            {
                if (infoNode[iDev] != null)
                {
                    if (infoNode[iDev].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                    {
                        portNames[count++] = infoNode[iDev].SerialNumber;
                    }
                }
            }
            return portNames;
        }

        /// <summary>
        /// Returns the COM port name the driver reports for the shared device object.
        /// </summary>
        public static string GetCOMPort()
        {
            string comPort = string.Empty;
            ftdi.GetCOMPort(out comPort);
            return comPort;
        }

        /// <summary>
        /// The receive thread is joined before the device is closed, so it makes no further calls
        /// on the closed handle.
        /// </summary>
        public void Disconnect()
        {
            rx_terminate = true;
            if (rxThread != null)
            {
                rxThread.Join();
            }
            /* Close our device */
            ftdi.Close();
            isOffLine = true;
        }

        /// <summary>
        /// Sends only while a channel is open, writing data.Length bytes under the device lock,
        /// then reads one reply byte; only 0x61 counts as success and arms the receive thread.
        /// </summary>
        public virtual bool SendMessage(byte[] data, byte dataLength, byte nodeID)
        {
            UInt32 txBytes = 0;
            UInt32 rxBytes = 0;
            if(channel != null)
            {
            lock (ftdi)
                {
                    ftdi.Write(data, data.Length, ref txBytes);

                    try
                    {
                        byte[] buffer = new byte[1];
                        // If no byte arrives, buffer[0] stays 0 and the send reports false.
                        ftdi.Read(buffer, 1, ref rxBytes);
                        if (buffer[0] == 0x61)
                        {
                            waitingForMessage = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (TimeoutException ex)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
       
        /// <summary>
        /// Poll loop run on the receive thread until rx_terminate is set.
        /// </summary>
        protected virtual void ReceiveThreadFunc()
        {
            UInt32 nBytesAvailable = 0;
            UInt32 nBytesRead = 0;
            UInt32 bytesWritten = 0;
            RS232Message message = new RS232Message();
            byte[] buffer = new byte[8];
            while (!rx_terminate)
            {
                try
                {
                    Thread.Sleep(timeoutRxThread);
                    lock (ftdi)
                    {
                        ftdi.GetRxBytesAvailable(ref nBytesAvailable);
                        // Reads only when a full 8 bytes are waiting and a send was acknowledged;
                        // partial input waits for a later pass.
                        if (nBytesAvailable >= buffer.Length && waitingForMessage)
                        {
                            waitingForMessage = false;
                            ftdi.Read(buffer, (uint)buffer.Length, ref nBytesRead);
                            if (nBytesRead != buffer.Length)
                            {
                                throw new Exception("Message Length error");
                            }
                            else
                            {
                                // Answers 0x61 before delivering the reply to the channel.
                                ftdi.Write(new string((char)0x061, 1), 1, ref bytesWritten);
                                message.DataLength = 8;
                                for (int i = 0; i < 8; i++)
                                {
                                    message[i] = buffer[i];
                                }
                                // Copied to a local so a CloseChannel between the null check and
                                // the call cannot leave a null reference.
                                RS232Channel rxChannel = channel;
                                if (rxChannel != null)
                                {
                                    rxChannel.Receive(message);
                                }
                            }
                        }
                        else if (channel == null && nBytesAvailable !=0)
                        {
                            // With no channel open, pending input is thrown away by resetting the
                            // port.
                            ftdi.ResetPort();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors, including the length error, are written to debug output and polling
                    // continues; the affected frame is lost.
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }
        }

        #endregion
    }
}
