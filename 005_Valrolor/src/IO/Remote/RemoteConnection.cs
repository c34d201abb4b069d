/*
 * Offers a drive connection whose work is done by a remote peer: the peer attaches as a static
 * observer, and every call is forwarded to it. Attach must come before OpenChannel, Connect,
 * Disconnect or GetAvailableBaudRates, because these use the observer without a null check.
 * ScanPorts and DetectHardware give empty or false answers while no observer is attached. After
 * Connect, a thread polls the observer for messages while a receive channel is open and raises
 * that channel's callback for each one.
 */
using System;
using System.Threading;

namespace Valrolor.IO.Remote
{
    /// <summary>
    /// Connection to a drive that a remote peer reaches for us: the peer attaches itself as an IObserver
    /// and carries the messages of the channels opened here.
    /// </summary>
    public class RemoteConnection : IDriveConnection
    {
        private static RemoteConnection remoteConnection;
        /// <summary>
        /// There is one observer for the whole process, and each Attach replaces it.
        /// </summary>
        private static IObserver observer;
        private RemoteChannel rxChannel;
        private Thread rxThread;
        private bool rx_terminate = true;
        private bool isOffLine = true;
        private string bootingMessage = string.Empty;

        public static RemoteConnection getInstance()
        {
            if (remoteConnection == null)
            {
                remoteConnection = new RemoteConnection();
            }
            return remoteConnection;
        }

        /// <summary>
        /// The remote peer attaches itself here
        /// </summary>
        public static void Attach(IObserver remote)
        {
            observer = remote;
        }

        public static string[] ScanPorts()
        {
            return observer == null ? new string[0] : observer.ScanPorts();
        }

        public bool SupportsMultipleNodes { get { return false; } }
        public string BootingMessage { get { return bootingMessage; } set { bootingMessage = value; } }
        public bool IsOffLine { get { return isOffLine; } }
        public ushort TimeoutError { get; set; }
        public ushort TransmitError { get; set; }
        public bool LostSync { get; set; }
        public bool HasHardwareError { get { return false; } }
        public bool HasErrorOverrun { get { return false; } }
        public MsgError? CanErrorFrame { get; set; }
        public short SlaveCount { get; set; }
        public int TimeoutRxThread { get; set; }

        public IChannel OpenChannel(uint COBID, uint mask, IChannelDirection direction)
        {
            // The channel ID is the direction value cast to byte, and CloseChannel compares
            // against that value. Only the latest receive channel is kept.
            RemoteChannel channel = new RemoteChannel((byte)direction);
            if (direction == IChannelDirection.Receive)
            {
                observer.OpenReceiveChannel();
                rxChannel = channel;
            }
            else
            {
                observer.OpenTransmitChannel();
            }
            return channel;
        }

        public void CloseChannel(byte chnNo)
        {
            // Only the ID of the current receive channel has an effect. Closing with any other ID,
            // such as a transmit channel's, does nothing, and the observer is not told.
            if (rxChannel != null && rxChannel.ChnID == chnNo)
            {
                rxChannel = null;
                observer.CloseChannels();
            }
        }

        public bool DetectHardware(string port)
        {
            return observer != null && observer.DetectHardware(port);
        }

        public string[] GetAvailableBaudRates()
        {
            return observer.GetAvailableBaudRates();
        }

        public void Connect(string port, string baud)
        {
            observer.Connect(port, baud);
            observer.Notify("Connected to " + port);
            // The stop flag is cleared before the thread starts, so the loop doesn't exit at once.
            rx_terminate = false;
            rxThread = new Thread(ReceiveThreadFunc);
            rxThread.Start();
            isOffLine = false;
        }

        public void Disconnect()
        {
            rx_terminate = true;
            if (rxThread != null)
            {
                rxThread.Join();
            }
            observer.Disconnect();
            isOffLine = true;
        }

        public void Dispose()
        {
            // Only the stop flag is set here. The thread ends at its next check, and the observer
            // stays connected.
            rx_terminate = true;
            GC.SuppressFinalize(this);
        }

        private void ReceiveThreadFunc()
        {
            // msg is passed by ref, so the observer may replace it with an array of another
            // length. dataLength then reports that length.
            byte[] msg = new byte[8];
            while (!rx_terminate)
            {
                if (rxChannel != null && observer.TryReceive(ref msg))
                {
                    ReceiveEventArgs args = new ReceiveEventArgs();
                    args.dataLength = msg.Length;
                    // The copy is capped at the length of args.data. If the observer returns 12
                    // bytes and args.data holds 8, then 8 bytes are copied while dataLength
                    // reports 12.
                    Array.Copy(msg, args.data, Math.Min(msg.Length, args.data.Length));
                    rxChannel.Receive(this, args);
                }
                else
                {
                    // The thread sleeps only when nothing arrived, so messages that come back to
                    // back are delivered without a pause.
                    Thread.Sleep(1);
                }
            }
        }

        private class RemoteChannel : IChannel
        {
            private readonly byte chnID;

            public event EventHandler callback;

            public RemoteChannel(byte chnID)
            {
                this.chnID = chnID;
            }

            public byte ChnID { get { return chnID; } }

            public bool Transmit(byte[] data, byte dataLength)
            {
                // The channel's own ID is not passed on; the observer receives only the data and
                // its length.
                return observer.SendMessage(data, dataLength);
            }

            public void Receive(object sender, ReceiveEventArgs args)
            {
                if (callback != null)
                {
                    callback(this, args);
                }
            }
        }
    }
}
