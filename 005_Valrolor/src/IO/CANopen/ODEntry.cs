/*
 * Holds one CANopen object-dictionary entry, either a single typed variable or a record whose
 * ODSubEntry children sit in subNodes, and renders it as EDS text. The parsing constructor and
 * addSubEntry feed each BasicObject/CANopenObject pair through parseAttributes, which copies type,
 * size, access, name and limits and then turns the default text into a boxed value; adding
 * subentries to a variable first moves the variable's own attributes into a new first subentry.
 * ToString, getBytes and toEdsNode cast that boxed value by dataType, so its runtime type must
 * match the code. The value setters raise OnValueUpdated unless DisableEvents is set, and the
 * Shift methods rewrite the index of the entry and, in their shift branch, of its subentries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Globalization;
using Valrolor.Parser;


namespace Valrolor.IO.CANopen
{
    /// <summary> Generic class representing an object entry  </summary>
	public class ODEntry : IComparable<ODEntry>, IEquatable<ODEntry>, ICloneable
	{
		#region Constantes
        // For AccessType 
        public const int ACCES_TYPE_CONST = 0;       
        public const int ACCES_TYPE_RO = 1;       
        public const int ACCES_TYPE_RW = 2;     
        public const int ACCES_TYPE_RWR = 3;       
        public const int ACCES_TYPE_RWW = 4;      
        public const int ACCES_TYPE_WO = 5;

        // For DataType
        public const int DATA_TYPE_S08 = 2;        
        /// <summary>
        /// These eight codes drive every type switch here; any other code leaves byteSize at 0 in
        /// the typed constructors, makes setStringValue(string) store nothing, makes ToString and
        /// getDataTypeDesc return an empty string and getBytes return null, and makes
        /// setStringValue(string, int) throw. toEdsNode prints the code in decimal after a 0x
        /// prefix, which reads the same as hex for these single-digit values.
        /// </summary>
        public const int DATA_TYPE_U08 = 5;       
        public const int DATA_TYPE_S16 = 3;       
        public const int DATA_TYPE_U16 = 6;       
        public const int DATA_TYPE_S32 = 4;        
        public const int DATA_TYPE_U32 = 7;      
        public const int DATA_TYPE_F32 = 8;      
        public const int DATA_TYPE_CHR = 9;

        // For ObjectType
        public const int OBJECT_TYPE_VARIABLE = 7;
        /// <summary>
        /// Only VARIABLE and RECORD are assigned in this file; isVariable and toEdsNode treat every
        /// other value, including the 0 left by resetAttributes or by the array-sized constructor,
        /// as a container of subentries.
        /// </summary>
        public const int OBJECT_TYPE_ARRAY = 8;
        public const int OBJECT_TYPE_RECORD = 9;
		#endregion

		#region Attributes
		/// <summary>
		/// For a variable entry, the first subindex taken from canopen; addSubEntry gives this
		/// subindex to the subentry that takes over the entry's own attributes.
		/// </summary>
		protected short sub;
		protected short index;
		/// <summary>
		/// Number of subentries, 0 for a variable; the parsing constructor and addSubEntry keep it
		/// equal to subNodes.Count, and hasSubEntries, toEdsNode, sortSubEntry and Clone rely on it
		/// instead of on the list.
		/// </summary>
		protected int subNumber;
		protected int objectType;
		protected int dataType;
		/// <summary>
		/// Width of one element in bytes, set by the typed constructors or from
		/// basic.getDataSize(), and returned by size().
		/// </summary>
		protected int byteSize;
		protected int accessType;
		protected bool PDOmappable;
		protected bool mandatory;
		protected bool isSlaveObj;

        protected object lowLimit;
        protected object hiLimit;
		/// <summary>
		/// Boxed current value: a scalar of the CLR type matching dataType, a string for the string
		/// code, or, for a non-sub entry with several elements, an array built by
		/// setStringValue(string).
		/// </summary>
		protected object value;
		/// <summary>
		/// Stays null for variables from the parsing constructor and for the index-only
		/// constructor; the record paths and the array-sized constructor create it.
		/// </summary>
		public List<ODSubEntry> subNodes;

        private bool disableEvents;
		#endregion //Attributes		
		
        protected string name = "";
        /// <summary>
        /// 1 means a scalar; any other count sends non-sub entries through the array branches of
        /// setStringValue(string) and getBytes, while ODSubEntry instances are always handled as
        /// scalars.
        /// </summary>
        protected int elemNum = 1;
        protected StorageType storageType = StorageType.RAM_MEMORY;
        protected LogicBlock logicBlock = LogicBlock.APPLICATION;
        protected string defaultValue = "";
        private double conversionFactor = 1;
		private string id = string.Empty;
		/// <summary>
		/// Static, so shared by all instances: parseAttributes remembers the last parsed index here
		/// and numbers array elements with elmCounter across successive calls.
		/// </summary>
		private static int oldIndex;
		private static int elmCounter;

        public StorageType StorageType
        {
            get { return storageType; }
            set { storageType = value; }
        }

        public LogicBlock LogicBlock
        {
            get { return logicBlock; }
            set { logicBlock = value; }
        }

		/// <summary>
		/// Lets ODSubEntry construct instances without any parsing or field setup.
		/// </summary>
		protected ODEntry()
		{
		}

        /// <summary>
        /// Sets only the index, so subNodes stays null and subNumber and objectType stay 0.
        /// </summary>
        public ODEntry(int index)
		{
            this.index = (short)index;
        }

        /// <summary>
        /// byteSize follows the code, e.g. DATA_TYPE_U16 (6) gives 2 and the string code gives 0;
        /// only an elemNum of 1 marks the entry as a variable, other counts leave objectType 0,
        /// which isVariable reports as not a variable. The list starts empty while subNumber stays
        /// 0.
        /// </summary>
        public ODEntry(int index, int dataType, int elemNum)
        {
            this.index = (short)index;
            this.dataType = dataType;
            switch (this.dataType)
            {
                case DATA_TYPE_S08:
                case DATA_TYPE_U08: this.byteSize = 1; break;
                case DATA_TYPE_S16:
                case DATA_TYPE_U16: this.byteSize = 2; break;
                case DATA_TYPE_S32:
                case DATA_TYPE_U32:
                case DATA_TYPE_F32: this.byteSize = 4; break;
            }
            this.elemNum = elemNum;
            if(elemNum == 1)
                this.objectType = ODEntry.OBJECT_TYPE_VARIABLE;            

            this.subNodes = new List<ODSubEntry>();
        }

		///-------------------------------------------------------------
		/// <summary> Creates an index with first subentry
		/// </summary>

		public ODEntry(BasicObject basic, CANopenObject canopen)
		{
			index = (short)canopen.getIndex();
			// Holds last minus first subindex until the increment after the loop, e.g. first 1 and
			// last 3 give 2, create subentries 1, 2 and 3, and end with subNumber 3; equal
			// subindexes give a plain variable.
			subNumber = canopen.getLastSubindex() - canopen.getFirstSubindex();

			if (subNumber == 0)		// if no subentry available 
			{
				objectType = OBJECT_TYPE_VARIABLE;
				parseAttributes(basic, canopen);
				
				sub = (short)canopen.getFirstSubindex();
				// An element number other than -1 marks this variable as one slot of an array and
				// is appended to the ID, e.g. element 4 turns ID into ID[4].
				if (canopen.getElm() != -1)
					ID = ID + "[" + canopen.getElm() + "]";
			}
			else  // if some subentries available
			{
			    // A record has no data type of its own; each subentry parses its own attributes
			    // from the same basic and canopen pair.
			    dataType = 0;
			    subNodes = new List<ODSubEntry>();
			    objectType = OBJECT_TYPE_RECORD;

			    int firstIndex = canopen.getFirstSubindex();

			    for (int i = 0; i <= subNumber; i++)
			    {
			        ODSubEntry e = new ODSubEntry((short)index, (short)(firstIndex + i));
			        e.parseAttributes(basic, canopen);
			        // With an element number the suffix counts on from it, e.g. element 2 with
			        // three subentries gives [2], [3] and [4]; without one, the offset i from the
			        // first subindex is used.
			        if (canopen.getElm() != -1)
			        {
			            e.ID = e.ID + "[" + ((canopen.getElm() + i)) + "]";
			        }
			        else if (subNumber > 0)
			        {
			            e.ID = e.ID + "[" + i + "]";
			        }
			        e.objectType = OBJECT_TYPE_VARIABLE;
			        subNodes.Add(e);
			    }

			    // Sorting uses ODSubEntry.CompareTo, so list positions follow subindex order.
			    subNodes.Sort();
			    subNumber++;
			}
		}

		/// <summary>
		/// Adds canopen's subindex range to this entry. A variable is first turned into a record:
		/// its attributes are copied into a new subentry at subindex sub, its own fields are reset,
		/// and the parsed subentries follow; a record only appends. Both paths re-sort by subindex
		/// and grow subNumber by the number added.
		/// </summary>
		public void addSubEntry(BasicObject basic, CANopenObject canopen)
		{
            ODSubEntry initNode;

			if (objectType == OBJECT_TYPE_VARIABLE) 
			{
				subNodes = new List<ODSubEntry>();

				initNode = new ODSubEntry((short)index, (short)sub);
				initNode.copyAttributes (this);
				subNodes.Add(initNode);

				// Must follow copyAttributes: resetting first would give initNode an empty name,
				// ID and type.
				resetAttributes();
				objectType = OBJECT_TYPE_RECORD;
				subNumber = 1;

				int subEntries = canopen.getLastSubindex() - canopen.getFirstSubindex();
				int firstIndex = canopen.getFirstSubindex();

				for (int i = 0; i <= subEntries; i++)
				{
					ODSubEntry e = new ODSubEntry(index, (short) (firstIndex + i));
					e.parseAttributes(basic, canopen);
					// The suffix rule here also looks at basic's element number: with a canopen
					// element number and at least one element the suffix counts on from the
					// element number, otherwise only arrays of more than one element get the
					// offset i.
					if (canopen.getElm() != -1 && basic.getElementNumber() >= 1)
						e.ID = e.ID + "[" + ((canopen.getElm() + i)) + "]";
					else if (basic.getElementNumber() > 1)
						e.ID = e.ID + "[" + i + "]";
					e.objectType = OBJECT_TYPE_VARIABLE;
					subNodes.Add (e);
				}

				subNodes.Sort();
				// subNumber started at 1 for initNode, e.g. first 2 and last 4 add three
				// subentries and give 1 + 2 + 1 = 4.
				subNumber = subNumber + subEntries + 1;
			}
			else  
			{
                int subEntries = canopen.getLastSubindex() - canopen.getFirstSubindex();

                int firstIndex = canopen.getFirstSubindex();

                for (int i = 0; i <= subEntries; i++)
                {
                    ODSubEntry e = new ODSubEntry(index, (short)(firstIndex + i));
                    e.parseAttributes(basic, canopen);
                    // In an existing record only a canopen element number adds a suffix; otherwise
                    // the ID stays as parsed.
                    if (canopen.getElm() != -1)
                        e.ID = e.ID + "[" + ((canopen.getElm() + i)) + "]";

                    e.objectType = OBJECT_TYPE_VARIABLE;
                    subNodes.Add(e);
                }

				subNodes.Sort();
				subNumber = subNumber + subEntries + 1;
			}
		}

        /// <summary>
        /// Copies one object's description into this entry, then fills value from the default text.
        /// dataType is set first because the limit conversion and value parsing switch on it;
        /// short.Parse throws on a non-numeric type text before any other field is set.
        /// </summary>
        protected void parseAttributes(BasicObject basic, CANopenObject canopen)
		{
			dataType = short.Parse(basic.getCANOpenType());
            elemNum = basic.getElementNumber();
			byteSize = basic.getDataSize();
			PDOmappable = canopen.isPdoMappable();
			isSlaveObj = basic.IsSlaveObj();
			this.ID = canopen.ID;


            // Matching is exact and case-sensitive; any other text leaves accessType as it was,
            // which on a new instance is 0, the const code.
            if (basic.getAccessType().Equals("rw"))
				accessType = ACCES_TYPE_RW;
			else if (basic.getAccessType().Equals("ro"))
				accessType = ACCES_TYPE_RO;
			else if (basic.getAccessType().Equals("const"))
				accessType = ACCES_TYPE_CONST;

            name = basic.getDescription();
			if (isSlaveObj)
				name = "2nd Axis " + name;
			
            defaultValue = basic.getDefaultValue();
            // Empty limit text gives the type's full range; unparsable text and the string code
            // give null.
            lowLimit = convertMinValue(basic.LowLimit);
            hiLimit = convertMaxValue(basic.HiLimit);

            this.StorageType = basic.getStorageType();
            this.LogicBlock = basic.Block;

            try
            {
                // The counter restarts at 0 whenever the index differs from the previous call's,
                // so all elements of one index must be parsed one after another to be numbered 0,
                // 1, 2 and so on.
                if (this.getIndex() != oldIndex)
                {
                    elmCounter = 0;
                }
                oldIndex = this.getIndex();
                if (elemNum > 1)
                {
                    // One slot of an array with a single subindex: value becomes that item of the
                    // comma-separated default, e.g. "1,2,3" with element 1 gives 2, and the name
                    // becomes the matching comma-separated part of the description, or stays
                    // unchanged when there is no such part.
                    if (canopen.getElm() != -1 && (canopen.getLastSubindex() - canopen.getFirstSubindex()) == 0)
                    {
                        this.setStringValue(basic.getDefaultValue(), canopen.getElm());
                        try
                        {
                            string[] tmp = name.Split(',');
                            this.name = tmp[canopen.getElm()];
                        }
                        catch
                        {
                        }
                    }
                    else if (canopen.getElm() == -1 && !(this is ODSubEntry))
                    {
                        // A non-sub entry holding the whole array parses the full default into an
                        // array.
                        this.setStringValue(basic.getDefaultValue());
                    }
                    else
                    {
                        // Other multi-element cases, such as a subentry without an element number,
                        // take the next counter slot: the third such call for one index sets name
                        // to name[2] and value to the third default item.
                        try
                        {
                            this.name = name + "[" + elmCounter.ToString() + "]";
                        }
                        catch { }
                        this.setStringValue(basic.getDefaultValue(), elmCounter++);
                    }
                }
                else
                {
                    // A single element parses the whole default text for its type.
                    setStringValue(basic.getDefaultValue());
                }

            }
            catch (Exception)
            {
                // Any exception in the value step, such as a parse error or the string code
                // reaching setStringValue(string, int), which throws for it, leaves the value
                // parsed from "0".
                this.setStringValue("0");
            }
		}

		/// <summary>
		/// Copies the descriptive fields and the value and limit references from o; the receiver
		/// keeps its own index, subindex, subNumber, subNodes, elemNum and event handlers.
		/// </summary>
		protected void copyAttributes (ODEntry o)
		{
			name = o.name;
			ID = o.ID; 
			PDOmappable = o.PDOmappable;
			dataType = o.dataType;
			accessType = o.accessType;
			objectType = o.objectType;
			defaultValue = o.defaultValue;
			value = o.value;
			byteSize = o.byteSize;
			isSlaveObj = o.isSlaveObj;
            this.StorageType = o.StorageType;
            this.LogicBlock = o.LogicBlock;

            this.lowLimit = o.LowLimit;
            this.hiLimit = o.HiLimit;
		}

		/// <summary>
		/// Clears the descriptive fields that moved into a subentry; value, limits, byteSize,
		/// elemNum and defaultValue keep their old contents.
		/// </summary>
		private void resetAttributes()
		{
			name = "";
            ID = "";
            PDOmappable = false;
            dataType = 0;
            accessType = 0;
            this.StorageType = StorageType.RAM_MEMORY;
            this.LogicBlock = LogicBlock.APPLICATION;
            objectType = 0;
            isSlaveObj = false;
		}

		#region Index Manager

        ///-------------------------------------------------------------
        /// <summary> Returns a subEntry if exists or null
        /// <param name="subindex">Subindex</param>
        /// </summary>
        public ODSubEntry getSubEntry(int subindex)
		{
			// The argument is a position in the subindex-sorted list, not a subindex value, e.g.
			// with subindexes 1 to 3, getSubEntry(0) returns subindex 1; a position outside the
			// list throws ArgumentOutOfRangeException.
			if (hasSubEntries())
			{
               
				return this.subNodes[subindex];
			}
			else return null;
		}

        ///-------------------------------------------------------------
        /// <summary> Returns a copy with reordered subentries, or null
        /// if there are no subentries
        /// </summary>
        public ODEntry sortSubEntry()
        {
            // Fills the clone's list slot by slot from this entry's list through a fixed position
            // table: with 10 or fewer subentries the order is unchanged, and with 20 it becomes
            // positions 0, 1, 10 to 19, then 2 to 9, the order the positions take when written as
            // decimal text.
            int n = 0;
            ODEntry result = (ODEntry)this.Clone();
            for(int i = 0; i< this.subNumber; i++)
	        {
                if (i == 2 && this.subNumber > 10)
                    n = 10;
                else if (i == 12)
                    n = 2;
                else if (i == 13 && this.subNumber > 20)
                    n = 20;
                else if (i == 23)
                    n = 3;
                else if (i == 24 && this.subNumber > 30)
                    n = 30;
                else if (i == 25)
                    n = 4;
                else if (i == 35 && this.subNumber > 40)
                    n = 40;
                else if (i == 36)
                    n = 5;
                // The slots receive this entry's own subentry objects, not the clones, so the
                // returned entry shares its subentries with this one and only the list is
                // separate.
                result.subNodes[i] = this.subNodes[n];
                n++;

	        }
			// The null result is decided after the loop; with subNumber 0 the loop does not run.
			if (hasSubEntries())
				return result;
            else return null;
        }

        ///-------------------------------------------------------------
        /// <summary> Returns an index (the first index in case of arrays)
        /// <returns>Index (int)</returns>
        /// </summary>
		public int getIndex()
		{
			// index is a short, so indexes from 0x8000 upward come back negative.
			return index;
        }

        /// <summary>
        /// Indexes at or above 0x6800 move by shift together with every subentry's index, e.g.
        /// 0x6900 with shift -0x800 becomes 0x6100; a fixed list of lower indexes maps to fixed
        /// targets whatever shift is, without touching subentries, and any other index stays
        /// unchanged. Because index is a short, indexes from 0x8000 up are negative and never take
        /// the shift branch.
        /// </summary>
        public void ShiftBackEntry(short shift)
        {
            if (index >= 0x6800) // Objects
            {
                index += shift;
                if(hasSubEntries())
                    foreach (ODSubEntry node in subNodes)
                    {
                        node.index += shift;
                    }
            }
            else
            {
                switch (index)
                {
                    case (short)0x400A: index = (short)0x100A; break;
                    case (short)0x4010: index = (short)0x1010; break;
                    case (short)0x5011: index = (short)0x3011; break;
                    case (short)0x5020: index = (short)0x3020; break;
                    case (short)0x5021: index = (short)0x3021; break;
                    case (short)0x5022: index = (short)0x3022; break;
                    case (short)0x5023: index = (short)0x3023; break;
                    case (short)0x5024: index = (short)0x3024; break;
                    case (short)0x5206: index = (short)0x3206; break;
                    case (short)0x5207: index = (short)0x3207; break;
                    case (short)0x5208: index = (short)0x3208; break;
                    case (short)0x5209: index = (short)0x3209; break;
                }
            }
        }

        /// <summary>
        /// Same scheme with 0x7000 as the bound; its fixed table reverses the four mappings of
        /// ShiftGrid, e.g. 0x500A returns to 0x100A, and a ShiftGrid by 0x1000 that moved 0x6000 to
        /// 0x7000 is undone by a shift of -0x1000.
        /// </summary>
        public void ShiftBackGrid(short shift)
        {
            if (index >= 0x7000) // Objects
            {
                index += shift;
                if (hasSubEntries())
                    foreach (ODSubEntry node in subNodes)
                    {
                        node.index += shift;
                    }
            }
            else
            {
                switch (index)
                {
                    case (short)0x500A: index = (short)0x100A; break;
                    case (short)0x5010: index = (short)0x1010; break;
                    case (short)0x4206: index = (short)0x3206; break;
                    case (short)0x4207: index = (short)0x3207; break;
                }
            }
        }

        /// <summary>
        /// Same scheme with 0x6000 as the bound and a four-entry fixed table whose targets all lie
        /// below that bound, so a second call does not move them again.
        /// </summary>
        public void ShiftGrid(short shift)
        {
            if (index >= 0x6000) // Objects
            {
                index += shift;
                if (hasSubEntries())
                    foreach (ODSubEntry node in subNodes)
                    {
                        node.index += shift;
                    }
            }
            else
            {
                switch (index)
                {
                    case (short)0x100A: index = (short)0x500A; break;
                    case (short)0x1010: index = (short)0x5010; break;
                    case (short)0x3206: index = (short)0x4206; break;
                    case (short)0x3207: index = (short)0x4207; break;
                }
            }
        }
		#endregion

		#region Value Manager

        ///-------------------------------------------------------------
        /// <summary>   Updates
        /// </summary>
        protected void OnUpdate(EventArgs e)
        {
            // Runs after setValue and both setStringValue overloads store a value; DisableEvents
            // suppresses only the notification, never the store.
            if (OnValueUpdated != null && !disableEvents)
                OnValueUpdated(this, e);
        }

        public delegate void ChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Clone clears this on the copy, so handlers never follow an entry into its clones.
        /// </summary>
        public event ChangedEventHandler OnValueUpdated;

        ///-------------------------------------------------------------
        /// <summary>   Summary description for setValue.
        /// <param name="Value">Value</param>
        /// </summary>

        public void setValue(object Value)
		{
			// No type check is made: the object must have the CLR type matching dataType, e.g. a
			// UInt16 for the U16 code, or the casts in ToString and getBytes throw
			// InvalidCastException.
			value = Value;
            OnUpdate(EventArgs.Empty);
        }

        ///-------------------------------------------------------------
        /// <summary>   Summary description for getValue.
        /// <returns>Value (object)</returns>
        /// </summary>

        public object getValue()
		{
			return value;
		}


        ///-------------------------------------------------------------
        /// <summary>   Summary description for getAccessType.
        /// <returns>Access type (int)</returns>
        /// </summary>

        public int getAccessType()
        {
            return accessType;
        }

		/// <summary>
		/// Arrays print as comma-separated items, e.g. ushort[] {1, 2} gives "1,2"; scalars are
		/// unboxed by dataType, so the stored type must match exactly, and unknown codes give an
		/// empty string. Floats format with the current culture and may use a comma, which
		/// setStringValue(string) turns back into a point. toEdsNode writes this text as
		/// DefaultValue.
		/// </summary>
		public override string ToString()
		{
				if (value is Array)
					return string.Join(",", ((IEnumerable)value).Cast<object>());
				switch (this.dataType)
				{
					case ODEntry.DATA_TYPE_S08: return ((SByte)value).ToString();
					case ODEntry.DATA_TYPE_U08: return ((Byte)value).ToString();
					case ODEntry.DATA_TYPE_S16: return ((Int16)value).ToString();
					case ODEntry.DATA_TYPE_U16: return ((UInt16)value).ToString();
					case ODEntry.DATA_TYPE_S32: return ((Int32)value).ToString();
					case ODEntry.DATA_TYPE_U32: return ((UInt32)value).ToString();
					case ODEntry.DATA_TYPE_F32: return ((Single)value).ToString();
					case ODEntry.DATA_TYPE_CHR: return ((String)value).ToString();
					default: return "";
				}
		}

        ///-------------------------------------------------------------
        /// <summary>   Summary description for getBytes.
        /// <returns>Value (byte[])</returns>
        /// </summary>

        public byte[] getBytes()
        {
            byte[] output = null;

            // Scalar path, also taken by every ODSubEntry whatever its elemNum.
            if (elemNum == 1 || this is ODSubEntry)
            {
                switch (this.dataType)
                {
                    // 8-bit values are widened to Int16 and so give two bytes, e.g. U08 value 5
                    // gives {5, 0} on a little-endian machine; BitConverter follows the machine
                    // byte order in every case.
                    case ODEntry.DATA_TYPE_S08: output = BitConverter.GetBytes((Int16)((SByte)value)); break;
                    case ODEntry.DATA_TYPE_U08: output = BitConverter.GetBytes((Int16)((byte)value)); break;
                    case ODEntry.DATA_TYPE_S16: output = BitConverter.GetBytes(((Int16)value)); break;
                    case ODEntry.DATA_TYPE_U16: output = BitConverter.GetBytes(((UInt16)value)); break;
                    case ODEntry.DATA_TYPE_S32: output = BitConverter.GetBytes(((Int32)value)); break;
                    case ODEntry.DATA_TYPE_U32: output = BitConverter.GetBytes(((UInt32)value)); break;
                    case ODEntry.DATA_TYPE_F32: output = BitConverter.GetBytes(((Single)value)); break;
                    // ASCII encoding turns characters outside ASCII into '?'.
                    case ODEntry.DATA_TYPE_CHR: output = new ASCIIEncoding().GetBytes((String)value); break;
                }
            }
            else
            {
                // Array path for non-sub entries with several elements; only the 16-bit, 8-bit and
                // string codes are handled here, so 32-bit and float codes return null.
                switch (this.dataType)
                {
                    case ODEntry.DATA_TYPE_U16: 
                        int i = 0;
                        byte[] tmp;
                        // Sized from elemNum, e.g. 3 elements give 6 bytes, so the stored array
                        // must not hold more than elemNum items or the writes run past the buffer
                        // and throw IndexOutOfRangeException.
                        output = new byte[elemNum * 2];
                        foreach (ushort u16Value in (ushort[])value)
                        {
                            tmp = BitConverter.GetBytes(u16Value);
                            output[i] = tmp[0];
                            output[i + 1] = tmp[1];
                            i += 2;
                        }

                        break;

                    case ODEntry.DATA_TYPE_S16:
                        int j = 0;
                        output = new byte[elemNum * 2];
                        foreach (short s16Value in (short[])value)
                        {
                            byte[] b = BitConverter.GetBytes(s16Value);
                            output[j] = b[0];
                            output[j + 1] = b[1];
                            j += 2;
                        }

                        break;

                    // S08 items are converted bit for bit in an unchecked context, e.g. -1 becomes
                    // 255; U08 returns the stored array itself, so changing the result changes the
                    // value.
                    case ODEntry.DATA_TYPE_S08: output = Array.ConvertAll((sbyte[])value, s => (byte)s); break;
                    case ODEntry.DATA_TYPE_U08: output = (byte[])value; break;
                    case ODEntry.DATA_TYPE_CHR: output = new ASCIIEncoding().GetBytes((String)value); break;
                }
            }
            return output;
        }

        /// <summary>
        /// Turns a limit text into a box of this entry's type, so dataType must already be set.
        /// Empty text gives the type's minimum, unparsable text gives null and the string code
        /// always gives null; U16 and U32 accept a 0x prefix for hex, e.g. "0x1F" gives 31, floats
        /// accept a comma or point and parse with the invariant culture, and the other integers
        /// parse with the current culture. A null text throws NullReferenceException.
        /// </summary>
        public object convertMinValue(string val)
        {
            switch (this.dataType)
            {
                case ODEntry.DATA_TYPE_S08: if (val.Equals(String.Empty)) return SByte.MinValue;
                    SByte s08; if (!SByte.TryParse(val, out s08)) return null; else return s08;
                case ODEntry.DATA_TYPE_U08: if (val.Equals(String.Empty)) return Byte.MinValue;
                    Byte u08; if (!Byte.TryParse(val, out u08)) return null; else return u08;
                case ODEntry.DATA_TYPE_S16: if (val.Equals(String.Empty)) return Int16.MinValue;
                    Int16 s16; if (!Int16.TryParse(val, out s16)) return null; else return s16;
                case ODEntry.DATA_TYPE_U16: if (val.Equals(String.Empty)) return UInt16.MinValue;
                    UInt16 u16; if (val.StartsWith("0x"))
                    {
                        if (!UInt16.TryParse(val.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u16))
                            return null;
                        else
                            return u16;
                    }
                    else
                        if (!UInt16.TryParse(val, out u16)) return null; else return u16;
                case ODEntry.DATA_TYPE_S32: if (val.Equals(String.Empty)) return Int32.MinValue;
                    Int32 s32; if (!Int32.TryParse(val, out s32)) return null; else return s32;
                case ODEntry.DATA_TYPE_U32: if (val.Equals(String.Empty)) return UInt32.MinValue;
                    UInt32 u32; if (val.StartsWith("0x"))
                    {
                        if (!UInt32.TryParse(val.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u32))
                            return null;
                        else
                            return u32;
                    }
                    else
                        if (!UInt32.TryParse(val, out u32)) return null; else return u32;
                case ODEntry.DATA_TYPE_F32: if (val.Equals(String.Empty)) return float.MinValue;
                    val = val.Replace(",", ".");
                    float f32; if (!float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out f32)) return null; else return f32;
                case ODEntry.DATA_TYPE_CHR: return null;
                default: return null;
            }
        }

        /// <summary>
        /// Same parsing as convertMinValue, but empty text gives the type's maximum, e.g. 65535 for
        /// U16.
        /// </summary>
        public object convertMaxValue(string val)
        {
            switch (this.dataType)
            {
                case ODEntry.DATA_TYPE_S08: if (val.Equals(String.Empty)) return SByte.MaxValue;
                    SByte s08; if (!SByte.TryParse(val, out s08)) return null; else return s08;
                case ODEntry.DATA_TYPE_U08: if (val.Equals(String.Empty)) return Byte.MaxValue;
                    Byte u08; if (!Byte.TryParse(val, out u08)) return null; else return u08;
                case ODEntry.DATA_TYPE_S16: if (val.Equals(String.Empty)) return Int16.MaxValue;
                    Int16 s16; if (!Int16.TryParse(val, out s16)) return null; else return s16;
                case ODEntry.DATA_TYPE_U16: if (val.Equals(String.Empty)) return UInt16.MaxValue;
                    UInt16 u16; if (val.StartsWith("0x"))
                    {
                        if (!UInt16.TryParse(val.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u16))
                            return null;
                        else
                            return u16;
                    }
                    else
                        if (!UInt16.TryParse(val, out u16)) return null; else return u16;
                case ODEntry.DATA_TYPE_S32: if (val.Equals(String.Empty)) return Int32.MaxValue;
                    Int32 s32; if (!Int32.TryParse(val, out s32)) return null; else return s32;
                case ODEntry.DATA_TYPE_U32: if (val.Equals(String.Empty)) return UInt32.MaxValue;
                    UInt32 u32; if (val.StartsWith("0x"))
                    {
                        if (!UInt32.TryParse(val.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u32))
                            return null;
                        else
                            return u32;
                    }
                    else
                        if (!UInt32.TryParse(val, out u32)) return null; else return u32;
                case ODEntry.DATA_TYPE_F32: if (val.Equals(String.Empty)) return float.MaxValue;
                    val = val.Replace(",", ".");
                    float f32; if (!float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out f32)) return null; else return f32;
                case ODEntry.DATA_TYPE_CHR: return null;
                default: return null;
            }
        }

        /// <summary>
        /// Parses comma-separated items, skipping those that fail, and pads with zeros up to
        /// length; a skipped item still uses up a slot, so "1,x,3" with length 4 gives {1, 3, 0},
        /// and items past length are kept, so the result can be longer than length.
        /// </summary>
        private byte[] StringToUInt08(string input, int length)
        {
            List<byte> res = new List<byte>();
            string[] list = input.Split(',');

            int ret = length;
            foreach (var tmp in list)
            {
                byte val;
                if (byte.TryParse(tmp.Trim(), out val))
                    res.Add(val);
                ret--;
            }

            while (ret-- > 0) res.Add(0);

            return res.ToArray();
        }

        /// <summary>
        /// Same scheme as StringToUInt08 for signed bytes.
        /// </summary>
        private sbyte[] StringToInt08(string input, int length)
        {
            List<sbyte> res = new List<sbyte>();
            string[] list = input.Split(',');

            int ret = length;
            foreach (var tmp in list)
            {
                sbyte val;
                if (sbyte.TryParse(tmp.Trim(), out val))
                    res.Add(val);
                ret--;
            }

            while (ret-- > 0) res.Add(0);

            return res.ToArray();
        }

        /// <summary>
        /// Same scheme for ushort; hex text is not accepted here.
        /// </summary>
        private ushort[] StringToUInt16(string input, int length)
        {
            List<ushort> res = new List<ushort>();
            string[] list = input.Split(',');

            int ret = length;
            foreach (var tmp in list)
            {
                ushort val;
                if (ushort.TryParse(tmp.Trim(), out val))
                    res.Add(val);
                ret--;
            }

            while (ret-- > 0) res.Add(0);

            return res.ToArray();
        }

        /// <summary>
        /// Same scheme for short.
        /// </summary>
        private short[] StringToInt16(string input, int length)
        {
            List<short> res = new List<short>();
            string[] list = input.Split(',');

            int ret = length;
            foreach (var tmp in list)
            {
                short val;
                if (short.TryParse(tmp.Trim(), out val))
                    res.Add(val);
                ret--;
            }

            while (ret-- > 0) res.Add(0);

            return res.ToArray();
        }

        /// <summary>
        /// A non-sub entry with elemNum other than 1 and an 8- or 16-bit code gets an array from
        /// the comma-separated text and returns early; all other cases, including 32-bit and float
        /// arrays, parse the whole text as one scalar. A bad or out-of-range number throws
        /// FormatException or OverflowException before value changes; U16 and U32 accept a 0x hex
        /// prefix, floats accept comma or point, and strings lose every double quote, so abc
        /// wrapped in quotes stores abc. Unknown codes store nothing but still raise the event.
        /// </summary>
        public void setStringValue(string val)
        {
            if (elemNum != 1 && !(this is ODSubEntry))
            {
                switch (this.dataType)
                {
                    case ODEntry.DATA_TYPE_U08: this.value = new byte[elemNum]; this.value = StringToUInt08(val, elemNum); OnUpdate(EventArgs.Empty); return;
                    case ODEntry.DATA_TYPE_S08: this.value = new sbyte[elemNum]; this.value = StringToInt08(val, elemNum); OnUpdate(EventArgs.Empty); return;
                    case ODEntry.DATA_TYPE_U16: this.value = new ushort[elemNum]; this.value = StringToUInt16(val, elemNum); OnUpdate(EventArgs.Empty); return;
                    case ODEntry.DATA_TYPE_S16: this.value = new ushort[elemNum]; this.value = StringToInt16(val, elemNum); OnUpdate(EventArgs.Empty); return;
                }
            }

            switch (this.dataType)
            {
                case ODEntry.DATA_TYPE_S08: this.value = SByte.Parse(val); break;
                case ODEntry.DATA_TYPE_U08: this.value = Byte.Parse(val); break;
                case ODEntry.DATA_TYPE_S16: this.value = Int16.Parse(val); break;
                case ODEntry.DATA_TYPE_U16: if (val.StartsWith("0x"))
                        this.value = UInt16.Parse(val.Replace("0x", ""), NumberStyles.HexNumber);
                    else
                        this.value = UInt16.Parse(val);
                    break;
                case ODEntry.DATA_TYPE_S32: this.value = Int32.Parse(val); break;
                case ODEntry.DATA_TYPE_U32: if (val.StartsWith("0x"))
                        this.value = UInt32.Parse(val.Replace("0x", ""), NumberStyles.HexNumber);
                    else
                        this.value = UInt32.Parse(val);
                    break;
                case ODEntry.DATA_TYPE_F32: val = val.Replace(',', '.'); this.value = Single.Parse(val, NumberStyles.Float, CultureInfo.InvariantCulture); break;
                case ODEntry.DATA_TYPE_CHR: this.value = val.Replace("\"", ""); break;
            }
            OnUpdate(EventArgs.Empty);
        }

        /// <summary>
        /// Lazily yields the comma-separated items that parse and drops the rest, so a skipped item
        /// shifts the positions of all later ones; null or empty text yields nothing. The six
        /// sibling helpers below follow the same pattern for their types.
        /// </summary>
        private static IEnumerable<sbyte> StringToInt08List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                sbyte outval;

                if (sbyte.TryParse(val, out outval))
                    yield return outval;
            }
        }

        private static IEnumerable<byte> StringToUInt08List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                byte outval;

                if (byte.TryParse(val, out outval))
                    yield return outval;
            }
        }

        private static IEnumerable<short> StringToInt16List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                short outval;

                if (short.TryParse(val, out outval))
                    yield return outval;
            }
        }

        private static IEnumerable<ushort> StringToUInt16List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                ushort outval;

                if (ushort.TryParse(val, out outval))
                    yield return outval;
            }
        }

        /// <summary>
        /// Floats parse with the invariant culture, so the point is the only decimal separator;
        /// text such as "1,5" yields the two items 1 and 5.
        /// </summary>
        private static IEnumerable<float> StringToFloat32List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                float outval;

                if (float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out outval))
                    yield return outval;
            }
        }

        private static IEnumerable<int> StringToInt32List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                int outval;

                if (int.TryParse(val, out outval))
                    yield return outval;
            }
        }

        private static IEnumerable<uint> StringToUInt32List(string str)
        {
            if (string.IsNullOrEmpty(str))
                yield break;

            foreach (string val in str.Split(','))
            {
                uint outval;

                if (uint.TryParse(val, out outval))
                    yield return outval;
            }
        }

        /// <summary>
        /// Stores one item of a comma-separated list: the enumerator is advanced index + 1 times
        /// and Current is read, e.g. "10,20,30" with index 2 gives 30. Here index is the parameter,
        /// hiding the entry's index field. The string code and unknown codes throw before the event
        /// is raised.
        /// </summary>
        public void setStringValue(string val, int index)
        {
            switch (this.dataType)
            {
                case ODEntry.DATA_TYPE_S08: var e1 = StringToInt08List(val).GetEnumerator();
                    while (index-- >= 0) e1.MoveNext();
                    this.value = e1.Current; break;
                case ODEntry.DATA_TYPE_U08: var e2 = StringToUInt08List(val).GetEnumerator();
                    while (index-- >= 0) e2.MoveNext();
                    this.value = e2.Current; break;
                    
                case ODEntry.DATA_TYPE_S16: var e3 = StringToInt16List(val).GetEnumerator();
                    while (index-- >= 0) e3.MoveNext();
                    this.value = e3.Current; break;
                case ODEntry.DATA_TYPE_U16: var e4 = StringToUInt16List(val).GetEnumerator();
                    while (index-- >= 0) e4.MoveNext();
                    this.value = e4.Current; break;
                case ODEntry.DATA_TYPE_S32: var e5 = StringToInt32List(val).GetEnumerator();
                    while (index-- >= 0) e5.MoveNext();
                    this.value = e5.Current; break;
                case ODEntry.DATA_TYPE_U32: var e6 = StringToUInt32List(val).GetEnumerator();
                    while (index-- >= 0) e6.MoveNext();
                    this.value = e6.Current; break;
                case ODEntry.DATA_TYPE_F32: var e7 = StringToFloat32List(val).GetEnumerator();
                    while (index-- >= 0) e7.MoveNext();
                    this.value = e7.Current; break;
                default: throw new Exception();
            }
            OnUpdate(EventArgs.Empty);
        }
		#endregion
        #region Boolean Combinator
        ///-------------------------------------------------------------
        /// <summary> Setter, Getter
        /// </summary>

        public string ID
		{
			get{ return id; }
			set{ id = value; }
		}

		///-------------------------------------------------------------
		/// <summary> Checks wether the ODEntries are primitive (no subentries)
		/// <returns>Bool</returns>
		/// </summary>

		public bool isVariable()
		{
			// Only OBJECT_TYPE_VARIABLE counts; records and entries with objectType 0 are not
			// variables.
			if (objectType == OBJECT_TYPE_VARIABLE)
				return true;
			else return false;
		}

		///-------------------------------------------------------------
		/// <summary> Checks wether the ODEntriy has subentries
		/// <returns>Bool</returns>
		/// </summary>

		public bool hasSubEntries()
		{
			// Decided by subNumber alone, so an entry from the array-sized constructor reports no
			// subentries even though its list exists.
			if (subNumber == 0)
				return false;
			else return true;
		}

		///-------------------------------------------------------------
		/// <summary> Compares the indexes.
		/// </summary>

		public int CompareTo(ODEntry o)
		{
			// Orders by index alone; subindexes and values play no part.
			if (index < o.index)
				return -1;
			else if (index > o.index)
				return 1;
			else return 0;
			
		}

		///-------------------------------------------------------------
		/// <summary> Checks whether the indexes are equal
		/// </summary>

		public bool Equals(ODEntry o)
		{
			// List.Contains and IndexOf use this through IEquatable, so any two entries with the
			// same index match, whatever their subentries or values.
			if (index < o.index)
				return false;
			else if (index > o.index)
				return false;
			else return true;			
		}

		///-------------------------------------------------------------
		/// <summary> Returns Description
		/// </summary>

		public string GetDescription()
		{
			return this.name;
		}

		///-------------------------------------------------------------
		/// <summary> Summary description for setPdoMappable.
		/// </summary>

		public void SetPdoMappable(bool mappable)
		{
			this.PDOmappable = mappable;
		}

		///-------------------------------------------------------------
		/// <summary> Summary description for isPdoMappable.
		/// <returns>Bool</returns>
		/// </summary>

		public bool isPdoMappable()
		{
			return PDOmappable;
		}

		///-------------------------------------------------------------
		/// <summary> Summary description for IsSlaveObj.
		/// <returns>Bool</returns>
		/// </summary>

		public bool IsSlaveObj()
		{
			return isSlaveObj;
		}

		///-------------------------------------------------------------
		/// <summary> Summary description for getElementNumber.
		/// <returns>Int32</returns>
		/// </summary>

		public int getElementNumber()
		{
			return elemNum;
		}

		public void SetMandatory(bool mandatory)
		{
			this.mandatory = mandatory;
		}

		public bool isMandatory()
		{
			return mandatory;
		}

		public int getDataType()
		{
			return dataType;
		}

		/// <summary>
		/// Unknown codes, including a record's 0, give an empty string.
		/// </summary>
		public string getDataTypeDesc()
		{
			string ret = string.Empty;
			switch(this.dataType)
			{
				case ODEntry.DATA_TYPE_S08: ret = "INT8"; break; 
				case ODEntry.DATA_TYPE_U08: ret = "UINT8"; break; 
				case ODEntry.DATA_TYPE_S16: ret = "INT16"; break; 
				case ODEntry.DATA_TYPE_U16: ret = "UINT16"; break; 
				case ODEntry.DATA_TYPE_S32: ret = "INT32"; break; 
				case ODEntry.DATA_TYPE_U32: ret = "UINT32"; break; 
				case ODEntry.DATA_TYPE_F32: ret = "FLOAT32"; break; 
				case ODEntry.DATA_TYPE_CHR: ret = "String"; break; 
			}
			return ret;
		}

		public Type getValueType()
		{
            // With elemNum 1 an array value reports its element type, e.g. byte[] gives Byte;
            // other arrays report the array type, and a null value throws NullReferenceException.
            if (elemNum == 1 && value.GetType().IsArray)
                return value.GetType().GetElementType();

            return value.GetType();
		}

		// Returns value size in bytes;
		public int size()
		{
			return byteSize;
		}

		// Returns one entry of a EDS file
		public virtual string toEdsNode()
		{
			string nodeString = "";

			if (this.isVariable()) // If this ODEntry is variable
			{
				// The header is the index in uppercase hex without leading zeros, e.g. 0x100A
				// gives [100A].
				nodeString =  "[" + index.ToString("X") + "]\n";
				nodeString += "ParameterName=" + name + "\n";
				// ObjectType and DataType print the int in decimal after 0x, e.g. VARIABLE (7)
				// gives ObjectType=0x7.
				nodeString += "ObjectType=0x" + this.objectType + "\n";
				nodeString += "DataType=0x" + this.dataType + "\n";
				// RWR, RWW and WO write no AccessType line.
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
				// DefaultValue comes from the current value through ToString, not from the
				// defaultValue text.
				nodeString += "DefaultValue=" + this.ToString() + "\n";
			}
			else  // Write subentries
			{
				// A record writes its header, SubNumber and ObjectType, then each subentry's own
				// section; subNumber must not exceed subNodes.Count.
				nodeString = "[" + index.ToString("X") + "]\n";
				nodeString += "SubNumber=" + this.subNumber + "\n";
				nodeString += "ObjectType=0x" + this.objectType + "\n\n";
				for (int i = 0; i < this.subNumber; i++)
					nodeString += subNodes[i].toEdsNode() + "\n";
			}
			return nodeString;
		}
		#endregion


        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies every field, then an entry with subentries gets a new list of
        /// cloned subentries; a value array, the limits and, for an entry without subentries, the
        /// subNodes reference stay shared with the original. Handlers are cleared so events on the
        /// copy do not reach the original's subscribers.
        /// </summary>
        public object Clone()
        {
            ODEntry returnEntry = (ODEntry)this.MemberwiseClone();            

            if (returnEntry.hasSubEntries())
            {
                List<ODSubEntry> subEntries = new List<ODSubEntry>();
                foreach (ODSubEntry subEntry in returnEntry.subNodes)
                {
                    subEntries.Add((ODSubEntry)subEntry.Clone());
                }
                returnEntry.subNodes = subEntries;
            }

            returnEntry.OnValueUpdated = null;
            return returnEntry;
        }

        #endregion

        #region Attributes

        public bool DisableEvents
        {
            get { return disableEvents; }
            set { disableEvents = value; }
        }

        /// <summary>
        /// Boxes from convertMinValue and convertMaxValue; null when the limit text did not parse
        /// or the type is the string code.
        /// </summary>
        public object LowLimit
        {
            get { return lowLimit; }
        }

        public object HiLimit
        {
            get { return hiLimit; }
        }

        public double ConversionFactor
        {
            get { return conversionFactor; }
            set { conversionFactor = value; }
        }

        #endregion Attributes
	}
}
