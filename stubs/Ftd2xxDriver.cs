// Stand-in for the native FTD2XX USB driver (a device driver that can't be had here), called by the
// managed FTDI wrapper of 005. It offers the simulated FTDI cables of Cables; each cable carries the
// 8-byte frames the code writes to the SimulatedDrive behind it: the cable acknowledges a frame with
// 0x61 and queues the drive's 8-byte answer, a single 0x61 byte from the host is the host's own ack.
// Calls return the driver's status codes (0 = ok, 2 = device not found, 3 = not opened, 4 = io error).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs
{
    public class SimulatedFtdiCable
    {
        public string SerialNumber { get; set; }
        public uint DeviceType { get; set; } = 5;
        public int ComPort { get; set; }
        public SimulatedDrive Drive { get; set; }
        public byte Latency { get; set; } = 16;
        public uint BaudRate { get; set; }
        public bool IsOpen { get; internal set; }
        internal readonly Queue<byte> Rx = new Queue<byte>();
        internal readonly List<byte> Tx = new List<byte>();
        internal uint ReadTimeout = 1000;

        internal void Receive(byte[] data, int count)
        {
            lock (Rx)
            {
                for (int i = 0; i < count; i++) Tx.Add(data[i]);
                while (Tx.Count > 0 && Tx.Count < 8 && Tx[0] == 0x61) Tx.RemoveAt(0);
                while (Tx.Count >= 8)
                {
                    byte[] frame = Tx.GetRange(0, 8).ToArray();
                    Tx.RemoveRange(0, 8);
                    Rx.Enqueue(0x61);
                    byte[] answer = Drive == null ? null : Drive.HandleSdo(frame);
                    if (answer != null) foreach (byte b in answer) Rx.Enqueue(b);
                }
                Monitor.PulseAll(Rx);
            }
        }
    }

    public static class Ftd2xxDriver
    {
        public const uint OK = 0, DEVICE_NOT_FOUND = 2, DEVICE_NOT_OPENED = 3, IO_ERROR = 4;

        public static readonly List<SimulatedFtdiCable> Cables = new List<SimulatedFtdiCable>();

        /// <summary>
        /// An unknown or closed handle makes the calls below return 3 in this stub. The real FTD2XX
        /// driver reports a bad handle as FT_INVALID_HANDLE (1).
        /// </summary>
        private static SimulatedFtdiCable Open(IntPtr handle)
        {
            int i = (int)handle - 1;
            lock (Cables)
                return i >= 0 && i < Cables.Count && Cables[i].IsOpen ? Cables[i] : null;
        }

        private static uint Do(IntPtr handle, Action<SimulatedFtdiCable> action)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            action(cable);
            return OK;
        }

        public static uint FT_CreateDeviceInfoList(ref uint count)
        {
            lock (Cables) count = (uint)Cables.Count;
            return OK;
        }

        public static uint FT_GetDeviceInfoDetail(uint index, ref uint type, ref string serialNumber)
        {
            lock (Cables)
            {
                if (index >= Cables.Count) return DEVICE_NOT_FOUND;
                type = Cables[(int)index].DeviceType;
                serialNumber = Cables[(int)index].SerialNumber;
            }
            return OK;
        }

        public static uint FT_OpenBySerialNumber(string serialNumber, ref IntPtr handle)
        {
            // Opening a cable that is already open succeeds again here and clears its queues. The
            // real driver refuses to open a device that is already open.
            lock (Cables)
                for (int i = 0; i < Cables.Count; i++)
                    if (Cables[i].SerialNumber == serialNumber)
                    {
                        Cables[i].IsOpen = true;
                        lock (Cables[i].Rx) { Cables[i].Rx.Clear(); Cables[i].Tx.Clear(); }
                        handle = (IntPtr)(i + 1);
                        return OK;
                    }
            return DEVICE_NOT_FOUND;
        }

        public static uint FT_Close(IntPtr handle)
        {
            return Do(handle, c => c.IsOpen = false);
        }

        public static uint FT_SetBaudRate(IntPtr handle, uint baud)
        {
            return Do(handle, c => c.BaudRate = baud);
        }

        public static uint FT_SetLatencyTimer(IntPtr handle, byte latency)
        {
            return Do(handle, c => c.Latency = latency);
        }

        public static uint FT_GetLatencyTimer(IntPtr handle, ref byte latency)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            latency = cable.Latency;
            return OK;
        }

        public static uint FT_SetTimeouts(IntPtr handle, uint readTimeout, uint writeTimeout)
        {
            // The write timeout is ignored in this stub, unlike the real driver, which applies it
            // to FT_Write.
            return Do(handle, c => c.ReadTimeout = readTimeout);
        }

        public static uint FT_Purge(IntPtr handle, uint mask)
        {
            return Do(handle, c =>
            {
                lock (c.Rx)
                {
                    if ((mask & 1) != 0) c.Rx.Clear();
                    if ((mask & 2) != 0) c.Tx.Clear();
                }
            });
        }

        public static uint FT_GetComPortNumber(IntPtr handle, ref int comPort)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            comPort = cable.ComPort;
            return OK;
        }

        public static uint FT_Write(IntPtr handle, byte[] buffer, uint count, ref uint written)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            cable.Receive(buffer, (int)count);
            written = count;
            return OK;
        }

        public static uint FT_Read(IntPtr handle, byte[] buffer, uint count, ref uint read)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            read = 0;
            DateTime end = DateTime.Now.AddMilliseconds(cable.ReadTimeout);
            lock (cable.Rx)
            {
                while (read < count)
                {
                    if (cable.Rx.Count > 0) buffer[read++] = cable.Rx.Dequeue();
                    else if (!Monitor.Wait(cable.Rx, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds))) break;
                }
            }
            return OK;
        }

        public static uint FT_GetQueueStatus(IntPtr handle, ref uint rxBytes)
        {
            SimulatedFtdiCable cable = Open(handle);
            if (cable == null) return DEVICE_NOT_OPENED;
            lock (cable.Rx) rxBytes = (uint)cable.Rx.Count;
            return OK;
        }

        public static uint FT_ResetPort(IntPtr handle)
        {
            return FT_Purge(handle, 3);
        }
    }
}
