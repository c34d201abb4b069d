/*
 * Defines the leaf entries kept in an ODEntry record's subNodes. ODSubEntry adds a subindex, sorts
 * and compares by it, and writes its own EDS section named after index and subindex, while reusing
 * ODEntry's parsing and value code, which handles every ODSubEntry as a single value whatever its
 * elemNum.
 */
using System;

namespace Valrolor.IO.CANopen
{
	public class ODSubEntry: ODEntry, IComparable<ODSubEntry>, IEquatable<ODEntry> 
	{
		#region Attributes
		private short subindex;
		#endregion

		public const int OD_INTEGER8 = DATA_TYPE_S08;
		public const int OD_UNSIGNED8 = DATA_TYPE_U08;
		public const int OD_INTEGER16 = DATA_TYPE_S16;
		public const int OD_UNSIGNED16 = DATA_TYPE_U16;
		public const int OD_INTEGER32 = DATA_TYPE_S32;
		public const int OD_UNSIGNED32 = DATA_TYPE_U32;
		public const int OD_REAL32 = DATA_TYPE_F32;
		public const int OD_VISIBLE_STRING = DATA_TYPE_CHR;

        /// <summary>
        /// Leaves dataType, byteSize and objectType at 0 and elemNum at 1 until parseAttributes or
        /// copyAttributes fills them.
        /// </summary>
        public ODSubEntry(int index, int subindex)
        {
            this.index = (short)index;
            this.subindex = (short)subindex;
        }

		///-------------------------------------------------------------
		/// <summary> Creates the end-node in the ODEntry tree.
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="subindex">subIndex</param>
		/// <param name="dataType">the data type</param>

        public ODSubEntry(int index, int subindex, int dataType)
		{
			// Only the 16-bit, 32-bit and float codes set byteSize, so 8-bit and string codes
			// leave it at 0; elemNum keeps its initial 1.
			this.index = (short)index;
			this.subindex = (short)subindex;
			this.dataType = dataType;
			switch(this.dataType)
			{
	            case DATA_TYPE_S16:
	            case DATA_TYPE_U16: this.byteSize = 2; break;
				case DATA_TYPE_S32:
				case DATA_TYPE_U32:                        
				case DATA_TYPE_F32: this.byteSize = 4; break;
			}
			this.elemNum = elemNum;
		}

        #region IComparable<ODSubEntry> Members

        /// <summary>
        /// List&lt;ODSubEntry&gt;.Sort in ODEntry uses this, so subentries order by subindex alone,
        /// ignoring index.
        /// </summary>
        public int CompareTo(ODSubEntry o)
        {
            if (subindex < o.subindex)
                return -1;
            else if (subindex > o.subindex)
                return 1;
            else return 0;
        }

        #endregion

        #region IEquatable<ODEntry> Members

        /// <summary>
        /// Matches on subindex only; as an overload it does not replace ODEntry.Equals(ODEntry),
        /// which still serves IEquatable&lt;ODEntry&gt;.
        /// </summary>
        public bool Equals(ODSubEntry o)
        {
            if (subindex < o.subindex)
                return false;
            else if (subindex > o.subindex)
                return false;
            else return true;	
        }

        #endregion

        #region Boolean Combinator

		public short getSubindex()
		{
			return subindex;
		}

		public override string toEdsNode()
		{
			// The header joins index and subindex in uppercase hex with sub, e.g. index 0x1018 and
			// subindex 2 give [1018sub2]; the remaining lines match a variable ODEntry's section.
			string nodeString = "[" + index.ToString("X") + "sub" + subindex.ToString("X") + "]\n";
			nodeString += "ParameterName=" + name + "\n";
			nodeString += "ObjectType=0x" + this.objectType + "\n";
			nodeString += "DataType=0x" + this.dataType + "\n";
			switch(accessType)
			{
				case ODEntry.ACCES_TYPE_CONST: nodeString += "AccessType=const\n"; break;
				case ODEntry.ACCES_TYPE_RO: nodeString += "AccessType=ro\n"; break;
				case ODEntry.ACCES_TYPE_RW: nodeString += "AccessType=rw\n"; break;
			}
			if (PDOmappable)
				nodeString += "PDOMapping=0x1\n";
			else 
				nodeString += "PDOMapping=0x0\n";
			nodeString += "DefaultValue=" + this.ToString() + "\n";
			return nodeString;
		}
		#endregion
	}
}
