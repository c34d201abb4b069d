using Valrolor.DriveManager.Model;
using Xunit;

namespace Tests
{
    // DriveAxis.DriveVersion as the tree and the configuration handler read it: derived from the
    // firmware name (mansfwver) of the axis's object dictionary when the axis is built.
    [Collection("EtherCAT")]
    public class DriveAxisVersionTests
    {
        [Fact]
        public void WindGeneratorFirmwareGivesWindGenAxis()
        {
            DriveAxis axis = TestData.Axis("version_od.xml", 1);

            Assert.Equal(DriveVersionEnum.WIND_GEN, axis.DriveVersion);
        }
    }
}
