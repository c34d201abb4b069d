/*
 * Drives an EtherCAT network through a native bridge library and exposes it as an IDriveConnection
 * for reading and writing object-dictionary entries on slaves. EcatBridgeWrapper forwards each
 * call to native functions. EtherCATConnection holds the single shared instance, turns an
 * interface name into its id, connects, moves every slave to PREOP and queues emergency texts on
 * ErrorStack. Upload and Download turn entries into sizes and hex text, call the bridge under a
 * lock on the shared instance, and decode results into typed values. Kill, Disconnect and
 * FastDisconnect mark the connection offline, and Upload and Download then return false until
 * Connect succeeds again.
 */
using Valrolor.IO.CANopen;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Valrolor.IO.EtherCAT
{
    /// <summary>
    /// Forwards calls to the native bridge. It has no fields, so any instance calls the same
    /// process-wide native functions, and replacing an instance changes nothing on the managed
    /// side.
    /// </summary>
    public class EcatBridgeWrapper
    {
        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern char returnNic(string nic_id, int n);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_connect(string nic_id);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern ushort ecat_read_state();

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern ushort ecat_request_state(ushort state, ushort slave);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void ecat_check_emergency();

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool ecat_iserror();

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void ecat_elist2string(StringBuilder result);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void ecat_disconnect();

        /// <summary>
        /// siz goes in as the requested byte count and comes back as the count the slave returned.
        /// result receives hex text that the caller parses two characters per byte.
        /// </summary>
        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_upload(ushort slave, ushort index, byte sub, ref ushort siz, StringBuilder result);

        /// <summary>
        /// data is the hex text built by the GetHexString overloads; siz is the byte count the
        /// caller worked out from the entry.
        /// </summary>
        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_download(ushort slave, ushort index, byte sub, int siz, string data);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_foe_download(ushort slave, string fileName);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_foe_download_step1(ushort slave, string fileName);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_foe_download_step2(ushort slave, int size);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void ecat_set_sdo_timeout(uint timeout);

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern ushort ecat_set_boot_state_with_mbx_config(ushort slave, ushort startAddSM0, ushort startAddSM1, ushort mbxSize);

        /// <summary>
        /// Returns the value that EtherCATConnection.Connect treats as the number of slaves found;
        /// zero or less makes it disconnect and throw.
        /// </summary>
        public int Connect(string net_id)
        {
            return ecat_connect(net_id);
        }

        public ushort GetState()
        {
            return ecat_read_state();
        }

        public ushort SetState(ushort state, ushort slave)
        {
            return ecat_request_state(state, slave);
        }

        public ushort SetBootStateWithMbxConfig(ushort slave, ushort startAddSM0, ushort startAddSM1, ushort mbxSize)
        {
            return ecat_set_boot_state_with_mbx_config(slave, startAddSM0, startAddSM1, mbxSize);
        }

        /// <summary>
        /// Polls for emergencies before asking whether an error is pending, and copies the pending
        /// text into message only when one is. CheckEmergencies repeats the call until it returns
        /// false.
        /// </summary>
        public bool HasErrorOrEmergency(StringBuilder message)
        {
            ecat_check_emergency();
            bool result = ecat_iserror();
            if (result)
            {
                ecat_elist2string(message);
            }
            return result;
        }

        public void Disconnect()
        {
            ecat_disconnect();
        }

        /// <summary>
        /// On native status 0 it returns the byte count written back into siz, otherwise the raw
        /// status. EtherCATConnection.Upload treats only a positive result as data, so a successful
        /// read of 0 bytes counts as a failure. Example: asking for 4 bytes when the slave returns
        /// 2 gives 2.
        /// </summary>
        public int Upload(ushort slave, ushort index, byte sub, ushort siz, StringBuilder result)
        {
            int status = ecat_upload(slave, index, sub, ref siz, result);
            if (status == 0)
            {
                return siz;
            }
            return status;
        }

        /// <summary>
        /// Returns the native status unchanged; EtherCATConnection.Download counts only 0 as
        /// success.
        /// </summary>
        public int Download(ushort slave, ushort index, byte sub, ushort siz, string data)
        {
            return ecat_download(slave, index, sub, siz, data);
        }

        public int FoeDownload(ushort slave, string fileName)
        {
            return ecat_foe_download(slave, fileName);
        }

        public void SetTimeout(uint timeout)
        {
            ecat_set_sdo_timeout(timeout);
        }
    }

    public class EtherCATConnection : IDriveConnection, IDisposable
    {
        /// <summary>
        /// Shared instance created by getInstance. Upload, Download and ChangeTimeout also lock on
        /// it, so all SDO traffic through this connection is serialized.
        /// </summary>
        private static EtherCATConnection etherCATConnection;
        private EcatBridgeWrapper ecatBridgeWrapper;

        /// <summary>
        /// Slave count reported by the native connect. Slaves are addressed from 1 to this value;
        /// Kill resets it to 0 while Disconnect leaves it as is.
        /// </summary>
        private short ec_slaveCount;

        public const short ECAT_ERROR = -1;

        public const short ECAT_DISCONNECTED = 0;

        /// <summary>
        /// State codes compared with the results of the native state calls. Connect requires every
        /// slave to answer PREOP, IsAlive reports true only for PREOP, and Disconnect drives slaves
        /// back to INIT.
        /// </summary>
        public const ushort ECAT_INIT = 1;

        public const ushort ECAT_PREOP = 2;

        public const ushort ECAT_BOOT = 3;

        /// <summary>
        /// Starts false and is cleared only by a successful Connect. Kill and both disconnect
        /// methods set it, and Upload and Download return false while it is set.
        /// </summary>
        private bool isOffLine;

        /// <summary>
        /// Set when Upload or Download catch an IOException and cleared by a successful Connect.
        /// </summary>
        private bool hasHardwareError;

        private int timeoutRxThread = 1;

        private MsgError? canErrorFrame;

        private string bootingMessage = string.Empty;

        /// <summary>
        /// Emergency and error texts, newest on top. CheckEmergencies only pushes, and nothing in
        /// this class pops or clears the stack, so texts from earlier connections stay.
        /// </summary>
        private Stack<string> errorStack;

        public short SlaveCount
        {
            get
            {
                return ec_slaveCount;
            }
            set
            {
                ec_slaveCount = value;
            }
        }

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

        /// <summary>
        /// Slaves on one connection are addressed by position from 1 to SlaveCount.
        /// </summary>
        public bool SupportsMultipleNodes => true;

        public bool IsOffLine => isOffLine;

        public ushort TimeoutError { get; set; }

        public ushort TransmitError { get; set; }

        public bool LostSync { get; set; }

        public ushort TimeoutErrorCounter { get; set; }

        public ushort TransmitErrorCounter { get; set; }

        public bool HasErrorOverrun => false;

        public bool HasHardwareError
        {
            get
            {
                return hasHardwareError;
            }
            set
            {
                hasHardwareError = value;
            }
        }

        public MsgError? CanErrorFrame
        {
            get
            {
                return canErrorFrame;
            }
            set
            {
                canErrorFrame = value;
            }
        }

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

        public Stack<string> ErrorStack
        {
            get
            {
                return errorStack;
            }
        }

        /// <summary>
        /// Private, so getInstance is the only way to get a connection; the instance starts with
        /// its own wrapper and an empty ErrorStack.
        /// </summary>
        private EtherCATConnection()
        {
            ecatBridgeWrapper = new EcatBridgeWrapper();
            errorStack = new Stack<string>();
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance on every
        /// later call.
        /// </summary>
        public static EtherCATConnection getInstance()
        {
            if (etherCATConnection == null)
            {
                etherCATConnection = new EtherCATConnection();
            }
            return etherCATConnection;
        }

        /// <summary>
        /// Reports the link speed of the interface whose Name equals Nic in whole megabits; for
        /// example, a Speed of 1000000000 bits per second gives "1000 Mbps". If no name matches,
        /// the default text stays; if several match, the last one wins.
        /// </summary>
        public string[] GetAvailableBaudRates(string Nic)
        {
            string[] baudRates = new string[1] { "100Mbps" };
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                int index = 0;
                foreach (NetworkInterface networkInterface in allNetworkInterfaces)
                {
                    if (networkInterface.Name.Equals(Nic))
                    {
                        baudRates[0] = (allNetworkInterfaces[index].Speed / 1000000).ToString() + " Mbps";
                    }
                    index++;
                }
            }
            return baudRates;
        }

        /// <summary>
        /// Reports the raw Speed of the first listed interface in bits per second with no unit, for
        /// example "100000000". The default text stays only when the system lists no interfaces.
        /// </summary>
        public string[] GetAvailableBaudRates()
        {
            string[] baudRates = new string[1] { "100Mbps" };
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                baudRates[0] = allNetworkInterfaces[0].Speed.ToString();
            }
            return baudRates;
        }

        /// <summary>
        /// Only suppresses finalization. It does not close the native session, so Disconnect or
        /// Kill must be called for that.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns no channel; traffic on this connection goes through Upload, Download and
        /// FoEDownload.
        /// </summary>
        public IChannel OpenChannel(uint COBID, uint mask, IChannelDirection direction)
        {
            return null;
        }

        public void CloseChannel(byte chnNo)
        {
        }

        /// <summary>
        /// The baud argument is ignored; the link speed comes from the network interface.
        /// </summary>
        public void Connect(string port, string baud)
        {
            Connect(port);
        }

        /// <summary>
        /// Reads the native state once, not per slave, and reports alive only when it equals PREOP.
        /// If the native call raises an access violation, Kill runs and state stays at INIT, so the
        /// result is false.
        /// </summary>
        public bool IsAlive()
        {
            ushort state = ECAT_INIT;
            try
            {
                state = ecatBridgeWrapper.GetState();
            }
            catch (AccessViolationException)
            {
                Kill();
            }
            return state == ECAT_PREOP;
        }

        /// <summary>
        /// Turns the interface name in port into that interface's Id, which is what the native
        /// connect receives.
        /// </summary>
        private void Connect(string port)
        {
            string nicId = string.Empty;
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                int index = 0;
                foreach (NetworkInterface networkInterface in allNetworkInterfaces)
                {
                    if (networkInterface.Name.Equals(port))
                    {
                        nicId = allNetworkInterfaces[index].Id;
                    }
                    index++;
                }
            }
            // The native result is the slave count. It is narrowed to short and decides whether
            // the connection goes ahead.
            ec_slaveCount = (short)ecatBridgeWrapper.Connect(nicId);
            if (ec_slaveCount == 1)
            {
                Console.WriteLine(" 1 slave found!");
            }
            else
            {
                Console.WriteLine(" " + ec_slaveCount + " slaves found!");
            }
            Thread.Sleep(500);
            if (ec_slaveCount > 0)
            {
                Console.WriteLine("Requesting PREOP state...");
                // Slaves are numbered from 1. The first slave that does not answer PREOP makes
                // Connect call Disconnect, which requests INIT, and then throw naming that slave.
                // For example, with three slaves a refusal by slave 2 leaves slave 3 without a
                // request.
                for (ushort slave = 1; slave <= ec_slaveCount; slave++)
                {
                    if (ecatBridgeWrapper.SetState(ECAT_PREOP, slave) != ECAT_PREOP)
                    {
                        Disconnect();
                        throw new Exception("Invalid state found on slave " + slave + "!");
                    }
                }
                // Reached only when every slave accepted PREOP. The connection is marked online
                // and free of hardware errors, and pending emergencies are moved onto ErrorStack.
                isOffLine = false;
                etherCATConnection.HasHardwareError = false;
                CheckEmergencies();
            }
            else
            {
                // A count of zero or less means no slave was found; the native session is closed
                // before the exception is thrown.
                Disconnect();
                throw new Exception("No slave found!");
            }
        }

        /// <summary>
        /// Pushes the current error text each time the bridge reports an error and stops at the
        /// first call that reports none. The same 200-character buffer is used for every text.
        /// </summary>
        public void CheckEmergencies()
        {
            StringBuilder stringBuilder = new StringBuilder(200);
            while (ecatBridgeWrapper.HasErrorOrEmergency(stringBuilder))
            {
                errorStack.Push(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Passes the request straight to the bridge without locking or checking isOffLine; Connect
        /// compares the return value with the requested state.
        /// </summary>
        public ushort SetState(ushort state, ushort slave)
        {
            return ecatBridgeWrapper.SetState(state, slave);
        }

        public ushort SetBootStateWithMbxConfig(ushort slave, ushort startAddSM0, ushort startAddSM1, ushort mbxSize)
        {
            return ecatBridgeWrapper.SetBootStateWithMbxConfig(slave, startAddSM0, startAddSM1, mbxSize);
        }

        /// <summary>
        /// True only when nic_id matches, exactly and case-sensitively, a name returned by
        /// ScanNics.
        /// </summary>
        public bool DetectHardware(string nic_id)
        {
            string[] nics = ScanNics();
            if (nics != null)
            {
                foreach (string nic in nics)
                {
                    if (nic_id.Equals(nic))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the Names of Ethernet interfaces, dropping any whose description contains one of
        /// the listed words, such as wireless, virtual or loopback, in any case. For example, "USB
        /// Ethernet Adapter" is kept and "Virtual Ethernet Adapter" is dropped. The result is never
        /// null, though it may be empty.
        /// </summary>
        public static string[] ScanNics()
        {
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<string> list = new List<string>();
            int index = 0;
            foreach (NetworkInterface networkInterface in allNetworkInterfaces)
            {
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && !networkInterface.Description.ToLower().Contains("wifi") && !networkInterface.Description.ToLower().Contains("wireless") && !networkInterface.Description.ToLower().Contains("virtual") && !networkInterface.Description.ToLower().Contains("vmware") && !networkInterface.Description.ToLower().Contains("loopback") && !networkInterface.Description.ToLower().Contains("ndis") && !networkInterface.Description.ToLower().Contains("bluetooth"))
                {
                    list.Add(networkInterface.Name);
                }
            }
            string[] nics = new string[list.Count];
            foreach (string item in list)
            {
                nics[index++] = item;
            }
            return nics;
        }

        /// <summary>
        /// Closes the native session without moving slaves to INIT; IsAlive, Upload and Download
        /// call it after an access violation. If the native disconnect raises an SEH exception, the
        /// wrapper is replaced. Either way the slave count becomes 0 and the connection is marked
        /// offline.
        /// </summary>
        public void Kill()
        {
            try
            {
                ecatBridgeWrapper.Disconnect();
            }
            catch (SEHException)
            {
                ecatBridgeWrapper = new EcatBridgeWrapper();
            }
            ec_slaveCount = 0;
            isOffLine = true;
        }

        /// <summary>
        /// Before closing the session, walks slaves 1 to SlaveCount and requests INIT for each
        /// while the native state, a single value and not per slave, is not INIT. Once that state
        /// reads INIT, the remaining slaves get no request. Unlike Kill, it keeps the slave count.
        /// </summary>
        public void Disconnect()
        {
            if (ec_slaveCount > 0)
            {
                for (ushort slave = 1; slave <= ec_slaveCount; slave++)
                {
                    if (ecatBridgeWrapper.GetState() != ECAT_INIT)
                    {
                        ecatBridgeWrapper.SetState(ECAT_INIT, slave);
                    }
                }
            }
            ecatBridgeWrapper.Disconnect();
            isOffLine = true;
        }

        /// <summary>
        /// Closes the native session without requesting INIT from any slave.
        /// </summary>
        public void FastDisconnect()
        {
            ecatBridgeWrapper.Disconnect();
            isOffLine = true;
        }

        /// <summary>
        /// Always returns false; this connection sends no raw frames.
        /// </summary>
        public bool SendMessage(byte[] data, byte dataLength)
        {
            return false;
        }

        private void ReceiveThreadFunc()
        {
        }

        /// <summary>
        /// Turns hex text into bytes two characters at a time; for example, "3412" gives 0x34,
        /// 0x12. An odd length throws on the last pair, and a non-hex character throws a
        /// FormatException.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
            {
                bytes[i / 2] = byte.Parse(str.Substring(i, 2), NumberStyles.HexNumber);
            }
            return bytes;
        }

        /// <summary>
        /// Decodes each byte as ASCII. Zero padding stays in the string as null characters, and
        /// bytes above 127 become question marks.
        /// </summary>
        private static string GetString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 0, bytes.Count());
        }

        /// <summary>
        /// Encodes each character as its low byte in two uppercase hex digits, so the result is
        /// twice as long as the input; for example, "AB" gives "4142".
        /// </summary>
        private static string GetHexString(string str)
        {
            string hex = string.Empty;
            char[] chars = str.ToCharArray();
            foreach (char c in chars)
            {
                hex += ((byte)c).ToString("X2");
            }
            return hex;
        }

        /// <summary>
        /// Two hex digits of the two's-complement byte; for example, -1 gives "FF".
        /// </summary>
        private static string GetHexString(sbyte value)
        {
            return value.ToString("X2");
        }

        private static string GetHexString(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Writes the bytes in BitConverter order, least significant first on little-endian hosts;
        /// for example, 0x12345678 gives "78563412". The int, ushort and short overloads work the
        /// same way at their own widths.
        /// </summary>
        private static string GetHexString(uint value)
        {
            string hex = string.Empty;
            byte[] bytes = BitConverter.GetBytes(value);
            foreach (byte b in bytes)
            {
                hex += ((ushort)b).ToString("X2");
            }
            return hex;
        }

        private static string GetHexString(int value)
        {
            string hex = string.Empty;
            byte[] bytes = BitConverter.GetBytes(value);
            foreach (byte b in bytes)
            {
                hex += ((ushort)b).ToString("X2");
            }
            return hex;
        }

        private static string GetHexString(ushort value)
        {
            string hex = string.Empty;
            byte[] bytes = BitConverter.GetBytes(value);
            foreach (byte b in bytes)
            {
                hex += ((ushort)b).ToString("X2");
            }
            return hex;
        }

        /// <summary>
        /// Writes the bytes in array order, two uppercase hex digits each.
        /// </summary>
        private static string GetHexString(byte[] value)
        {
            string hex = string.Empty;
            for (int i = 0; i < value.Count(); i++)
            {
                ushort byteValue = value[i];
                hex += byteValue.ToString("X2");
            }
            return hex;
        }

        /// <summary>
        /// Joins each element's two bytes in BitConverter order; for example, {0x1234, 0x0001}
        /// gives "34120100" on little-endian hosts.
        /// </summary>
        private static string GetHexString(ushort[] value)
        {
            string hex = string.Empty;
            for (int i = 0; i < value.Count(); i++)
            {
                byte[] bytes = BitConverter.GetBytes(value[i]);
                foreach (byte b in bytes)
                {
                    hex += ((ushort)b).ToString("X2");
                }
            }
            return hex;
        }

        private static string GetHexString(short value)
        {
            string hex = string.Empty;
            byte[] bytes = BitConverter.GetBytes(value);
            foreach (byte b in bytes)
            {
                hex += ((ushort)b).ToString("X2");
            }
            return hex;
        }

        /// <summary>
        /// Writes the four bytes of the IEEE single in BitConverter order; for example, 1.0f gives
        /// "0000803F" on little-endian hosts.
        /// </summary>
        private static string GetHexString(float value)
        {
            string hex = string.Empty;
            byte[] bytes = BitConverter.GetBytes(value);
            foreach (byte b in bytes)
            {
                hex += ((ushort)b).ToString("X2");
            }
            return hex;
        }

        /// <summary>
        /// Reads one entry from a slave into entry. It works out the expected byte count, asks the
        /// bridge for that many bytes as hex text, decodes the text by the entry's data type and
        /// stores it with setValue. Returns false when offline, when the bridge returns no bytes,
        /// after an access violation or an IOException, and for unsupported array types.
        /// </summary>
        internal bool Upload(ushort slave, ODEntry entry)
        {
            lock (etherCATConnection)
            {
                if (isOffLine)
                {
                    return false;
                }
                ushort index = (ushort)entry.getIndex();
                byte sub = 0;
                int dataLength = 0;
                // Expected size: sub-entries use their size, or 32 for strings. Whole entries use
                // 64 for the string with ID faudsc, 32 for other strings, and size times element
                // count for arrays; for example, 4 U16 elements of size 2 give 8 bytes.
                if (entry is ODSubEntry)
                {
                    dataLength = (ushort)entry.size();
                    if (entry.getDataType() == ODEntry.DATA_TYPE_CHR)
                    {
                        dataLength = 32;
                    }
                    sub = (byte)(entry as ODSubEntry).getSubindex();
                }
                else
                {
                    dataLength = (ushort)entry.size();
                    if (entry.getDataType() == ODEntry.DATA_TYPE_CHR)
                    {
                        if (entry.ID.Equals("faudsc"))
                        {
                            dataLength = 64;
                        }
                        else
                        {
                            dataLength = 32;
                        }
                    }
                    else if (entry.getElementNumber() != 0)
                    {
                        dataLength *= (ushort)entry.getElementNumber();
                    }
                }
                try
                {
                    // Capacity is two hex characters per byte plus one, for example 17 for 8
                    // bytes.
                    StringBuilder stringBuilder = new StringBuilder(dataLength * 2 + 1);
                    try
                    {
                        dataLength = ecatBridgeWrapper.Upload(slave, index, sub, (ushort)dataLength, stringBuilder);
                    }
                    catch (AccessViolationException)
                    {
                        Kill();
                        dataLength = 0;
                    }
                    if (dataLength > 0)
                    {
                        int dataType = entry.getDataType();
                        // Array decoding applies only to whole entries with more than one element,
                        // a non-string type and an array value type. S16, U16 and U08 are decoded;
                        // any other type returns false without touching the entry.
                        if (!(entry is ODSubEntry) && entry.getElementNumber() > 1 && dataType != ODEntry.DATA_TYPE_CHR && entry.getValueType().IsArray)
                        {
                            if (dataType == ODEntry.DATA_TYPE_S16)
                            {
                                try
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    // The element count comes from the returned byte count, not
                                    // the requested one; for example, 6 bytes give 3 values.
                                    // Decoding errors are caught and return false.
                                    short[] values = new short[dataLength / 2];
                                    for (int j = 0; j < values.Length; j++)
                                    {
                                        values[j] = BitConverter.ToInt16(bytes, j * 2);
                                    }
                                    entry.setValue(values);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            if (dataType == ODEntry.DATA_TYPE_U16)
                            {
                                try
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    ushort[] values = new ushort[dataLength / 2];
                                    for (int k = 0; k < values.Length; k++)
                                    {
                                        values[k] = BitConverter.ToUInt16(bytes, k * 2);
                                    }
                                    entry.setValue(values);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            if (dataType == ODEntry.DATA_TYPE_U08)
                            {
                                try
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    byte[] values = new byte[dataLength];
                                    for (int l = 0; l < values.Length; l++)
                                    {
                                        values[l] = bytes[l];
                                    }
                                    entry.setValue(values);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            return false;
                        }
                        // Scalars are decoded from offset 0 of the returned bytes in BitConverter
                        // order. Too few bytes make BitConverter throw. Only IOException is caught
                        // around this block, so, except in the U32 case, such exceptions leave
                        // Upload.
                        switch (dataType)
                        {
                            case ODEntry.DATA_TYPE_S08:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    sbyte value = (sbyte)bytes[0];
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U08:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    byte value = bytes[0];
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_S16:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    short value = BitConverter.ToInt16(bytes, 0);
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U16:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    ushort value = BitConverter.ToUInt16(bytes, 0);
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_S32:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    int value = BitConverter.ToInt32(bytes, 0);
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U32:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    uint value = 0u;
                                    try
                                    {
                                        value = BitConverter.ToUInt32(bytes, 0);
                                    }
                                    catch
                                    {
                                        if (entry.ID.Equals("errorStackLen"))
                                        {
                                            value = bytes[0];
                                        }
                                    }
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_F32:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    float value = BitConverter.ToSingle(bytes, 0);
                                    entry.setValue(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_CHR:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    string value = GetString(bytes);
                                    entry.setValue(value);
                                    break;
                                }
                            // Unknown data types leave the entry unchanged but still return true.
                            default:
                                break;
                        }
                        return true;
                    }
                    return false;
                }
                catch (IOException)
                {
                    etherCATConnection.HasHardwareError = true;
                }
                return false;
            }
        }

        /// <summary>
        /// Writes clone to a slave: works out the byte count, encodes the value as hex text and
        /// calls the bridge. Returns true only when the bridge reports 0. Returns false when
        /// offline, after a native access violation, on any other native status or on an
        /// IOException.
        /// </summary>
        internal bool Download(ushort slave, ODEntry clone)
        {
            lock (etherCATConnection)
            {
                if (isOffLine)
                {
                    return false;
                }
                ushort index = (ushort)clone.getIndex();
                byte sub = 0;
                int dataLength = 0;
                // Sizes match Upload except for whole string entries, which send the current
                // string length; for example, "abc" sends 3 bytes. String sub-entries always send
                // 32.
                if (clone is ODSubEntry)
                {
                    dataLength = (ushort)clone.size();
                    if (clone.getDataType() == ODEntry.DATA_TYPE_CHR)
                    {
                        dataLength = 32;
                    }
                    sub = (byte)(clone as ODSubEntry).getSubindex();
                }
                else
                {
                    dataLength = (ushort)clone.size();
                    if (clone.getDataType() == ODEntry.DATA_TYPE_CHR)
                    {
                        dataLength = ((string)clone.getValue()).Length;
                    }
                    else if (clone.getElementNumber() != 0)
                    {
                        dataLength *= (ushort)clone.getElementNumber();
                    }
                }
                try
                {
                    string hexData = string.Empty;
                    int dataType = clone.getDataType();
                    // Whole entries with more than one element and a non-string type are arrays.
                    // U16 values are encoded element by element, and U08 uses the entry's
                    // getBytes. Any other array type throws, and since only IOException is caught,
                    // that exception leaves Download.
                    if (!(clone is ODSubEntry) && clone.getElementNumber() > 1 && dataType != ODEntry.DATA_TYPE_CHR)
                    {
                        if (dataType == ODEntry.DATA_TYPE_U16)
                        {
                            ushort[] values = (ushort[])clone.getValue();
                            hexData = GetHexString(values);
                        }
                        else if (dataType == ODEntry.DATA_TYPE_U08)
                        {
                            byte[] bytes = (byte[])clone.getValue();
                            hexData = GetHexString(clone.getBytes());
                            GetHexString(bytes);
                        }
                        else
                        {
                            throw new Exception("Unsupported array");
                        }
                    }
                    else
                    {
                        // Scalars are unboxed to the exact type of the data type, so a value boxed
                        // as another type, such as an int in a U16 entry, throws
                        // InvalidCastException.
                        switch (dataType)
                        {
                            case ODEntry.DATA_TYPE_S08:
                                {
                                    sbyte value = (sbyte)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U08:
                                {
                                    byte value = (byte)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_S16:
                                {
                                    short value = (short)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U16:
                                {
                                    ushort value = (ushort)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_S32:
                                {
                                    int value = (int)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_U32:
                                {
                                    uint value = (uint)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_F32:
                                {
                                    float value = (float)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                            case ODEntry.DATA_TYPE_CHR:
                                {
                                    string value = (string)clone.getValue();
                                    hexData = GetHexString(value);
                                    break;
                                }
                        }
                    }
                    int result = -1;
                    try
                    {
                        result = ecatBridgeWrapper.Download(slave, index, sub, (ushort)dataLength, hexData);
                    }
                    catch (AccessViolationException)
                    {
                        Kill();
                        return false;
                    }
                    if (result == 0)
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    etherCATConnection.HasHardwareError = true;
                }
                return false;
            }
        }

        /// <summary>
        /// Passes the file name to the native FoE download. Unlike Upload and Download, it takes no
        /// lock, does not check isOffLine and returns the native status unchanged.
        /// </summary>
        public int FoEDownload(ushort slave, string fileName)
        {
            return ecatBridgeWrapper.FoeDownload(slave, fileName);
        }

        /// <summary>
        /// Sets the native SDO timeout under the shared lock and always returns true, which lets
        /// EcatSDOGateway store its new Timeout. The value arrives from that gateway already
        /// multiplied by 1000.
        /// </summary>
        public bool ChangeTimeout(int sdo_timeout_ms)
        {
            lock (etherCATConnection)
            {
                ecatBridgeWrapper.SetTimeout((uint)sdo_timeout_ms);
                return true;
            }
        }
    }
}
