// Stand-in for LibGIS.Net (the Intel HEX / S-record file library, not served on NuGet): the Intel
// HEX reader 002 uses to check a saved firmware/parameter HEX file. Read parses one record per call
// for real (start code, byte count, address, type, data, checksum) and leaves the outcome in Status.
using System;
using System.Globalization;
using System.IO;

namespace LibGIS.Net
{
    /// <summary>One Intel HEX record.</summary>
    public class IntelHexStructure
    {
        public ushort address;
        public byte[] data;
        public int dataLen;
        /// <summary>Record type: 0 data, 1 end of file, 2 extended segment address, 3 start segment
        /// address, 4 extended linear address, 5 start linear address.</summary>
        public int type;
        public byte checksum;
    }

    public class IntelHex
    {
        public const int IHEX_OK = 0;
        /// <summary>The reader threw while reading a line.</summary>
        public const int IHEX_ERROR_FILE = -1;
        /// <summary>The line is not a well-formed record (start code, hex digits, length, type).</summary>
        public const int IHEX_ERROR_INVALID_RECORD = -2;
        /// <summary>The record's checksum does not match its bytes.</summary>
        public const int IHEX_ERROR_CHECKSUM = -3;
        /// <summary>Read was given no reader.</summary>
        public const int IHEX_ERROR_INVALID_ARGUMENTS = -4;
        /// <summary>The input has no more records.</summary>
        public const int IHEX_ERROR_EOF = -5;

        /// <summary>Outcome of the last Read: IHEX_OK after a record was read, else one of the error codes.</summary>
        public int Status { get; private set; }

        /// <summary>
        /// Reads the next record (blank lines are passed over). Returns it with Status IHEX_OK, or
        /// null with Status set to the error; at the end of the input Status is IHEX_ERROR_EOF.
        /// </summary>
        public IntelHexStructure Read(StreamReader inStream)
        {
            if (inStream == null) { Status = IHEX_ERROR_INVALID_ARGUMENTS; return null; }
            string line;
            try
            {
                do { line = inStream.ReadLine(); } while (line != null && line.Trim().Length == 0);
            }
            catch (IOException) { Status = IHEX_ERROR_FILE; return null; }
            if (line == null) { Status = IHEX_ERROR_EOF; return null; }
            return Parse(line.Trim());
        }

        private IntelHexStructure Parse(string line)
        {
            // ':' + count(2) + address(4) + type(2) + data(2*count) + checksum(2)
            if (line.Length < 11 || line[0] != ':' || (line.Length - 1) % 2 != 0) { Status = IHEX_ERROR_INVALID_RECORD; return null; }
            byte[] raw = new byte[(line.Length - 1) / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                if (!byte.TryParse(line.AsSpan(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out raw[i]))
                { Status = IHEX_ERROR_INVALID_RECORD; return null; }
            }
            int count = raw[0];
            if (raw.Length != count + 5 || raw[3] > 5) { Status = IHEX_ERROR_INVALID_RECORD; return null; }

            // The two's complement checksum makes all bytes of the record sum to 0 modulo 256.
            int sum = 0;
            foreach (byte b in raw) sum += b;
            if ((sum & 0xFF) != 0) { Status = IHEX_ERROR_CHECKSUM; return null; }

            IntelHexStructure rec = new IntelHexStructure();
            rec.dataLen = count;
            rec.address = (ushort)((raw[1] << 8) | raw[2]);
            rec.type = raw[3];
            rec.data = new byte[count];
            Array.Copy(raw, 4, rec.data, 0, count);
            rec.checksum = raw[raw.Length - 1];
            Status = IHEX_OK;
            return rec;
        }
    }
}
