using System.Net.NetworkInformation;
using System.IO;
using Stubs;
using Valrolor.IO.Remote;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Xunit;

namespace Tests
{
    // ConnectionManager is one instance for the program, and the device stand-ins keep static state: one collection.
    [Collection("EtherCAT")]
    public class ConnectionTests
    {
        /// <summary>
        /// Disconnect comes first because the manager outlives each test and may still hold a link.
        /// Type, port and baud rate must all be set before Connect, which must succeed with an
        /// online connection. That connection object is what callers hand to their handler.
        /// </summary>
        private static IDriveConnection ConnectVia(InterfaceType type, string port, string baud)
        {
            ConnectionManager manager = ConnectionManager.getInstance();
            manager.Disconnect();
            manager.Type = type;
            manager.Port = port;
            manager.BaudRate = baud;
            Assert.True(manager.Connect());
            Assert.False(manager.Connection.IsOffLine);
            return manager.Connection;
        }

        /// <summary>
        /// The connection is read before Disconnect so that the check afterwards is on the very
        /// link that was open. That link must report offline while the manager reports not
        /// connected.
        /// </summary>
        private static void DisconnectVia()
        {
            ConnectionManager manager = ConnectionManager.getInstance();
            IDriveConnection connection = manager.Connection;
            manager.Disconnect();
            Assert.False(manager.IsConnected);
            Assert.True(connection.IsOffLine);
        }

        /// <summary>
        /// The node list is static and shared by all tests, so it is cleared under its lock before
        /// the one drive is attached. A request to any other node number then gets no answer, as
        /// the timeout test relies on.
        /// </summary>
        private static SimulatedDrive CanDrive(byte node)
        {
            lock (SimulatedCanNetwork.Nodes) SimulatedCanNetwork.Nodes.Clear();
            var drive = new SimulatedDrive(node);
            SimulatedCanNetwork.Attach(drive);
            return drive;
        }

        [Fact]
        public void IxxatCanConnectsAndSdoUploadsAndDownloads()
        {
            var drive = CanDrive(3);
            // The value 0x0237 is stored in two bytes. The download check below shows the
            // little-endian layout: 0x1234 lands as 0x34, 0x12.
            drive.Set(0x6041, 0, 0x0237, 2);
            drive.Set(0x2100, 0, new byte[10]);
            var sdo = new SDOhandler(3);
            sdo.Connection = ConnectVia(InterfaceType.IXXAT_Interface, "VCI0", "500 Kbps");
            try
            {
                var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(status));
                Assert.Equal((ushort)0x0237, status.getValue());

                var word = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDODownload(word, (ushort)0x1234));
                Assert.Equal(new byte[] { 0x34, 0x12 }, drive.Get(0x6041, 0));

                // Ten bytes are too long for one expedited CANopen transfer, so this download and
                // the upload after it run segmented: seven data bytes in the first segment, then
                // three.
                byte[] block = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                var array = new ODEntry(0x2100, ODEntry.DATA_TYPE_U08, 10);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDODownload(array, block));
                Assert.Equal(block, drive.Get(0x2100, 0));
                var back = new ODEntry(0x2100, ODEntry.DATA_TYPE_U08, 10);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(back));
                Assert.Equal(block, back.getValue());

                // A 16-bit array over two segments: the seventh byte of a segment starts the next word.
                drive.Set(0x2101, 0, new byte[] { 1, 0, 2, 0, 3, 0, 4, 0, 5, 0 });
                // Traced: the first segment carries 1,0,2,0,3,0,4 and the second 0,5,0. The
                // handler must join the low byte 4 and the following 0 into the word 4 across the
                // boundary.
                var words = new ODEntry(0x2101, ODEntry.DATA_TYPE_U16, 5);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(words));
                Assert.Equal(new ushort[] { 1, 2, 3, 4, 5 }, words.getValue());

                // The simulated drive has no object 0x5FFF, so it aborts and the handler reports
                // SDO_ABORTED rather than a timeout.
                Assert.Equal(SDOhandler.SDO_ABORTED, sdo.SDOUpload(new ODSubEntry(0x5FFF, 0, ODEntry.DATA_TYPE_U32)));
            }
            finally
            {
                DisconnectVia();
            }
        }

        [Fact]
        public void FtdiScansCablesConnectsAndSdoUploads()
        {
            var drive = new SimulatedDrive(1);
            drive.Set(0x6041, 0, 0x0640, 2);
            // The cable list is static, so it is reset under its lock to exactly one cable.
            lock (Ftd2xxDriver.Cables)
            {
                Ftd2xxDriver.Cables.Clear();
                Ftd2xxDriver.Cables.Add(new SimulatedFtdiCable { SerialNumber = "FT000001", ComPort = 7, Drive = drive });
            }
            ConnectionManager manager = ConnectionManager.getInstance();
            // The same cable is listed two ways: by serial number for the FTDI interface, and as
            // "COM" plus its port number (here COM7) for serial over FTDI.
            Assert.Equal(new[] { "FT000001" }, manager.ScanPorts(InterfaceType.Ftdi_Interface));
            Assert.Equal(new[] { "COM7" }, manager.ScanPorts(InterfaceType.RS232_FTDI_Interface));
            var sdo = new SDOhandler(1);
            // The port is the cable's serial number; no baud rate is given, so an empty string is
            // passed.
            sdo.Connection = ConnectVia(InterfaceType.Ftdi_Interface, "FT000001", "");
            try
            {
                var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(status));
                Assert.Equal((ushort)0x0640, status.getValue());
            }
            finally
            {
                DisconnectVia();
            }
        }

        [Fact]
        public void EtherCatConnectsOnANicAndSdoGoesThroughTheGateway()
        {
            // The master takes the adapter's Id; the program names the adapter: use one this machine has.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()[0];
            // Both static lists are cleared so the master finds only this NIC and exactly one
            // slave, which the SlaveCount check relies on.
            SimulatedEtherCATNetwork.Nics.Clear();
            SimulatedEtherCATNetwork.Slaves.Clear();
            SimulatedEtherCATNetwork.Nics.Add(nic.Id);
            var slave = new SimulatedEtherCATNetwork.Slave();
            SimulatedEtherCATNetwork.Slaves.Add(slave);
            slave.Drive.Set(0x6041, 0, 0x0250, 2);
            var sdo = new Valrolor.IO.EtherCAT.EcatSDOGateway(1);
            sdo.Connection = ConnectVia(InterfaceType.EtherCAT_Interface, nic.Name, "");
            try
            {
                Assert.Equal(1, sdo.Connection.SlaveCount);
                Assert.Equal(2, slave.State);
                var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(status));
                Assert.Equal((ushort)0x0250, status.getValue());
                // The entry just read is reused to write 0x000F, which is stored little-endian as
                // 0x0F, 0x00.
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDODownload(status, (ushort)0x000F));
                Assert.Equal(new byte[] { 0x0F, 0x00 }, slave.Drive.Get(0x6041, 0));
            }
            finally
            {
                DisconnectVia();
            }
            // This runs after the finally, so it is checked only when the body passed. Closing the
            // link moves the slave's state from 2 to 1.
            Assert.Equal(1, slave.State);
        }

        // The remote peer (stubs/SimulatedRemotePeer.cs) as the IObserver it attaches as.
        private class RemotePeer : SimulatedRemotePeer, IObserver { }

        [Fact]
        public void RemoteConnectsThroughThePeerAndSdoUploads()
        {
            // The value set on the peer's own drive is what the upload over the remote link must
            // return.
            var peer = new RemotePeer();
            peer.Drive.Set(0x6041, 0, 0x0031, 2);
            // Attaching makes the peer the one scanned Remote port, listed as "peer0".
            RemoteConnection.Attach(peer);
            Assert.Equal(new[] { "peer0" }, ConnectionManager.getInstance().ScanPorts(InterfaceType.Remote_Interface));
            var sdo = new SDOhandler(1);
            sdo.Connection = ConnectVia(InterfaceType.Remote_Interface, "peer0", "");
            try
            {
                // The peer records the port it was connected on, and clears it to null on
                // disconnect; that is checked after the finally.
                Assert.Equal("peer0", peer.Port);
                var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(status));
                Assert.Equal((ushort)0x0031, status.getValue());
            }
            finally
            {
                DisconnectVia();
            }
            Assert.Null(peer.Port);
        }

        // The drive's address on the network is a setting (tests/data/ethernet.settings), here this machine.
        private static string DriveAddressSetting()
        {
            // The whole file is read and trimmed, and the text after the first '=' is the address.
            // Without an '=', IndexOf gives -1, so the whole trimmed text is returned.
            string line = File.ReadAllText(TestData.File("ethernet.settings")).Trim();
            return line.Substring(line.IndexOf('=') + 1);
        }

        [Fact]
        public void EthernetConnectsToTheDriveAndSdoGoesThroughTheEoeGateway()
        {
            string address = DriveAddressSetting();
            // The using block disposes the EoE slave only after the link is closed and the gateway
            // disposed, so slave.Connected can still be checked at its end.
            using (var slave = new SimulatedEoeSlave(address))
            {
                slave.Drive.Set(0x6041, 0, 0x0021, 2);
                slave.Drive.Set(0x2100, 0, new byte[10]);
                var gateway = new Valrolor.IO.Ethernet.EoESDOGateway(address, 1);
                // The gateway is already connected to the slave's address when built, before any
                // ConnectionManager link exists.
                Assert.True(gateway.isServerConnected);
                // The Ethernet link is opened by name on the machine's first network adapter.
                gateway.Connection = ConnectVia(InterfaceType.Ethernet_Interface, NetworkInterface.GetAllNetworkInterfaces()[0].Name, "");
                try
                {
                    var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                    Assert.Equal(SDOhandler.SDO_CONFIRMED, gateway.SDOUpload(status));
                    Assert.Equal((ushort)0x0021, status.getValue());

                    byte[] block = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                    var array = new ODEntry(0x2100, ODEntry.DATA_TYPE_U08, 10);
                    Assert.Equal(SDOhandler.SDO_CONFIRMED, gateway.SDODownload(array, block));
                    Assert.Equal(block, slave.Drive.Get(0x2100, 0));
                    var back = new ODEntry(0x2100, ODEntry.DATA_TYPE_U08, 10);
                    // The entry starts as ten zero bytes, so a match with 1..10 shows every byte
                    // came from the upload.
                    back.setValue(new byte[10]);
                    Assert.Equal(SDOhandler.SDO_CONFIRMED, gateway.SDOUpload(back));
                    Assert.Equal(block, back.getValue());

                    // More than 112 bytes: segmented both ways. 245 bytes take two upload segments and end the
                    // download with a segment of exactly 7 bytes.
                    foreach (int size in new[] { 130, 245 })
                    {
                        byte[] table = new byte[size];
                        // i*7 wraps at 256; for example, i=37 gives 259, stored as 3. Because 7 is
                        // odd, all 245 bytes differ, so any misplaced segment breaks the
                        // comparison.
                        for (int i = 0; i < table.Length; i++) table[i] = (byte)(i * 7);
                        // The drive's object is reset to the current length first, so each size is
                        // downloaded into an object of matching size.
                        slave.Drive.Set(0x2200, 0, new byte[size]);
                        Assert.Equal(SDOhandler.SDO_CONFIRMED, gateway.SDODownload(new ODEntry(0x2200, ODEntry.DATA_TYPE_U08, size), table));
                        Assert.Equal(table, slave.Drive.Get(0x2200, 0));
                        var tableBack = new ODEntry(0x2200, ODEntry.DATA_TYPE_U08, size);
                        tableBack.setValue(new byte[size]);
                        Assert.Equal(SDOhandler.SDO_CONFIRMED, gateway.SDOUpload(tableBack));
                        Assert.Equal(table, tableBack.getValue());
                    }
                }
                finally
                {
                    DisconnectVia();
                    // Dispose(1) closes the gateway after the manager link; after that the slave
                    // must report not connected.
                    gateway.Dispose(1);
                }
                Assert.False(slave.Connected);
            }
        }

        [Theory]
        [InlineData(InterfaceType.RS232_Interface, false)]
        [InlineData(InterfaceType.RS232V2_Interface, true)]
        public void Rs232ConnectsOverASerialLineAndSdoUploads(InterfaceType type, bool v2)
        {
            var drive = new SimulatedDrive(2);
            drive.Set(0x6041, 0, 0x0637, 2);
            // v2 selects which serial protocol the simulated line speaks, matching the interface
            // type of each case.
            using (var line = new SimulatedSerialDrive(drive, v2))
            {
                var sdo = new SDOhandler(2);
                sdo.Connection = ConnectVia(type, line.PortName, "115200");
                try
                {
                    var status = new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16);
                    Assert.Equal(SDOhandler.SDO_CONFIRMED, sdo.SDOUpload(status));
                    Assert.Equal((ushort)0x0637, status.getValue());
                }
                finally
                {
                    // The handler drops its connection before the link is closed.
                    sdo.Connection = null;
                    DisconnectVia();
                }
            }
        }

        [Fact]
        public void SdoTimesOutAndCountsTheErrorWhenNoDriveAnswers()
        {
            // Only node 3 is on the bus while the handler addresses node 9, so nothing answers.
            // The short Timeout makes each request give up quickly.
            CanDrive(3);
            var sdo = new SDOhandler(9) { Timeout = 100 };
            sdo.Connection = ConnectVia(InterfaceType.IXXAT_Interface, "VCI0", "1 Mbps");
            try
            {
                Assert.Equal(SDOhandler.SDO_TIMEOUT, sdo.SDOUpload(new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16)));
                // Each timed-out request adds one to the connection's TimeoutError: 1 after the
                // upload, 2 after the download.
                Assert.Equal(1, sdo.Connection.TimeoutError);
                Assert.Equal(SDOhandler.SDO_TIMEOUT, sdo.SDODownload(new ODSubEntry(0x6040, 0, ODEntry.DATA_TYPE_U16), (ushort)6));
                Assert.Equal(2, sdo.Connection.TimeoutError);
                // A segmented upload that times out leaves the handler ready for the next request.
                Assert.Equal(SDOhandler.SDO_TIMEOUT, sdo.SDOUpload(new ODEntry(0x2100, ODEntry.DATA_TYPE_U08, 10)));
                Assert.Equal(SDOhandler.SDO_TIMEOUT, sdo.SDOUpload(new ODSubEntry(0x6041, 0, ODEntry.DATA_TYPE_U16)));
            }
            finally
            {
                DisconnectVia();
            }
        }

        [Fact]
        public void ConnectWithoutAnInterfaceIsRefused()
        {
            ConnectionManager manager = ConnectionManager.getInstance();
            manager.Disconnect();
            manager.Type = InterfaceType.None;
            // Assert.Throws matches System.Exception exactly, not a subclass, and the message must
            // be this text. The manager stays disconnected.
            Assert.Equal("No interface selected", Assert.Throws<System.Exception>(() => manager.Connect()).Message);
            Assert.False(manager.IsConnected);
        }
    }
}
