// Stand-in for the CAN wiring behind the simulated IXXAT adapter: the nodes (drives, bootloaders) that
// receive what the code transmits and answer it.
using System;
using System.Collections.Generic;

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
