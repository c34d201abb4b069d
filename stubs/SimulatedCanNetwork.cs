// Stand-in for the CAN wiring behind the simulated IXXAT adapter: the nodes (drives, bootloaders) that
// receive what the code transmits and answer it. A bus found empty when the line opens gets the drive of
// the firmware package beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public static class SimulatedCanNetwork
    {
        /// <summary>A node takes a frame (identifier, data) and returns the frames it answers with.</summary>
        public static readonly List<Func<uint, byte[], IEnumerable<KeyValuePair<uint, byte[]>>>> Nodes =
            new List<Func<uint, byte[], IEnumerable<KeyValuePair<uint, byte[]>>>>();

        public static object Bitrate { get; set; }

        /// <summary>Attaches a drive that answers SDO requests on 0x600 + node with 0x580 + node.</summary>
        public static void Attach(SimulatedDrive drive)
        {
            Nodes.Add((id, data) =>
            {
                if (id != 0x600 + drive.NodeId || data.Length != 8)
                    return Array.Empty<KeyValuePair<uint, byte[]>>();
                return new[] { new KeyValuePair<uint, byte[]>(0x580u + drive.NodeId, drive.HandleSdo(data)) };
            });
        }

        /// <summary>
        /// When the line opens with no node on the bus, node 1 becomes the drive of the firmware package beside the
        /// program (the first Version/&lt;fw&gt;.zhm of the program's folder): its objects hold the def values of the
        /// package's &lt;fw&gt;.xml, its 0x100A the firmware name &lt;fw&gt;, its EEPROM (50 cells) sits behind the
        /// dictionary's eeprom_address/eeprom_value objects when it has them, and its bootloader answers on the same node.
        /// </summary>
        internal static void AttachPackageDrive()
        {
            lock (Nodes)
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Version");
                string package = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.zhm").OrderBy(f => f).FirstOrDefault() : null;
                if (Nodes.Count != 0 || package == null)
                    return;
                string firmware = Path.GetFileNameWithoutExtension(package);
                var drive = new SimulatedDrive(1);
                XDocument od;
                using (ZipArchive zip = ZipFile.OpenRead(package))
                using (Stream entry = zip.GetEntry(firmware + ".xml").Open())
                    od = XDocument.Load(entry);
                drive.Load(od);
                drive.Set(0x100A, 0, Encoding.ASCII.GetBytes(firmware));
                ushort? address = Index(od, "eeprom_address"), value = Index(od, "eeprom_value");
                if (address != null && value != null)
                    new SimulatedEeprom(drive, address.Value, value.Value, 50);
                Attach(drive);
                new SimulatedCanBootloader(1).Attach();
            }
        }

        /// <summary>The CANopen index of the object named name in the dictionary; null when it has none.</summary>
        private static ushort? Index(XDocument od, string name)
        {
            XElement co = od.Descendants("Object").Where(o => (string)o.Element("Basic")?.Attribute("val") == name)
                .Select(o => o.Element("CANopen")).FirstOrDefault();
            return co == null ? null : Convert.ToUInt16((string)co.Attribute("idx"), 16);
        }

        internal static IEnumerable<KeyValuePair<uint, byte[]>> Deliver(uint id, byte[] data)
        {
            var answers = new List<KeyValuePair<uint, byte[]>>();
            Func<uint, byte[], IEnumerable<KeyValuePair<uint, byte[]>>>[] nodes;
            lock (Nodes) nodes = Nodes.ToArray();
            foreach (var node in nodes) answers.AddRange(node(id, data));
            return answers;
        }
    }
}
