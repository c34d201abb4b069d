using System;
using System.Collections.Generic;
using System.Reflection;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO.CANopen;
using Xunit;

namespace Tests
{
    // The oscilloscope's recording file (UCX): the header and records CreateUcxFile writes (the method itself names
    // WPF's MessageBox owner, so its two builders are called as it calls them).
    public class DriveManagerRecordingTests
    {
        [Fact]
        public void RecordingKeepsItsSampleTimeAndSignedBytes()
        {
            var parser = new UcxParser();
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // The reader knows these two codes only.
            foreach ((float sampleTime, int code) in new[] { (50E-6f, 50), (62.5E-6f, 62) })
            {
                var header = (byte[])typeof(UcxParser).GetMethod("CreateUcxHeader", hidden).Invoke(parser, new object[] { sampleTime, (ushort)0, (ushort)1 });
                Assert.Equal(code, BitConverter.ToInt32(header, 8));
            }

            var selection = new List<ODEntry> { new ODEntry(0x2100, ODEntry.DATA_TYPE_S08, 1) };
            var record = (byte[])typeof(UcxParser).GetMethod("CreateUcxRecord", hidden)
                .Invoke(parser, new object[] { new byte[] { 0xFD }, 0u, selection, new List<uint> { 0 } });
            Assert.Equal(-3f, BitConverter.ToSingle(record, 1));
        }
    }
}
