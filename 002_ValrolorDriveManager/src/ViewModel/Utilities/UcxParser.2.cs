/*
 * Reads and writes a binary trace file made of a 0x2b0-byte header, 5-byte records and a 5-byte
 * end marker, and turns raw sampled bytes into traces. Each record holds a trace ID in the high
 * nibble of its first byte and a float in the next four; the marker is 0xFF followed by the float
 * 9999.99. ReadUcxFile sets the static sampleTime, sTMultiplier and objectMask via ParseUcxHeader,
 * builds one OTrace per mask bit and feeds records to ParseUcxRecord. ParseRawData reuses the
 * objectMask left by the last header read, while CreateUcxFile takes its own mask.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    using Valrolor.DriveManager.Resources;
    using Valrolor.IO.CANopen;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using Xceed.Wpf.Toolkit;
    using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

    public class UcxParser
    {
        private const int UCX_HEADER_SIZE = 0x2b0;
        /// <summary>
        /// Indexed by trace ID, the bit position in objectMask; both tables have 14 entries, so
        /// only bits 0–13 can be used, and only IDs 10–13 get names.
        /// </summary>
        private static string[] trace_names = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "AUX1", "AUX2", "AUX3", "AUX4" };
        private static Color[] trace_colors = new Color[] { Colors.Aqua, Colors.SteelBlue, Colors.Violet, Colors.Silver, Colors.Salmon, Colors.Orange, Colors.Indigo, Colors.DeepPink, Colors.Blue, Colors.Yellow, Colors.GreenYellow, Colors.Red, Colors.Violet, Colors.ForestGreen };
        private const int UCX_SAMPLE_TIME_MULT_OFFSET = 4;
        private const int UCX_SAMPLE_TIME_OFFSET = 8;
        private const int UCX_FILE_DESCRIPTION_OFFSET = 12;
        private const int UCX_OBJ_MASK_OFFSET = 0x20;
        private const int UCX_OBJ_SAMPLE_TIME_MULTIPLIER_OFFSET = 0x60;
        private const int UCX_CONVERSION_FACTOR_OFFSET = 0x80;
        private const int UCX_OBJ_DESCRIPTION_OFFSET = 0xc0;
        private const int UCX_RECORD_LEN = 5;
        private const int UCX_HEADER_VERSION_OFFSET = 0;
        /// <summary>
        /// Shared static state: set by ParseUcxHeader and read by ReadUcxFile, ParseUcxRecord and
        /// ParseRawData; this initial value holds until a header with a known code is parsed.
        /// </summary>
        public static float sampleTime = 6.25E-05f;
        public static uint sTMultiplier;
        public static uint objectMask;

        public static TraceCollection ReadUcxFile(string fileName)
        {
            FileStream input = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            try
            {
            // 0x2b5 is the header plus one 5-byte block, the least that can hold the end marker.
            if (input.Length < 0x2b5L)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidFileSizeUcxParserText, UIStrings.DlgShowInvalidFileSizeUcxParserTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                throw new Exception("Invalid file size!");
            }
            TraceCollection tc = new TraceCollection();
            byte[] buffer = new byte[UCX_HEADER_SIZE];
            input.Read(buffer, 0, UCX_HEADER_SIZE);
            ParseUcxHeader(buffer);
            // One trace per set mask bit, in rising bit order; bit 0x8 gives ID 3, colour Silver
            // and an empty name.
            for (uint bit = 1; bit <= objectMask; bit = bit << 1)
            {
                if ((bit & objectMask) != 0L)
                {
                    OTrace item = new OTrace();
                    item.traceID = (uint) Math.Log(bit, 2.0);
                    item.traceColor = trace_colors[(int) item.traceID];
                    item.Name = trace_names[(int) item.traceID];
                    tc.Add(item);
                }
            }
            int offset = UCX_HEADER_SIZE;
            byte[] record = new byte[5];
            // Reads records while more than five bytes remain, leaving the last block for the end
            // marker; a file of 688 + 50 bytes yields 9 records.
            while (offset < (input.Length - 5L))
            {
                input.Read(record, 0, 5);
                ParseUcxRecord(record, ref tc);
                offset += 5;
            }
            // Seconds from the first trace's point count: 1001 points at 6.25E-05 s with
            // multiplier 4 give 1000 × 0.00025 = 0.25 s. This needs a nonzero objectMask and runs
            // before the size check.
            tc.recordTime = (tc[0].pointList.Count - 1) * sampleTime * sTMultiplier;
            // The bytes after the header must form whole 5-byte blocks; otherwise this throws
            // without a dialog.
            if (input.Length != (offset + 5))
            {
                throw new Exception("Invalid file size!");
            }
            input.Read(record, 0, 5);
            float endMarker = BitConverter.ToSingle(record, 1);
            // A wrong marker only shows a warning; the traces read so far are still returned.
            if (record[0] != 0xff || (endMarker != 9999.99f))
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidEndingSequenceUcxParserText, UIStrings.DlgShowInvalidEndingSequenceUcxParserTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return tc;
            }
            finally
            {
                input.Close();
            }
        }

        /// <summary>
        /// The raw capture is a series of rows, each holding one value per selected entry in rising
        /// bit order, with each value's bytes in the reverse of BitConverter's order. selection
        /// needs one entry per set bit of the static objectMask, and dataSize should be whole rows,
        /// because the loop checks offset only before each row.
        /// </summary>
        public static TraceCollection ParseRawData(byte[] rawData, uint dataSize, List<ODEntry> selection, float sTime)
        {
            TraceCollection tc = new TraceCollection();
            int selectionIndex = 0;
            for (uint bit = 1; bit <= objectMask; bit = bit << 1)
            {
                if ((bit & objectMask) != 0L)
                {
                    ODEntry item = selection[selectionIndex];
                    OTrace trace = new OTrace();
                    trace.traceID = (uint) Math.Log(bit, 2.0);
                    trace.traceColor = trace_colors[(int) trace.traceID];
                    // ParseRawRecord calls setValue on trace.entry for every sample, so the trace
                    // holds item.Clone() rather than the selection item.
                    trace.entry = (ODEntry) item.Clone();
                    trace.Name = item.ID;
                    trace.conversionFactor = item.ConversionFactor;
                    tc.Add(trace);
                    selectionIndex++;
                }
            }
            int offset = 0;
            float time = 0f;
            while (offset < dataSize)
            {
                foreach (OTrace trace in tc)
                {
                    int size = trace.entry.size();
                    byte[] buffer = new byte[size];
                    for (int i = 0; i < size; i++)
                    {
                        // Reverses the bytes: for a 4-byte value at offset 8, buffer[0] =
                        // rawData[11] down to buffer[3] = rawData[8].
                        buffer[i] = rawData[(offset + size) - (i + 1)];
                    }
                    offset += size;
                    ParseRawRecord(buffer, trace, time);
                }
                time += sTime;
            }
            // (rows − 1) × sTime: 3 rows at 0.001 s give 0.002 s; a dataSize of 0 gives −sTime.
            tc.recordTime = time - sTime;
            return tc;
        }

        /// <summary>
        /// Decodes one value by the entry's data type code and stores it in the entry, then reads
        /// it back through the entry's string form, scales it and appends it. A code not listed
        /// leaves the entry's previous value in place.
        /// </summary>
        private static void ParseRawRecord(byte[] record, OTrace trace, float time)
        {
            double value = 0.0;
            switch (trace.entry.getDataType())
            {
                case 2:
                    trace.entry.setValue((sbyte) record[0]);
                    break;

                case 5:
                    trace.entry.setValue(record);
                    break;

                case 3:
                    trace.entry.setValue(BitConverter.ToInt16(record, 0));
                    break;

                case 6:
                    trace.entry.setValue(BitConverter.ToUInt16(record, 0));
                    break;

                case 4:
                    trace.entry.setValue(BitConverter.ToInt32(record, 0));
                    break;

                case 7:
                    trace.entry.setValue(BitConverter.ToUInt32(record, 0));
                    break;

                case 8:
                {
                    float floatValue = BitConverter.ToSingle(record, 0);
                    trace.entry.setValue(floatValue);
                    break;
                }
            }
            value = double.Parse(trace.entry.ToString());
            value *= trace.conversionFactor;
            trace.values.Add(value);
            // Milliseconds here, seconds in pointList, as in ParseUcxRecord.
            trace.time.Add(time * 1000f);
            trace.pointList.Add(new KeyValuePair<double, double>(time, value));
            if (trace.minimum > value)
            {
                trace.minimum = value;
            }
            if (trace.maximum < value)
            {
                trace.maximum = value;
            }
        }

        private static void CreateTraces(ref TraceCollection tc)
        {
            IEnumerator<OTrace> enumerator = tc.GetEnumerator();
            for (int i = 0; i < tc.Count; i++)
            {
                enumerator.MoveNext();
                OTrace trace = enumerator.Current;
            }
        }

        private static void ParseUcxRecord(byte[] record, ref TraceCollection tc)
        {
            // The high nibble gives IDs 0–15, and a record whose ID has no trace is dropped. A
            // point's time comes from the trace's existing point count: its third record (count 2)
            // at 62.5 µs with multiplier 2 lands at 0.25 ms.
            uint traceID = ((uint) record[0]) >> 4;
            float value = BitConverter.ToSingle(record, 1);
            IEnumerator<OTrace> enumerator = tc.GetEnumerator();
            for (int i = 0; i < tc.Count; i++)
            {
                enumerator.MoveNext();
                OTrace current = enumerator.Current;
                if (current.traceID == traceID)
                {
                    double time = current.pointList.Count * sampleTime * sTMultiplier;
                    current.values.Add(value);
                    current.time.Add(time * 1000.0);
                    current.pointList.Add(new KeyValuePair<double, double>(time, value));
                    if (current.minimum > value)
                    {
                        current.minimum = value;
                    }
                    if (current.maximum < value)
                    {
                        current.maximum = value;
                    }
                }
            }
        }

        private static void ParseUcxHeader(byte[] header)
        {
            // Code 50 means 5E-05 s and 62 means 6.25E-05 s; any other code shows a dialog and
            // keeps the previous sampleTime.
            sTMultiplier = BitConverter.ToUInt32(header, 4);
            int sampleTimeCode = BitConverter.ToInt32(header, 8);
            switch (sampleTimeCode)
            {
                case 50:
                    sampleTime = 5E-05f;
                    break;

                case 62:
                    sampleTime = 6.25E-05f;
                    break;

                default:
                    MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidSampleTimeUcxParserText, UIStrings.DlgShowInvalidSampleTimeUcxParserTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    break;
            }
            objectMask = BitConverter.ToUInt32(header, UCX_OBJ_MASK_OFFSET);
        }

        /// <summary>
        /// Writes the fields the reader parses: decimFactor + 1 as multiplier (3 gives 4) and the
        /// sample time in whole microseconds, so 6.25E-05 s truncates to 62, the code
        /// ParseUcxHeader maps back. The other fields hold fixed values that the reader ignores.
        /// </summary>
        private byte[] CreateUcxHeader(float sampleTime, ushort decimFactor, ushort objectMask)
        {
            byte[] bytes = new byte[UCX_HEADER_SIZE];
            BitConverter.GetBytes(0x20000u).CopyTo(bytes, 0);
            uint sampleTimeMicros = (uint) (sampleTime * 1E+06f);
            // Only two bytes are written; bytes 6–7 stay zero, so the 32-bit read at offset 4 sees
            // the same value. The byte cast turns a decimFactor of 255 into 0.
            BitConverter.GetBytes((short) (byte) (decimFactor + 1)).CopyTo(bytes, 4);
            BitConverter.GetBytes(sampleTimeMicros).CopyTo(bytes, 8);
            UTF8Encoding encoding = new UTF8Encoding();
            encoding.GetBytes("Dx2020 rec").CopyTo(bytes, 12);
            BitConverter.GetBytes((uint) objectMask).CopyTo(bytes, 0x20);
            BitConverter.GetBytes((ushort) 1).CopyTo(bytes, 0x60);
            BitConverter.GetBytes(1f).CopyTo(bytes, 0x80);
            encoding.GetBytes("Ax #1").CopyTo(bytes, 0xc0);
            return bytes;
        }

        /// <summary>
        /// Turns one row at recordOffset into selection.Count 5-byte records: ID &lt;&lt; 4 in the
        /// first byte, then the value times entry.ConversionFactor as a float. The local
        /// conversionFactor holds the decoded value first, then the scaled one. IDs must fit in 4
        /// bits for the reader's &gt;&gt; 4, e.g. 11 becomes 0xB0.
        /// </summary>
        private byte[] CreateUcxRecord(byte[] rawData, uint recordOffset, List<ODEntry> selection, List<uint> IDsList)
        {
            byte[] destinationArray = new byte[selection.Count * 5];
            int offset = 0;
            for (int i = 0; i < selection.Count; i++)
            {
                ODEntry entry = selection[i];
                int count = entry.size();
                byte[] valueBytes = new byte[count];
                for (int j = 0; j < count; j++)
                {
                    valueBytes[j] = rawData[(recordOffset + offset) + (count - (j + 1))];
                }
                float conversionFactor = 0f;
                switch (selection[i].getDataType())
                {
                    case 2:
                        conversionFactor = (sbyte) rawData[recordOffset + offset];
                        break;

                    case 5:
                        conversionFactor = rawData[recordOffset + offset];
                        break;

                    case 3:
                        conversionFactor = BitConverter.ToInt16(valueBytes, 0);
                        break;

                    case 6:
                        conversionFactor = BitConverter.ToUInt16(valueBytes, 0);
                        break;

                    case 4:
                        conversionFactor = BitConverter.ToInt32(valueBytes, 0);
                        break;

                    case 7:
                        conversionFactor = BitConverter.ToUInt32(valueBytes, 0);
                        break;

                    case 8:
                    {
                        float floatValue = BitConverter.ToSingle(valueBytes, 0);
                        conversionFactor = Convert.ToSingle(floatValue);
                        break;
                    }
                }
                conversionFactor = (float) (conversionFactor * entry.ConversionFactor);
                offset += selection[i].size();
                destinationArray[i * 5] = (byte) (IDsList[i] << 4);
                Array.Copy(BitConverter.GetBytes(conversionFactor), 0, destinationArray, (i * 5) + 1, 4);
            }
            return destinationArray;
        }

        /// <summary>
        /// If deleting the old file fails, a dialog appears and nothing is written. Set mask bits
        /// give the IDs, and entry sizes sum to the row size: entries of 4, 4 and 2 bytes make
        /// 10-byte rows, so dataSize 100 yields 10 rows of 15 bytes and a file of 688 + 150 + 5 =
        /// 843 bytes.
        /// </summary>
        public void CreateUcxFile(byte[] rawData, uint dataSize, float sampleTime, ushort decimFactor, ushort objectMask, List<ODEntry> selection, string fileName)
        {
            int selectionIndex = 0;
            uint recordSize = 0;
            List<uint> iDsList = new List<uint>();
            try
            {
                File.Delete(fileName);
            }
            catch (Exception exception)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, exception.Message, exception.Source, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            BinaryWriter writer = null;
            try
            {
                writer = new BinaryWriter(new FileStream(fileName, FileMode.Create));
                for (uint bit = 1; bit <= objectMask; bit = bit << 1)
                {
                    if ((bit & objectMask) != 0L)
                    {
                        ODEntry entry = selection[selectionIndex];
                        iDsList.Add((uint) Math.Log(bit, 2.0));
                        recordSize += (uint) entry.size();
                        selectionIndex++;
                    }
                }
                byte[] header = this.CreateUcxHeader(sampleTime, decimFactor, objectMask);
                writer.Write(header);
                // recordSize must be nonzero, or i never advances.
                for (uint i = 0; i < dataSize; i += recordSize)
                {
                    byte[] record = this.CreateUcxRecord(rawData, i, selection, iDsList);
                    writer.Write(record);
                }
                byte[] endMarker = new byte[5];
                endMarker[0] = 0xff;
                Array.Copy(BitConverter.GetBytes(9999.99f), 0, endMarker, 1, 4);
                writer.Write(endMarker);
                writer.Close();
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowUnAuthorizedAccessText, UIStrings.DlgShowUnAuthorizedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }
    }
}
