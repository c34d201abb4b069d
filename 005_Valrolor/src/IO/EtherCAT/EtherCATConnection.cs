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

        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int ecat_upload(ushort slave, ushort index, byte sub, ref ushort siz, StringBuilder result);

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

        public int Upload(ushort slave, ushort index, byte sub, ushort siz, StringBuilder result)
        {
            int num = ecat_upload(slave, index, sub, ref siz, result);
            if (num == 0)
            {
                return siz;
            }
            return num;
        }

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
        private static EtherCATConnection etherCATConnection;
        private EcatBridgeWrapper ecatBridgeWrapper;

        private short ec_slaveCount;

        public const short ECAT_ERROR = -1;

        public const short ECAT_DISCONNECTED = 0;

        public const ushort ECAT_INIT = 1;

        public const ushort ECAT_PREOP = 2;

        public const ushort ECAT_BOOT = 3;

        private bool isOffLine;

        private bool hasHardwareError;

        private int timeoutRxThread = 1;

        private MsgError? canErrorFrame;

        private string bootingMessage = string.Empty;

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

        private EtherCATConnection()
        {
            ecatBridgeWrapper = new EcatBridgeWrapper();
            errorStack = new Stack<string>();
        }

        public static EtherCATConnection getInstance()
        {
            if (etherCATConnection == null)
            {
                etherCATConnection = new EtherCATConnection();
            }
            return etherCATConnection;
        }

        public string[] GetAvailableBaudRates(string Nic)
        {
            string[] array = new string[1] { "100Mbps" };
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                int num = 0;
                NetworkInterface[] array2 = allNetworkInterfaces;
                foreach (NetworkInterface networkInterface in array2)
                {
                    if (networkInterface.Name.Equals(Nic))
                    {
                        array[0] = (allNetworkInterfaces[num].Speed / 1000000).ToString() + " Mbps";
                    }
                    num++;
                }
            }
            return array;
        }

        public string[] GetAvailableBaudRates()
        {
            string[] array = new string[1] { "100Mbps" };
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                array[0] = allNetworkInterfaces[0].Speed.ToString();
            }
            return array;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public IChannel OpenChannel(uint COBID, uint mask, IChannelDirection direction)
        {
            return null;
        }

        public void CloseChannel(byte chnNo)
        {
        }

        public void Connect(string port, string baud)
        {
            Connect(port);
        }

        public bool IsAlive()
        {
            ushort num = 1;
            try
            {
                num = ecatBridgeWrapper.GetState();
            }
            catch (AccessViolationException)
            {
                Kill();
            }
            return num == 2;
        }

        private void Connect(string port)
        {
            string empty = string.Empty;
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allNetworkInterfaces != null && allNetworkInterfaces.Count() > 0)
            {
                int num = 0;
                NetworkInterface[] array = allNetworkInterfaces;
                foreach (NetworkInterface networkInterface in array)
                {
                    if (networkInterface.Name.Equals(port))
                    {
                        empty = allNetworkInterfaces[num].Id;
                    }
                    num++;
                }
            }
            ec_slaveCount = (short)ecatBridgeWrapper.Connect(empty);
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
                for (ushort num2 = 1; num2 <= ec_slaveCount; num2++)
                {
                    if (ecatBridgeWrapper.SetState(2, num2) != 2)
                    {
                        Disconnect();
                        throw new Exception("Invalid state found on slave " + num2 + "!");
                    }
                }
                isOffLine = false;
                etherCATConnection.HasHardwareError = false;
                CheckEmergencies();
            }
            else
            {
                Disconnect();
                throw new Exception("No slave found!");
            }
        }

        public void CheckEmergencies()
        {
            StringBuilder stringBuilder = new StringBuilder(200);
            while (ecatBridgeWrapper.HasErrorOrEmergency(stringBuilder))
            {
                errorStack.Push(stringBuilder.ToString());
            }
        }

        public ushort SetState(ushort state, ushort slave)
        {
            return ecatBridgeWrapper.SetState(state, slave);
        }

        public ushort SetBootStateWithMbxConfig(ushort slave, ushort startAddSM0, ushort startAddSM1, ushort mbxSize)
        {
            return ecatBridgeWrapper.SetBootStateWithMbxConfig(slave, startAddSM0, startAddSM1, mbxSize);
        }

        public bool DetectHardware(string nic_id)
        {
            string[] array = ScanNics();
            if (array != null)
            {
                string[] array2 = array;
                foreach (string text in array2)
                {
                    if (nic_id.Equals(text))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static string[] ScanNics()
        {
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<string> list = new List<string>();
            int num = 0;
            NetworkInterface[] array = allNetworkInterfaces;
            foreach (NetworkInterface networkInterface in array)
            {
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && !networkInterface.Description.ToLower().Contains("wifi") && !networkInterface.Description.ToLower().Contains("wireless") && !networkInterface.Description.ToLower().Contains("virtual") && !networkInterface.Description.ToLower().Contains("vmware") && !networkInterface.Description.ToLower().Contains("loopback") && !networkInterface.Description.ToLower().Contains("ndis") && !networkInterface.Description.ToLower().Contains("bluetooth"))
                {
                    list.Add(networkInterface.Name);
                }
            }
            string[] array2 = new string[list.Count];
            foreach (string item in list)
            {
                array2[num++] = item;
            }
            return array2;
        }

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

        public void Disconnect()
        {
            if (ec_slaveCount > 0)
            {
                for (ushort num = 1; num <= ec_slaveCount; num++)
                {
                    if (ecatBridgeWrapper.GetState() != 1)
                    {
                        ecatBridgeWrapper.SetState(1, num);
                    }
                }
            }
            ecatBridgeWrapper.Disconnect();
            isOffLine = true;
        }

        public void FastDisconnect()
        {
            ecatBridgeWrapper.Disconnect();
            isOffLine = true;
        }

        public bool SendMessage(byte[] data, byte dataLength)
        {
            return false;
        }

        private void ReceiveThreadFunc()
        {
        }

        private static byte[] GetBytes(string str)
        {
            byte[] array = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
            {
                array[i / 2] = byte.Parse(str.Substring(i, 2), NumberStyles.HexNumber);
            }
            return array;
        }

        private static string GetString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 0, bytes.Count());
        }

        private static string GetHexString(string str)
        {
            string text = string.Empty;
            char[] array = str.ToCharArray();
            foreach (char c in array)
            {
                text += ((byte)c).ToString("X2");
            }
            return text;
        }

        private static string GetHexString(sbyte obj)
        {
            return ((sbyte)obj).ToString("X2");
        }

        private static string GetHexString(byte obj)
        {
            return obj.ToString("X2");
        }

        private static string GetHexString(uint obj)
        {
            string text = string.Empty;
            byte[] bytes = BitConverter.GetBytes(obj);
            foreach (byte b in bytes)
            {
                text += ((ushort)b).ToString("X2");
            }
            return text;
        }

        private static string GetHexString(int obj)
        {
            string text = string.Empty;
            byte[] bytes = BitConverter.GetBytes(obj);
            foreach (byte b in bytes)
            {
                text += ((ushort)b).ToString("X2");
            }
            return text;
        }

        private static string GetHexString(ushort obj)
        {
            string text = string.Empty;
            byte[] bytes = BitConverter.GetBytes(obj);
            foreach (byte b in bytes)
            {
                text += ((ushort)b).ToString("X2");
            }
            return text;
        }

        private static string GetHexString(byte[] obj)
        {
            string text = string.Empty;
            for (int i = 0; i < obj.Count(); i++)
            {
                ushort num = obj[i];
                text += num.ToString("X2");
            }
            return text;
        }

        private static string GetHexString(ushort[] obj)
        {
            string text = string.Empty;
            for (int i = 0; i < obj.Count(); i++)
            {
                byte[] bytes = BitConverter.GetBytes(obj[i]);
                foreach (byte b in bytes)
                {
                    text += ((ushort)b).ToString("X2");
                }
            }
            return text;
        }

        private static string GetHexString(short obj)
        {
            string text = string.Empty;
            byte[] bytes = BitConverter.GetBytes(obj);
            foreach (byte b in bytes)
            {
                text += ((ushort)b).ToString("X2");
            }
            return text;
        }

        private static string GetHexString(float obj)
        {
            string text = string.Empty;
            byte[] bytes = BitConverter.GetBytes(obj);
            foreach (byte b in bytes)
            {
                text += ((ushort)b).ToString("X2");
            }
            return text;
        }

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
                int num = 0;
                if (entry is ODSubEntry)
                {
                    num = (ushort)entry.size();
                    if (entry.getDataType() == 9)
                    {
                        num = 32;
                    }
                    sub = (byte)(entry as ODSubEntry).getSubindex();
                }
                else
                {
                    num = (ushort)entry.size();
                    if (entry.getDataType() == 9)
                    {
                        if (entry.ID.Equals("faudsc"))
                        {
                            num = 64;
                        }
                        else
                        {
                            num = 32;
                        }
                    }
                    else if (entry.getElementNumber() != 0)
                    {
                        num *= (ushort)entry.getElementNumber();
                    }
                }
                try
                {
                    StringBuilder stringBuilder = new StringBuilder(num * 2 + 1);
                    try
                    {
                        num = ecatBridgeWrapper.Upload(slave, index, sub, (ushort)num, stringBuilder);
                    }
                    catch (AccessViolationException)
                    {
                        Kill();
                        num = 0;
                    }
                    if (num > 0)
                    {
                        int dataType = entry.getDataType();
                        if (!(entry is ODSubEntry) && entry.getElementNumber() > 1 && dataType != 9 && entry.getValueType().IsArray)
                        {
                            if (dataType == 3)
                            {
                                try
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    short[] array3 = new short[num / 2];
                                    for (int j = 0; j < array3.Length; j++)
                                    {
                                        array3[j] = BitConverter.ToInt16(bytes, j * 2);
                                    }
                                    entry.setValue(array3);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            if (dataType == 6)
                            {
                                try
                                {
                                    byte[] bytes2 = GetBytes(stringBuilder.ToString());
                                    ushort[] array4 = new ushort[num / 2];
                                    for (int k = 0; k < array4.Length; k++)
                                    {
                                        array4[k] = BitConverter.ToUInt16(bytes2, k * 2);
                                    }
                                    entry.setValue(array4);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            if (dataType == 5)
                            {
                                try
                                {
                                    byte[] bytes3 = GetBytes(stringBuilder.ToString());
                                    byte[] array5 = new byte[num];
                                    for (int l = 0; l < array5.Length; l++)
                                    {
                                        array5[l] = bytes3[l];
                                    }
                                    entry.setValue(array5);
                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            return false;
                        }
                        switch (dataType)
                        {
                            case 2:
                                {
                                    byte[] bytes6 = GetBytes(stringBuilder.ToString());
                                    sbyte value = (sbyte)bytes6[0];
                                    entry.setValue(value);
                                    break;
                                }
                            case 5:
                                {
                                    byte[] bytes5 = GetBytes(stringBuilder.ToString());
                                    byte value3 = bytes5[0];
                                    entry.setValue(value3);
                                    break;
                                }
                            case 3:
                                {
                                    byte[] bytes7 = GetBytes(stringBuilder.ToString());
                                    short value4 = BitConverter.ToInt16(bytes7, 0);
                                    entry.setValue(value4);
                                    break;
                                }
                            case 6:
                                {
                                    byte[] bytes2 = GetBytes(stringBuilder.ToString());
                                    ushort value2 = BitConverter.ToUInt16(bytes2, 0);
                                    entry.setValue(value2);
                                    break;
                                }
                            case 4:
                                {
                                    byte[] bytes4 = GetBytes(stringBuilder.ToString());
                                    int value5 = BitConverter.ToInt32(bytes4, 0);
                                    entry.setValue(value5);
                                    break;
                                }
                            case 7:
                                {
                                    byte[] bytes3 = GetBytes(stringBuilder.ToString());
                                    uint num2 = 0u;
                                    try
                                    {
                                        num2 = BitConverter.ToUInt32(bytes3, 0);
                                    }
                                    catch
                                    {
                                        if (entry.ID.Equals("errorStackLen"))
                                        {
                                            num2 = bytes3[0];
                                        }
                                    }
                                    entry.setValue(num2);
                                    break;
                                }
                            case 8:
                                {
                                    byte[] bytes = GetBytes(stringBuilder.ToString());
                                    float num3 = BitConverter.ToSingle(bytes, 0);
                                    entry.setValue(num3);
                                    break;
                                }
                            case 9:
                                {
                                    byte[] bytes8 = GetBytes(stringBuilder.ToString());
                                    string value6 = GetString(bytes8);
                                    entry.setValue(value6);
                                    break;
                                }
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
                int num = 0;
                if (clone is ODSubEntry)
                {
                    num = (ushort)clone.size();
                    if (clone.getDataType() == 9)
                    {
                        num = 32;
                    }
                    sub = (byte)(clone as ODSubEntry).getSubindex();
                }
                else
                {
                    num = (ushort)clone.size();
                    if (clone.getDataType() == 9)
                    {
                        num = ((string)clone.getValue()).Length;
                    }
                    else if (clone.getElementNumber() != 0)
                    {
                        num *= (ushort)clone.getElementNumber();
                    }
                }
                try
                {
                    string text = string.Empty;
                    int dataType = clone.getDataType();
                    if (!(clone is ODSubEntry) && clone.getElementNumber() > 1 && dataType != 9)
                    {
                        if (dataType == 6)
                        {
                            ushort[] array = (ushort[])clone.getValue();
                            text = GetHexString(array);
                        }
                        else if (dataType == 5)
                        {
                            byte[] array2 = (byte[])clone.getValue();
                            text = GetHexString(clone.getBytes());
                            GetHexString(array2);
                        }
                        else
                        {
                            throw new Exception("Unsupported array");
                        }
                    }
                    else
                    {
                        switch (dataType)
                        {
                            case 2:
                                {
                                    sbyte obj = (sbyte)clone.getValue();
                                    text = GetHexString(obj);
                                    break;
                                }
                            case 5:
                                {
                                    byte obj5 = (byte)clone.getValue();
                                    text = GetHexString(obj5);
                                    break;
                                }
                            case 3:
                                {
                                    short obj7 = (short)clone.getValue();
                                    text = GetHexString(obj7);
                                    break;
                                }
                            case 6:
                                {
                                    ushort obj4 = (ushort)clone.getValue();
                                    text = GetHexString(obj4);
                                    break;
                                }
                            case 4:
                                {
                                    int obj3 = (int)clone.getValue();
                                    text = GetHexString(obj3);
                                    break;
                                }
                            case 7:
                                {
                                    uint obj2 = (uint)clone.getValue();
                                    text = GetHexString(obj2);
                                    break;
                                }
                            case 8:
                                {
                                    float obj6 = (float)clone.getValue();
                                    text = GetHexString(obj6);
                                    break;
                                }
                            case 9:
                                {
                                    string obj = (string)clone.getValue();
                                    text = GetHexString(obj);
                                    break;
                                }
                        }
                    }
                    int num2 = -1;
                    try
                    {
                        num2 = ecatBridgeWrapper.Download(slave, index, sub, (ushort)num, text);
                    }
                    catch (AccessViolationException)
                    {
                        Kill();
                        return false;
                    }
                    if (num2 == 0)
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

        public int FoEDownload(ushort slave, string fileName)
        {
            return ecatBridgeWrapper.FoeDownload(slave, fileName);
        }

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
