// Stand-in for the bootloader of a drive on the CAN bus (the firmware that receives a new program):
// a node of SimulatedCanNetwork that listens on 0x780 + node and answers on 0x700 + node. It acknowledges
// BOOT, erases the sectors asked for (SKIP when a sector is already blank), answers the UW / START
// handshake, takes Intel hex lines, checks each record's checksum and stores its data, and on RESET
// keeps the programmed image. What it received can be read back.
using System;
using System.Collections.Generic;
using System.Text;

namespace Stubs
{
    public class SimulatedCanBootloader
    {
        private readonly StringBuilder line = new StringBuilder();
        private bool booted, handshake, programming;

        public byte NodeId { get; }
        /// <summary>Sectors that hold data; erasing one empties it, erasing an empty one answers SKIP.</summary>
        public HashSet<char> ProgrammedSectors { get; } = new HashSet<char>("ABCDEFGH");
        public List<char> ErasedSectors { get; } = new List<char>();
        /// <summary>Data bytes by address, as written by the data records received.</summary>
        public SortedDictionary<uint, byte> Image { get; } = new SortedDictionary<uint, byte>();
        public int BadRecords { get; private set; }
        public bool WasReset { get; private set; }

        public SimulatedCanBootloader(byte nodeId)
        {
            NodeId = nodeId;
        }

        public void Attach()
        {
            lock (SimulatedCanNetwork.Nodes) SimulatedCanNetwork.Nodes.Add(Handle);
        }

        public void Detach()
        {
            lock (SimulatedCanNetwork.Nodes) SimulatedCanNetwork.Nodes.Remove(Handle);
        }

        private IEnumerable<KeyValuePair<uint, byte[]>> Handle(uint id, byte[] data)
        {
            if (id != 0x780u + NodeId) yield break;
            byte[] answer = Receive(Encoding.ASCII.GetString(data));
            if (answer != null) yield return new KeyValuePair<uint, byte[]>(0x700u + NodeId, answer);
        }

        private byte[] Receive(string text)
        {
            lock (line)
            {
                if (text == "BOOT") { booted = true; return Encoding.ASCII.GetBytes("ACKBOOT"); }
                if (!booted) return null;
                if (programming) return TakeHex(text);
                if (text.Length == 2 && text[0] == text[1] && text[0] >= 'A' && text[0] <= 'H')
                {
                    if (!ProgrammedSectors.Remove(text[0])) return Encoding.ASCII.GetBytes("SKIP");
                    ErasedSectors.Add(text[0]);
                    return new byte[] { 0x11, 0x11 };
                }
                if (text == "UW") { handshake = true; return Encoding.ASCII.GetBytes("UW"); }
                if (text == "START" && handshake) { programming = true; return Encoding.ASCII.GetBytes("\"\""); }
                if (text == "RESET") { WasReset = true; booted = handshake = false; }
                return null;
            }
        }

        /// <summary>Collects one record from ':' on; when it is whole, answers 0x10 plus the low digit of its type
        /// if its checksum holds, and 0xFF if not.</summary>
        private byte[] TakeHex(string text)
        {
            if (text == "RESET") { WasReset = true; programming = booted = handshake = false; return null; }
            foreach (char c in text)
            {
                if (c == ':') line.Clear();
                if (line.Length > 0 || c == ':') line.Append(c);
            }
            if (line.Length < 3) return null;
            int count = Convert.ToInt32(line.ToString(1, 2), 16);
            if (line.Length < 11 + 2 * count) return null;
            byte[] record = Convert.FromHexString(line.ToString(1, 10 + 2 * count));
            line.Clear();
            byte sum = 0;
            foreach (byte b in record) sum += b;
            if (sum != 0) { BadRecords++; return new byte[] { 0xFF }; }
            if (record[3] == 0)
            {
                uint address = (uint)(record[1] << 8 | record[2]);
                for (int i = 0; i < count; i++) Image[address + (uint)i] = record[4 + i];
            }
            return new byte[] { (byte)(0x10 + (record[3] & 0x0F)) };
        }
    }
}
