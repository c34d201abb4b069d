// Stand-in for a drive reached over Ethernet (EoE): the drive's UDP SDO server on port 49152 that 005's
// EoESDOGateway/EoEwrapper talk to. It binds the address it is given (a loopback address set by the test's
// setting), answers the CONNECT/DISCONN handshake and hands SDO requests to its SimulatedDrive; values of
// more than 4 bytes go in the extended frames the gateway expects (up to 112 data bytes inline after an
// 8-byte header, the rest in segments of up to 119 bytes).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class SimulatedEoeSlave : IDisposable
    {
        public const int Port = 49152;
        private const int Inline = 112, Segment = 119;
        private readonly UdpClient socket;
        private readonly Thread thread;
        private byte[] pending;
        private int pendingOffset;

        public SimulatedDrive Drive { get; } = new SimulatedDrive(1);
        public bool Connected { get; private set; }

        public SimulatedEoeSlave(string address)
        {
            socket = new UdpClient(new IPEndPoint(IPAddress.Parse(address), Port));
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            IPEndPoint peer = null;
            while (true)
            {
                byte[] rq;
                try { rq = socket.Receive(ref peer); }
                catch (Exception) { return; }
                if (rq.Length == 0) return; // the socket was closed
                byte[] rs = Answer(rq);
                if (rs != null) socket.Send(rs, rs.Length, peer);
            }
        }

        private byte[] Answer(byte[] rq)
        {
            if (rq.Length == 8 && rq[0] == 0xFF)
            {
                string command = Encoding.ASCII.GetString(rq, 1, 7);
                if (command == "CONNECT") { Connected = true; return Reply("CONNECT"); }
                if (command == "DISCONN") { Connected = false; return Reply("IDLE\0\0\0"); }
                return null;
            }
            if (!Connected) return Reply("IDLE\0\0\0");
            ushort index = (ushort)(rq[1] | rq[2] << 8);
            byte sub = rq[3];
            int ccs = rq[0] >> 5;
            if (ccs == 2) // upload request
            {
                byte[] value = Drive.Get(index, sub);
                if (value == null || value.Length <= 4) return Drive.HandleSdo(rq);
                int inline = Math.Min(Inline, value.Length);
                byte[] rs = new byte[8 + inline];
                rs[0] = 0x41; rs[1] = rq[1]; rs[2] = rq[2]; rs[3] = sub;
                rs[4] = (byte)value.Length; rs[5] = (byte)(value.Length >> 8);
                Array.Copy(value, 0, rs, 8, inline);
                pending = value;
                pendingOffset = inline;
                return rs;
            }
            if (ccs == 3 && pending != null) // upload segment of an extended value
            {
                int count = Math.Min(Segment, pending.Length - pendingOffset);
                byte[] rs = new byte[1 + Segment];
                rs[0] = (byte)(rq[0] & 0x10);
                Array.Copy(pending, pendingOffset, rs, 1, count);
                pendingOffset += count;
                if (pendingOffset >= pending.Length) { rs[0] |= 0x01; pending = null; }
                return rs;
            }
            if (ccs == 1 && rq.Length > 8) // download of a value given inline after the header
            {
                int size = rq[4] | rq[5] << 8;
                if (!Drive.Contains(index, sub)) return Drive.HandleSdo(new byte[] { 0x40, rq[1], rq[2], sub, 0, 0, 0, 0 }); // abort: no such object
                byte[] data = new byte[size];
                Array.Copy(rq, 8, data, 0, size);
                Drive.Set(index, sub, data);
                return new byte[] { 0x60, rq[1], rq[2], sub, 0, 0, 0, 0 };
            }
            return Drive.HandleSdo(rq);
        }

        private static byte[] Reply(string text)
        {
            byte[] rs = new byte[8];
            rs[0] = 0xFD;
            Encoding.ASCII.GetBytes(text).CopyTo(rs, 1);
            return rs;
        }

        public void Dispose()
        {
            socket.Close();
            thread.Join();
        }
    }
}
