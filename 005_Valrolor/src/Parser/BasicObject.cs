using System;
using System.Xml;
using System.Globalization;
using Valrolor.IO.CANopen;

namespace Valrolor.Parser
{
    /// <summary>
    /// Class representing the basic object in OD file - wrapper for each attribute
    /// </summary>
    [Serializable]
    public class BasicObject : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The name of the attribute - unique ID out of the Application-OD-file
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Reference to element in CANopen OD file
        /// </summary>
        private int elementNumber;
        /// <summary>
        /// Data type of the LCC ID
        /// </summary>
        private string dataType;
        private string canopenType;

        /// <summary>
        /// Default value of the attribute
        /// </summary>
        private string defaultValue;
        /// <summary>
        /// Access type to this attribute - read and/or write
        /// </summary>
        private string accessType;
        /// <summary>
        /// Description of the attribute
        /// </summary>
        private string description;
        /// <summary>
        /// assigned logic block to this attribute
        /// </summary>
        private string block;
        /// <summary>
        /// Type of store for this attribute - e.g. RAM or ROM
        /// </summary>
        private StorageType storageType;
        /// <summary>
        /// Size of the attribute in bytes
        /// </summary>
        private int dataSize;
        /// <summary>
        /// Lowest allowed value of the given attribute
        /// </summary>
        private readonly string lowLimit = string.Empty;
        /// <summary>
        /// Highest allowed value of given attribute
        /// </summary>
        private readonly string hiLimit = string.Empty;

        private bool isSlaveObj;
        /// <summary>
        /// Logic block this attribute is assigned to
        /// </summary>
        private LogicBlock logicBlock = LogicBlock.APPLICATION;

        /// <summary>
        /// Constructor to initialize the basic object
        /// </summary>
        public BasicObject()
        {
            name = "";
            elementNumber = 0;
            dataType = "";
            defaultValue = "";
            accessType = "";
            isSlaveObj = false;
        }

        private BasicObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Console.WriteLine("Deserialization constructor via ISerializable");

            name = info.GetString("_name");
            elementNumber = info.GetInt32("_elementNumber");
            dataType = info.GetString("_dataType");
            canopenType = info.GetString("_canopenType");
            defaultValue = info.GetString("_defaultValue");
            accessType = info.GetString("_accessType");
            description = info.GetString("_description");
            block = info.GetString("_block");
            storageType = (StorageType)info.GetValue("_storageType", typeof(StorageType));
            dataSize = info.GetInt32("_dataSize");
            isSlaveObj = info.GetBoolean("_flag");
            foreach (System.Runtime.Serialization.SerializationEntry entry in info)
            {
                if (entry.Name == "_lowLimit") lowLimit = info.GetString("_lowLimit");
                else if (entry.Name == "_hiLimit") hiLimit = info.GetString("_hiLimit");
                else if (entry.Name == "_logicBlock") logicBlock = (LogicBlock)info.GetValue("_logicBlock", typeof(LogicBlock));
            }
        }

        // implementing the ISerializable interface via the GetObjectData method
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Console.WriteLine("Serialization via ISerializable.GetObjectData");
            info.AddValue("_name", name);
            info.AddValue("_elementNumber", elementNumber);
            info.AddValue("_dataType", dataType);
            info.AddValue("_canopenType", canopenType);
            info.AddValue("_defaultValue", defaultValue);
            info.AddValue("_accessType", accessType);
            info.AddValue("_description", description);
            info.AddValue("_block", block);
            info.AddValue("_storageType", storageType);
            info.AddValue("_dataSize", dataSize);
            info.AddValue("_flag", isSlaveObj);
            info.AddValue("_lowLimit", lowLimit);
            info.AddValue("_hiLimit", hiLimit);
            info.AddValue("_logicBlock", logicBlock);
        }

        /// <summary>
        /// Assigns the parameters based on an XML structure from OD file
        /// </summary>
        /// <param name="basic"> The OD XML tree structre</param>
        public BasicObject(XmlNode basic)
        {
            int el = 1;
            int accrea = 10, accwri = 10;
            string att = "", dat = "0", acc = "", desc = "", blk = "", sty = "", flag = "";

            foreach (XmlAttribute attr in basic.Attributes)
            {
                if (attr.Name.Equals("num")) el = Int16.Parse(attr.Value);
                else if (attr.Name.Equals("typ")) att = attr.Value;
                else if ((attr.Name.Equals("def"))) dat = attr.Value;
                else if (attr.Name.Equals("accrea")) accrea = Int16.Parse(attr.Value, System.Globalization.NumberStyles.HexNumber);
                else if (attr.Name.Equals("accwri")) accwri = Int16.Parse(attr.Value, System.Globalization.NumberStyles.HexNumber);
                else if (attr.Name.Equals("sty")) sty = attr.Value;
                else if (attr.Name.Equals("flg")) flag = attr.Value;
                else if (attr.Name.Equals("dsc")) desc = attr.Value;
                else if (attr.Name.Equals("blk")) blk = attr.Value;
                else if (attr.Name.Equals("val")) this.name = attr.Value;
                else if (attr.Name.Equals("min")) this.lowLimit = attr.Value;
                else if (attr.Name.Equals("max")) this.hiLimit = attr.Value;
            }


            if (accrea <= 4)
            {
                if (accwri <= 4)
                {
                    acc = "rw";
                }
                else
                {
                    acc = "ro";
                }
            }
            else if (accwri <= 4)
            {
                acc = "wo";
            }

            if (sty.Equals("rom"))
            {
                setStorageType(StorageType.ROM_MEMORY);
            }
            else if (sty.Equals("ram"))
            {
                setStorageType(StorageType.RAM_MEMORY);
            }
            else if (sty.Equals("cus"))
            {
                setStorageType(StorageType.CUSTOMER_SETTINGS);
            }
            else if (sty.Equals("fac"))
            {
                setStorageType(StorageType.FACTORY_SETTINGS);
            }
            else if (sty.Equals("ext"))
            {
                setStorageType(StorageType.EXTENDED_SETTINGS);
            }
            else
            {
                setStorageType(StorageType.RAM_MEMORY);
            }

            if (flag.Equals("4")) isSlaveObj = true;

            setElementNumber(el);
            setDefaultValue(dat);
            setAttributeDataType(att);
            setCANOpenType(getAttributeCANOpenType(att).ToString());
            setAccessType(acc);
            setDescription(desc);
            setBlock(blk);
        }

        /// <summary>
        /// Name of the attribute - unique ID out of the Application-OD-file
        /// </summary>
        /// <returns>Name of the attribute</returns>
        public string Name
        {
            get { return name; }
        }

        public string LowLimit
        {
            get { return lowLimit; }
        }


        public string HiLimit
        {
            get { return hiLimit; }
        }

        /// <summary>
        /// Set description of the attribute
        /// </summary>
        /// <param name="val">Description text of an STO attribute</param>
        public void setDescription(string val)
        {
            description = val;
        }

        /// <summary>
        /// Get the description text of the attribute
        /// </summary>
        /// <returns>The description</returns>
        public string getDescription()
        {
            return description;
        }

        /// <summary>
        /// Assign reference to CANopen OD element-attribute
        /// </summary>
        /// <param name="elementNumber">Reference to element in CANopen OD file</param>
        public void setElementNumber(int elementNumber)
        {
            this.elementNumber = elementNumber;
        }

        /// <summary>
        /// Return reference to CANopen OD element-attribute
        /// </summary>
        /// <returns></returns>
        public int getElementNumber()
        {
            return elementNumber;
        }

        /// <summary>
        /// Returns the CODESYS symbol for the data type of the object
        /// </summary>
        /// <returns></returns>
        public String getDataType()
        {
            return dataType;
        }

        /// <summary>
        /// Assignment of the CANopen data type
        /// </summary>
        /// <param name="canopenType">Array of data types </param>
        public void setCANOpenType(string canopenType)
        {
            this.canopenType = canopenType;
        }

        /// <summary>
        /// Get the array with the CANopen data types 
        /// </summary>
        /// <returns>Array of data types</returns>
        public string getCANOpenType()
        {
            return canopenType;
        }

        /// <summary>
        /// Assignment of the default value for the attribute
        /// </summary>
        /// <param name="defaultValue">Default value of the attribute</param>
        public void setDefaultValue(string defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Return the default value of the attribute
        /// </summary>
        /// <returns>Default value of the attribute</returns>
        public string getDefaultValue()
        {
            return defaultValue;
        }

        /// <summary>
        /// Assignment of the access type of the attribute
        /// </summary>
        /// <param name="accessType"> Access type to this attribute - read and/or write</param>
        public void setAccessType(string accessType)
        {
            this.accessType = accessType;
        }

        /// <summary>
        /// Return the access type of the attribute
        /// </summary>
        /// <returns> The access type to this attribute - read and/or write</returns>
        public string getAccessType()
        {
            return accessType;
        }

        /// <summary>
        /// Return the size of the attribute
        /// </summary>
        /// <returns>Size of the attribute in bytes</returns>
        public int getDataSize()
        {
            return dataSize;
        }

        /// <summary>
        /// Return the class constant of the associated CANopen object type
        /// </summary>
        /// <param name="type">Type of the attribute in OD file - string based</param>
        /// <returns>Type of the attribute as its index in the CODESYS array</returns>
        private int getAttributeCANOpenType(string type)
        {
            if (type.Equals("s08")) return 2;
            else if (type.Equals("s16")) return 3;
            else if (type.Equals("s32")) return 4;
            else if (type.Equals("u08")) return 5;
            else if (type.Equals("u16")) return 6;
            else if (type.Equals("u32")) return 7;
            else if (type.Equals("f32")) return 8;
            else if (type.Equals("chr")) return 9;
            else return 0;
        }

        /// <summary>
        /// Assignment of the data types for the attribute
        /// </summary>
        /// <param name="type">Type of the attribute in OD file</param>
        private void setAttributeDataType(String type)
        {
            if (type.Equals("s08"))
            {
                this.dataType = "INT8";
                this.dataSize = 1;
            }
            else if (type.Equals("s16"))
            {
                this.dataType = "INT16";
                this.dataSize = 2;
            }
            else if (type.Equals("s32"))
            {
                this.dataType = "INT32";
                this.dataSize = 4;
            }
            else if (type.Equals("u08"))
            {
                this.dataType = "UINT8";
                this.dataSize = 1;
            }
            else if (type.Equals("u16"))
            {
                this.dataType = "UINT16";
                this.dataSize = 2;
            }
            else if (type.Equals("u32"))
            {
                this.dataType = "UINT32";
                this.dataSize = 4;
            }
            else if (type.Equals("f32"))
            {
                this.dataType = "FLOAT32";
                this.dataSize = 4;
            }
            else if (type.Equals("chr"))
            {
                this.dataType = "STRING";
                if (this.defaultValue != null)
                {
                    this.dataSize = this.defaultValue.Length;
                }
                else
                {
                    this.dataSize = 0;
                }
            }
            else
            {
                this.dataType = "";
                this.dataSize = 0;
            }
        }

        /// <summary>
        /// Assignment of the type of the storage type the attribute is using to be stored
        /// </summary>
        /// <param name="storageType">The storage type - e.g type of memory chip</param>
        public void setStorageType(StorageType storageType)
        {
            this.storageType = storageType;
        }

        /// <summary>
        /// Return the type of the storage type the attribute is using to be stored
        /// </summary>
        /// <returns>The storage type - e.g type of memory chip</returns>
        public StorageType getStorageType()
        {
            return storageType;
        }

        /// <summary>
        /// Set the logic block the attribute is assigned to
        /// Also set LogicBlock value to COMMUNICATION if attribute is a communication block
        /// </summary>
        /// <param name="block">Name of the logic block</param>
        public void setBlock(string block)
        {
            this.block = block;
            if (block.StartsWith("EtherCAT_") || block.StartsWith("DS301") || block.StartsWith("DM2020_InternalCan") || block.StartsWith("DM2020_InternalCAN") ||
                block.StartsWith("DM2020_Can") || block.StartsWith("DM2020_VerifyFirmware") || block.StartsWith("DIV_Local_Can"))
            {
                this.logicBlock = LogicBlock.COMMUNICATION;
            }

            if (this.Name.Equals("sci_mode"))
            {
                this.logicBlock = LogicBlock.COMMUNICATION;
            }
        }

        /// <summary>
        /// Returns if the attribute is assigned to a logic block
        /// </summary>
        /// <returns>Name of the logic block</returns>
        public string getBlock()
        {
            return block;
        }

        /// <summary>
        /// Returns the LogicBlock enum value the object is assigned to
        /// </summary>
        /// <returns>LogicBlock enum value</returns>
        public LogicBlock Block
        {
            get { return logicBlock; }
        }

        /// <summary>
        /// Returns if the object is transferred to the slave
        /// </summary>
        /// <returns>True if object is transferred to the slave, false otherwise</returns>
        public bool IsSlaveObj()
        {
            return isSlaveObj;
        }

    }
}
