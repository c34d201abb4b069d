/*
 * Checks how SoftwareVersion reads a firmware name into a configuration, a protocol and a version
 * number, how ToString rebuilds a name from them, and that == and != accept null.
 */
using Valrolor.DriveManager.Model;
using Xunit;

namespace Tests
{
    // SoftwareVersion as DriveAxis builds it from the firmware name (mansfwver) and as the screens compare it.
    public class SoftwareVersionTests
    {
        [Fact]
        public void GeneratorMasterFirmwareGivesGenDam()
        {
            Assert.Equal(SoftwareConfiguration.GEN_DAM, new SoftwareVersion("dw2020_gen_dam1.1.0").Configuration);
        }

        [Fact]
        public void DoubleAxisSlaveOnCanGivesTheCanSlave()
        {
            var version = new SoftwareVersion("dm2020_das_can1.0.2");
            Assert.Equal(SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE, version.Configuration);
            Assert.Equal(ProtocolConfigurationEnum.CAN, version.ComConfiguration);
        }

        [Fact]
        public void FirmwareNameWithoutFullVersionGivesZeroVersion()
        {
            // With no full three-part version after the configuration, the configuration is still
            // read but the version becomes 0.0.0.
            var version = new SoftwareVersion("dm2020_sa_can.5.3");
            Assert.Equal(SoftwareConfiguration.CAN_SINGLE_AXIS, version.Configuration);
            Assert.True(version == new SoftwareVersion(0, 0, 0));
        }

        [Fact]
        public void ReleaseCandidateNameHoldsTheVersionOnce()
        {
            // The rebuilt name differs from the input, yet carries the version 1.1.0 only once.
            Assert.Equal("dw2020_gen1.1.0_rc_wind", new SoftwareVersion("dw2020_gen_1.1.0_rc1").ToString());
        }

        [Fact]
        public void SingleAxisPumpNameEndsWithItsProtocol()
        {
            Assert.EndsWith("_can", new SoftwareVersion("dm2020_sp_sa_can1.0.2").ToString());
            Assert.EndsWith("_ecat", new SoftwareVersion("dm2020_sp_sa_ecat1.0.2").ToString());
        }

        [Fact]
        public void VersionComparedWithNullIsNotEqual()
        {
            var version = new SoftwareVersion(1, 0, 5);
            // Comparing with null gives false for == and true for != instead of throwing.
            Assert.False(version == null);
            Assert.True(version != null);
        }
    }
}
