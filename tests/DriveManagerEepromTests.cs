/*
 * Writes and reads named EEPROM values of a CAN-attached simulated drive through its axis. Each
 * test builds a drive on node 3 and either backs objects 0x2E10 and 0x2E11 with a 64-cell
 * SimulatedEeprom or leaves them out. It then connects with Connect and disconnects the shared
 * manager in finally. Results are checked both through the axis and directly in the simulated
 * cells.
 */
using System;
using System.Text;
using Stubs;
using Valrolor.DriveManager.Model;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Xunit;

namespace Tests
{
    // The drive's EEPROM through DriveAxis.EEPRom (Service.Eeprom over the axis's SDO handler) on IXXAT CAN,
    // the axis built as TreeViewManager.worker_DoWork builds it from tests/data/eeprom_od.xml.
    [Collection("EtherCAT")]
    public class DriveManagerEepromTests
    {
        /// <summary>
        /// This is the node of both the simulated drive and the axis built from eeprom_od.xml; they
        /// must match for SDO requests to reach the drive.
        /// </summary>
        private const byte Node = 3;

        /// <summary>
        /// The CAN link is opened with this drive attached before the axis is built on it.
        /// </summary>
        private static DriveAxis Connect(SimulatedDrive drive)
        {
            TestData.ConnectCan(drive);
            return TestData.Axis("eeprom_od.xml", Node);
        }

        [Fact]
        public void DriveCodeAndBusGainWrittenToTheEepromReadBack()
        {
            var drive = new SimulatedDrive(Node);
            var eeprom = new SimulatedEeprom(drive, 0x2E10, 0x2E11, 64);
            DriveAxis axis = Connect(drive);
            try
            {
                axis.EEPRom.Write("DriveCode", "DS2020-40A-01B1");
                axis.EEPRom.Write("VBusGain", 1.25f);

                // The 15-character code fills cells 10 through 24, since the range end 25 is
                // exclusive.
                Assert.Equal(Encoding.ASCII.GetBytes("DS2020-40A-01B1"), eeprom.Cells[10..25]);
                byte[] content = axis.EEPRom.GetContent();
                // The gain is a 4-byte float at offset 46 of the full content.
                Assert.Equal(1.25f, BitConverter.ToSingle(content, 46));
                Assert.Equal("DS2020-40A-01B1", axis.EEPRom.Read("DriveCode"));
                // DefaultBrake comes from the stored code: its last two characters, "B1", held in
                // cells 23 and 24.
                Assert.Equal("B1", axis.EEPRom.Read("DefaultBrake"));
                Assert.Equal(1.25f, axis.EEPRom.Read("VBusGain"));
            }
            finally
            {
                ConnectionManager.getInstance().Disconnect();
            }
        }

        [Fact]
        public void ReadOfADriveWithoutEepromGivesNothing()
        {
            var drive = new SimulatedDrive(Node); // answers the EEPROM objects with an abort
            DriveAxis axis = Connect(drive);
            try
            {
                // Both reads give null rather than throwing when the drive aborts.
                Assert.Null(axis.EEPRom.Read("HardwareRelease"));
                Assert.Null(axis.EEPRom.Read("OperationgMinutesCounter1"));
            }
            finally
            {
                ConnectionManager.getInstance().Disconnect();
            }
        }

        [Fact]
        public void DefaultBrakeWrittenReachesTheLastTwoCellsOfTheDriveCode()
        {
            var drive = new SimulatedDrive(Node);
            var eeprom = new SimulatedEeprom(drive, 0x2E10, 0x2E11, 64);
            DriveAxis axis = Connect(drive);
            try
            {
                axis.EEPRom.Write("DriveCode", "DS2020-40A-01B1");
                // Setting the property rewrites cells 23 and 24, so the stored code reads back
                // with its last two characters changed.
                axis.EEPRom.DefaultBrake = "B2";

                Assert.Equal(Encoding.ASCII.GetBytes("B2"), eeprom.Cells[23..25]);
                Assert.Equal("DS2020-40A-01B2", axis.EEPRom.Read("DriveCode"));
            }
            finally
            {
                ConnectionManager.getInstance().Disconnect();
            }
        }
    }
}
