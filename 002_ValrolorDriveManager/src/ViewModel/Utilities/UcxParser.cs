/*
 * Reads, writes and decodes oscilloscope trace recordings in the UCX layout: a 688-byte header,
 * then 5-byte records whose first byte carries the trace ID in its high nibble and whose other
 * four bytes are a float value, closed by an end record of 0xFF and 9999.99f. ReadUcxFile parses
 * the header into the static fields sTMultiplier, objectMask and sampleTime, then routes each
 * record to the trace with its ID. ParseRawData turns a raw sample buffer from the drive into
 * traces using the objectMask last stored in the static field, so that field must be set first.
 * CreateUcxFile writes the same layout from a raw buffer.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Collections.Generic;
using Valrolor.IO.CANopen;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel.Utilities
{

    public class UcxParser
    {
        /// <summary>
        /// Indexed by trace ID; only IDs 10 to 13 get a non-empty name here.
        /// </summary>
        static String[] trace_names = {"", "", "", "", "",
                                       "", "", "", "", "",
                                       "AUX1", "AUX2", "AUX3", "AUX4"};

        /// <summary>
        /// Indexed by trace ID, 14 entries for IDs 0 to 13; Violet is used for both ID 2 and ID 12.
        /// </summary>
        static Color[] trace_colors = {Colors.Aqua, Colors.SteelBlue, Colors.Violet, Colors.Silver,
                                       Colors.Salmon, Colors.Orange, Colors.Indigo, Colors.DeepPink,
                                       Colors.Blue, Colors.Yellow, Colors.GreenYellow, Colors.Red,
                                       Colors.Violet, Colors.ForestGreen};

        /// <summary>
        /// Offsets into the 688-byte header; a record is one ID byte plus a four-byte float.
        /// </summary>
        const int UCX_HEADER_SIZE = 688;
        const int UCX_SAMPLE_TIME_MULT_OFFSET = 4;
        const int UCX_SAMPLE_TIME_OFFSET = 8;
        const int UCX_FILE_DESCRIPTION_OFFSET = 12;
        const int UCX_OBJ_MASK_OFFSET = 32;
        const int UCX_OBJ_SAMPLE_TIME_MULTIPLIER_OFFSET = 96;
        const int UCX_CONVERSION_FACTOR_OFFSET = 128;
        const int UCX_OBJ_DESCRIPTION_OFFSET = 192;
        const int UCX_RECORD_LEN = 5;
        const int UCX_HEADER_VERSION_OFFSET = 0;

        /// <summary>
        /// Shared static state written by ParseUcxHeader and read by ReadUcxFile, ParseUcxRecord
        /// and ParseRawData; sampleTime starts at 62.5 microseconds and keeps its last value when a
        /// header gives an unknown code.
        /// </summary>
        public static UInt32 sTMultiplier;
        public static UInt32 objectMask;
        public static float sampleTime = 62.5E-6f;

        public static TraceCollection ReadUcxFile(String fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            // The file must hold at least the header and one record, 693 bytes.
            if (fileStream.Length < (UCX_HEADER_SIZE + UCX_RECORD_LEN))
            {
                MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowInvalidFileSizeUcxParserText, 
                                Resources.UIStrings.DlgShowInvalidFileSizeUcxParserTitle, 
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                fileStream.Close();
                throw new Exception("Invalid file size!");
            }

            try
            {
            TraceCollection traces = new TraceCollection();
            // read header
            byte[] header = new byte[UCX_HEADER_SIZE];
            fileStream.Read(header, 0, UCX_HEADER_SIZE);
            ParseUcxHeader(header);

            // create here
            for (UInt32 i = 1; i <= objectMask; i <<= 1)
            {
                if ((i & objectMask) != 0)
                {

                    OTrace trace = new OTrace();
                    trace.traceID = (uint)(Math.Log(i, 2));
                    trace.traceColor = trace_colors[trace.traceID];
                    trace.Name = trace_names[trace.traceID];
                    traces.Add(trace);
                }
            }

            // read records
            byte[] record = new byte[UCX_RECORD_LEN];
            int recordCounter;
            // Reads every record except the last five bytes, which are left for the end record.
            // With 3 data records plus the end record the file is 708 bytes: reads happen at 688,
            // 693 and 698, the loop stops at 703, and 703 + 5 matches the length.
            for (recordCounter = UCX_HEADER_SIZE; recordCounter < (fileStream.Length - UCX_RECORD_LEN); recordCounter += UCX_RECORD_LEN)
            {
                fileStream.Read(record, 0, UCX_RECORD_LEN);
                ParseUcxRecord(record, ref traces);
            }

            // Based on the first trace's point count: 101 points at 62.5 microseconds and
            // multiplier 2 give 100 × 125 microseconds = 0.0125 s.
            traces.recordTime = (traces[0].pointList.Count - 1) * sampleTime * sTMultiplier;

            // A trailing partial record makes the length miss recordCounter + 5; a 710-byte file
            // ends the loop at 708 and fails here.
            if (fileStream.Length != (recordCounter + UCX_RECORD_LEN))
            {
                throw new Exception("Invalid file size!");
            }

            // END RECORD CHECK
            // expected sequence 0xFF 9999.99 (float)
            fileStream.Read(record, 0, UCX_RECORD_LEN);
            Single endSample = BitConverter.ToSingle(record, 1);
            // A wrong end record only shows an error box; the parsed traces are still returned.
            if ((record[0] != 0xFF) || (endSample != 9999.99f))
            {
                MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowInvalidEndingSequenceUcxParserText, 
                                Resources.UIStrings.DlgShowInvalidEndingSequenceUcxParserTitle, 
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }

            return traces;
            }
            finally
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// selection must hold one ODEntry per set bit of objectMask, in ascending bit order;
        /// rawData holds dataSize bytes of frames, each frame one sample per trace in that same
        /// order.
        /// </summary>
        public static TraceCollection ParseRawData(byte[] rawData, UInt32 dataSize, List<ODEntry> selection, float sTime)
        {
            TraceCollection traces = new TraceCollection();
            int cnt = 0;

            // create here
            for (UInt32 i = 1; i <= objectMask; i <<= 1)
            {
                if ((i & objectMask) != 0)
                {
                    ODEntry entry = selection[cnt];
                    OTrace trace = new OTrace();
                    trace.traceID = (uint)(Math.Log(i, 2));
                    trace.traceColor = trace_colors[trace.traceID];
                    // Each trace keeps the result of entry.Clone() and decodes all its samples
                    // through it.
                    trace.entry = (ODEntry)entry.Clone();
                    trace.Name = entry.ID;
                    trace.conversionFactor = entry.ConversionFactor;
                    traces.Add(trace);
                    cnt++;
                }
            }


            // read records
            int rawDataCounter = 0;
            float time = 0;
            // Each pass reads one frame, one sample for every trace, then advances time by sTime.
            while (rawDataCounter < dataSize)
            {
                foreach (OTrace t in traces)
                {
                    int length = t.entry.size();
                    byte[] record = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        // Reverses each entry's bytes before decoding: bytes 0x01 0x02 become
                        // {0x02, 0x01}, which BitConverter on a little-endian machine reads as
                        // 0x0102 = 258.
                        record[i] = rawData[rawDataCounter + length - (i + 1)];
                    }
                    rawDataCounter += length;
                    ParseRawRecord(record, t, time);
                }
                time += sTime;
            }

            // Time of the last frame: three frames with sTime 0.001 end with time about 0.003 and
            // recordTime about 0.002.
            traces.recordTime = time - sTime;

            return traces;
        }

        private static void ParseRawRecord(byte[] record, OTrace trace, float time)
        {
            // Stores the decoded sample in the trace's entry; unsigned 8-bit hands over the byte array
            // itself, and a data type not listed leaves the entry's previous value in place.
            switch ((OD_DataType)trace.entry.getDataType())
            {
                case OD_DataType.INTEGER8:
                    trace.entry.setValue((sbyte)record[0]);
                    break;
                case OD_DataType.UNSIGNED8:
                    trace.entry.setValue(record);
                    break;
                case OD_DataType.INTEGER16:
                    trace.entry.setValue(BitConverter.ToInt16(record, 0));
                    break;
                case OD_DataType.UNSIGNED16:
                    trace.entry.setValue(BitConverter.ToUInt16(record, 0));
                    break;
                case OD_DataType.INTEGER32:
                    Int32 x = BitConverter.ToInt32(record, 0);
                    trace.entry.setValue(x);
                    break;
                case OD_DataType.UNSIGNED32:
                    UInt32 y = BitConverter.ToUInt32(record, 0);
                    trace.entry.setValue(y);
                    break;
                case OD_DataType.REAL32:
                    Single z = BitConverter.ToSingle(record, 0);
                    trace.entry.setValue(z);
                    break;
            }

            // The value is read back through the entry's text form and then multiplied by the
            // trace's conversion factor.
            double truncatedValue = double.Parse(trace.entry.ToString());
            truncatedValue = truncatedValue * trace.conversionFactor;

            // values and time get the scaled value and the time in milliseconds, pointList the
            // same value against the time in seconds.
            trace.values.Add(truncatedValue);
            trace.time.Add(time * 1000);

            trace.pointList.Add(new KeyValuePair<double, double>(time, truncatedValue));
            if (trace.minimum > truncatedValue)
            {
                trace.minimum = truncatedValue;
            }
            if (trace.maximum < truncatedValue)
            {
                trace.maximum = truncatedValue;
            }
        }

        private static void CreateTraces(ref TraceCollection tc)
        {
            IEnumerator<OTrace> c = tc.GetEnumerator();
            for (int i = 0; i < tc.Count; i++)
            {
                c.MoveNext();
                OTrace trace = c.Current;
            }
        }

        private static void ParseUcxRecord(byte[] record, ref TraceCollection tc)
        {
            // Trace ID from the high nibble of the first byte, value from the float in bytes 1 to
            // 4; a record whose ID matches no trace is dropped.
            UInt32 id = (UInt32)(record[0] >> 4);
            float amplitude = BitConverter.ToSingle(record, 1);

            IEnumerator<OTrace> c = tc.GetEnumerator();
            for (int i = 0; i < tc.Count; i++)
            {
                c.MoveNext();
                OTrace trace = c.Current;
                if (trace.traceID == id)
                {
                    // Time follows the trace's own sample count: its fourth sample (count 3) at
                    // 62.5 microseconds and multiplier 2 lands at 375 microseconds, stored as
                    // 0.375 in time.
                    double time = (trace.pointList.Count) * sampleTime * sTMultiplier;
                    trace.values.Add(amplitude);
                    trace.time.Add(time * 1000);
                    trace.pointList.Add(new KeyValuePair<double, double>(time, amplitude));
                    if (trace.minimum > amplitude)
                    {
                        trace.minimum = amplitude;
                    }
                    if (trace.maximum < amplitude)
                    {
                        trace.maximum = amplitude;
                    }
                }
            }
        }

        private static void ParseUcxHeader(byte[] header)
        {
            UInt32 sample_time = 0;

            // uint sampleTimeMult; sT = decFactor * sampleTime
            sTMultiplier = BitConverter.ToUInt32(header, UCX_SAMPLE_TIME_MULT_OFFSET);

            // uint sampleTime; (dx_uint32 es1 enum {ES1_6_25US=62, ES1_50US=50}
            sample_time = (UInt32)BitConverter.ToInt32(header, UCX_SAMPLE_TIME_OFFSET);

            // Code 50 means 50 microseconds and 62 means 62.5 microseconds; any other code shows
            // an error and keeps the previous sampleTime.
            switch (sample_time)
            {
                case 50:
                    sampleTime = 50E-6f;
                    break;
                case 62:
                    sampleTime = 62.5E-6f;
                    break;
                default:
                    MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowInvalidSampleTimeUcxParserText, 
                                    Resources.UIStrings.DlgShowInvalidSampleTimeUcxParserTitle, 
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    break;
            }

            // uint objMask;
            UInt32 mask = BitConverter.ToUInt32(header, UCX_OBJ_MASK_OFFSET);
            // Bits at or above position 14 have no color or name entry: 0x3FFF passes, 0x4000
            // throws, and objectMask then keeps its earlier value.
            if ((mask >> Math.Min(trace_colors.Length, trace_names.Length)) != 0)
            {
                throw new Exception("Invalid object mask!");
            }
            objectMask = mask;
        }


        /// <summary>
        /// Builds a 688-byte header readable by ParseUcxHeader; unwritten bytes stay zero.
        /// </summary>
        private byte[] CreateUcxHeader(float sampleTime, ushort decimFactor, ushort objectMask)
        {
            byte[] header = new byte[UCX_HEADER_SIZE];

            // ucxVersion
            BitConverter.GetBytes(0x00020000).CopyTo(header, 0);

            // Sample time in whole microseconds, truncated after rounding to a tenth takes off the
            // float's error: 50 microseconds stays 50, and 62.5 microseconds becomes 62, which
            // ParseUcxHeader maps back to 62.5. The multiplier written next is decimFactor + 1 cut
            // to one byte and stored as two bytes; the reader's four-byte read at offset 4 sees
            // zeros above them, so decimFactor 3 reads back as 4.
            UInt32 es1 = (UInt32)Math.Round(sampleTime * 1000000.0, 1);

            // sampleTimeMult
            BitConverter.GetBytes((short)(byte)(decimFactor + 1)).CopyTo(header, 4);
            // sampleTime
            BitConverter.GetBytes(es1).CopyTo(header, 8);


            // The description texts, the value 1 at the sample time multiplier offset and the 1.0
            // conversion factor are written, but ParseUcxHeader does not read these fields.
            UTF8Encoding utf = new UTF8Encoding();
            // file Description
            utf.GetBytes("Dx2020 rec").CopyTo(header, 12);

            // object mask
            BitConverter.GetBytes((UInt32)objectMask).CopyTo(header, UCX_OBJ_MASK_OFFSET);

            // start conversion factor for objects mask section
            BitConverter.GetBytes((UInt16)1).CopyTo(header, UCX_OBJ_SAMPLE_TIME_MULTIPLIER_OFFSET);

            // object conversion factor definition
            BitConverter.GetBytes((Single)1.0).CopyTo(header, UCX_CONVERSION_FACTOR_OFFSET);

            // object description               
            utf.GetBytes("Ax #1").CopyTo(header, UCX_OBJ_DESCRIPTION_OFFSET);

            return header;
        }

        /// <summary>
        /// Builds one 5-byte record per selected entry for the frame at recordOffset: the ID
        /// shifted into the high nibble, matching ParseUcxRecord, then the value as a float scaled
        /// by the entry's conversion factor. An Integer16 and a Real32 with IDs 0 and 3 give 10
        /// bytes whose first bytes are 0x00 and 0x30.
        /// </summary>
        private byte[] CreateUcxRecord(byte[] rawData, UInt32 recordOffset, List<ODEntry> selection, List<uint> IDsList)
        {
            byte[] record = new byte[selection.Count * UCX_RECORD_LEN];
            int offset = 0;


            for (int i = 0; i < selection.Count; i++)
            {
                ODEntry entry = selection[i];
                int entryLength = entry.size();
                byte[] entryRecord = new byte[entryLength];
                for (int cnt = 0; cnt < entryLength; cnt++)
                {
                    // Byte order is reversed as in ParseRawData before BitConverter decodes the
                    // entry.
                    entryRecord[cnt] = rawData[recordOffset + offset + entryLength - (cnt + 1)];
                }

                float val = 0.0f;

                // rawData is little endian data and must be converted before written into UCX
                // integer numbers
                switch ((OD_DataType)selection[i].getDataType())
                {
                    case OD_DataType.REAL32:
                        val = (float)(BitConverter.ToSingle(entryRecord,0));
                        break;
                    case OD_DataType.INTEGER32:
                        val = (float)(BitConverter.ToInt32(entryRecord, 0));
                        break;
                    case OD_DataType.UNSIGNED32:
                        val = (float)(BitConverter.ToUInt32(entryRecord, 0));
                        break;
                    case OD_DataType.INTEGER16:
                        val = (float)(BitConverter.ToInt16(entryRecord, 0));
                        break;
                    case OD_DataType.UNSIGNED16:
                        val = (float)(BitConverter.ToUInt16(entryRecord, 0));
                        break;
                    case OD_DataType.INTEGER8:
                        // 8-bit values are taken straight from rawData without the reversed copy.
                        val = (float)((sbyte)rawData[recordOffset + offset]);
                        break;
                    case OD_DataType.UNSIGNED8:
                        val = (float)(rawData[recordOffset + offset]);
                        break;
                }
                val =(float)(val * entry.ConversionFactor);
                offset += selection[i].size();

                record[i * UCX_RECORD_LEN] = (byte)(IDsList[i] << 4);
                Array.Copy(BitConverter.GetBytes(val), 0, record, (i * UCX_RECORD_LEN) + 1, 4);
            }

            return record;
        }

        public void CreateUcxFile(byte[] rawData, 
                                  UInt32 dataSize, 
                                  Single sampleTime, 
                                  ushort decimFactor, 
                                  ushort objectMask,
                                  List<ODEntry> selection, 
                                  String fileName)
        {
            int selectionIndex = 0;
            UInt32 recOffset = 0;
            List<uint> IDs = new List<uint>();

            try
            {
                // Removes any earlier file first; a missing file is not an error for File.Delete,
                // while a failing delete aborts with a message.
                File.Delete(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, ex.Source, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            BinaryWriter stream = null;
            try
            {
                stream = new BinaryWriter(new FileStream(fileName, FileMode.Create));

                // Collects the ID of each set bit and sums the selected entries' sizes into
                // recOffset, the byte length of one frame; an Integer16 plus a Real32 give 6.
                for (UInt32 i = 1; i <= objectMask; i <<= 1)
                {
                    if ((i & objectMask) != 0)
                    {
                        ODEntry entry = selection[selectionIndex];
                        IDs.Add((UInt32)(Math.Log(i, 2)));
                        recOffset += (UInt32)entry.size();
                        selectionIndex++;
                    }
                }

                byte[] header = CreateUcxHeader(sampleTime, decimFactor, objectMask);
                stream.Write(header);

                // One record group per frame, stepping through rawData by the frame length.
                for (UInt32 rec = 0; rec < dataSize; rec += recOffset)
                {
                    byte[] record = CreateUcxRecord(rawData, rec, selection, IDs);
                    stream.Write(record);
                }

                // END RECORD
                byte[] end;
                // End record that ReadUcxFile checks for: 0xFF followed by 9999.99f.
                end = new byte[UCX_RECORD_LEN];
                end[0] = 0xFF;
                Array.Copy(BitConverter.GetBytes(9999.99f), 0, end, 1, 4);
                stream.Write(end);
            }
            catch (UnauthorizedAccessException unauthorizedEx)
            {
                // Only access errors are caught here; other I/O exceptions leave CreateUcxFile.
                MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowUnAuthorizedAccessText, 
                                Resources.UIStrings.DlgShowUnAuthorizedAccessTitle, 
                                MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }       
    }
}
