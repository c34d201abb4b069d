/*
 * Exchanges messages with one drive over a serial port owned by a single shared instance. Connect
 * opens the port with 8 data bits, odd parity and one stop bit, then starts a polling thread.
 * SendMessage writes a frame and waits for a 0x61 byte. Only after that byte arrives may the
 * thread read the drive's 8-byte answer, acknowledge it with 0x61 and pass it to the single open
 * channel. Both sides lock the port, so the thread can't consume the acknowledgement that
 * SendMessage is waiting for. Static helpers list the serial ports and FTDI ports and read or set
 * an FTDI cable's latency timer.
 */
using System;
using System.IO.Ports;
using System.Threading;

using FTD2XX_NET;
namespace Valrolor.IO.RS232
{
    /// <summary>
    /// Message transfer over a serial port: 8 data bytes a frame, each frame acknowledged with 0x61
    /// </summary>
    class RS232_Adapter : IRS232Interface
    {
        #region variable

        /// <summary>
        /// These fields are static, so the port, the channel and the wait flag are shared by every
        /// instance, not only by the one getInstance returns.
        /// </summary>
        protected static SerialPort sp = new SerialPort();
        protected static RS232Channel channel = null;
        /// <summary>
        /// SendMessage sets this after an acknowledged send, and the thread clears it when it takes
        /// a frame. While a channel is open and this is false, incoming bytes stay in the port
        /// buffer.
        /// </summary>
        protected static bool waitingForMessage = false;
        protected bool rx_terminate = true;
        private static Thread rxThread = null;
        private static bool isOffLine = true;
        static int defaultBitrate = 115200;
        private short ec_slaveCount = 0;
        /// <summary>
        /// This is the pause, in milliseconds, between two polls of the receive thread.
        /// </summary>
        private int timeoutRxThread = 1;
        private string bootingMessage = String.Empty;

        #endregion variable

        #region Constructor
        private static RS232_Adapter rs232Adapter;

        public static RS232_Adapter getInstance()
        {
            if (rs232Adapter == null)
            {
                rs232Adapter = new RS232_Adapter();
            }
            return rs232Adapter;
        }
        #endregion Constructor

        #region Interface Properties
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

        public int TimeoutRxThread
        {
            get { return timeoutRxThread; }
            set { timeoutRxThread = value; }
        }

        public ushort TimeoutError { get; set; }
        public ushort TransmitError { get; set; }
        public bool LostSync { get; set; }
        public bool HasErrorOverrun { get { return false; } }
        public bool HasHardwareError { get { return false; } }
        public MsgError? CanErrorFrame { get; set; }

        public string BootingMessage
        {
            get { return bootingMessage; }
            set { bootingMessage = value; }
        }
        #endregion Interface Properties

        #region Public Methods
        public static string[] ScanPorts()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Each FTDI device is opened by its serial number only to ask for its COM port name, and
        /// closed again. Devices that fail to open, or that report an empty name, are left out.
        /// </summary>
        public static string[] ScanFTDIPorts()
        {
            FTDI ftdi = new FTDI();
            uint count = 0;
            ftdi.GetNumberOfDevices(ref count);
            FTDI.FT_DEVICE_INFO_NODE[] nodes = new FTDI.FT_DEVICE_INFO_NODE[count];
            ftdi.GetDeviceList(nodes);
            System.Collections.Generic.List<string> ports = new System.Collections.Generic.List<string>();
            foreach (FTDI.FT_DEVICE_INFO_NODE node in nodes)
            {
                string comPort;
                if (node != null && ftdi.OpenBySerialNumber(node.SerialNumber) == FTDI.FT_STATUS.FT_OK)
                {
                    ftdi.GetCOMPort(out comPort);
                    ftdi.Close();
                    if (comPort != string.Empty)
                    {
                        ports.Add(comPort);
                    }
                }
            }
            return ports.ToArray();
        }

        /// <summary>
        /// Returns the device whose COM port name matches, still open, and the caller must Close
        /// it. Returns null when no device matches.
        /// </summary>
        private static FTDI OpenFTDIPort(string port)
        {
            FTDI ftdi = new FTDI();
            uint count = 0;
            ftdi.GetNumberOfDevices(ref count);
            FTDI.FT_DEVICE_INFO_NODE[] nodes = new FTDI.FT_DEVICE_INFO_NODE[count];
            ftdi.GetDeviceList(nodes);
            foreach (FTDI.FT_DEVICE_INFO_NODE node in nodes)
            {
                string comPort;
                if (node != null && ftdi.OpenBySerialNumber(node.SerialNumber) == FTDI.FT_STATUS.FT_OK)
                {
                    ftdi.GetCOMPort(out comPort);
                    if (comPort == port)
                    {
                        return ftdi;
                    }
                    ftdi.Close();
                }
            }
            return null;
        }

        public static FTDI.FT_STATUS GetLatencyTimer(string port, ref byte latency)
        {
            FTDI ftdi = OpenFTDIPort(port);
            if (ftdi == null)
            {
                return FTDI.FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            FTDI.FT_STATUS status = ftdi.GetLatency(ref latency);
            ftdi.Close();
            return status;
        }

        public static FTDI.FT_STATUS SetLatencyTimer(string port, byte latency)
        {
            FTDI ftdi = OpenFTDIPort(port);
            if (ftdi == null)
            {
                return FTDI.FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            FTDI.FT_STATUS status = ftdi.SetLatency(latency);
            ftdi.Close();
            return status;
        }

        public void resetChannelBuffer()
        {
            sp.DiscardInBuffer();
            sp.DiscardOutBuffer();
        }

        public string[] GetAvailableBaudRates()
        {
            return null;
        }

        public bool DetectHardware(string port)
        {
            // This checks only that the name is among the serial port names; nothing is sent to
            // the device.
            return Array.IndexOf(ScanPorts(), port) >= 0;
        }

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
        /// Only one channel exists. The nodeID of the first call fixes it, later calls return that
        /// same channel, and mask and direction are not used.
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
        /// chnNo is not checked: any call drops the channel, and the receive thread then discards
        /// incoming bytes.
        /// </summary>
        public virtual void CloseChannel(byte chnNo)
        {
            channel = null;
        }

        public void Connect(string port, string baud)
        {
            if (sp.IsOpen)
            {
                Disconnect();
            }
            sp.PortName = port;
            // An empty or null baud selects 115200. Any other text goes through Int32.Parse, so a
            // value like "fast" throws before the port opens.
            sp.BaudRate = string.IsNullOrEmpty(baud) ? defaultBitrate : Int32.Parse(baud);
            sp.DataBits = 8;
            sp.StopBits = StopBits.One;
            sp.Parity = Parity.Odd;
            sp.Handshake = Handshake.None;
            // ReadTimeout limits how long SendMessage waits for the 0x61 acknowledgement.
            sp.ReadTimeout = 1500;
            sp.WriteTimeout = 200;
            sp.Open();
            // Bytes already waiting are dropped, so the thread doesn't take stale data as an
            // answer.
            sp.DiscardInBuffer();

            TransmitError = 0;
            TimeoutError = 0;
            rxThread = new Thread(ReceiveThreadFunc);
            // The flag must be cleared before Start; otherwise the loop could see it set and end
            // at once.
            rx_terminate = false;
            rxThread.Start();
            isOffLine = false;
        }

        public void Disconnect()
        {
            rx_terminate = true;
            if (rxThread != null)
            {
                // Join waits until the thread leaves its loop, so the port is closed only after
                // the thread has stopped using it.
                rxThread.Join();
            }
            sp.Close();
            isOffLine = true;
        }

        /// <summary>
        /// dataLength and nodeID are not used: the whole data array is written. The result is true
        /// only when the next byte read is 0x61, and false for any other byte or after 1500 ms with
        /// no byte.
        /// </summary>
        public virtual bool SendMessage(byte[] data, byte dataLength, byte nodeID)
        {
            if (channel == null)
            {
                return false;
            }
            lock (sp)
            {
                // This write sits outside the try, so a write that exceeds the 200 ms WriteTimeout
                // throws out of this method.
                sp.Write(data, 0, data.Length);
                try
                {
                    if (sp.ReadByte() == 0x61)
                    {
                        waitingForMessage = true;
                        return true;
                    }
                    return false;
                }
                catch (TimeoutException)
                {
                    return false;
                }
            }
        }

        protected virtual void ReceiveThreadFunc()
        {
            // One message object is reused for every frame, so the next frame overwrites a frame
            // that a receiver still holds.
            RS232Message message = new RS232Message();
            byte[] buffer = new byte[8];
            while (!rx_terminate)
            {
                Thread.Sleep(timeoutRxThread);
                lock (sp)
                {
                    // A frame is taken only when all 8 bytes have arrived and an acknowledged send
                    // is pending. With 5 bytes buffered, the thread waits for the next poll.
                    if (sp.BytesToRead >= buffer.Length && waitingForMessage)
                    {
                        waitingForMessage = false;
                        if (sp.Read(buffer, 0, buffer.Length) != buffer.Length)
                        {
                            throw new Exception("Message Length error");
                        }
                        sp.Write(new byte[] { 0x61 }, 0, 1);
                        message.DataLength = 8;
                        for (int i = 0; i < 8; i++)
                        {
                            message[i] = buffer[i];
                        }
                        // The channel is read once into a local, because CloseChannel may set the
                        // shared field to null between the check and the call.
                        RS232Channel rxChannel = channel;
                        if (rxChannel != null)
                        {
                            rxChannel.Receive(message);
                        }
                    }
                    else if (channel == null && sp.BytesToRead != 0)
                    {
                        sp.DiscardInBuffer();
                    }
                }
            }
        }
        #endregion Public Methods
    }
}
