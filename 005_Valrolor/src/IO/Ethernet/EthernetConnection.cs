/*
 * Provides a single shared drive connection that reaches drives through EoE SDO gateways and
 * converts ODEntry values to and from the hex text and raw bytes those gateways exchange. A caller
 * gets the instance from getInstance, fills eoeGatewayList, then calls Connect. Connect checks
 * that the named network interface exists, connects every listed gateway through the wrapper and
 * then clears the off-line flag. Upload and Download lock on the shared instance, return false
 * while off-line, size the transfer from the entry's type and element count, and call the wrapper;
 * Disconnect and FastDisconnect set the flag back. The static GetValueOfEntry methods decode byte
 * buffers that have already been received into entries and advance an offset the caller holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

using Valrolor.IO.CANopen;
using System.Threading;


namespace Valrolor.IO.Ethernet
{
    /// <summary>
    /// Implements IDriveConnection for drives behind EoE gateways; because the constructor is
    /// private, instances come only from getInstance.
    /// </summary>
    public class EthernetConnection : IDriveConnection, IDisposable
    {
        /// <summary>
        /// Holds the shared instance and is also the lock object for Upload, Download and
        /// ChangeTimeout; it stays null until getInstance first runs.
        /// </summary>
        private static EthernetConnection ethernetConnection = null;
        /// <summary>
        /// Created once in the constructor and used for every gateway connect, disconnect, upload
        /// and download; it is never replaced.
        /// </summary>
        private EoEwrapper eoEwrapper = null;
        /// <summary>
        /// Only printed by TryPingIP and reset to zero by Kill; nothing here derives it from the
        /// bus, so it holds whatever SlaveCount was last given.
        /// </summary>
        private short ec_slaveCount = 0;

        /// <summary>
        /// Get or set the slave count on Ethernet
        /// </summary>
        public short SlaveCount
        {
            get { return ec_slaveCount; }
            set { ec_slaveCount = value; }
        }

        private int timeoutRxThread = 1;
        /// <summary>
        /// Get or set the timeout
        /// </summary>
        public int TimeoutRxThread
        {
            get { return timeoutRxThread; }
            set { timeoutRxThread = value; }
        }

        /// <summary>
        /// false: link to Ethernet is established, true otherwise
        /// </summary>
        private bool isOffLine = true;
        /// <summary>
        /// If the connection is in the off-line modus, there is no link on the Ethernet and no communication is possible
        /// </summary>
        public bool IsOffLine
        {
            get { return isOffLine; }
        }

        /// <summary>
        /// Set to true by Upload and Download when an IOException escapes their transfer; nothing
        /// in this class clears it, so it stays true until a caller writes false through
        /// HasHardwareError.
        /// </summary>
        private bool hasHardwareError = false;
        /// <summary>
        /// true if the hardware has an error, false otherwise
        /// </summary>
        public bool HasHardwareError
        {
            get { return hasHardwareError; }
            set { hasHardwareError = value; }
        }

        /// <summary>
        /// Nullable, so null stands for no recorded error frame; the class only stores and returns
        /// it.
        /// </summary>
        private MsgError? canErrorFrame = null;
        public MsgError? CanErrorFrame
        {
            get { return canErrorFrame; }
            set { this.canErrorFrame = value; }
        }

        private string bootingMessage = string.Empty;
        public string BootingMessage
        {
            get { return bootingMessage; }
            set { bootingMessage = value; }
        }

        /// <summary>
        /// List of EoE SDO gateways. Each drive needs its own gateway!
        /// </summary>
        public List<EoESDOGateway> eoeGatewayList = new List<EoESDOGateway>();

        /// <summary>
        /// A stack of errors, which have been detected on Ethernet.
        /// </summary>
        private Stack<string> errorStack;

        /// <summary>
        /// Get the stack of errors detected on Ethernet
        /// </summary>
        public Stack<string> ErrorStack
        {
            get { return errorStack; }
        }

        /// <summary>
        /// Wrapper class for touching Ethernet
        /// </summary>
        private EthernetConnection()
        {
            // Only getInstance calls this constructor, so one wrapper serves all gateways of the
            // shared instance.
            this.eoEwrapper = new EoEwrapper();
        }
        public static EthernetConnection getInstance()
        {
            // The first call builds the instance and every later call returns that same object.
            if (EthernetConnection.ethernetConnection == null) EthernetConnection.ethernetConnection = new EthernetConnection();
            return EthernetConnection.ethernetConnection;
        }

        #region IDriveConnection Member

        /// <summary>
        /// Constant true; several drives are handled through the gateways in eoeGatewayList.
        /// </summary>
        public bool SupportsMultipleNodes
        {
            get { return true; }
        }

        /// <summary>
        /// Plain storage; Connect resets it to zero together with TransmitError on a successful
        /// connect.
        /// </summary>
        public ushort TimeoutError
        {
            get;
            set;
        }

        public ushort TransmitError
        {
            get;
            set;
        }

        public bool LostSync
        {
            get;
            set;
        }

        public ushort TimeoutErrorCounter
        {
            get;
            set;
        }

        public ushort TransmitErrorCounter
        {
            get;
            set;
        }

        /// <summary>
        /// Constant false; this connection never reports an overrun.
        /// </summary>
        public bool HasErrorOverrun
        {
            get { return false; }
        }

        /// <summary>
        /// Reports the link speed, in megabits per second, of the interface whose Name equals Nic.
        /// Speed is in bits per second, so a gigabit link reporting 1000000000 becomes "1000 Mbps".
        /// If no interface matches, the preset "100Mbps" is returned; if several match, the last
        /// one wins. The result always has exactly one element.
        /// </summary>
        public string[] GetAvailableBaudRates(string Nic)
        {
            string[] retValue = new string[] { ("100Mbps") };

            //INFO: to get all network interfaces
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // With no interfaces the preset text is returned unchanged.
            if (networkInterfaces != null && networkInterfaces.Count() > 0)
            {
                // j advances alongside the foreach, so networkInterfaces[j] is the same interface
                // as networkInterface.
                int j = 0;
                // Now read data for each adapter  
                foreach (NetworkInterface networkInterface in networkInterfaces)
                {
                    if( networkInterface.Name.Equals(Nic))
                    {
                        // Integer division drops the fraction, so a speed of 10500000 reads "10
                        // Mbps".
                        retValue[0] = (networkInterfaces[j].Speed / 1000000).ToString() + " Mbps";
                    }
                    j++;
                }
            }
            return retValue;
        }
        /// <summary>
        /// Unlike the overload that takes a name, this reads the first interface the system lists,
        /// whatever its type. It returns that interface's raw Speed in bits per second as bare
        /// digits with no unit, for example "1000000000". With no interfaces it returns "100Mbps".
        /// </summary>
        public string[] GetAvailableBaudRates()
        {
            string[] retValue = new string[] { ("100Mbps") };

            //INFO: to get all network interfaces
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces != null && networkInterfaces.Count() > 0)
            {
                retValue[0] = (networkInterfaces[0].Speed).ToString();
            }
            return retValue;
        }

        /// <summary>
        /// Only suppresses finalization: gateways stay connected and the shared instance is not
        /// cleared, so Disconnect has to be called separately to end the session.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public IChannel OpenChannel(UInt32 COBID, UInt32 mask, IChannelDirection direction)
        {
            return null;
        }

        public void CloseChannel(byte chnNo)
        {

        }

        /// <summary>
        /// Connect to the Ethernet using the network interface named by port
        /// </summary>
        /// <param name="port">Name of the network interface</param>
        /// <param name="baud">Ignored for EtherCAT</param>
        public void Connect(string port, string baud)
        {
            // The baud argument is dropped; only the interface name reaches the private Connect,
            // which throws if that interface is not found.
            Connect(port);
        }
        /// <summary>
        /// If the ethernet is alive this function is true.
        /// </summary>
        /// <returns>Currently always true</returns>
        public bool IsAlive()
        {
            return true;
        }

        /// <summary>
        /// Tries to ping the host.
        /// </summary>
        /// <param name="nameOrAddress"></param>
        /// <param name="TimeOut"></param>
        /// <returns>True if successfully pinged, else false</returns>
        public static bool PingHost(string nameOrAddress, int TimeOut)
        {
            // Starts as false, so a caught PingException or any non-success status, such as a
            // timeout, yields false.
            bool retValue = false;
            // The using block disposes the Ping object whether Send returns or throws.
            using (Ping pingSender = new Ping())
            {
                try
                {
                    // TimeOut is the Send timeout in milliseconds, and Send blocks until a reply
                    // arrives or that time passes. Only PingException is caught below; any other
                    // exception from Send reaches the caller.
                    PingReply reply = pingSender.Send(nameOrAddress, TimeOut);

                    retValue = reply.Status == IPStatus.Success;
                }
                catch (PingException)
                {
                    // Discard PingExceptions and return false;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Try to ping the IP. If the first ping fails, a second ping is made.
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <returns>True if the IP could be pinged, false otherwise</returns>
        public bool TryPingIP(string ipAddr, int TimeOut)
        {
            // Makes at most two attempts with the same timeout, so a host that never answers costs
            // about twice TimeOut. The count printed on success is ec_slaveCount as it already
            // stands; the ping does not change it.
            if (PingHost(ipAddr, TimeOut))
            {
                Console.WriteLine(" " + ec_slaveCount + " slaves found!");
            }
            else
            {
                if (PingHost(ipAddr, TimeOut))
                {
                    Console.WriteLine(" " + ec_slaveCount + " slaves found!");
                }
                else
                {
                    Console.WriteLine("No slaves found!");
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Initiate connection; must be called at startup
        /// </summary>
        /// <param name="port"></param>
        private void Connect(string port)
        {
            // Stays empty unless an interface with exactly the given Name is found; the check
            // after the pause uses it only as a found flag.
            string name = string.Empty;

            // Searches all interfaces, not only those ScanNics would list, and keeps the Id of the
            // last one whose Name matches.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces != null && networkInterfaces.Count() > 0)
            {
                int j = 0;
                // Now read data for each adapter  
                foreach (NetworkInterface networkInterface in networkInterfaces)
                {
                    if (networkInterface.Name.Equals(port))
                    {
                        name = networkInterfaces[j].Id;
                    }
                    j++;
                }
            }

            //INFO: Taken from the cpp example code
            Thread.Sleep(500);

            // The 500 ms pause above runs whether or not the interface was found. The Id is never
            // passed to the wrapper; each gateway object is handed to it as it is.
            if (name != string.Empty)
            {
                // With an empty gateway list nothing is connected, yet the connection still goes
                // on-line below.
                if (eoeGatewayList.Count > 0)
                {
                    foreach (EoESDOGateway gateway in eoeGatewayList)
                    {
                        // Gateways connect in list order; an exception from the wrapper leaves
                        // isOffLine true and skips the error reset.
                        eoEwrapper.Connect(gateway);
                    }
                }
                this.isOffLine = false;
                // Clears both error codes only on a successful on-line transition;
                // TimeoutErrorCounter and TransmitErrorCounter keep their values.
                this.TimeoutError = this.TransmitError = (ushort)0;
            }
            else
            {
                // Disconnect runs on every listed gateway before the throw, so a failed Connect
                // leaves the instance off-line; if Disconnect itself throws, that exception
                // replaces this one.
                Disconnect();
                throw (new Exception("No slave found!"));
            }
        }
        /// <summary>
        /// For a given NIC, check whether running in an environment, where this id is known
        /// </summary>
        /// <param name="nic_id"></param>
        /// <returns>True if known on this system, false otherwise</returns>
        public bool DetectHardware(string nic_id)
        {
            // Compares nic_id, case-sensitively and ordinally, with the interface Names that
            // ScanNics returns. An interface Id, or the name of an adapter that ScanNics filters
            // out, therefore gives false.
            string[] NICs = ScanNics();
            if (NICs != null)
            {
                foreach (string nic in NICs)
                {
                    if (nic_id.Equals(nic)) return true;
                }
            }
            return false;
        }
        public static string[] ScanNics()
        {
            // Keeps interfaces whose type is Ethernet and whose lower-cased Description contains
            // none of the keywords below. It returns their Names in the order the system lists
            // them, and returns an empty array rather than null when none qualify.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<string> ret_list = new List<string>();
            int i = 0;

            foreach (NetworkInterface nic in networkInterfaces)
            {
                // The keyword checks drop adapters that report the Ethernet type but whose
                // descriptions mark them as wireless, virtual, loopback, NDIS or Bluetooth.
                // Matching is by substring, so "Virtual" anywhere in the description excludes the
                // adapter.
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    !nic.Description.ToLower().Contains("wireless") &&
                    !nic.Description.ToLower().Contains("wifi") &&
                    !nic.Description.ToLower().Contains("wi-fi") &&
                    !nic.Description.ToLower().Contains("virtual") &&
                    !nic.Description.ToLower().Contains("vmware") &&
                    !nic.Description.ToLower().Contains("loopback") &&
                    !nic.Description.ToLower().Contains("ndis") &&
                    !nic.Description.ToLower().Contains("bluetooth")
                    )
                {
                    ret_list.Add(nic.Name);
                }
            }
            // Copies the list into an array in the same order.
            string[] ret = new string[ret_list.Count];
            foreach (string nic in ret_list)
            {
                ret[i++] = nic;
            }
            return ret;
        }

        /// <summary>
        /// Upload and Download call this when the wrapper raises an AccessViolationException. An
        /// SEHException from Disconnect is swallowed, and isOffLine may then keep its previous
        /// value. Any other exception type propagates and skips the slave-count reset below.
        /// </summary>
        public void Kill()
        {
            try
            {
                Disconnect();
            }
            catch (SEHException)
            {
                // Nothing to do
            }
            this.ec_slaveCount = 0;
        }
        /// <summary>
        /// Call to finish the connection
        /// </summary>
        public void Disconnect()
        {
            // Disconnects every listed gateway in list order and then sets the flag. If the
            // wrapper throws partway, the remaining gateways stay connected and isOffLine keeps
            // its value.
            if (eoeGatewayList.Count > 0)
            {
                foreach (EoESDOGateway gateway in eoeGatewayList)
                {
                    eoEwrapper.Disconnect(gateway);
                }
            }
            this.isOffLine = true;
        }
        /// <summary>
        /// Disconnects a specified gateway
        /// </summary>
        /// <param name="gateway"></param>
        public void Disconnect(EoESDOGateway gateway)
        {
            // Does not check that gateway is in the list and does not touch isOffLine; with an
            // empty list the call is skipped.
            if (eoeGatewayList.Count > 0)
            {
                eoEwrapper.Disconnect(gateway);
            }
        }
        /// <summary>
        /// Trys to disconnect quick
        /// </summary>
        public void FastDisconnect()
        {
            // Sets only the flag. No gateway is disconnected, but Upload and Download return false
            // from now on until Connect succeeds again.
            this.isOffLine = true;
        }
        /// <summary>
        /// No implemented broadcast support, so just dummy implementation
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        public bool SendMessage(byte[] data, byte dataLength)
        {
            return false;
        }
        #endregion
        #region Conversion functions
        /// <summary>
        /// Parses hex text two characters at a time, so "0A1B" becomes {0x0A, 0x1B}. The result has
        /// Length/2 bytes. With an odd length the last Substring call throws
        /// ArgumentOutOfRangeException, and a pair that is not hex throws a FormatException.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            int i = 0;
            byte[] bytes = new byte[str.Length / 2];
            i = 0; while (i < str.Length)
            {
                bytes[i / 2] = byte.Parse(str.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
                i += 2;
            }
            return bytes;
        }
        /// <summary>
        /// Decodes every byte as ASCII and keeps embedded NUL characters; bytes above 0x7F become
        /// '?'.
        /// </summary>
        private static string GetString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 0, bytes.Count());
        }
        /// <summary>
        /// Decodes the first size bytes and cuts the text at the first NUL, so {0x41, 0x42, 0x00,
        /// 0x43} with size 4 gives "AB". A size larger than the array throws.
        /// </summary>
        private static string GetString(byte[] bytes, int size)
        {
            string ret = Encoding.ASCII.GetString(bytes, 0, size);
            int idx = ret.IndexOf("\0");
            if(idx>=0 && idx<ret.Length)
            {
                return ret.Substring(0, idx);
            }
            return ret;
        }
        /// <summary>
        /// Writes each character as two hex digits of its low byte, so "AB" becomes "4142";
        /// characters above 0xFF lose their high byte.
        /// </summary>
        private static string GetHexString(string str)
        {
            string hexVal = string.Empty;
            foreach (char c in str.ToCharArray())
            {
                hexVal += ((byte)c).ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Signed values are formatted as two's complement, so -1 gives "FF".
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
        /// Emits the bytes in BitConverter order, which on a little-endian host is least
        /// significant first: 0x12345678 becomes "78563412". The other multi-byte overloads below
        /// use the same order, which matches how BitConverter reads replies back in Upload.
        /// </summary>
        private static string GetHexString(uint value)
        {
            string hexVal = string.Empty;
            foreach (byte b in BitConverter.GetBytes(value))
            {
                hexVal += ((ushort)b).ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Same byte order as the uint overload; -2 becomes "FEFFFFFF" on a little-endian host.
        /// </summary>
        private static string GetHexString(int value)
        {
            string hexVal = string.Empty;
            foreach (byte b in BitConverter.GetBytes(value))
            {
                hexVal += ((ushort)b).ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Two bytes in BitConverter order, so 0x0102 becomes "0201" on a little-endian host.
        /// </summary>
        private static string GetHexString(ushort value)
        {
            string hexVal = string.Empty;
            foreach (byte b in BitConverter.GetBytes(value))
            {
                hexVal += ((ushort)b).ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Bytes are written in array order with no reordering, so {0x01, 0xAB} becomes "01AB".
        /// </summary>
        public static string GetHexString(byte[] value)
        {
            string hexVal = string.Empty;
            for (int i = 0; i < value.Count(); i++ )
            {
                hexVal += value[i].ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Concatenates each element's two bytes in BitConverter order, so {0x0102, 0x0304} becomes
        /// "02010403" on a little-endian host.
        /// </summary>
        private static string GetHexString(ushort[] value)
        {
            string hexVal = string.Empty;
            for (int i = 0; i < value.Count(); i++)
            {
                foreach (byte b in BitConverter.GetBytes(value[i]))
                {
                    hexVal += ((ushort)b).ToString("X2");
                }
            }
            return hexVal;
        }
        /// <summary>
        /// Signed 16-bit value in BitConverter order; -1 gives "FFFF".
        /// </summary>
        private static string GetHexString(short value)
        {
            string hexVal = string.Empty;
            foreach (byte b in BitConverter.GetBytes(value))
            {
                hexVal += ((ushort)b).ToString("X2");
            }
            return hexVal;
        }
        /// <summary>
        /// Emits the four IEEE 754 bytes in BitConverter order, so 1.0f becomes "0000803F" on a
        /// little-endian host.
        /// </summary>
        private static string GetHexString(float value)
        {
            string hexVal = string.Empty;
            foreach (byte b in BitConverter.GetBytes(value))
            {
                hexVal += ((ushort)b).ToString("X2");
            }
            return hexVal;
        }
        #endregion
        #region API
        /// <summary>
        /// Reads one entry from the drive behind gateway and stores the decoded value in entry. It
        /// returns false when off-line, when the wrapper reports -1, when a non-string reply has
        /// the wrong length, or when an array type is unsupported or fails to decode. It also
        /// returns false on an IOException, which sets HasHardwareError; an access violation
        /// instead tears the connection down through Kill. Otherwise it returns true, including for
        /// data types it does not decode.
        /// </summary>
        internal bool Upload(EoESDOGateway gateway, ODEntry entry)
        {
            // Download takes the same lock, so at most one SDO transfer runs through this instance
            // at a time.
            lock (EthernetConnection.ethernetConnection)
            {


                if (this.isOffLine)
                {
                    return false;
                }

                try
                {

                    // The index is narrowed to 16 bits and the subindex to 8 bits, as SDO
                    // addressing uses.
                    ushort ODidx = (ushort)entry.getIndex();
                    byte subIndex = 0;
                    int dataLength = 0;



                    // A subentry is read with its own size, or with a fixed 32 bytes if it is a
                    // string, and with its subindex; a main entry keeps subindex 0.
                    if (entry is ODSubEntry)
                    {
                        dataLength = (ushort)entry.size();
                        if (entry.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                        {
                            dataLength = 32;
                        }
                        subIndex = (byte)(entry as ODSubEntry).getSubindex();
                    }
                    else
                    {
                        // For a main entry the requested length is 64 bytes for the "faudsc"
                        // string and 32 for any other string. Everything else uses size times
                        // element count, so four 2-byte elements ask for 8 bytes; an element count
                        // of 0 leaves the plain size.
                        dataLength = (ushort)entry.size();
                        if (entry.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                        {
                            if (entry.ID.Equals("faudsc")) dataLength = 64;
                            else dataLength = 32;
                        }
                        else if (entry.getElementNumber() != 0)
                        {
                            dataLength = dataLength * (ushort)entry.getElementNumber();
                        }
                    }

                    // Reserves two hex digits per byte plus one, so an 8-byte request reserves 17
                    // characters; the wrapper writes the reply text into this builder.
                    StringBuilder hexText = new StringBuilder(dataLength * 2 + 1);

                    int retLength = 0;
                    try
                    {

                        // The wrapper returns the number of bytes received, or -1 on failure, in
                        // which case the entry is left unchanged.
                        retLength = eoEwrapper.EoESDO_Upload(gateway, ODidx, subIndex, (ushort)dataLength, hexText);

                        if (retLength == -1) return false;
                    }
                    catch (AccessViolationException ave)
                    {
                        // An access violation raised inside the wrapper is treated as fatal: the
                        // connection is killed and the slave count cleared before failure is
                        // reported.
                        Kill();
                        dataLength = 0;
                        return false;
                    }
                    StringBuilder trimmedHexText;
                    // Only strings may come back with a length different from the one requested;
                    // any other type with a mismatch is rejected.
                    if (retLength != dataLength)
                    {
                        if (entry.getDataType() != (ushort)OD_DataType.OCTET_STRING)
                        {
                            return false;
                        }
                        // Keeps the first retLength*2 characters, two hex digits per byte, so a
                        // 5-byte reply to a 32-byte request is cut to 10 characters. The builder
                        // is changed in place, and trimmedHexText refers to that same builder.
                        trimmedHexText = hexText.Remove(retLength * 2, (hexText.Length - (retLength * 2)));
                    }
                    else
                    {
                        trimmedHexText = hexText;
                    }


                    // A requested length of zero skips decoding, leaving the entry unchanged while
                    // the method still returns true.
                    if (dataLength > 0)
                    {

                        int entryType = entry.getDataType();
                        // Element-by-element decoding applies only to a main entry with more than
                        // one element whose value type is a .NET array; strings and all other
                        // entries go to the scalar switch.
                        if (entry is ODSubEntry == false && entry.getElementNumber() > 1 &&
                            entryType != (ushort)OD_DataType.OCTET_STRING && entry.getValueType().IsArray)
                        {
                            if (entryType == (ushort)OD_DataType.INTEGER16)
                            {
                                try
                                {
                                    byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                    // Allocates dataLength/2 elements, each read from two bytes in
                                    // BitConverter order; if the reply holds fewer bytes, ToInt16
                                    // throws and the catch returns false.
                                    short[] pos = new short[dataLength / 2];
                                    for (int i = 0; i < pos.Length; ++i)
                                    {
                                        pos[i] = BitConverter.ToInt16(byteArrayTrim, i * 2);
                                    }
                                    entry.setValue(pos);
                                }
                                catch (Exception ex)
                                {
                                    return false;
                                }
                            }
                            else if (entryType == (ushort)OD_DataType.UNSIGNED16)
                            {
                                try
                                {
                                    byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                    ushort[] pos = new ushort[dataLength / 2];
                                    for (int i = 0; i < pos.Length; ++i)
                                    {
                                        pos[i] = BitConverter.ToUInt16(byteArrayTrim, i * 2);
                                    }
                                    entry.setValue(pos);
                                }
                                catch (Exception ex)
                                {
                                    return false;
                                }
                            }
                            else if (entryType == (ushort)OD_DataType.UNSIGNED8)
                            {
                                try
                                {
                                    byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                    // Copies the first dataLength bytes one to one; a shorter
                                    // reply makes the indexer throw, and the catch returns false.
                                    byte[] pos = new byte[dataLength];
                                    for (int i = 0; i < pos.Length; ++i)
                                    {
                                        pos[i] = byteArrayTrim[i];
                                    }
                                    entry.setValue(pos);
                                }
                                catch (Exception ex)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Array entries of any other element type report failure without
                                // changing the entry.
                                return false;
                            }
                        }
                        else 
                        {
                            // Scalars are read from the start of the reply and any extra bytes are
                            // ignored. Too few bytes make BitConverter or the indexer throw, and
                            // this method does not catch that, so the exception reaches the
                            // caller.
                            switch (entryType)
                            {
                                case (ushort)OD_DataType.INTEGER8:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        // The byte is reinterpreted as signed, so 0xFF becomes -1.
                                        sbyte pos = (sbyte)byteArrayTrim[0];
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.UNSIGNED8:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        byte pos = byteArrayTrim[0];
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.INTEGER16:
                                    {
                                        /* Since the output buffer has a fixed length of 16 bytes, this seems to be too long for some values */
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        // Reads the first two bytes in BitConverter order, so on a
                                        // little-endian host the reply "3412" gives 0x1234.
                                        short pos = BitConverter.ToInt16(byteArrayTrim, 0);
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.UNSIGNED16:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        ushort pos = BitConverter.ToUInt16(byteArrayTrim, 0);
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.INTEGER32:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        Int32 pos = BitConverter.ToInt32(byteArrayTrim, 0);
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.UNSIGNED32:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        // Starts at 0, so a failed conversion stores 0 for any
                                        // entry other than "errorStackLen".
                                        uint pos = 0;
                                        try
                                        {
                                            pos = BitConverter.ToUInt32(byteArrayTrim, 0);
                                        }
                                        catch
                                        {
                                            // With fewer than four bytes ToUInt32 throws; for
                                            // "errorStackLen" the first byte is used instead, so a
                                            // reply of "05" stores 5.
                                            if ((entry.ID.Equals("errorStackLen"))) 
                                            {
                                                pos = byteArrayTrim[0];
                                            }
                                        }
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.REAL32:
                                    {
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        float pos = BitConverter.ToSingle(byteArrayTrim, 0);
                                        entry.setValue(pos);
                                        break;
                                    }
                                case (ushort)OD_DataType.OCTET_STRING:
                                    {
                                        // The whole trimmed reply is decoded with NUL bytes kept,
                                        // unlike GetValueOfEntry, which cuts the text at the first
                                        // NUL.
                                        byte[] byteArrayTrim = GetBytes(trimmedHexText.ToString());
                                        entry.setValue(GetString(byteArrayTrim));
                                        break;
                                    }
                                // Data types not listed leave the entry unchanged, and the method
                                // still returns true.
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    // An IOException from the transfer or the decoding marks the hardware as
                    // faulty; the connection stays on-line.
                    EthernetConnection.ethernetConnection.HasHardwareError = true;
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Downloads a value to the slave using SDO Inband
        /// </summary>
        /// <param name="clone"></param>
        /// <returns>True if sucessfully, false otherwise</returns>
        internal bool Download(EoESDOGateway gateway, ODEntry clone)
        {
            lock (EthernetConnection.ethernetConnection)
            {
                if (this.isOffLine)
                {
                    return false;
                }
                
                ushort ODidx = (ushort)clone.getIndex();
                byte subIndex = 0;
                int dataLength = 0;

                // Subentry sizing matches Upload, including the fixed 32 bytes for a string, so
                // that length is sent whatever the length of the string's hex text.
                if (clone is ODSubEntry)
                {
                    dataLength = (ushort)clone.size();
                    if (clone.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                    {
                        dataLength = 32;
                    }
                    subIndex = (byte)(clone as ODSubEntry).getSubindex();
                }
                else
                {
                    dataLength = (ushort)clone.size();
                    if (clone.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                    {
                        // Unlike Upload, a main-entry string is sent with the length of its
                        // current value, so "abc" is downloaded as 3 bytes; the value must be a
                        // string or the cast throws.
                        dataLength = ((string)clone.getValue()).Length;
                    }
                    else if (clone.getElementNumber() != 0)
                    {
                        // Size times element count, so 3 elements of 2 bytes send 6 bytes; an
                        // element count of 0 keeps the plain size.
                        dataLength = dataLength * (ushort)clone.getElementNumber();
                    }
                }

                try
                {
                    //get bytes from clone object
                    string hexVal = string.Empty;

                    int entryType = clone.getDataType();
                    // Array encoding applies to main entries with more than one element that are
                    // not strings; unlike Upload, the value type is not checked here.
                    if (clone is ODSubEntry == false && clone.getElementNumber() > 1 &&
                        entryType != (ushort)OD_DataType.OCTET_STRING)
                    {

                        if (entryType == (ushort)OD_DataType.UNSIGNED16)
                        {
                            // The value must be a boxed ushort[]; each element contributes two
                            // bytes in BitConverter order.
                            hexVal = GetHexString((ushort[])clone.getValue());
                        }
                        else if (entryType == (ushort)OD_DataType.UNSIGNED8)
                        {
                            byte[] arr = (byte[])clone.getValue();
                            // For byte arrays, the hex text is built from the bytes returned by
                            // clone.getBytes(), written in array order.
                            hexVal = GetHexString(clone.getBytes());
                            string hexString2 = GetHexString(arr);
                        }
                        else
                        {
                            // A plain Exception like this is not caught by the IOException
                            // handler, so it reaches the caller.
                            throw new Exception("Unsupported array");
                        }
                    }
                    else
                    {
                        // Each cast unboxes getValue(), so the stored object must have exactly the
                        // matching .NET type; an int stored for an UNSIGNED16 entry throws
                        // InvalidCastException.
                        switch (entryType)
                        {
                            case (ushort)OD_DataType.INTEGER8:
                                hexVal = GetHexString((sbyte)clone.getValue());
                                break;
                            case (ushort)OD_DataType.UNSIGNED8:
                                hexVal = GetHexString((byte)clone.getValue());
                                break;
                            case (ushort)OD_DataType.INTEGER16:
                                hexVal = GetHexString((short)clone.getValue());
                                break;
                            case (ushort)OD_DataType.UNSIGNED16:
                                hexVal = GetHexString((ushort)clone.getValue());
                                break;
                            case (ushort)OD_DataType.INTEGER32:
                                hexVal = GetHexString((int)clone.getValue());
                                break;
                            case (ushort)OD_DataType.UNSIGNED32:
                                hexVal = GetHexString((uint)clone.getValue());
                                break;
                            case (ushort)OD_DataType.REAL32:
                                hexVal = GetHexString((float)clone.getValue());
                                break;
                            case (ushort)OD_DataType.OCTET_STRING:
                                hexVal = GetHexString((string)clone.getValue());
                                break;
                            // A data type not listed leaves hexVal empty, yet the download below
                            // still runs with the computed length.
                            default:
                                break;
                        }
                    }

                    // Preset to -1, so only an actual 0 from the wrapper counts as success.
                    int error_code = -1;
                    try
                    {

                        error_code = eoEwrapper.EoESDO_Download(gateway, ODidx, subIndex, (ushort)dataLength, hexVal);
                    }
                    catch (AccessViolationException ave)
                    {
                        Kill();
                        return false;
                    }
                    if (error_code == 0)
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    // After flagging the hardware, this path falls through to return false.
                    EthernetConnection.ethernetConnection.HasHardwareError = true;
                }
                return false;
            }
        }
        /// <summary>
        /// Changes the time out of SDO communication
        /// </summary>
        /// <param name="sdo_timeout_ms"></param>
        /// <returns>True if sucessfully, false otherwise</returns>
        public bool ChangeTimeout(Int32 sdo_timeout_ms)
        {
            lock (EthernetConnection.ethernetConnection)
            {
                // DO Nothing
                return true;
            }
        }
        /// <summary>
        /// Decodes the entry's value from memory and adds the entry's size to index, ready for the
        /// caller's next entry. Every read starts at offset 0, so memory must begin at this entry's
        /// bytes. index moves before decoding, so it advances even when the method returns false.
        /// Failures in the array branch return false; failures in the scalar branch throw.
        /// </summary>
        public static bool GetValueOfEntry(ODEntry entry, byte[] memory, ref int index)
        {

            int entryType = entry.getDataType();

            int dataSize = 0;

            // Sizes follow Upload: a subentry uses its size, or 32 for a string; a main-entry
            // string is 64 bytes for "faudsc" and 32 otherwise.
            if (entry is ODSubEntry)
            {
                dataSize = (ushort)entry.size();
                if (entry.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                {
                    dataSize = 32;
                }
            }
            else
            {
                dataSize = (ushort)entry.size();
                if (entry.getDataType() == (ushort)OD_DataType.OCTET_STRING)
                {
                    if (entry.ID.Equals("faudsc")) dataSize = 64;
                    else dataSize = 32;
                }
                else if (entry.getElementNumber() > 1)
                {
                    /* For some of the objects, the result needs to be multiplied by the size. For the PDO mapping
                     * objects and the statistics, this seems to be done on the drive.
                     */
                    int idx = entry.getIndex();
                    // Entries with more than one element are multiplied by their count, except at
                    // the twelve listed indexes, two runs of six consecutive values, which keep a
                    // single size. So an entry of 4 two-byte elements at another index advances
                    // index by 8, but at a listed index by only 2.
                    if ((idx != 25136) && (idx != 25137) && (idx != 25138) && (idx != 25139) && (idx != 25140) && (idx != 25141) && 
                        (idx != 27184) && (idx != 27185) && (idx != 27186) && (idx != 27187) && (idx != 27188) && (idx != 27189) )
                    {
                        dataSize = dataSize * (ushort)entry.getElementNumber();
                    }
                }
            }
            index = index + dataSize;

            // Same array condition as in Upload; element counts come from dataSize, so at the
            // excluded indexes a 2-byte size yields a one-element 16-bit array.
            if (entry is ODSubEntry == false && entry.getElementNumber() > 1 &&
                entryType != (ushort)OD_DataType.OCTET_STRING && entry.getValueType().IsArray)
            {
                if (entryType == (ushort)OD_DataType.INTEGER16)
                {
                    try
                    {
                        short[] pos = new short[dataSize / 2];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            // Elements are read from the start of memory, two bytes each in
                            // BitConverter order; a buffer shorter than dataSize throws, and the
                            // catch returns false.
                            pos[i] = BitConverter.ToInt16(memory, i * 2);
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else if (entryType == (ushort)OD_DataType.UNSIGNED16)
                {
                    try
                    {
                        ushort[] pos = new ushort[dataSize / 2];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            pos[i] = BitConverter.ToUInt16(memory, i * 2);
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else if (entryType == (ushort)OD_DataType.UNSIGNED8)
                {
                    try
                    {
                        byte[] pos = new byte[dataSize];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            pos[i] = memory[i];
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Scalars are read from offset 0 with no check against dataSize; an empty or too
                // short buffer throws to the caller.
                switch (entryType)
                {
                    case (ushort)OD_DataType.INTEGER8:
                        // Reinterprets the byte as signed, so 0x80 becomes -128.
                        sbyte pos = (sbyte)memory[0];
                        entry.setValue(pos);
                        break;
                    case (ushort)OD_DataType.UNSIGNED8:
                        byte pos2 = memory[0];
                        entry.setValue(pos2);
                        break;
                    case (ushort)OD_DataType.INTEGER16:
                        /* Since the output buffer has a fixed length of 16 bytes, this seems to be too long for some values */
                        short pos3 = BitConverter.ToInt16(memory, 0);
                        entry.setValue(pos3);
                        break;
                    case (ushort)OD_DataType.UNSIGNED16:
                        ushort pos4 = BitConverter.ToUInt16(memory, 0);
                        entry.setValue(pos4);
                        break;
                    case (ushort)OD_DataType.INTEGER32:
                        Int32 pos5 = BitConverter.ToInt32(memory, 0);
                        entry.setValue(pos5);
                        break;
                    case (ushort)OD_DataType.UNSIGNED32:
                        // As in Upload, a buffer of fewer than four bytes falls back to its first
                        // byte only for "errorStackLen"; any other entry stores 0.
                        uint pos6 = 0;
                        try
                        {
                            pos6 = BitConverter.ToUInt32(memory, 0);
                        }
                        catch
                        {
                            if ((entry.ID.Equals("errorStackLen"))) 
                            {
                                pos6 = memory[0];
                            }
                        }
                        entry.setValue(pos6);
                        break;
                    case (ushort)OD_DataType.REAL32:
                        float pos7 = BitConverter.ToSingle(memory, 0);
                        entry.setValue(pos7);
                        break;
                    case (ushort)OD_DataType.OCTET_STRING:
                        // Decodes dataSize bytes as ASCII and stops at the first NUL, so memory
                        // must hold at least dataSize bytes.
                        entry.setValue(GetString(memory, dataSize));
                        break;
                    default:
                        break;
                }
            }
            // Reached for every scalar type, including types not listed, which leave the entry
            // untouched.
            return true;
        }

        /// <summary>
        /// Decodes a gateway upload reply held in memory, of length receivedSize, and adds the
        /// consumed size to index. Numeric scalars are not stored in entry itself but in the
        /// element of objectList that equals it, spread over that element's subnodes when it has
        /// any. Strings and arrays go into entry directly.
        /// </summary>
        public static bool GetValueOfEntry2(ODEntry entry, byte[] memory, int receivedSize, List<ODEntry> objectList, ref int index)
        {
            //This function is depending on the data which it gets from the gateway (upload)
            int entryType = entry.getDataType();

            int dataSize = 0;
            int arrayCount = 0;

            // The size worked out here from the type, the element count and the listed indexes is
            // kept only for IDs containing "drvtrdstc" and for "slaveMirrorObject"; every other
            // entry takes receivedSize below.
            dataSize = (ushort)entry.size();
            if (entry.getDataType() == (ushort)OD_DataType.OCTET_STRING)
            {
                if (entry.ID.Equals("faudsc")) dataSize = 64;
                else dataSize = 32;
            }
            else if (entry.getElementNumber() > 1)
            {
                int idx = entry.getIndex();
                // Multiplies by the element count, so 6 elements of 4 bytes give 24.
                dataSize = dataSize * (ushort)entry.getElementNumber();
            }
            else if (entry.getIndex() == 0x6236 ||
                     entry.getIndex() == 0x6A36)
            {
                // These two indexes are sized as three values of the entry's size, so 4 bytes
                // become 12.
                dataSize = dataSize * 3;
            }
            else if (entry.getIndex() == 0x68E4)
            {
                // Tripled for every entry at this index except "drvtrdposnum", which keeps a
                // single size; the next branch treats "drvtrdvelnum" the same way at 0x68E5.
                if (!entry.ID.Equals("drvtrdposnum")) dataSize = dataSize * 3;
            }
            else if (entry.getIndex() == 0x68E5)
            {
                if (!entry.ID.Equals("drvtrdvelnum")) dataSize = dataSize * 3;
            }
            else if (entry.getIndex() == 0x1011)
            {
                // Four times the entry's size at this index.
                dataSize = dataSize * 4;
            }

            if (!entry.ID.Contains("drvtrdstc")
                && !entry.ID.Equals("slaveMirrorObject")
                )
            {
                // For all other IDs the reply length decides how much is decoded and how far index
                // moves, so a 6-byte reply for an UNSIGNED16 entry yields three values.
                dataSize = receivedSize;
            }

            // index grows before any decoding, so it has already moved when the method later
            // returns false or throws.
            index = index + dataSize;

            if (entry.getValueType().IsArray)
            {
                arrayCount++;
            }
            if (entry.ID.Equals("manhdwver"))
            {
                arrayCount++;
            }
            if (entry.ID.Equals("mandevnam"))
            {
                arrayCount++;
            }
            //variable with multiple entries e.g. drvtrdstc etc.
            if (entry is ODSubEntry == false && entry.getElementNumber() > 1 &&
                entryType != (ushort)OD_DataType.OCTET_STRING && entry.getValueType().IsArray)
            { 
                // Same array decoding as in GetValueOfEntry, but the element count comes from
                // dataSize, which is usually receivedSize, so a 10-byte reply gives five 16-bit
                // elements whatever the entry's element count; values go to entry itself.
                if (entryType == (ushort)OD_DataType.INTEGER16)
                {
                    try
                    {
                        short[] pos = new short[dataSize / 2];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            pos[i] = BitConverter.ToInt16(memory, i * 2);
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else if (entryType == (ushort)OD_DataType.UNSIGNED16)
                {
                    try
                    {
                        ushort[] pos = new ushort[dataSize / 2];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            pos[i] = BitConverter.ToUInt16(memory, i * 2);
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else if (entryType == (ushort)OD_DataType.UNSIGNED8)
                {
                    try
                    {
                        byte[] pos = new byte[dataSize];
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            pos[i] = memory[i];
                        }
                        entry.setValue(pos);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }    
                }
                else
                {
                    return false;
                }
            }
            else
            {
                //single entries
                bool containsSubentries = false;
                // Shared by the numeric cases: containsSubentriesCount and subEntryCounter
                // describe the subnode range of the matching list element, j indexes that element,
                // and readedSize is the byte offset into memory.
                int containsSubentriesCount = 0;
                int subEntryCounter = 0;
                int j = 0;

                int i;
                int readedSize = 0;

                switch (entryType)
                {
                    // The numeric cases below differ only in value width and conversion; each
                    // finds the matching list element and then writes values in sequence.
                    case (ushort)OD_DataType.INTEGER8:

                        // One value per byte of dataSize, so a 3-byte reply gives three INTEGER8
                        // values.
                        i = dataSize / 1;
                        readedSize = 0;
                        // Finds the first list element equal to entry. If none is equal, j ends at
                        // objectList.Count and the first write below throws
                        // ArgumentOutOfRangeException whenever at least one value is due.
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                // When the match has subnodes, writing starts at the subnode whose
                                // ID equals entry.ID, or at subnode 0 if none does.
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        // Each pass consumes one value from memory. With subnodes, values go to
                        // consecutive subnodes and stop once the last one is filled, so 4 values
                        // starting at subnode 3 of 5 fill only subnodes 3 and 4.
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                sbyte pos = (sbyte)memory[readedSize];
                                objectList[j].subNodes[subEntryCounter].setValue(pos);
                                subEntryCounter++;
                            }
                            else
                            {
                                // Without subnodes every value is written to the same element, so
                                // only the last one remains. The value lands in objectList[j], and
                                // reaches entry only if that element is the same object.
                                sbyte pos = (sbyte)memory[readedSize];
                                objectList[j].setValue(pos);
                            }
                            readedSize++;
                        }
                        break;
                    // Repeats the INTEGER8 steps with unsigned bytes.
                    case (ushort)OD_DataType.UNSIGNED8:
                        i = dataSize / 1;
                        readedSize = 0;
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                byte pos2 = memory[readedSize];
                                objectList[j].subNodes[subEntryCounter].setValue(pos2);
                                subEntryCounter++;
                            }
                            else
                            {
                                byte pos2 = memory[readedSize];
                                objectList[j].setValue(pos2);
                            }
                            readedSize++;
                        }
                        break;
                    case (ushort)OD_DataType.INTEGER16:
                        // Two bytes per value, so a 6-byte reply gives three values read at
                        // offsets 0, 2 and 4 in BitConverter order.
                        i = dataSize / 2;
                        readedSize = 0;
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                short pos3 = BitConverter.ToInt16(memory, readedSize);
                                objectList[j].subNodes[subEntryCounter].setValue(pos3);
                                subEntryCounter++;
                            }
                            else
                            {
                                short pos3 = BitConverter.ToInt16(memory, readedSize);
                                objectList[j].setValue(pos3);
                            }
                            readedSize = readedSize + 2;
                        }
                        break;
                    // Repeats the INTEGER16 steps with unsigned values.
                    case (ushort)OD_DataType.UNSIGNED16:
                        i = dataSize / 2;
                        readedSize = 0;
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                ushort pos4 = BitConverter.ToUInt16(memory, readedSize);
                                objectList[j].subNodes[subEntryCounter].setValue(pos4);
                                subEntryCounter++;
                            }
                            else
                            {
                                ushort pos4 = BitConverter.ToUInt16(memory, readedSize);
                                objectList[j].setValue(pos4);
                            }
                            readedSize = readedSize + 2;
                        }
                        break;
                    case (ushort)OD_DataType.INTEGER32:
                        // Four bytes per value; any remainder is left unread, so a 10-byte reply
                        // gives two values.
                        i = dataSize / 4;
                        readedSize = 0;
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                Int32 pos5 = BitConverter.ToInt32(memory, readedSize);
                                objectList[j].subNodes[subEntryCounter].setValue(pos5);
                                subEntryCounter++;
                            }
                            else
                            {
                                Int32 pos5 = BitConverter.ToInt32(memory, readedSize);
                                objectList[j].setValue(pos5);
                            }
                            readedSize = readedSize + 4;
                        }
                        break;
                    case (ushort)OD_DataType.UNSIGNED32:
                        // Four bytes per value, as in INTEGER32, with the "errorStackLen" fallback
                        // applied at the current offset.
                        i = dataSize / 4;
                        readedSize = 0;

                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }

                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                // If the conversion runs past the end of the buffer, the value is
                                // the single byte at readedSize for "errorStackLen" and 0
                                // otherwise; readedSize still advances by 4.
                                uint pos6 = 0;
                                try
                                {
                                    pos6 = BitConverter.ToUInt32(memory, readedSize);
                                }
                                catch
                                {
                                    if ((entry.ID.Equals("errorStackLen"))) 
                                    {
                                        pos6 = memory[readedSize];
                                    }
                                }
                                objectList[j].subNodes[subEntryCounter].setValue(pos6);
                                subEntryCounter++;
                            }
                            else
                            {
                                uint pos6 = 0;
                                try
                                {
                                    pos6 = BitConverter.ToUInt32(memory, readedSize);
                                }
                                catch
                                {
                                    if ((entry.ID.Equals("errorStackLen"))) 
                                    {
                                        pos6 = memory[readedSize];
                                    }
                                }
                                objectList[j].setValue(pos6);
                            }
                            readedSize = readedSize + 4;
                        }
                        break;
                    case (ushort)OD_DataType.REAL32:
                        // Reads four-byte IEEE 754 values at offsets 0, 4, 8 and so on.
                        i = dataSize / 4;
                        readedSize = 0;
                        for (j = 0; j < objectList.Count; j++)
                        {
                            ODEntry currentObject = objectList[j];
                            if (currentObject.Equals(entry))
                            {
                                if (currentObject.hasSubEntries())
                                {
                                    containsSubentries = true;
                                    containsSubentriesCount = currentObject.subNodes.Count;
                                    for (int k = 0; k < containsSubentriesCount; k++)
                                    {
                                        if (currentObject.subNodes[k].ID.Equals(entry.ID))
                                        {
                                            subEntryCounter = k;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    containsSubentries = false;
                                }
                                break;
                            }
                        }
                        while (i-- > 0)
                        {
                            if (containsSubentries)
                            {
                                if (subEntryCounter >= containsSubentriesCount)
                                {
                                    break;
                                }
                                float pos7 = BitConverter.ToSingle(memory, readedSize);
                                objectList[j].subNodes[subEntryCounter].setValue(pos7);
                                subEntryCounter++;
                            }
                            else
                            {
                                float pos7 = BitConverter.ToSingle(memory, readedSize);
                                objectList[j].setValue(pos7);
                            }
                            readedSize = readedSize + 4;
                        }
                        break;
                    case (ushort)OD_DataType.OCTET_STRING:
                        // Strings go to entry itself, decoding dataSize bytes and stopping at the
                        // first NUL; for IDs other than the two exceptions, dataSize here is
                        // receivedSize.
                        entry.setValue(GetString(memory, dataSize));
                        break;
                    // Data types not listed leave every entry unchanged.
                    default:
                        break;
                }
            }
            // Returned whenever no array decode failed and no scalar read threw, including when no
            // value was due at all.
            return true;
        }

        #endregion

    }
}
