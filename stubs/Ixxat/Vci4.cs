// Stand-in for the IXXAT VCI 4 .NET API (Ixxat.Vci4, Ixxat.Vci4.Bal.Can), which is a device driver and
// not served here. Only the members the code calls. One simulated USB-to-CAN adapter is present; the
// frames written to its channel go to the nodes of SimulatedCanNetwork, whose answers come back through
// the channel's reader. Starting the line puts the package drive on an empty bus (SimulatedCanNetwork).
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace Ixxat.Vci4
{
    public class VciException : Exception
    {
        public VciException(string message) : base(message) { }
    }

    public interface IBalObject : IDisposable
    {
        object OpenSocket(byte portNo, Type socketType);
    }

    public interface IVciDevice : IDisposable
    {
        string Description { get; }
        object UniqueHardwareId { get; }
        IBalObject OpenBusAccessLayer();
    }

    public interface IVciDeviceList : IEnumerable, IDisposable { }

    public interface IVciDeviceManager : IDisposable
    {
        IVciDeviceList GetDeviceList();
    }

    internal class VciDeviceManager : IVciDeviceManager
    {
        public IVciDeviceList GetDeviceList()
        {
            return new DeviceList();
        }

        public void Dispose() { }

        private class DeviceList : List<IVciDevice>, IVciDeviceList
        {
            public DeviceList() { Add(new Bal.Can.SimulatedDevice()); }
            public void Dispose() { }
        }
    }

    public class MessageFactory
    {
        public object CreateMsg(Type type)
        {
            // The requested type is ignored and a CanMessage is always returned, whereas the VCI
            // factory creates an object of the type asked for.
            return new Bal.Can.CanMessage();
        }
    }

    public class VciServer
    {
        private static readonly VciServer server = new VciServer();
        public IVciDeviceManager DeviceManager { get { return new VciDeviceManager(); } }
        public MessageFactory MsgFactory { get; } = new MessageFactory();

        public static VciServer Instance()
        {
            return server;
        }
    }
}

namespace Ixxat.Vci4.Bal.Can
{
    public struct CanBitrate : IEquatable<CanBitrate>
    {
        public byte Btr0 { get; }
        public byte Btr1 { get; }

        public CanBitrate(byte btr0, byte btr1)
        {
            Btr0 = btr0;
            Btr1 = btr1;
        }

        public static readonly CanBitrate Empty = new CanBitrate(0, 0);
        public static readonly CanBitrate Cia20KBit = new CanBitrate(0x18, 0x1C);
        public static readonly CanBitrate Cia50KBit = new CanBitrate(0x09, 0x1C);
        public static readonly CanBitrate _100KBit = new CanBitrate(0x04, 0x1C);
        public static readonly CanBitrate Cia125KBit = new CanBitrate(0x03, 0x1C);
        public static readonly CanBitrate Cia250KBit = new CanBitrate(0x01, 0x1C);
        public static readonly CanBitrate Cia500KBit = new CanBitrate(0x00, 0x1C);
        public static readonly CanBitrate Cia1000KBit = new CanBitrate(0x00, 0x14);

        public bool Equals(CanBitrate other) { return Btr0 == other.Btr0 && Btr1 == other.Btr1; }
        public override bool Equals(object obj) { return obj is CanBitrate b && Equals(b); }
        public override int GetHashCode() { return Btr0 << 8 | Btr1; }
        public static bool operator ==(CanBitrate a, CanBitrate b) { return a.Equals(b); }
        public static bool operator !=(CanBitrate a, CanBitrate b) { return !a.Equals(b); }
    }

    public enum CanMsgFrameType { Data, Info, Error, Status, Wakeup, TimeOverrun, TimeReset }
    public enum CanMsgInfoValue { Start = 1, Stop = 2, Reset = 3 }
    [Flags] public enum CanOperatingModes { Undefined = 0, Standard = 1, Extended = 2, ErrFrame = 4, ListOnly = 8 }
    public enum CanFilter { Std = 1, Ext = 2 }
    public enum CanCtrlStatus { Stopped, Running, BusOff }

    public interface ICanMessage
    {
        uint TimeStamp { get; set; }
        uint Identifier { get; set; }
        CanMsgFrameType FrameType { get; set; }
        byte DataLength { get; set; }
        bool SelfReceptionRequest { get; set; }
        bool RemoteTransmissionRequest { get; set; }
        byte this[int index] { get; set; }
    }

    public interface ICanMessageWriter : IDisposable
    {
        ushort Threshold { get; set; }
        bool SendMessage(ICanMessage message);
    }

    public interface ICanMessageReader : IDisposable
    {
        ushort Threshold { get; set; }
        bool ReadMessage(out ICanMessage message);
    }

    public interface ICanChannel : IDisposable
    {
        void Initialize(ushort receiveFifoSize, ushort transmitFifoSize, bool exclusive);
        void Activate();
        ICanMessageReader GetMessageReader();
        ICanMessageWriter GetMessageWriter();
    }

    public class CanLineStatus
    {
        public CanCtrlStatus ControllerStatus { get; internal set; }
        public bool HasErrorOverrun { get; internal set; }
    }

    public interface ICanControl : IDisposable
    {
        CanLineStatus LineStatus { get; }
        void InitLine(CanOperatingModes mode, CanBitrate bitrate);
        void SetAccFilter(CanFilter select, uint code, uint mask);
        void AddFilterIds(CanFilter select, uint code, uint mask);
        void StartLine();
    }

    public class CanMessage : ICanMessage
    {
        private readonly byte[] data = new byte[8];
        public uint TimeStamp { get; set; }
        public uint Identifier { get; set; }
        public CanMsgFrameType FrameType { get; set; }
        public byte DataLength { get; set; }
        public bool SelfReceptionRequest { get; set; }
        public bool RemoteTransmissionRequest { get; set; }
        public byte this[int index] { get { return data[index]; } set { data[index] = value; } }
    }

    internal class SimulatedDevice : IVciDevice, IBalObject
    {
        private readonly SimulatedChannel channel = new SimulatedChannel();
        public string Description { get { return "Simulated USB-to-CAN"; } }
        public object UniqueHardwareId { get { return "HW000001"; } }
        public IBalObject OpenBusAccessLayer() { return this; }

        public object OpenSocket(byte portNo, Type socketType)
        {
            // Any socket type other than ICanControl gets the channel object, whereas the VCI
            // opens a socket of the type asked for.
            if (socketType == typeof(ICanControl)) return channel.Control;
            return channel;
        }

        public void Dispose() { }
    }

    internal class SimulatedChannel : ICanChannel, ICanMessageReader, ICanMessageWriter
    {
        private readonly Queue<ICanMessage> received = new Queue<ICanMessage>();
        private bool active;
        private bool disposed;
        public SimulatedControl Control { get; }
        public ushort Threshold { get; set; }

        public SimulatedChannel() { Control = new SimulatedControl(this); }
        /// <summary>
        /// FIFO sizes and the exclusive flag are ignored, so the received queue has no size limit,
        /// unlike the VCI, which sets up FIFOs of these sizes.
        /// </summary>
        public void Initialize(ushort receiveFifoSize, ushort transmitFifoSize, bool exclusive) { }
        public void Activate() { active = true; }
        public ICanMessageReader GetMessageReader() { return this; }
        public ICanMessageWriter GetMessageWriter() { return this; }
        public void Dispose() { disposed = true; }

        public bool SendMessage(ICanMessage message)
        {
            if (disposed || !active || !Control.Running) return false;
            byte[] data = new byte[message.DataLength];
            for (int i = 0; i < data.Length; i++) data[i] = message[i];
            if (message.SelfReceptionRequest) Enqueue(message.Identifier, data);
            foreach (var answer in SimulatedCanNetwork.Deliver(message.Identifier, data))
                Enqueue(answer.Key, answer.Value);
            return true;
        }

        private void Enqueue(uint id, byte[] data)
        {
            var msg = new CanMessage { Identifier = id, FrameType = CanMsgFrameType.Data, DataLength = (byte)data.Length };
            for (int i = 0; i < data.Length; i++) msg[i] = data[i];
            lock (received) received.Enqueue(msg);
        }

        public bool ReadMessage(out ICanMessage message)
        {
            message = null;
            if (disposed) throw new ObjectDisposedException(nameof(SimulatedChannel));
            lock (received)
            {
                if (received.Count == 0) return false;
                message = received.Dequeue();
                return true;
            }
        }
    }

    internal class SimulatedControl : ICanControl
    {
        private readonly SimulatedChannel channel;
        public SimulatedControl(SimulatedChannel channel) { this.channel = channel; }
        public bool Running { get; private set; }
        public CanLineStatus LineStatus { get; } = new CanLineStatus();
        /// <summary>
        /// Only the bitrate is kept and the operating mode is ignored, so ListOnly still lets this
        /// stub transmit, whereas the VCI puts the controller into the given mode.
        /// </summary>
        public void InitLine(CanOperatingModes mode, CanBitrate bitrate) { SimulatedCanNetwork.Bitrate = bitrate; }
        /// <summary>
        /// Acceptance filters do nothing in this stub, so every answer frame reaches the reader,
        /// unlike the VCI, which drops frames outside the filter's code and mask.
        /// </summary>
        public void SetAccFilter(CanFilter select, uint code, uint mask) { }
        public void AddFilterIds(CanFilter select, uint code, uint mask) { }
        public void StartLine() { SimulatedCanNetwork.AttachPackageDrive(); Running = true; LineStatus.ControllerStatus = CanCtrlStatus.Running; }
        public void Dispose() { Running = false; LineStatus.ControllerStatus = CanCtrlStatus.Stopped; }
    }
}
