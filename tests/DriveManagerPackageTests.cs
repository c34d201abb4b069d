using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BootLoaderCAN.HexFile;
using Stubs;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.Parser;
using Xunit;

namespace Tests
{
    [Collection("EtherCAT")]
    public class DriveManagerPackageTests
    {
        // The program opens the simulated CAN adapter with nothing attached: the stand-in drive of the package shipped
        // beside the program answers as node 1. Its firmware name gives the package path (SelectNode's CAN branch first
        // asks the node dialog, whose service names WPF types, so node 1 is read as DetectRS232Node reads it); the
        // package is unpacked as TreeViewManager.worker_DoWork does (HashZipManager with the folder and the file name),
        // its hex matches Version.xml, its object dictionary parses, the drive's EEPROM lists its cells and its cfg lists
        // the screens.
        [Fact]
        public void DefaultCanDriveLeadsToTheShippedPackageAndItsScreens()
        {
            ServiceLocator.Register<IAxisDataService, AxisDataService>();
            ServiceLocator.RegisterSingleton<IMessageBroker, MessageBroker>();
            var window = new MainWindowViewModel();
            ConnectionManager manager = TestData.ConnectCan();
            try
            {
                var names = new List<string>();
                bool isDx2020 = true;
                window.DetectRS232Node(ref names, ref isDx2020);
                string package = Assert.Single(names);
                Assert.False(isDx2020);
                Assert.True(File.Exists(package), package);

                var hfm = new HexFileManager();
                hfm.HashZipManager(Path.GetDirectoryName(package), Path.GetFileName(package));
                Assert.True(hfm.IsFwEqual(null));
                var parser = new XmlParser();
                parser.parseOD(Path.Combine(hfm.UnArchivedPath, hfm.UnArchivedFileName));
                ObjectDictionary od = parser.getObjectDictionary().First.Value;
                Assert.Equal(Path.GetFileNameWithoutExtension(package), od.findObject("mansfwver").getValue());

                // The drive holds the package's values: the axis built on it reads them back.
                var node = new CommunicationNode(1);
                var axis = new DriveAxis(od, parser.getBasicObjectList(), node.Handler, od, node);
                Assert.Equal(SoftwareConfiguration.DS2020, axis.SWVersion.Configuration);
                ODEntry size = od.findObject("drvsizdsc");
                size.setValue("");
                Assert.Equal(SDOhandler.SDO_CONFIRMED, axis.Handler.SDOUpload(size));
                Assert.Equal("Size 8 Arms", size.getValue());

                // The EEPROM screen's cells: the package drive's EEPROM lists them and a written cell reads back.
                List<EEPRomCell> cells = EEPRomCell.List(axis.EEPRom);
                Assert.Equal(50, cells.Count);
                Assert.Equal(0xFF, cells[24].Value);
                cells[24].Value = 0x42;
                Assert.Equal(0x42, EEPRomCell.List(axis.EEPRom)[24].Value);

                var cfg = new XmlDocument();
                cfg.Load(Path.Combine(hfm.UnArchivedPath, hfm.UnArchivedCfgFileName));
                string[] views = cfg.SelectNodes("//ListView/TreeView/View").Cast<XmlElement>().Select(v => v.GetAttribute("ID")).ToArray();
                Assert.Contains("InfoView", views);
                Assert.Contains("DigitalStandardIODs2020View", views);
                Assert.Equal("MonitorView", ((XmlElement)cfg.SelectSingleNode("//ListView/MonitorView/View")).GetAttribute("ID"));
            }
            finally
            {
                manager.Disconnect();
            }
        }
    }
}
