/*
 * Checks EcatBridgeWrapper against the simulated EtherCAT network from Stubs. The network's NIC
 * and slave lists are static and shared, so the class sits in the EtherCAT collection, whose tests
 * xUnit runs one at a time. Each test resets the network, connects by NIC name and checks the
 * wrapper's integer results.
 */
using System.IO;
using EcatLib;
using Stubs;
using Xunit;

namespace Tests
{
    [Collection("EtherCAT")]
    public class EcatBridgeWrapperTests
    {
        /// <summary>
        /// Clears both lists first so slaves from earlier tests never answer; the returned slave
        /// lets a test seed and read back its drive data.
        /// </summary>
        private static SimulatedEtherCATNetwork.Slave OneSlaveOn(string nic)
        {
            SimulatedEtherCATNetwork.Nics.Clear();
            SimulatedEtherCATNetwork.Slaves.Clear();
            SimulatedEtherCATNetwork.Nics.Add(nic);
            var slave = new SimulatedEtherCATNetwork.Slave();
            SimulatedEtherCATNetwork.Slaves.Add(slave);
            return slave;
        }

        [Fact]
        public void ConnectsChangesStateDownloadsAndSendsFileByFoe()
        {
            var slave = OneSlaveOn("eth-test");
            slave.Drive.Set(0x2000, 1, 0, 4);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            using (var wrapper = new EcatBridgeWrapper())
            {
                Assert.Equal(1, wrapper.Connect("eth-test"));
                Assert.Equal(1, wrapper.GetState());
                Assert.Equal(2, wrapper.SetState(2, 0));
                Assert.Equal(2, wrapper.GetState());
                Assert.Equal(0, wrapper.Download(1, 0x2000, 1, 4, "0A0B0C0D"));
                Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C, 0x0D }, slave.Drive.Get(0x2000, 1));
                // FoE fails with a negative result while the state is 2, and returns 3, the file's
                // byte count here, once state 3 is set.
                Assert.True(wrapper.FoeDownload(1, file) < 0);
                wrapper.SetState(3, 1);
                Assert.Equal(3, wrapper.FoeDownload(1, file));
                Assert.Equal(new byte[] { 1, 2, 3 }, slave.FoeFile);
            }
            Assert.Equal(0, SimulatedEtherCATNetwork.ReadState());
        }

        [Fact]
        public void ConnectOnUnknownNicFindsNoSlave()
        {
            OneSlaveOn("eth-test");
            using (var wrapper = new EcatBridgeWrapper())
            {
                Assert.Equal(0, wrapper.Connect("other"));
                Assert.True(wrapper.Download(1, 0x2000, 1, 4, "0A0B0C0D") < 0);
            }
        }
    }
}
