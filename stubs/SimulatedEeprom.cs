// Stand-in for the EEPROM on the drive's board as the firmware shows it over SDO: a download to the address
// object selects a cell; the value object then reads that cell (upload) or writes it (download).
// Runs inside a SimulatedDrive; the cells start erased (0xFF).
using System;

namespace Stubs
{
    public class SimulatedEeprom
    {
        public readonly byte[] Cells;
        private readonly SimulatedDrive drive;
        private readonly ushort address, value;

        public SimulatedEeprom(SimulatedDrive drive, ushort addressIndex, ushort valueIndex, int size)
        {
            this.drive = drive;
            address = addressIndex;
            value = valueIndex;
            Cells = new byte[size];
            Array.Fill(Cells, (byte)0xFF);
            drive.Set(address, 0, 0, 2);
            drive.Set(value, 0, 0, 1);
            drive.Written += OnWritten;
            drive.Reading += OnReading;
        }

        private int Selected => BitConverter.ToUInt16(drive.Get(address, 0), 0);

        private void OnWritten(ushort index, byte sub)
        {
            if (index == value) Cells[Selected] = drive.Get(value, 0)[0];
        }

        private void OnReading(ushort index, byte sub)
        {
            if (index == value) drive.Set(value, 0, Cells[Selected], 1);
        }
    }
}
