using System.Collections.Generic;
using Stubs;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;
using Xunit;

namespace Tests
{
    // The EEPROM screens' cells (EEPRomCell.List over DriveAxis.EEPRom, as EEPRomManagmentViewModel and
    // DI2020EEPRomManagmentViewModel build them) on IXXAT CAN; the view models themselves can't be built here
    // (AbstractViewModel(axis) resolves IDialogService, whose methods name WPF's Window).
    [Collection("EtherCAT")]
    public class DriveManagerEepromScreenTests
    {
        private const byte Node = 3;

        [Fact]
        public void CellsListTheEepromAndAChangedValueIsWrittenToItsCell()
        {
            var drive = new SimulatedDrive(Node);
            var eeprom = new SimulatedEeprom(drive, 0x2E10, 0x2E11, 64);
            eeprom.Cells[25] = 0x07;
            ConnectionManager manager = TestData.ConnectCan(drive);
            try
            {
                DriveAxis axis = TestData.Axis("eeprom_od.xml", Node);
                List<EEPRomCell> cells = EEPRomCell.List(axis.EEPRom);

                Assert.Equal(50, cells.Count);
                Assert.Equal((ushort)25, cells[25].Address);
                Assert.Equal(0x07, cells[25].Value);
                Assert.Equal(0xFF, cells[24].Value);

                cells[24].Value = 0x42;
                Assert.Equal(0x42, eeprom.Cells[24]);
                Assert.Equal(0x42, cells[24].Value);
            }
            finally
            {
                manager.Disconnect();
            }
        }
    }
}
