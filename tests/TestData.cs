using System.IO;
using System.Runtime.CompilerServices;
using Stubs;
using Valrolor.IO;
using Xunit;
using Valrolor.DriveManager.Model;
using Valrolor.IO.CANopen;
using Valrolor.Parser;

namespace Tests
{
    internal static class TestData
    {
        /// <summary>A file of tests/data.</summary>
        public static string File(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "data", name);
        }

        /// <summary>
        /// The axis as TreeViewManager.worker_DoWork builds it: the parsed object dictionary of a tests/data file,
        /// with node nodeId's SDO handler for the open link.
        /// </summary>
        public static DriveAxis Axis(string odFile, byte nodeId)
        {
            var parser = new XmlParser();
            parser.parseOD(File(odFile));
            ObjectDictionary od = parser.getObjectDictionary().First.Value;
            var node = new CommunicationNode(nodeId);
            return new DriveAxis(od, parser.getBasicObjectList(), node.Handler, od, node);
        }

        /// <summary>The IXXAT CAN link opened as the connection dialog leaves it, with only these drives on the bus.</summary>
        public static ConnectionManager ConnectCan(params SimulatedDrive[] drives)
        {
            lock (SimulatedCanNetwork.Nodes) SimulatedCanNetwork.Nodes.Clear();
            foreach (SimulatedDrive drive in drives)
                SimulatedCanNetwork.Attach(drive);
            ConnectionManager manager = ConnectionManager.getInstance();
            manager.Disconnect();
            manager.Type = InterfaceType.IXXAT_Interface;
            manager.Port = "VCI0";
            manager.BaudRate = "500 Kbps";
            Assert.True(manager.Connect());
            return manager;
        }
    }
}
