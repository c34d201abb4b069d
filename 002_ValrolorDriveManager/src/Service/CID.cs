/*
 * Decodes a 16-byte card identification register into readable fields. The constructor does all
 * the work once. It keeps the raw bytes and reverses a copy so some fields can be read from its
 * front. It reads the serial number and manufacture date straight from the raw array. getString
 * turns byte runs into text, and the properties only return the stored results.
 */
using System;
using System.Text;
using System.Linq;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// This struct contains all the relevant information for the Card IDentifier Register (CIR).
    /// NOTE: SPI mode CIR field data is not yet supported by this class.
    /// </summary>
    public class CID
    {
        /// <summary>
        /// Get the manufacturer ID value.
        /// </summary>
        public Int32 ManufacturerId
        {
            get
            {
                return manufacturerId;
            }
        }
        /// <summary>
        /// Get the OEM/application ID value.
        /// </summary>
        public String OemId
        {
            get
            {
                return oemId; 
            }
        }
        /// <summary>
        /// Get the product name value.
        /// </summary>
        public String ProductName
        {
            get
            {
                return productName;
            }
        }
        /// <summary>
        /// Get the product revision value.
        /// </summary>
        public String ProductRevision
        {
            get
            {
                return productRevision;
            }
        }
        /// <summary>
        /// Get the serial number value.
        /// </summary>
        public UInt32 SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }
        /// <summary>
        /// Get the manufacture date value.
        /// </summary>
        public String ManufactureDate
        {
            get
            {
                return manufactureDate;
            }
        }

        /// <summary>
        /// Get the original raw bytes used to construct an instance of this struct.
        /// </summary>
        public Byte[] RawCidBytes
        {
            get
            {
                return rawCidBytes;
            }
        }

        /// <summary>
        /// Constructor, requires a raw byte array of length 16.
        /// </summary>
        /// <param name="rawCID"></param>
        internal CID(Byte[] rawCID)
        {
            // The caller's array is kept by reference, so later changes to it show through
            // RawCidBytes.
            rawCidBytes = rawCID;
            //We need to convert all of the Little Endian bytes into Big Endian and read the correct amounts to get major
            //fields of this struct. This detailed description was taken from 5.2 of the SD CARD Spec (Stored Data - Read)
            byte[] rawCidBackwards = new byte[16];
            // Copies exactly 16 bytes, so a shorter array throws here and bytes past index 15 are
            // ignored.
            Buffer.BlockCopy(rawCID, 0, rawCidBackwards, 0, rawCidBackwards.Length);
            // After reversing, index i holds raw byte 15 - i. Index 0 (raw byte 15) is never read.
            // The revision byte is split into nibbles, so 0x23 becomes "2.3".
            Array.Reverse(rawCidBackwards);

            //First field = 1 Byte 
            manufacturerId = rawCidBackwards[1];
            //Second field = 2 Bytes ASCII encoded (excluding NULL values)
            oemId = getString(rawCidBackwards, 2, 2);
            //Third field = 5 Bytes ASCII encoded (excluding NULL values)
            productName = getString(rawCidBackwards, 4, 5);
            //Fourth field = BCD encoded nibbles of Upper + Lower
            productRevision = (rawCidBackwards[9] >> 4).ToString() + "." + (rawCidBackwards[9] & 15);
            //Fifth field = 4 byte serial number uint32
            serialNumber = BitConverter.ToUInt32(rawCID, 2);
            //Sixth field - see 5.2.2.11 Manufacture Date
            UInt16 manDate = BitConverter.ToUInt16(rawCID, 0);
            // manDate is raw bytes 0 and 1 read little-endian. Its low 4 bits give the month.
            int myMonth = manDate & 15;
            // Bits 4 to 11 are an offset added to 2000; an offset byte of 0x0A adds 10.
            int myYear = 2000 + ((manDate >> 4) & 255);
            // Neither part is zero-padded, so the text is the month, a slash, then the year as
            // plain integers.
            manufactureDate = myMonth.ToString() + "/" + myYear.ToString();
        }

        /// <summary>
        /// Given an array of bytes and the start/length of the string to extract from the array, return a string.
        /// </summary>
        /// <param name="bytes">Array to operate on.</param>
        /// <param name="start">Starting index to operate on.</param>
        /// <param name="length">The length that will be used to parse.</param>
        /// <returns></returns>
        private String getString(Byte[] bytes, int start, int length)
        {
            //Do not include NULL characters \0 in the final string
            StringBuilder finalStr = new StringBuilder(length);
            // Walks exactly length bytes from start, so start + length must stay within the array.
            for (int i = start; i < start + length; ++i)
            {
                // Keeps only printable ASCII (32 to 126), so NUL padding and control bytes are
                // dropped and the result can be shorter than length. For example, bytes 0x41, 0x00
                // yield "A".
                if (bytes[i] > 31 && bytes[i] < 127)
                    finalStr.Append(Convert.ToChar(bytes[i]));
            }
            return finalStr.ToString();
        }

        #region Members
        /// <summary>
        /// Set only by the constructor; the class has no setters.
        /// </summary>
        private Int32 manufacturerId;
        private String oemId;
        private String productName;
        private String productRevision;
        private UInt32 serialNumber;
        private String manufactureDate;
        private Byte[] rawCidBytes;
        #endregion
    }
}
