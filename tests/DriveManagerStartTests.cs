using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using Stubs;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Xunit;

namespace Tests
{
    [Collection("EtherCAT")]
    public class DriveManagerStartTests
    {
        // App.OnStartup's registrations (not the dialog service: its methods take WPF windows, which can't load here) and
        // MainWindow's view model; then a double-click on the tree's connect item with
        // an EtherCAT link open asks every slave for its firmware and gives TreeViewManager the package of each node
        // (TreeViewManager itself takes the WPF dispatcher when it is made, which can't load here).
        [Fact]
        public void StartChainFindsEachDriveOnTheLinkAndItsPackage()
        {
            ServiceLocator.Register<IAxisDataService, AxisDataService>();
            ServiceLocator.RegisterSingleton<IMessageBroker, MessageBroker>();
            var window = new MainWindowViewModel();

            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()[0];
            SimulatedEtherCATNetwork.Nics.Clear();
            SimulatedEtherCATNetwork.Slaves.Clear();
            SimulatedEtherCATNetwork.Nics.Add(nic.Id);
            string[] firmware = { "ds2020_1.02.03", "dm2020_dam_1.00.05" };
            foreach (string fw in firmware)
            {
                var slave = new SimulatedEtherCATNetwork.Slave();
                slave.Drive.Set(0x100A, 0, Encoding.ASCII.GetBytes(fw));
                SimulatedEtherCATNetwork.Slaves.Add(slave);
            }
            ConnectionManager manager = ConnectionManager.getInstance();
            manager.Disconnect();
            manager.Type = InterfaceType.EtherCAT_Interface;
            manager.Port = nic.Name;
            Assert.True(manager.Connect());
            try
            {
                var names = new List<string>();
                var isDM2020 = new List<bool>();
                bool error = true;
                window.SelectNode(ref names, ref isDM2020, ref error);

                Assert.False(error);
                Assert.Equal(InterfaceType.EtherCAT_Interface, window.SelectedInterface);
                string version = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Version");
                Assert.Equal(new[] { Path.Combine(version, "ds2020_1.02.03.zhm"), Path.Combine(version, "dm2020_dam_1.00.05.zhm") }, names);
                Assert.Equal(new[] { false, true }, isDM2020);
            }
            finally
            {
                manager.Disconnect();
            }
        }

        [Fact]
        public void DialogModelsRegisteredAsAppDoesComeNewOnEachResolve()
        {
            // App.OnStartup registers the framework dialog models with Register (one per use).
            ServiceLocator.Register<IOpenFileDialog, OpenFileDialogViewModel>();
            ServiceLocator.Register<IFolderBrowserDialog, FolderBrowserDialogViewModel>();

            IOpenFileDialog first = ServiceLocator.Resolve<IOpenFileDialog>();
            first.FileName = "drive.zip";
            IOpenFileDialog second = ServiceLocator.Resolve<IOpenFileDialog>();

            Assert.IsType<OpenFileDialogViewModel>(first);
            Assert.NotSame(first, second);
            Assert.Null(second.FileName);
            Assert.IsType<FolderBrowserDialogViewModel>(ServiceLocator.Resolve<IFolderBrowserDialog>());
        }

        private interface IUnregistered { }

        [Fact]
        public void ResolvingAServiceNobodyRegisteredFails()
        {
            Assert.Throws<InvalidOperationException>(() => ServiceLocator.Resolve<IUnregistered>());
        }
    }
}
