/*
 * Holds one process-data mapping entry both as separate fields and as a packed 32-bit word. In
 * that word the object index sits in the upper 16 bits, the sub-index in bits 15–8 and the bit
 * length in the low byte. The constructors parse a hex index string and build the packed word. The
 * PDOContent setter works the other way, splitting a word into Index, SubIndex and BitSize with
 * change notifications. Both paths call AssignDisplayName, which names the object from the axis's
 * object dictionary when an axis is known and otherwise from a fixed table of standard drive
 * objects.
 */
using Valrolor.DriveManager.Model;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using System;
using System.Globalization;

namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    /// <summary>
    /// An instance is filled in one of two ways. A constructor takes index text, sub-index and bit
    /// length and sets the fields directly, raising no change events. Assigning PDOContent instead
    /// decodes the packed word through the notifying properties and also resolves ID.
    /// </summary>
    public class PDO : AbstractViewModel
    {
        /// <summary>
        /// Only the PDOContent setter writes this, using the matching dictionary entry's ID or the
        /// literal "none"; the constructors leave it null.
        /// </summary>
        private string id;

        /// <summary>
        /// The display string.
        /// </summary>
        private string displayString;

        /// <summary>
        /// The index.
        /// </summary>
        private string index;

        /// <summary>
        /// The sub index.
        /// </summary>
        private byte subIndex;

        /// <summary>
        /// The bit size.
        /// </summary>
        private byte bitSize;

        /// <summary>
        /// The axis.
        /// </summary>
        private DriveAxis odAxis;

        /// <summary>
        /// The pdo content byte 1-2 index 3 subindex 4- bitsize
        /// </summary>
        private uint pdoContent;
        
        public string ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                this.OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets the name of the display.
        /// </summary>
        /// <value>
        /// The name of the display.
        /// </value>
        public string DisplayString
        {
            get
            {
                return this.displayString;
            }

            set
            {
                this.displayString = value;
                this.OnPropertyChanged("DisplayString");
            }
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public string Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
                this.OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Gets or sets the sub-index.
        /// </summary>
        public byte SubIndex
        {
            get
            {
                return this.subIndex;
            }

            set
            {
                this.subIndex = value;
                this.OnPropertyChanged("SubIndex");
            }
        }

        /// <summary>
        /// Gets or sets the size of the bit.
        /// </summary>
        public byte BitSize
        {
            get
            {
                return this.bitSize;
            }

            set
            {
                this.bitSize = value;
                this.OnPropertyChanged("BitSize");
            }
        }

        /// <summary>
        /// Gets or sets the axis.
        /// </summary>
        /// <value>
        /// The axis.
        /// </value>
        public DriveAxis OdAxis
        {
            get
            {
                return this.odAxis;
            }

            set
            {
                // Setting the axis raises no change event and does not rename the entry; it only
                // changes which dictionary the next PDOContent assignment and its name lookup use.
                this.odAxis = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDO"/> class.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public PDO(DriveAxis axis) : base(axis, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDO"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="subIndex">The sub index.</param>
        /// <param name="bitSize">The bit size.</param>
        /// <exception cref="System.Exception">Invalid format</exception>
        public PDO(string index, byte subIndex, byte bitSize)
        {
            // No axis is taken here, so odAxis stays null and the display name below always comes
            // from the built-in table.
            this.index = index;
            this.subIndex = subIndex;
            this.bitSize = bitSize;
            uint indexNumeric;
            // The first two characters are dropped as a prefix, so the text is expected in a form
            // like "0x6040". Text shorter than two characters makes Remove throw
            // ArgumentOutOfRangeException, a null index throws NullReferenceException, and
            // remaining text that is not hex raises the "Invalid format" exception.
            if (!uint.TryParse(index.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out indexNumeric))
            {
                throw new Exception("Invalid format");
            }

            // The cast keeps only the low 16 bits, so "0x16040" is named as 0x6040, matching what
            // the packing below keeps.
            this.AssignDisplayName((ushort)indexNumeric, subIndex, this.odAxis);

            // Packing puts the index in bits 31–16, and the uint shift drops anything above 16
            // bits of the parsed value. Example: "0x607A", sub-index 0, bit size 32 gives
            // 0x607A0000, then 0x607A0000 | 0x0000 | 0x20 = 0x607A0020.
            this.pdoContent = (indexNumeric << 16) & 0xFFFF0000;

            // The shift binds tighter than the mask, so the sub-index lands in bits 15–8 and the
            // bit size in bits 7–0. Both are bytes, so the masks never remove anything.
            this.pdoContent |= (uint)subIndex << 8 & 0xFF00;
            this.pdoContent |= (uint)bitSize & 0xFF;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDO" /> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="subIndex">The sub index.</param>
        /// <param name="bitSize">Size of the bit.</param>
        /// <param name="axis">The axis.</param>
        /// <exception cref="System.Exception">Invalid format</exception>
        public PDO(string index, byte subIndex, byte bitSize, DriveAxis axis)
        {
            // Parsing and packing work the same as in the three-argument constructor, but the axis
            // is stored first, so the name comes from its object dictionary.
            this.index = index;
            this.subIndex = subIndex;
            this.bitSize = bitSize;
            this.odAxis = axis;
            uint indexNumeric;
            // The same prefix rule and failure cases apply as in the constructor above.
            if (!uint.TryParse(index.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out indexNumeric))
            {
                throw new Exception("Invalid format");
            }

            // With a non-null axis the name is "[0x6040:00] - " plus the dictionary description.
            // If the lookup finds nothing or throws, it is the generic "Object: ..." form; the
            // built-in table is used only when axis is null.
            this.AssignDisplayName((ushort)indexNumeric, subIndex, axis);

            this.pdoContent = (indexNumeric << 16) & 0xFFFF0000;

            this.pdoContent |= (uint)subIndex << 8 & 0xFF00;
            this.pdoContent |= (uint)bitSize & 0xFF;
        }

        /// <summary>
        /// Gets or sets the pdo content.
        /// </summary>
        public uint PDOContent
        {
            get
            {
                return this.pdoContent;
            }

            set
            {
                // The raw word is stored and passed to UpdateObjectDictionary before it is
                // decoded. Everything below reads the parts from the new value.
                this.pdoContent = value;
                this.UpdateObjectDictionary("PDOContent", value);
                ODEntry usedEntry;
                // Example: 0x60410010 gives index 0x6041, sub-index 0x00 and bit size 0x10 (16).
                ushort index = (ushort)((this.pdoContent >> 16) & 0xFFFF);
                // A zero index is shown as "0" rather than "0x0000"; any other index is formatted
                // as "0x" plus four upper-case hex digits.
                if (index != 0)
                {
                    this.Index = "0x" + index.ToString("X4");
                }
                else
                {
                    this.Index = "0";
                }

                // Index, SubIndex and BitSize are set through their properties, so each raises its
                // own PropertyChanged. SubIndex has to be set before the name lookup, because the
                // lookup reads it back.
                this.SubIndex = (byte)((this.pdoContent >> 8) & 0xFF);
                // AssignDisplayName writes the displayString field directly; the DisplayString
                // change event is raised below, once the name is final.
                this.AssignDisplayName(index, this.SubIndex, this.odAxis);
                this.BitSize = (byte)(this.pdoContent & 0xFF);

                // The ID lookup makes the same axis choice as the name lookup: without an axis it
                // uses dataService.GetODEntry, and with one it searches the axis's OD.
                if (this.odAxis == null)
                {
                    usedEntry = dataService.GetODEntry(index, this.SubIndex);
                }
                else
                {
                    usedEntry = this.odAxis.OD.findObject(index, this.SubIndex);
                }

                if (usedEntry != null)
                {
                    this.ID = usedEntry.ID;
                }
                else
                {
                    this.ID = "none";
                }

                if (string.IsNullOrEmpty(this.displayString))
                {
                    this.displayString = this.ID;
                }

                this.OnPropertyChanged("DisplayString");

                // PDOContent is announced last, once the parts and the ID all reflect the new
                // word.
                this.OnPropertyChanged("PDOContent");
            }
        }

        /// <summary>
        /// Names the object from a fixed table keyed on the index alone. The sub-index matters only
        /// for 0x60FE and 0x68FE, where just sub-index 1 gets a name. Any index not listed gets the
        /// generic form; for example, index 0x1A00 with sub-index 3 gives "Object: 0x1A00:03".
        /// </summary>
        public void AssignDisplayName(ushort index, byte subindex)
        {
            switch (index)
            {
                case 0x6040:
                    this.displayString = "Control Word";
                    break;
                case 0x6041:
                    this.displayString = "Status Word";
                    break;
                case 0x6063:
                    this.displayString = "Position Actual Internal Value";
                    break;
                case 0x6064:
                    this.displayString = "Position Actual Value";
                    break;
                case 0x607A:
                    this.displayString = "Target Position";
                    break;
                case 0x606C:
                    this.displayString = "Velocity Actual Value";
                    break;
                case 0x6072:
                    this.displayString = "Axis Max Torque";
                    break;
                case 0x6077:
                    this.displayString = "Torque Actual Value";
                    break;
                case 0x60B1:
                    this.displayString = "Velocity Offset";
                    break;
                case 0x60B2:
                    this.displayString = "Torque Offset";
                    break;
                case 0x60B8:
                    this.displayString = "Touch Probe Function";
                    break;
                case 0x60B9:
                    this.displayString = "Touch Probe Status";
                    break;
                case 0x60BA:
                    this.displayString = "Touch Probe Position 1 Positive Value";
                    break;
                case 0x60BB:
                    this.displayString = "Touch Probe Position 1 Negative Value";
                    break;
                case 0x60FF:
                    this.displayString = "Target Velocity";
                    break;
                case 0x6078:
                    this.displayString = "Current Actual Value";
                    break;
                case 0x6079:
                    this.displayString = "DC Bus Voltage Actual Value";
                    break;
                case 0x3208:
                    this.displayString = "Current Iq Actual Value";
                    break;
                case 0x3209:
                    this.displayString = "Current Id Actual Value";
                    break;
                case 0x60FA:
                    this.displayString = "Control Effort";
                    break;
                case 0x603F:
                    this.displayString = "Error Code";
                    break;
                case 0x60FE:
                    if (subindex == 1)
                    {
                        this.displayString = "Digital Outputs Value";
                    }
                    else
                    {
                        this.displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                    }

                    break;
                case 0x6071:
                    this.displayString = "Target Torque";
                    break;
                case 0x60BE:
                    this.displayString = "Torque Offset";
                    break;
                case 0x60E0:
                    this.displayString = "Axis Positive Max Torque";
                    break;
                case 0x60E1:
                    this.displayString = "Axis Negative Max Torque";
                    break;
                case 0x60FD:
                    this.displayString = "Digital Inputs";
                    break;

                /*2nd axis objects*/
                case 0x6840:
                    // The second-axis entries repeat the first-axis names at index + 0x800, so
                    // 0x6040 becomes 0x6840. The Iq and Id currents are the exception, moving from
                    // 0x3208/0x3209 to 0x5208/0x5209.
                    this.displayString = "2nd Axis Control Word";
                    break;
                case 0x6841:
                    this.displayString = "2nd Axis Status Word";
                    break;
                case 0x6863:
                    this.displayString = "2nd Axis Position Actual Internal Value";
                    break;
                case 0x6864:
                    this.displayString = "2nd Axis Position Actual Value";
                    break;
                case 0x687A:
                    this.displayString = "2nd Axis Target Position";
                    break;
                case 0x686C:
                    this.displayString = "2nd Axis Velocity Actual Value";
                    break;
                case 0x6872:
                    this.displayString = "2nd Axis Max Torque";
                    break;
                case 0x6877:
                    this.displayString = "2nd Axis Torque Actual Value";
                    break;
                case 0x68B1:
                    this.displayString = "2nd Axis Velocity Offset";
                    break;
                case 0x68B2:
                    this.displayString = "2nd Axis Torque Offset";
                    break;
                case 0x68B8:
                    this.displayString = "2nd Axis Touch Probe Function";
                    break;
                case 0x68B9:
                    this.displayString = "2nd Axis Touch Probe Status";
                    break;
                case 0x68BA:
                    this.displayString = "2nd Axis Touch Probe Position 1 Positive Value";
                    break;
                case 0x68BB:
                    this.displayString = "2nd Axis Touch Probe Position 1 Negative Value";
                    break;
                case 0x68FF:
                    this.displayString = "2nd Axis Target Velocity";
                    break;
                case 0x6878:
                    this.displayString = "2nd Axis Current Actual Value";
                    break;
                case 0x6879:
                    this.displayString = "2nd Axis DC Bus Voltage Actual Value";
                    break;
                case 0x5208:
                    this.displayString = "2nd Axis Current Iq Actual Value";
                    break;
                case 0x5209:
                    this.displayString = "2nd Axis Current Id Actual Value";
                    break;
                case 0x68FA:
                    this.displayString = "2nd Axis Control Effort";
                    break;
                case 0x683F:
                    this.displayString = "2nd Axis Error Code";
                    break;
                case 0x68FE:
                    if (subindex == 1)
                    {
                        this.displayString = "2nd Axis Digital Outputs Value";
                    }
                    else
                    {
                        this.displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                    }

                    break;
                case 0x6871:
                    this.displayString = "2nd Axis Target Torque";
                    break;
                case 0x68BE:
                    this.displayString = "2nd Axis Torque Offset";
                    break;
                case 0x68E0:
                    this.displayString = "2nd Axis Positive Max Torque";
                    break;
                case 0x68E1:
                    this.displayString = "2nd Axis Negative Max Torque";
                    break;
                case 0x68FD:
                    this.displayString = "2nd Axis Digital Inputs";
                    break;

                // Default text
                default:
                    this.displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                    break;
            }
        }

        /// <summary>
        /// Prefers the axis's object dictionary over the fixed table. A null axis falls through to
        /// the table overload. A present axis never consults the table, so even a standard object
        /// missing from its dictionary gets only the generic name.
        /// </summary>
        public void AssignDisplayName(ushort index, byte subindex, DriveAxis axis)
        {
            if (axis == null)
            {
                this.AssignDisplayName(index, subindex);
                return;
            }

            // Any exception from the lookup or from GetDescription is caught and replaced by the
            // generic name, so naming never makes a constructor or the PDOContent setter fail.
            try
            {
                ODEntry entry = axis.OD.findObject(index, subindex);
                if (entry == null)
                {
                    this.displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
                }
                else
                {
                    // Example: index 0x6064 with sub-index 0 gives "[0x6064:00] - " followed by
                    // the entry's description.
                    this.displayString = "[0x" + index.ToString("X4") + ":" + subindex.ToString("X2") + "] - " + entry.GetDescription();
                }
            }
            catch
            {
                this.displayString = "Object: 0x" + index.ToString("X4") + ":" + subindex.ToString("X2");
            }
        }

        /// <summary>
        /// Refreshes one property from an updated value. propertyName is mapped through propertyMap
        /// to a variable name, and the value is read with dataService.ReadUpdated. The property is then set
        /// by reflection, so its setter runs with all its side effects; for PDOContent that means
        /// decoding and UpdateObjectDictionary.
        /// </summary>
        public override void UpdateSync(string propertyName)
        {
            // writeEnabled is cleared for the duration of the reflective write and set back to true
            // afterwards.
            this.writeEnabled = false;
            string variableName = this.propertyMap[propertyName];
            object value = this.dataService.ReadUpdated(variableName);
            if (value != null)
            {
                Type propertyType = this.GetType().GetProperty(propertyName).PropertyType;
                // Enum properties get the raw value converted to the property's enum type with
                // Enum.ToObject before it is set. A null value skips this and goes to SetValue
                // unchanged.
                if (propertyType.IsEnum)
                {
                    value = Enum.ToObject(propertyType, value);
                }
            }

            this.GetType().GetProperty(propertyName).SetValue(this, value, null);
            this.writeEnabled = true;
        }
    }
}
