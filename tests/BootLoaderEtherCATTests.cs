using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BootLoaderEtherCAT.HexFile;
using BootLoaderEtherCAT.Model;
using BootLoaderEtherCAT.ViewModel;
using Stubs;
using Valrolor.IO;
using Valrolor.IO.EtherCAT;
using Xunit;
using EcatVersion = BootLoaderEtherCAT.Model.SoftwareVersion;

namespace Tests
{
    [Collection("EtherCAT")]
    public class BootLoaderEtherCATTests
    {
        // Where WPF's dispatcher would take the workers' progress and completion calls: here they wait unrun.
        private class HeldContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { }
        }

        // One simulated slave on this machine's first EtherCAT-capable NIC; the wizard's first page has scanned the NICs
        // and the second has detected the chosen one; then the connect that the second page's TryGoNext makes first
        // (its other branches show WPF dialogs, which can't load here).
        private static SimulatedEtherCATNetwork.Slave WizardConnected(out BootLoaderEcatViewModel vm)
        {
            ConnectionManager.getInstance().Disconnect();
            ConnectionManager.getInstance().Port = null; // the first page keeps a port that another test left
            string nic = EtherCATConnection.ScanNics().First();
            SimulatedEtherCATNetwork.Nics.Clear();
            SimulatedEtherCATNetwork.Slaves.Clear();
            SimulatedEtherCATNetwork.Nics.Add(NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == nic).Id);
            var slave = new SimulatedEtherCATNetwork.Slave();
            SimulatedEtherCATNetwork.Slaves.Add(slave);
            vm = new BootLoaderEcatViewModel();
            vm.CmdNext.Execute(null);
            Assert.Equal(nic, ((step2ViewModel)vm.CurrentPage).SelectedPort);
            Assert.True(vm.CmdNext.CanExecute(null));
            Assert.True(vm.connectionManager.Connect());
            return slave;
        }

        [Fact]
        public void ConnectsOverEtherCatAndTheCloseConfirmDropsTheConnection()
        {
            var slave = WizardConnected(out BootLoaderEcatViewModel vm);
            Assert.Equal(InterfaceType.EtherCAT_Interface, vm.connectionManager.Type);
            Assert.Equal(2, slave.State);
            vm.ClosingCommand.Execute(null);
            Assert.False(vm.connectionManager.IsConnected);
            Assert.True(vm.CloseProgram);
            Assert.False(SimulatedEtherCATNetwork.Connected);
        }

        [Fact]
        public void UploadsTheChosenHexFileByFoeInBootState()
        {
            var slave = WizardConnected(out BootLoaderEcatViewModel vm);
            var step3 = (step3ViewModel)vm.Pages[2];
            string hex = Path.Combine(Path.GetTempPath(), "bootecat_fw.hex");
            File.WriteAllText(hex, ":0400000001020304F2\n:00000001FF\n");
            step3.IsManualSelectionFileEnabled = true;
            step3.SelectionFilePath = hex;
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new HeldContext());
            try
            {
                vm.Pages[3].IsCurrentPage = true;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
            for (int i = 0; i < 100 && slave.FoeFile == null; i++)
                Thread.Sleep(50);
            Assert.Equal(File.ReadAllBytes(hex), slave.FoeFile);
            Assert.Equal(3, slave.State);
            Assert.True(vm.CloseProgram);
            vm.ClosingCommand.Execute(null);
        }

        // The restore after an update, as step 4's FinalStep calls it for each axis.
        [Fact]
        public void LoadingAConfigurationTellsWhetherTheDriveTookEveryParameter()
        {
            var slave = WizardConnected(out BootLoaderEcatViewModel vm);
            var parser = new XmlParser();
            parser.parseOD(TestData.File("restore_od.xml"));
            var axis = new AxisNode { ODAxis = parser.getObjectDictionary().First.Value, SdoHandler = new CommunicationNode(1).Handler };
            var handler = new ConfigurationHandler(axis, TestData.File("restore_configuration.xml"));

            slave.Drive.Set(0x2101, 0, 0, 2);
            Assert.False(handler.LoadParameters()); // the drive refuses the first parameter and takes the second
            Assert.Equal(new byte[] { 9, 0 }, slave.Drive.Get(0x2101, 0));
            slave.Drive.Set(0x2100, 0, 0, 2);
            Assert.True(handler.LoadParameters());
            vm.ClosingCommand.Execute(null);
        }

        private const string PackedHex = ":0400000001020304F2\n:00000001FF\n";

        // The hash check step 3's Browse reads (IsFwEqual after HashZipManager) on a package's unpacked folder whose
        // Version.xml holds the hash of PackedHex: HashZipManager's unpacking (ZipUnpacking) names WPF types in its
        // catch and can't be compiled here, so the test starts where the unpacking ends.
        private static bool HashCheckOfUnpacked(string hex)
        {
            string dir = Directory.CreateTempSubdirectory("bootecat").FullName;
            File.WriteAllText(Path.Combine(dir, "fw.hex"), hex);
            string hash = Convert.ToHexString(SHA512.HashData(Encoding.ASCII.GetBytes(PackedHex))).ToLowerInvariant();
            File.WriteAllText(Path.Combine(dir, "Version.xml"), "<Files><FileInfo Version=\"1.0.5\" Hash=\"" + hash + "\"/></Files>");
            var manager = new HexFileManager { UnArchivedPath = dir };
            manager.ReadHfmFile();
            manager.checkHashFile();
            return manager.IsFwEqual(null);
        }

        [Fact]
        public void HashCheckTakesAPackageWhoseHexMatchesItsVersionXml()
        {
            Assert.True(HashCheckOfUnpacked(PackedHex));
        }

        [Fact]
        public void HashCheckRefusesAPackageWhoseHexWasAltered()
        {
            Assert.False(HashCheckOfUnpacked(PackedHex.Replace("04F2", "05F1")));
        }

        // The same manager checks a second package after a good one.
        [Fact]
        public void HashCheckOfAnAlteredPackageAfterAGoodOneRefusesIt()
        {
            string dir = Directory.CreateTempSubdirectory("bootecat").FullName;
            File.WriteAllText(Path.Combine(dir, "fw.hex"), PackedHex);
            string hash = Convert.ToHexString(SHA512.HashData(Encoding.ASCII.GetBytes(PackedHex)));
            File.WriteAllText(Path.Combine(dir, "Version.xml"), "<Files><FileInfo Version=\"1.0.5\" Hash=\"" + hash + "\"/></Files>");
            var manager = new HexFileManager { UnArchivedPath = dir };
            manager.ReadHfmFile();
            manager.checkHashFile();
            Assert.True(manager.IsFwEqual(null));
            File.WriteAllText(Path.Combine(dir, "fw.hex"), PackedHex.Replace("04F2", "05F1"));
            manager.checkHashFile();
            Assert.False(manager.IsFwEqual(null));
        }

        [Fact]
        public void FirmwareNameHoldsTheVersionOnce()
        {
            var version = new EcatVersion(1, 2, 3) { Configuration = BootLoaderEtherCAT.Model.SoftwareConfiguration.GEN };
            Assert.StartsWith("dw2020_gen1.2.3_", version.ToString());
        }

        [Fact]
        public void VersionComparedWithNullIsNotEqual()
        {
            var version = new EcatVersion(1, 0, 8);
            Assert.False(version == null);
            Assert.True(version != null);
        }

        [Fact]
        public void FirmwareNameWithoutFullVersionGivesZeroVersion()
        {
            Assert.True(new EcatVersion("ds2020_sa_can") == new EcatVersion(0, 0, 0));
        }
    }
}
