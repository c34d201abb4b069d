/*
 * Models one mapping entry as a packed 32-bit value: the object index sits in the high 16 bits,
 * the subindex in bits 8 to 15 and the bit length in the low 8 bits. The unpacked fields and a
 * readable name are kept alongside it. The constructors build the packed value from an index
 * string without calling UpdateObjectDictionary. The PDOContent setter passes its value on and
 * then unpacks it back into Index, SubIndex, BitSize, ID and the name. Names come from a fixed
 * table when no axis is attached and from the axis.OD entry description when one is.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.Communication;
using System;
using System.Globalization;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    public class PDO : AbstractViewModel
    {
        string id;
        string displayString;
        string index;
        byte subIndex;
        byte bitSize;
        /// <summary>
        /// When set, names and IDs are resolved against this axis's OD. When null, the fixed table
        /// and DriveAxis.GetODEntry are used instead.
        /// </summary>
        DriveAxis odAxis;
        uint pdoContent;

        public String ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                OnPropertyChanged("ID");
            }
        }

        public string DisplayString
        {
            get
            {
                return displayString;
            }

            set
            {
                displayString = value;
                OnPropertyChanged("DisplayString");
            }
        }

        /// <summary>
        /// Text such as "0x6041". The PDOContent setter pads it to four hex digits, while text
        /// built by the axis.OD scan is not padded.
        /// </summary>
        public string Index
        {
            get
            {
                return index;
            }

            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        public byte SubIndex
        {
            get
            {
                return subIndex;
            }

            set
            {
                subIndex = value;
                OnPropertyChanged("SubIndex");
            }
        }

        /// <summary>
        /// Given in bits; the mappings divide it by 8 to build ByteSize.
        /// </summary>
        public byte BitSize
        {
            get
            {
                return bitSize;
            }

            set
            {
                bitSize = value;
                OnPropertyChanged("BitSize");
            }
        }

        /// <summary>
        /// This property raises no change notification. It must be set before PDOContent is
        /// assigned for the lookup to use this axis.
        /// </summary>
        public DriveAxis OdAxis
        {
            get { return odAxis; }
            set { odAxis = value; }
        }

        //default constructor
        public PDO(DriveAxis axis)
            : base(axis, false)
        {
        }

        /// <summary>
        /// Builds a candidate without an axis, so its name comes from the fixed table. The index
        /// must start with a two-character prefix such as 0x, which Remove strips before hex
        /// parsing. A string shorter than two characters throws from Remove, and non-hex text
        /// throws "Invalid format". Example: ("0x6041", 0x00, 0x10) packs to 0x60410010 and is
        /// named Status Word.
        /// </summary>
        public PDO(String index, byte subIndex, byte bitSize)
        {
            this.index = index;
            this.subIndex = subIndex;
            this.bitSize = bitSize;

            //parse the index from the string
            uint parsedIndex;
            if (!uint.TryParse(index.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out parsedIndex))
            {
                throw new Exception("Invalid format");
            }

            // Only the low 16 bits of the parsed value reach the name lookup, and the shift below
            // drops the higher bits, so the index is effectively 16-bit.
            AssignDisplayName((ushort)parsedIndex, subIndex);

            // Fields are set directly here, so no PropertyChanged is raised and
            // UpdateObjectDictionary is not called during construction.
            pdoContent = ((parsedIndex << 16) & 0xFFFF0000);
            pdoContent |= (uint)(((subIndex << 8) & 0xFF00));
            pdoContent |= (uint)(bitSize & 0xFF);
        }

        /// <summary>
        /// Uses the same packing but keeps the axis, so the name and later PDOContent lookups use
        /// its OD. Example: ("0x2000", 0x03, 0x08) packs to 0x20000308.
        /// </summary>
        public PDO(String index, byte subIndex, byte bitSize, DriveAxis axis)
        {
            this.index = index;
            this.subIndex = subIndex;
            this.bitSize = bitSize;
            this.odAxis = axis;

            //parse the index from the string
            UInt32 parsedIndex;
            if (!UInt32.TryParse(index.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out parsedIndex))
            {
                throw new Exception("Invalid format");
            }

            AssignDisplayName((ushort)parsedIndex, subIndex, axis);

            pdoContent = ((parsedIndex << 16) & 0xFFFF0000);
            pdoContent |= (UInt32)(((subIndex << 8) & 0xFF00));
            pdoContent |= (UInt32)(bitSize & 0xFF);
        }

        public uint PDOContent
        {
            get
            {
                return pdoContent;
            }
            set
            {
                // Stores the value and passes it to UpdateObjectDictionary before unpacking it.
                // Example: 0x60FE0120 gives Index "0x60FE", SubIndex 1 and BitSize 32. A zero
                // index is shown as "0" rather than "0x0000".
                pdoContent = value;
                UpdateObjectDictionary("PDOContent", value);

                ODEntry tempEntry;
                //extract the index
                ushort parsedIndex = (ushort)((pdoContent >> 16) & 0xFFFF);
                if (parsedIndex != 0x0000)
                    Index = "0x" + parsedIndex.ToString("X4");
                else
                    Index = "0";

                //and subindex
                SubIndex = (byte)((pdoContent >> 8) & 0xFF);

                // This reads the SubIndex property assigned just above, so that assignment must
                // come first.
                AssignDisplayName(parsedIndex, SubIndex, odAxis);

                //and bitsize
                BitSize = (byte)(pdoContent & 0xFF);

                //find the id of the index
                if (odAxis == null)
                    tempEntry = dataService.GetODEntry(parsedIndex, SubIndex);
                else
                    tempEntry = odAxis.OD.findObject(parsedIndex, SubIndex);

                // When no entry is found, ID is set to "none" rather than left null.
                if (tempEntry != null)
                    ID = tempEntry.ID;
                else
                    ID = "none";

                if (string.IsNullOrEmpty(displayString))
                    displayString = ID;

                OnPropertyChanged("DisplayString");
                OnPropertyChanged("PDOContent");
            }
        }

        /// <summary>
        /// Fixed table for the known first- and second-axis objects. The subindex matters only for
        /// digital outputs, where just subindex 0x01 gets a name. Anything else falls to the
        /// generic form; for example, index 0x2001 with subindex 3 gives "Object: 0x2001:03".
        /// </summary>
        public void AssignDisplayName(UInt16 index, byte subindex)
        {
            switch (index)
            {
                case 0x6040:
                    displayString = "Control Word";
                    break;

                case 0x6041:
                    displayString = "Status Word";
                    break;

                case 0x6063:
                    displayString = "Position Actual Internal Value";
                    break;

                case 0x6064:
                    displayString = "Position Actual Value";
                    break;

                case 0x607A:
                    displayString = "Target Position";
                    break;

                case 0x606C:
                    displayString = "Velocity Actual Value";
                    break;

                case 0x6072:
                    displayString = "Axis Max Torque";
                    break;

                case 0x6077:
                    displayString = "Torque Actual Value";
                    break;

                case 0x60B1:
                    displayString = "Velocity Offset";
                    break;

                case 0x60B2:
                    displayString = "Torque Offset";
                    break;

                case 0x60B8:
                    displayString = "Touch Probe Function";
                    break;

                case 0x60B9:
                    displayString = "Touch Probe Status";
                    break;

                case 0x60BA:
                    displayString = "Touch Probe Position 1 Positive Value";
                    break;

                case 0x60BB:
                    displayString = "Touch Probe Position 1 Negative Value";
                    break;

                case 0x60FF:
                    displayString = "Target Velocity";
                    break;

                case 0x6078:
                    displayString = "Current Actual Value";
                    break;

                case 0x6079:
                    displayString = "DC Bus Voltage Actual Value";
                    break;

                case 0x3208:
                    displayString = "Current Iq Actual Value";
                    break;

                case 0x3209:
                    displayString = "Current Id Actual Value";
                    break;

                case 0x60FA:
                    displayString = "Control Effort";
                    break;

                case 0x603F:
                    displayString = "Error Code";
                    break;

                case 0x60FE:
                    if (subindex == 0x01)
                        displayString = "Digital Outputs Value";
                    else
                        displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");

                    break;

                case 0x6071:
                    displayString = "Target Torque";
                    break;

                case 0x60BE:
                    displayString = "Torque Offset";
                    break;

                case 0x60E0:
                    displayString = "Axis Positive Max Torque";
                    break;

                case 0x60E1:
                    displayString = "Axis Negative Max Torque";
                    break;

                case 0x60FD:
                    displayString = "Digital Inputs";
                    break;

                    //////////////////Axis 2//////////////////////
                case 0x6840:
                    displayString = "2nd Axis Control Word";
                    break;

                case 0x6841:
                    displayString = "2nd Axis Status Word";
                    break;

                case 0x6863:
                    displayString = "2nd Axis Position Actual Internal Value";
                    break;

                case 0x6864:
                    displayString = "2nd Axis Position Actual Value";
                    break;

                case 0x687A:
                    displayString = "2nd Axis Target Position";
                    break;

                case 0x686C:
                    displayString = "2nd Axis Velocity Actual Value";
                    break;

                case 0x6872:
                    displayString = "2nd Axis Max Torque";
                    break;

                case 0x6877:
                    displayString = "2nd Axis Torque Actual Value";
                    break;

                case 0x68B1:
                    displayString = "2nd Axis Velocity Offset";
                    break;

                case 0x68B2:
                    displayString = "2nd Axis Torque Offset";
                    break;

                case 0x68B8:
                    displayString = "2nd Axis Touch Probe Function";
                    break;

                case 0x68B9:
                    displayString = "2nd Axis Touch Probe Status";
                    break;

                case 0x68BA:
                    displayString = "2nd Axis Touch Probe Position 1 Positive Value";
                    break;

                case 0x68BB:
                    displayString = "2nd Axis Touch Probe Position 1 Negative Value";
                    break;

                case 0x68FF:
                    displayString = "2nd Axis Target Velocity";
                    break;

                case 0x6878:
                    displayString = "2nd Axis Current Actual Value";
                    break;

                case 0x6879:
                    displayString = "2nd Axis DC Bus Voltage Actual Value";
                    break;

                case 0x5208:
                    displayString = "2nd Axis Current Iq Actual Value";
                    break;

                case 0x5209:
                    displayString = "2nd Axis Current Id Actual Value";
                    break;

                case 0x68FA:
                    displayString = "2nd Axis Control Effort";
                    break;

                case 0x683F:
                    displayString = "2nd Axis Error Code";
                    break;

                // Second-axis digital outputs follow the same subindex rule as 0x60FE.
                case 0x68FE:
                    if (subindex == 0x01)
                        displayString = "2nd Axis Digital Outputs Value";
                    else
                        displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");

                    break;

                case 0x6871:
                    displayString = "2nd Axis Target Torque";
                    break;

                case 0x68BE:
                    displayString = "2nd Axis Torque Offset";
                    break;

                case 0x68E0:
                    displayString = "2nd Axis Positive Max Torque";
                    break;

                case 0x68E1:
                    displayString = "2nd Axis Negative Max Torque";
                    break;

                case 0x68FD:
                    displayString = "2nd Axis Digital Inputs";
                    break;

                default:
                    displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                    break;
            }
        }

        /// <summary>
        /// Resolves the name from the axis's OD and uses the fixed table only when no axis is
        /// given. A found entry yields "[0x6041:00] - " followed by its description. A missing
        /// entry, or any exception from the lookup, yields the generic Object form and never the
        /// table name.
        /// </summary>
        public void AssignDisplayName(UInt16 index, byte subindex, DriveAxis axis)
        {
            if (axis == null)
            {
                AssignDisplayName(index, subindex);
                return;
            }

            try
            {
                var entry = axis.OD.findObject(index, subindex);
                if (entry == null)
                    displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                else
                    displayString = "[0x" + index.ToString("X4") + ":" + subindex.ToString("X2") + "] - " + entry.GetDescription();
                    
            }
            catch
            {
                displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
            }
        }

        //we need to override the function because of need to interpret pdo content
        public override void UpdateSync(String propertyName)
        {
            // Performs the same reflected read-and-assign as PDOMapNumber.UpdateSync. For
            // PDOContent, the assignment runs the setter above, which passes the value to
            // UpdateObjectDictionary and then unpacks it into the other properties.
            writeEnabled = false;

            //create the object id
            string objectID = propertyMap[propertyName];

            object update = dataService.ReadUpdated(objectID);

            if (update != null)
            {
                //figure out what type we need to update as
                Type propType = this.GetType().GetProperty(propertyName).PropertyType;

                //check if we need to enumize it
                if (propType.IsEnum)
                {
                    update = Enum.ToObject(propType, update);
                }
            }

            // The property is looked up again by name, so propertyName must match a public
            // property as well as a key in propertyMap.
            this.GetType().GetProperty(propertyName).SetValue(this, update, null);

            writeEnabled = true;
        }
    }
}
