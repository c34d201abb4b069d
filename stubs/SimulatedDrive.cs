// Stand-in for the drive itself: a CANopen SDO server that keeps its object dictionary in memory.
// The CAN, FTDI, serial and EtherCAT stand-ins hand it the 8-byte SDO requests the code sends and
// return its answers (expedited and segmented transfers, abort 0x06020000 for an unknown object).
// Its objects can be set one by one or from an object dictionary file (Load).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public class SimulatedDrive
    {
        private readonly Dictionary<uint, byte[]> objects = new Dictionary<uint, byte[]>();
        private uint segmentKey;
        private List<byte> segmentData;
        private int segmentOffset;
        private bool uploading;

        public byte NodeId { get; set; }

        /// <summary>Raised after a download has stored a whole value (index, subindex), so a drive function can act on it.</summary>
        public event Action<ushort, byte> Written;

        /// <summary>Raised before an upload takes a value (index, subindex), so a drive function can compute it.</summary>
        public event Action<ushort, byte> Reading;

        public SimulatedDrive(byte nodeId)
        {
            NodeId = nodeId;
        }

        private static uint Key(ushort index, byte sub)
        {
            return ((uint)index << 8) | sub;
        }

        public void Set(ushort index, byte sub, byte[] value)
        {
            lock (objects) objects[Key(index, sub)] = (byte[])value.Clone();
        }

        public void Set(ushort index, byte sub, uint value, int size)
        {
            Set(index, sub, BitConverter.GetBytes(value)[..size]);
        }

        /// <summary>
        /// Sets every object of an object dictionary file (Object elements: Basic typ/def, one or more CANopen
        /// idx/fst/lst) to its def value in the size of its type; the def of an array lists one value per subindex,
        /// separated by commas.
        /// </summary>
        public void Load(XDocument od)
        {
            foreach (XElement obj in od.Descendants("Object").Where(o => o.Element("Basic") != null))
            {
                string typ = (string)obj.Element("Basic").Attribute("typ");
                string def = (string)obj.Element("Basic").Attribute("def") ?? "0";
                string[] values = typ == "chr" ? new[] { def } : def.Split(',');
                foreach (XElement co in obj.Elements("CANopen"))
                {
                    ushort index = Convert.ToUInt16((string)co.Attribute("idx"), 16);
                    int first = (int?)co.Attribute("fst") ?? 0, last = (int?)co.Attribute("lst") ?? first;
                    for (int sub = first; sub <= last; sub++)
                        Set(index, (byte)sub, Value(typ, values[Math.Min(sub - first, values.Length - 1)].Trim()));
                }
            }
        }

        private static byte[] Value(string typ, string text)
        {
            if (typ == "chr") return Encoding.ASCII.GetBytes(text);
            if (typ == "f32") return BitConverter.GetBytes(float.Parse(text, CultureInfo.InvariantCulture));
            long value = text.StartsWith("0x") ? Convert.ToInt64(text, 16) : long.Parse(text, CultureInfo.InvariantCulture);
            return BitConverter.GetBytes(value)[..(typ.EndsWith("08") ? 1 : typ.EndsWith("16") ? 2 : 4)];
        }

        public byte[] Get(ushort index, byte sub)
        {
            lock (objects) return objects.TryGetValue(Key(index, sub), out byte[] v) ? v : null;
        }

        public bool Contains(ushort index, byte sub)
        {
            lock (objects) return objects.ContainsKey(Key(index, sub));
        }

        /// <summary>Answers one SDO request frame (8 bytes) the way a CANopen SDO server does.</summary>
        public byte[] HandleSdo(byte[] rq)
        {
            int ccs = rq[0] >> 5;
            ushort index = (ushort)(rq[1] | rq[2] << 8);
            byte sub = rq[3];
            byte[] rs = new byte[8];
            switch (ccs)
            {
                case 1: // initiate download
                    if (!Contains(index, sub)) return Abort(index, sub, 0x06020000);
                    if ((rq[0] & 0x02) != 0)
                    {
                        int n = (rq[0] & 0x01) != 0 ? 4 - ((rq[0] >> 2) & 3) : 4;
                        Set(index, sub, rq[4..(4 + n)]);
                        Written?.Invoke(index, sub);
                    }
                    else
                    {
                        segmentKey = Key(index, sub);
                        segmentData = new List<byte>();
                        uploading = false;
                    }
                    rs[0] = 0x60;
                    break;
                case 0: // download segment
                    if (segmentData == null || uploading) return Abort(index, sub, 0x05040001);
                    int len = 7 - ((rq[0] >> 1) & 7);
                    for (int i = 0; i < len; i++) segmentData.Add(rq[1 + i]);
                    rs[0] = (byte)(0x20 | (rq[0] & 0x10));
                    if ((rq[0] & 0x01) != 0)
                    {
                        lock (objects) objects[segmentKey] = segmentData.ToArray();
                        segmentData = null;
                        Written?.Invoke((ushort)(segmentKey >> 8), (byte)segmentKey);
                    }
                    return rs;
                case 2: // initiate upload
                    Reading?.Invoke(index, sub);
                    byte[] value = Get(index, sub);
                    if (value == null) return Abort(index, sub, 0x06020000);
                    if (value.Length <= 4)
                    {
                        rs[0] = (byte)(0x43 | ((4 - value.Length) << 2));
                        Array.Copy(value, 0, rs, 4, value.Length);
                    }
                    else
                    {
                        rs[0] = 0x41;
                        BitConverter.GetBytes((uint)value.Length).CopyTo(rs, 4);
                        segmentData = new List<byte>(value);
                        segmentOffset = 0;
                        uploading = true;
                    }
                    break;
                case 3: // upload segment
                    if (segmentData == null || !uploading) return Abort(index, sub, 0x05040001);
                    int count = Math.Min(7, segmentData.Count - segmentOffset);
                    rs[0] = (byte)((rq[0] & 0x10) | ((7 - count) << 1));
                    segmentData.CopyTo(segmentOffset, rs, 1, count);
                    segmentOffset += count;
                    if (segmentOffset >= segmentData.Count)
                    {
                        rs[0] |= 0x01;
                        segmentData = null;
                    }
                    return rs;
                default:
                    return Abort(index, sub, 0x05040001);
            }
            rs[1] = rq[1];
            rs[2] = rq[2];
            rs[3] = rq[3];
            return rs;
        }

        private static byte[] Abort(ushort index, byte sub, uint code)
        {
            byte[] rs = { 0x80, (byte)index, (byte)(index >> 8), sub, 0, 0, 0, 0 };
            BitConverter.GetBytes(code).CopyTo(rs, 4);
            return rs;
        }
    }
}
