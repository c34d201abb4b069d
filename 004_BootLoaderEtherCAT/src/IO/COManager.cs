/*
 * Talks to a drive over one serial port in two ways: single raw bytes written and read directly
 * through a SerialPort, and CANopen SDO transfers through the shared ConnectionManager singleton
 * and an SDOhandler. CheckDriveMode first sends the byte 'a' and treats an exact echo as boot
 * mode; otherwise it connects over RS232 and uploads a version string to decide on normal mode.
 * SelectBootMode sends an SDO download and, only when that times out, runs a timed byte handshake
 * that checks for the echo. Both paths use the same port name, so each one closes or disconnects
 * before the other opens the port.
 */
using Valrolor.IO;
using Valrolor.IO.CANopen;
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using PairingResource = BootLoaderEtherCAT.Resources.UIStrings;

namespace BootLoaderEtherCAT.IO
{
    /// <summary>
    /// Result of CheckDriveMode: BOOT when the drive echoes the byte 'a', NORMAL when the SDO
    /// version upload is confirmed, and DISCONNECT for every other outcome, including a port that
    /// fails to open.
    /// </summary>
    public enum DriveModeEnum
    {
        NORMAL, 
        BOOT, 
        DISCONNECT
    }

    public class COManager
    {
        /// <summary>
        /// Bit flags matched against the settable-baud mask read in UpdateBaudRateCollection; each
        /// rate has its own bit, and only the 9600 and 115200 flags are tested there.
        /// </summary>
        private const int BAUD_075 = 0x00000001;
        private const int BAUD_110 = 0x00000002;
        private const int BAUD_150 = 0x00000008;
        private const int BAUD_300 = 0x00000010;
        private const int BAUD_600 = 0x00000020;
        private const int BAUD_1200 = 0x00000040;
        private const int BAUD_1800 = 0x00000080;
        private const int BAUD_2400 = 0x00000100;
        private const int BAUD_4800 = 0x00000200;
        private const int BAUD_7200 = 0x00000400;
        private const int BAUD_9600 = 0x00000800;
        private const int BAUD_14400 = 0x00001000;
        private const int BAUD_19200 = 0x00002000;
        private const int BAUD_38400 = 0x00004000;
        private const int BAUD_56K = 0x00008000;
        private const int BAUD_57600 = 0x00040000;
        private const int BAUD_115200 = 0x00020000;
        private const int BAUD_128K = 0x00010000;
        

        /// <summary>
        /// Public and shared by every method here; Close disposes it, and its port name is also
        /// handed to ConnectionManager for SDO traffic.
        /// </summary>
        public SerialPort comport = new SerialPort();

        private Valrolor.IO.CANopen.SDOhandler handler;

        /// <summary>
        /// Holds the unknown-version resource text until CheckDriveMode reads a confirmed version
        /// string from the drive.
        /// </summary>
        private string version = PairingResource.DlgUnknownVersion;

        /// <summary>
        /// Only the port name is set here; baud rate and framing are applied each time the port is
        /// opened. The handler starts on the singleton's current connection and is reattached after
        /// each Connect below, so it uses the connection made there.
        /// </summary>
        public COManager(string COMPort)
        {
            comport.PortName = COMPort;
            handler = new Valrolor.IO.CANopen.SDOhandler(0x7F);
            Valrolor.IO.ConnectionManager cmd = Valrolor.IO.ConnectionManager.getInstance();
            handler.Connection = cmd.Connection;
        }

        /// <summary>
        /// Probes by opening the port at 9600 baud, 8 data bits, no parity, one stop bit, and
        /// returns true if no exception is thrown. If the port was already open it is just closed
        /// and the result is also true, and the finally block closes it in every case, so the port
        /// is never left open.
        /// </summary>
        public bool COMIsAvailable()
        {
            bool retVal = false;
            try
            {
                if (comport.IsOpen)
                {
                    comport.Close();
                }
                else
                {
                    comport.BaudRate = 9600;
                    comport.DataBits = 8;
                    comport.StopBits = StopBits.One;
                    comport.Parity = Parity.None;
                    comport.Open();
                }
                retVal = true;
            }
            catch
            {
                // ignored
            }
            finally
            {
                comport.Close();
            }

            return retVal;
        }
        
        /// <summary>
        /// Opens at 9600 8N1 and clears both buffers so stale bytes can't be taken for an echo. If
        /// the port is already open it is closed instead and the method returns, so callers test
        /// comport.IsOpen afterwards. The three caught open failures show a dialog; other
        /// exceptions propagate.
        /// </summary>
        void OpenPort()
        {
            bool shownoCOMPortAlert = false;
            if (comport.IsOpen)
            {
                comport.Close();
                return;
            }

            comport.BaudRate = 9600;
            comport.DataBits = 8;
            comport.StopBits = StopBits.One;
            comport.Parity = Parity.None;

            try
            {
                comport.Open();
            }
            catch (UnauthorizedAccessException)
            {
                shownoCOMPortAlert = true;
            }
            catch (System.IO.IOException)
            {
                shownoCOMPortAlert = true;

            }
            catch (ArgumentException)
            {
                shownoCOMPortAlert = true;
            }
            
            if (comport.IsOpen)
            {
                comport.DiscardOutBuffer();
                comport.DiscardInBuffer();
            }

            if (shownoCOMPortAlert)
            {
                MessageBox.Show(Application.Current.MainWindow,
                                 PairingResource.DlgShowNotOpenCOMPortText,
                                 PairingResource.DlgShowNotOpenCOMPortTitle,
                                 MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Closes and also disposes the shared port object.
        /// </summary>
        public void Close()
        {
            comport.Close();
            comport.Dispose();
        }

        /// <summary>
        /// Asks the drive over SDO to switch, then confirms by echo. Only an SDO_TIMEOUT result
        /// continues; any other code, a confirmation included, returns false.
        /// </summary>
        public bool SelectBootMode()
        {
            ConnectionManager cmd = ConnectionManager.getInstance();
            cmd.Type = InterfaceType.RS232_Interface;
            cmd.Port = comport.PortName;
            cmd.DetectInterface();
            cmd.Connect();
            handler.Connection = cmd.Connection;

            ODEntry structObj04002007 = new ODEntry(0x3034, ODEntry.DATA_TYPE_U16, (UInt16)0x0001);
            int errorCode = handler.SDODownload(structObj04002007, (UInt16)0x0002);
            // Disconnecting releases the serial port before OpenPort claims it for raw bytes.
            cmd.Disconnect();

            if (errorCode == SDOhandler.SDO_TIMEOUT)
            {
                // Waits 1 s, sends 'a' twice and discards whatever has arrived after 500 ms, so
                // the final check starts from an empty input buffer.
                Thread.Sleep(1000);
                OpenPort();
                if (!comport.IsOpen)
                {
                    return false;
                }
                byte[] buffer = new byte[1];
                buffer[0] = (byte)'a';
                comport.Write(buffer, 0, buffer.Length);
                comport.Write(buffer, 0, buffer.Length);

                Thread.Sleep(500);
                comport.ReadExisting();
                Close();

                // After 4 s the port is reopened and one 'a' is sent; with only 10 ms before
                // ReadExisting, true needs the echo to arrive that fast and to be exactly "a", so
                // an extra or missing byte gives false. Fixed waits add up to 1000 + 500 + 4000 +
                // 10 = 5510 ms.
                Thread.Sleep(4000);
                OpenPort();
                if (comport.IsOpen)
                {
                    buffer = new byte[1];
                    buffer[0] = (byte)'a';
                    string str = string.Empty;

                    comport.Write(buffer, 0, buffer.Length);
                    Thread.Sleep(10);

                    str = comport.ReadExisting();
                    Close();

                    if (str == "a")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Echo test first: if 'a' comes back unchanged within 120 ms the drive is in BOOT mode.
        /// Otherwise the raw port is closed and, after 250 ms, an SDO connection decides between
        /// NORMAL and DISCONNECT.
        /// </summary>
        public DriveModeEnum CheckDriveMode()
        {
            OpenPort();
            if (comport.IsOpen)
            {
                byte[] buffer = new byte[1];
                buffer[0] = (byte)'a';
                string str = string.Empty;
                comport.Write(buffer, 0, buffer.Length);
                Thread.Sleep(120);
                str = comport.ReadExisting();
                Close();

                if ( str == "a")
                    return DriveModeEnum.BOOT;

                Thread.Sleep(250);
                ConnectionManager cmd = ConnectionManager.getInstance();
                cmd.Type = InterfaceType.RS232_Interface;
                cmd.Port = comport.PortName;
                cmd.DetectInterface();

                // A failed connect returns DISCONNECT before any SDO traffic.
                bool connected = cmd.Connect();
                if (!connected)
                    return DriveModeEnum.DISCONNECT;

                handler.Connection = cmd.Connection;

                ODEntry odEntry = new ODEntry(0x100A, ODEntry.DATA_TYPE_CHR, 0x40);
                int errorCode = handler.SDOUpload(odEntry);
                // Any nonzero code gets one retry after 100 ms, and the second result is final.
                if (errorCode != 0)
                {
                    Thread.Sleep(100);
                    errorCode = handler.SDOUpload(odEntry);
                }

                cmd.Disconnect();

                switch (errorCode)
                {
                    case SDOhandler.SDO_CONFIRMED:
                        // The uploaded value is cast to string and kept as Version.
                        Version = (string)(object)odEntry.getValue();
                        return DriveModeEnum.NORMAL;

                    // Each listed error code shows its own dialog and then falls through to
                    // DISCONNECT; a code not listed returns DISCONNECT with no dialog.
                    case SDOhandler.SDO_ABORTED:
                        MessageBox.Show(Application.Current.MainWindow,
                                        PairingResource.DlgShowSDOAbortedText,
                                        PairingResource.DlgShowSDOAbortedTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;

                    case SDOhandler.SDO_TIMEOUT:
                        MessageBox.Show(Application.Current.MainWindow,
                                        PairingResource.DlgShowSDOTimeOutText,
                                        PairingResource.DlgShowSDOTimeOutTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;

                    case SDOhandler.SDO_GENERAL_ERROR:
                        MessageBox.Show(Application.Current.MainWindow,
                                        PairingResource.DlgShowSDOGeneralErrorText,
                                        PairingResource.DlgShowSDOGeneralErrorTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;

                    case SDOhandler.SDO_OFFLINE:
                        MessageBox.Show(Application.Current.MainWindow,
                                        PairingResource.DlgShowSDOOfflineText,
                                        PairingResource.DlgShowSDOOfflineTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;

                    case SDOhandler.SDO_TRANSMIT_ERROR:
                        MessageBox.Show(Application.Current.MainWindow,
                                        PairingResource.DlgShowSDOTransmitErrorText,
                                        PairingResource.DlgShowSDOTransmitErrorTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                }
            }

            return DriveModeEnum.DISCONNECT;
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        
        /// <summary>
        /// BindingList raises change notifications, so a bound list refreshes on the Clear and Add
        /// calls below.
        /// </summary>
        private System.ComponentModel.BindingList<int> _baudRateCollection = new System.ComponentModel.BindingList<int>();
        /// <summary>
        /// Gets the available baud rates and return them
        /// </summary>
        public System.ComponentModel.BindingList<int> BaudRateCollection
        {
            get { return _baudRateCollection; }
            set { _baudRateCollection = value; }
        }

        /// <summary>
        /// Gets all of the availalbe baud rates allowed on the current port
        /// </summary>
        public void UpdateBaudRateCollection()
        {
            // To avoid any issues, make sure the port is open so that we can accurately capture the
            // available bauds.

            if (!comport.IsOpen)
            {
                // BaseStream exists only while the port is open, so it is opened with whatever
                // settings it currently has.
                comport.Open();
            }

            // Get the member variables of the serial port class
            System.Reflection.FieldInfo fc = comport.BaseStream.GetType().
                GetField("commProp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            // Reads the non-public commProp field of the framework's serial stream and then its
            // dwSettableBaud bitmask, so this depends on internal field names, not a public API.
            object s = fc.GetValue(comport.BaseStream);

            // Get the member variable(dwSettableBaud) that contains the avaialbe baud rates
            System.Reflection.FieldInfo fi = s.GetType().
                GetField("dwSettableBaud", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

            // Check if the COM port supports bitmask for baudrates
            int value = (int)fi.GetValue(s);

            // Cleared first so that repeated calls don't duplicate entries. Example: a mask with
            // both the 9600 and 115200 bits set yields [9600, 115200], and other supported rates
            // are not listed.
            _baudRateCollection.Clear();

            if ((value & (BAUD_9600)) > 0)
                _baudRateCollection.Add(9600);
            if ((value & (BAUD_115200)) > 0)
                _baudRateCollection.Add(115200);

            // Close port after getting all available settings
            comport.Close();
        }
    }
}
