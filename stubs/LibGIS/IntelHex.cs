// Stand-in for the LibGIS.Net Intel HEX reader (not served on NuGet): the members 002's InfoViewModel calls.
// Read parses one record per call (":LLAAAATT<data>CC"), checks its length and checksum, and sets Status:
// 0 a record was read, -5 the stream holds no more records, negative otherwise (the record is refused).
using System.IO;

namespace LibGIS.Net
{
    public class IntelHexStructure
    {
        public int type;
    }

    public class IntelHex
    {
        private const int StatusOk = 0;
        private const int StatusInvalidRecord = -1;
        private const int StatusInvalidLength = -2;
        private const int StatusChecksumError = -3;
        private const int StatusInvalidType = -4;
        private const int StatusEndOfStream = -5;

        public int Status { get; private set; }

        public IntelHexStructure Read(StreamReader reader)
        {
            string line = reader.ReadLine();
            while (line != null && line.Trim().Length == 0)
                line = reader.ReadLine();
            if (line == null)
            {
                Status = StatusEndOfStream;
                return null;
            }
            line = line.Trim();
            if (line.Length < 11 || line[0] != ':' || (line.Length - 1) % 2 != 0)
                return Fail(StatusInvalidRecord);
            byte[] bytes = new byte[(line.Length - 1) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.Substring(1 + 2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                    return Fail(StatusInvalidRecord);
            }
            int length = bytes[0];
            if (bytes.Length != length + 5)
                return Fail(StatusInvalidLength);
            byte sum = 0;
            foreach (byte b in bytes)
                sum += b;
            if (sum != 0)
                return Fail(StatusChecksumError);
            if (bytes[3] > 5)
                return Fail(StatusInvalidType);
            IntelHexStructure record = new IntelHexStructure();
            record.type = bytes[3];
            Status = StatusOk;
            return record;
        }

        private IntelHexStructure Fail(int status)
        {
            Status = status;
            return null;
        }
    }
}
