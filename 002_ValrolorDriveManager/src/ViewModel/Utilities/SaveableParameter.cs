/*
 * Takes a snapshot of one object-dictionary entry as display strings for a parameter export. The
 * constructor reads name, data type, value, index, subindex and byte size from the entry once, and
 * the read-only properties return those values. The object keeps no link back to the entry, so
 * later changes to the entry are not seen here.
 */
using Valrolor.IO.CANopen;
using System;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    class SaveableParameter
    {
        private string name;
        private string dataType;
        private object value;
        private string note;
        private string index;
        private string subindex;
        private string size;

        public SaveableParameter(ODEntry entry)
        {
            this.name = entry.ID;
            this.dataType = entry.getDataTypeDesc();
            this.value = entry.getValue();
            this.note = string.Empty;
            // The index is always written as four upper-case hex digits, so 0x2000 becomes
            // "0x2000" and 0x10 becomes "0x0010".
            this.index = "0x" + entry.getIndex().ToString("X4");

            // A top-level entry is given subindex "0x00". For a sub-entry, the subindex is cast to
            // byte, so only its low 8 bits are shown.
            byte subindexByte = 0;
            if (entry is ODSubEntry)
                subindexByte = (byte)((ODSubEntry)entry).getSubindex();

            this.subindex = "0x" + subindexByte.ToString("X2");

            // Only a top-level entry with more than one element is sized as a whole array. For
            // example, 4 elements of size 8 give "32". A sub-entry, or an entry with a single
            // element, reports the size of one element.
            if (entry.getElementNumber() > 1 && !(entry is ODSubEntry))
            {
                if (this.dataType == "String")
                {
                    this.size = "31"; // Strings are defined as 31 ASCII characters
                }
                else
                {
                    this.size = (entry.size() * entry.getElementNumber()).ToString();
                }
            }
            else
            {
                this.size = entry.size().ToString();
            }
        }

        public string Index
        {
            get
            {
                return index;
            }
        }

        public string Subindex
        {
            get
            {
                return subindex;
            }
        }

        public string Size
        {
            get
            {
                return size;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string Type
        {
            get
            {
                return dataType;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
        }

        /// <summary>
        /// Note is always empty, because the constructor sets it to string.Empty and nothing else
        /// writes it.
        /// </summary>
        public string Note
        {
            get
            {
                return note;
            }
        }

    }
}
