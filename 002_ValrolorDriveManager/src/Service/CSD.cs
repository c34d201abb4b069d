/*
 * Decodes a 16-byte card-specific data register into separate settings, mostly numbers and flags,
 * a few as text. The constructor reads each field from fixed bit positions, counting bytes from
 * the low end, so index 14 holds the top bits. Several coded fields are turned into text or
 * factors through the per-instance lookup tables declared before the members. The properties only
 * return what the constructor stored.
 */
using System;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// This struct contains all the relevant information for the Card-Specific Data Register (CSR).
    /// NOTE: SPI mode CSR field data is not yet supported by this class.
    /// </summary>
    public class CSD
    {
        /// <summary>
        /// Get the CCC value.
        /// </summary>
        public Int32 CCC
        {
            get
            {
                return ccc;
            }
        }
        /// <summary>
        /// Get the Copy value.
        /// </summary>
        public bool Copy
        {
            get
            {
                return copy;
            }
        }
        /// <summary>
        /// Get the CSD version string.
        /// </summary>
        public String CsdVersion
        {
            get
            {
                return csdVersion;
            }
        }
        /// <summary>
        /// Get the CSize value.
        /// CSize + CSizeMult is used to calculate the total capacity of the SD Card.
        /// Use the SD Card DiskGeo instead.
        /// </summary>
        public Int32 CSize
        {
            get
            {
                return cSize;
            }
        }
        /// <summary>
        /// Get the CSizeMult value.
        /// CSize + CSizeMult is used to calculate the total capacity of the SD Card.
        /// Use the SD Card DiskGeo instead.
        /// </summary>
        public Int32 CSizeMult
        {
            get
            {
                return cSizeMult;
            }
        }
        /// <summary>
        /// Get the DSR bit value.
        /// </summary>
        public bool DsrImp
        {
            get
            {
                return dsrImp;
            }
        }
        /// <summary>
        /// Get the ERASE_BLK_EN bit value.
        /// </summary>
        public bool EraseBlkEn
        {
            get
            {
                return eraseBlkEn;
            }
        }
        /// <summary>
        /// Get the FILE_FORMAT value.
        /// </summary>
        public Int32 FileFormat
        {
            get
            {
                return fileFormat;
            }
        }
        /// <summary>
        /// Get the FILE_FORMAT_GRP bit value.
        /// </summary>
        public bool FileFormatGrp
        {
            get
            {
                return fileFormatGrp;
            }
        }
        /// <summary>
        /// Get the NSAC value.
        /// </summary>
        public Int32 Nsac
        {
            get
            {
                return nsac;
            }
        }
        /// <summary>
        /// Get the PERM_WRITE_PROTECT bit value.
        /// </summary>
        public bool PermWriteProtect
        {
            get
            {
                return permWriteProtect;
            }
        }
        /// <summary>
        /// Get the R2W_FACTOR value.
        /// </summary>
        public Int32 R2WFactor
        {
            get
            {
                return r2WFactor;
            }
        }
        /// <summary>
        /// Get the original raw bytes used to construct an instance of this struct.
        /// </summary>
        public Byte[] RawCsdBytes
        {
            get
            {
                return rawCsdBytesBytes;
            }
        }
        /// <summary>
        /// Get the READ_BL_LEN value.
        /// </summary>
        public Int32 ReadBlLen
        {
            get
            {
                return readBlLen;
            }
        }
        /// <summary>
        /// Get the READ_BL_PARTIAL bit value.
        /// </summary>
        public bool ReadBlPartial
        {
            get
            {
                return readBlPartial;
            }
        }
        /// <summary>
        /// Get the READ_BLK_MISALIGN bit value.
        /// </summary>
        public bool ReadBlkMisalign
        {
            get
            {
                return readBlkMisalign;
            }
        }
        /// <summary>
        /// Get the SECTOR_SIZE value.
        /// </summary>
        public Int32 SectorSize
        {
            get
            {
                return sectorSize;
            }
        }
        /// <summary>
        /// Get the TAAC value.
        /// </summary>
        public String Taac
        {
            get
            {
                return taac;
            }
        }
        /// <summary>
        /// Get the TMP_WRITE_PROTECT bit value.
        /// </summary>
        public bool TmpWriteProtect
        {
            get
            {
                return tmpWriteProtect;
            }
        }
        /// <summary>
        /// Get the TRAN_SPEED value.
        /// </summary>
        public String TranSpeed
        {
            get
            {
                return tranSpeed;
            }
        }
        /// <summary>
        /// Get the VDD_R_CURR_MAX value.
        /// </summary>
        public String VddRCurrMax
        {
            get
            {
                return vddRCurrMax;
            }
        }
        /// <summary>
        /// Get the VDD_R_CURR_MIN value.
        /// </summary>
        public String VddRCurrMin
        {
            get
            {
                return vddRCurrMin;
            }
        }
        /// <summary>
        /// Get the VDD_W_CURR_MAX value.
        /// </summary>
        public String VddWCurrMax
        {
            get
            {
                return vddWCurrMax;
            }
        }
        /// <summary>
        /// Get the VDD_W_CURR_MIN value.
        /// </summary>
        public String VddWCurrMin
        {
            get
            {
                return vddWCurrMin;
            }
        }
        /// <summary>
        /// Get the WP_GRP_ENABLE bit value.
        /// </summary>
        public bool WpGrpEnable
        {
            get
            {
                return wpGrpEnable;
            }
        }
        /// <summary>
        /// Get the WP_GRP_SIZE value.
        /// </summary>
        public Int32 WpGrpSize
        {
            get
            {
                return wpGrpSize;
            }
        }
        /// <summary>
        /// Get the WRITE_BL_LEN value.
        /// </summary>
        public Int32 WriteBlLen
        {
            get
            {
                return writeBlLen;
            }
        }
        /// <summary>
        /// Get the WRITE_BLK_MISALIGN bit value.
        /// </summary>
        public bool WriteBlkMisalign
        {
            get
            {
                return writeBlkMisalign;
            }
        }
        /// <summary>
        /// Get the WRITE_BL_PARTIAL bit value.
        /// </summary>
        public bool WriteBlPartial
        {
            get
            {
                return writeBlPartial;
            }
        }

        #region R2WTable
        /// <summary>
        /// Indexed by the three-bit R2W_FACTOR code; codes 6 and 7 map to 0.
        /// </summary>
        private int[] r2w = new Int32[] { 1, 2, 4, 8, 16, 32, 0, 0 };
        #endregion

        #region TAAC Members
        /// <summary>
        /// The three-bit TAAC unit code selects a multiplier here and a suffix in taacTimeUnits2.
        /// The two arrays must stay the same length and in step.
        /// </summary>
        private int[] taacTimeUnits1 = new Int32[] { 1, 10, 100, 1, 10, 100, 1, 10 };
        private String[] taacTimeUnits2 = new String[] { "ns", "ns", "ns", "us", "us", "us", "ms", "ms" };
        /// <summary>
        /// Indexed by the four-bit value code, so all 16 entries are reachable; code 0 maps to 0.
        /// </summary>
        private double[] taacTimeValues = new double[] { 0, 1, 1.2, 1.3, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, 5, 5.5, 6, 7, 8 };
        #endregion

        #region TransTime Members
        /// <summary>
        /// Transfer-speed unit codes 4 to 7 give a multiplier of 0 and an empty suffix, so such a
        /// code prints as "0".
        /// </summary>
        private int[] transTimeUnits1 = new Int32[] { 100, 1, 10, 100, 0, 0, 0, 0 };
        private String[] transTimeUnits2 = new String[] { "kbit/s", "Mbit/s", "Mbit/s", "Mbit/s", "", "", "", "" };
        private double[] transTimeValues = new double[] { 0, 1, 1.2, 1.3, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, 5, 5.5, 6, 7, 8 };
        #endregion

        #region VddCurr Members
        /// <summary>
        /// Both current tables have 8 entries and are indexed by three-bit codes, so no index can
        /// fall out of range.
        /// </summary>
        private String[] vddCurrMin = new String[] { "0.5mA", "1mA", "5mA", "10mA", "25mA", "35mA", "60mA", "100mA" };
        private String[] vddCurrMax = new String[] { "1mA", "5mA", "10mA", "25mA", "35mA", "45mA", "80mA", "200mA" };
        #endregion

        #region Members
        /// <summary>
        /// All members are assigned once, in the constructor.
        /// </summary>
        private Int32 ccc;
        private bool copy;
        private String csdVersion;
        private Int32 cSizeMult;
        private Int32 cSize;
        private bool dsrImp;
        private bool eraseBlkEn;
        private Int32 fileFormat;
        private bool fileFormatGrp;
        private Int32 nsac;
        private bool permWriteProtect;
        private Int32 r2WFactor;
        private Byte[] rawCsdBytesBytes;
        private Int32 readBlLen;
        private bool readBlkMisalign;
        private bool readBlPartial;
        private Int32 sectorSize;
        private String taac;
        private bool tmpWriteProtect;
        private String tranSpeed;
        private String vddRCurrMax;
        private String vddRCurrMin;
        private String vddWCurrMax;
        private String vddWCurrMin;
        private bool wpGrpEnable;
        private int wpGrpSize;
        private int writeBlLen;
        private bool writeBlkMisalign;
        private bool writeBlPartial;
        #endregion

        /// <summary>
        /// Reads indexes 0 to 14, so the array needs at least 15 bytes; a shorter one throws
        /// IndexOutOfRangeException. Index 15 is never read.
        /// </summary>
        internal CSD(byte[] rawCsdBytes)
        {
            // The array is kept by reference, so RawCsdBytes returns this same array.
            rawCsdBytesBytes = rawCsdBytes;
            // The top two bits of byte 14 select the version. Codes 0 and 1 are named; 2 and 3 are
            // reported as reserved.
            switch (RawCsdBytes[14] >> 6)
            {
                case 0:
                    csdVersion = "CSD Version 1.0"; break;
                case 1:
                    csdVersion = "CSD Version 2.0"; break;
                default:
                    csdVersion = "reserved!"; break;
            }

            Int32 tempTaac = RawCsdBytes[13];
            // A zero byte leaves taac null rather than producing a value like "0ns".
            if (tempTaac > 0)
            {
                // Bits 6 to 3 choose the value and bits 2 to 0 the unit; bit 7 is masked off. For
                // 0x26 the value code is 4 (1.5) and the unit code is 6 (1, "ms"), giving "1.5ms".
                Int32 taacTimeValue = (tempTaac >> 3) & 15;
                Int32 taacTimeUnit = tempTaac & 7;
                // The double becomes text through the current culture, so the decimal separator
                // follows the system settings.
                taac = (taacTimeValues[taacTimeValue] * taacTimeUnits1[taacTimeUnit]) + taacTimeUnits2[taacTimeUnit];
            }
            // NSAC is the whole of byte 12, 0 to 255.
            nsac = RawCsdBytes[12];
            Int32 tempTranSpeed = RawCsdBytes[11];
            // As with TAAC, a zero byte leaves tranSpeed null.
            if (tempTranSpeed > 0)
            {
                Int32 transTimeValue = (tempTranSpeed >> 3) & 15;
                Int32 transTimeUnit = tempTranSpeed & 7;
                // For 0x32 the value code is 6 (2.5) and the unit code is 2 (10, "Mbit/s"), giving
                // "25Mbit/s".
                tranSpeed = (transTimeUnits1[transTimeUnit] * transTimeValues[transTimeValue]) + transTimeUnits2[transTimeUnit];
            }

            // CCC is 12 bits: all of byte 10 above the high nibble of byte 9. Byte 10 = 0x5B and
            // byte 9 = 0x5A give 0x5B5.
            ccc = ((rawCsdBytesBytes[10] << 4) | (rawCsdBytesBytes[9] >> 4));
            // The low nibble of byte 9 is stored as the raw code, not converted to a byte count.
            readBlLen = rawCsdBytesBytes[9] & 15;
            // Bits 7 to 4 of byte 8 hold four separate flags, each tested with its own mask.
            readBlPartial = (rawCsdBytesBytes[8] & 128) == 128;
            writeBlkMisalign = (rawCsdBytesBytes[8] & 64) == 64;
            readBlkMisalign = (rawCsdBytesBytes[8] & 32) == 32;
            dsrImp = (rawCsdBytesBytes[8] & 16) == 16;
            // C_SIZE spans three bytes: the low 2 bits of byte 8, all of byte 7 and the top 2 bits
            // of byte 6, giving 0 to 4095.
            cSize = (((rawCsdBytesBytes[8] & 3) << 10) | (rawCsdBytesBytes[7] << 2) | (rawCsdBytesBytes[6] >> 6));
            // Bits 5-3 and 2-0 of byte 6, then bits 7-5 and 4-2 of byte 5, pick the four current
            // strings.
            vddRCurrMin = vddCurrMin[(rawCsdBytesBytes[6] >> 3) & 7];
            vddRCurrMax = vddCurrMax[rawCsdBytesBytes[6] & 7];
            vddWCurrMin = vddCurrMin[rawCsdBytesBytes[5] >> 5];
            vddWCurrMax = vddCurrMax[(rawCsdBytesBytes[5] >> 2) & 7];
            // The low 2 bits of byte 5 become bits 2 and 1, and byte 4's top bit becomes bit 0.
            // For byte5 & 3 = 1 with that bit set, this gives 2 | 1 = 3.
            cSizeMult = (((rawCsdBytesBytes[5] & 3) << 1) | (rawCsdBytes[4] >> 7));
            eraseBlkEn = ((rawCsdBytesBytes[4] >> 6) & 1) == 1;
            // Takes the low 6 bits of byte 4 and the top bit of byte 3 as a 7-bit code and adds 1,
            // so the result runs from 1 to 128.
            sectorSize = ((((rawCsdBytesBytes[4] << 1) | (rawCsdBytesBytes[3] >> 7)) & 127) + 1);
            // The low 7 bits of byte 3 plus 1, also 1 to 128.
            wpGrpSize = (rawCsdBytesBytes[3] & 127) + 1;
            wpGrpEnable = rawCsdBytesBytes[2] >> 7 == 1;
            // Bits 4 to 2 of byte 2 index the r2w table, so the stored value is already the
            // factor, not the code.
            r2WFactor = r2w[((rawCsdBytes[2] >> 2) & 7)];
            // Like readBlLen, this stays the raw four-bit code, built from byte 2's low 2 bits
            // above byte 1's top 2 bits.
            writeBlLen = ((rawCsdBytes[2] & 3) << 2) | (rawCsdBytes[1] >> 6);
            writeBlPartial = (((rawCsdBytes[1] >> 5) & 1) == 1);
            // Byte 0 holds the remaining flags in bits 7 to 4 and the two-bit file format in bits
            // 3 and 2.
            fileFormatGrp = (rawCsdBytes[0] >> 7) == 1;
            copy = (((rawCsdBytes[0] >> 6) & 1) == 1);
            permWriteProtect = (((rawCsdBytes[0] >> 5) & 1) == 1);
            tmpWriteProtect = (((rawCsdBytes[0] >> 4) & 1) == 1);
            fileFormat = ((rawCsdBytes[0] >> 2) & 3);
        }
    }
}
