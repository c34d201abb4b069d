using Stubs;
using Valrolor.DriveManager.Model;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Xunit;

namespace Tests
{
    // ConnectionManager is one instance for the program and the CAN stand-in is static: same collection as ConnectionTests.
    [Collection("EtherCAT")]
    public class DriveManagerConnectionTests
    {
        // The connection dialog's steps on ConnectionManager (ConnectionDialogViewModel itself can't be built here:
        // its base constructor resolves IDialogService, whose declaration names WPF's Window): picking the interface
        // scans its ports, picking a port lists its baud rates, OK stores the three and detects the interface with the
        // scanned list; then the link opens and the node the tree builds (CommunicationNode, DriveAxis) reaches the
        // drive through it, until the link is closed.
        [Fact]
        public void InterfacePickedInTheDialogConnectsTheNodeToTheDriveUntilDisconnect()
        {
            lock (SimulatedCanNetwork.Nodes) SimulatedCanNetwork.Nodes.Clear();
            var drive = new SimulatedDrive(1);
            SimulatedCanNetwork.Attach(drive);
            drive.Set(0x6041, 0, 0x0637, 2);
            ConnectionManager manager = ConnectionManager.getInstance();
            manager.Disconnect();

            string[] ports = manager.ScanPorts(InterfaceType.IXXAT_Interface);
            string[] bauds = manager.GetAvailableBaudRates(InterfaceType.IXXAT_Interface, ports[0]);
            Assert.Contains("500 Kbps", bauds);
            manager.Type = InterfaceType.IXXAT_Interface;
            manager.Port = ports[0];
            manager.BaudRate = "500 Kbps";
            Assert.True(manager.DetectInterface(ports));
            Assert.True(manager.CanConnect);
            Assert.True(manager.Connect());
            Assert.Equal((object)Ixxat.Vci4.Bal.Can.CanBitrate.Cia500KBit, SimulatedCanNetwork.Bitrate);

            DriveAxis axis = TestData.Axis("sample_od.xml", 1);
            ODEntry status = axis.OD.findObject("statusword");
            try
            {
                Assert.Equal(SDOhandler.SDO_CONFIRMED, axis.Handler.SDOUpload(status));
                Assert.Equal((ushort)0x0637, status.getValue());

                // Listing another interface's baud rates leaves the open link the one that Disconnect closes.
                IDriveConnection link = manager.Connection;
                manager.GetAvailableBaudRates(InterfaceType.EtherCAT_Interface);
                manager.GetAvailableBaudRates(InterfaceType.RS232_Interface, "COM1");
                Assert.Same(link, manager.Connection);
            }
            finally
            {
                manager.Disconnect();
            }
            Assert.False(manager.IsConnected);
            Assert.Equal(SDOhandler.SDO_OFFLINE, axis.Handler.SDOUpload(status));
        }
    }
}
