using System;
using System.Xml;

namespace Valrolor.Parser
{
    /// <summary>
    /// Represents an object in a device´s CANopen object dictionary (XDD file)
    /// </summary>
    public class CANopenObject
    {
        /// <summary>
        /// Index of the CANopen object
        /// </summary>
        private int index;
        private int elm;

        private string iD;

        /// <summary>
        /// Unique identification of the CANopen object in device description 
        /// (e.g. unique ID within CoDeSys ST programms)
        /// </summary>
        public string ID
        {
            get { return iD; }
            set { iD = value; }
        }

        /// <summary>
        /// Index of the first CANopen sub-object (if any)
        /// </summary>
        private int firstSubindex;
        /// <summary>
        /// Index of the last CANopen sub-object (if any)
        /// </summary>
        private int lastSubindex;
        /// <summary>
        /// Tells whether this CANopen object (or sub-object(s)) may be PDO-mapped or not
        /// </summary>
        private bool pdoMappable;

        /// <summary>
        /// Instantiate an object representing an entry of the device's CANopen object dictionary 
        /// (to be specified in XDD file)
        /// </summary>
        public CANopenObject()
        {
            iD = "";
            elm = -1;
            index = 0;
            firstSubindex = 0;
            lastSubindex = 0;
            pdoMappable = false;
        }

        /// <summary>
        /// Instantiate an object representing an entry of the device's CANopen 
        /// object dictionary defined by XmlNode
        ///	CANopen node from STO_[Application].xml
        /// </summary>
        public CANopenObject(XmlNode CANopen)
        {
            int fs = 0;
            int ls = 0;
            int I = 0;
            int e = -1;
            bool pdo = false;
            foreach (XmlAttribute attr in CANopen.Attributes)
            {
                if (attr.Name.Equals("idx"))
                {
                    I = UInt16.Parse(attr.Value.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else if (attr.Name.Equals("elm"))
                {
                    e = short.Parse(attr.Value);
                }
                else if (attr.Name.Equals("fst"))
                {
                    fs = Int16.Parse(attr.Value);
                }
                else if (attr.Name.Equals("lst"))
                {
                    ls = Int16.Parse(attr.Value);
                }
                else if (attr.Name.Equals("pcl"))
                {
                    pdo = attr.Value.Contains("PDO");
                }

                else if (attr.Name.Equals("ref"))
                {
                    iD = attr.Value;
                }
            }

            elm = e;
            setIndex(I);
            setFirstSubindex(fs);
            setLastSubindex(ls);
            setPdoMappable(pdo);
        }

        /// <summary>
        /// Sets CANopen object's index  
        /// </summary>
        /// <param name="index">Index of the CANopen object</param>
        public void setIndex(int index)
        {
            this.index = index;
        }
        /// <summary>
        /// Returns CANopen object's index  
        /// </summary>
        /// <returns>Index of the CANopen object</returns>
        public int getIndex()
        {
            return index;
        }
        /// <summary>
        /// Sets CANopen object's first sub-object (if any)
        /// </summary>
        /// <param name="firstSubindex">Index of the first CANopen sub-object (if any)</param>
        public void setFirstSubindex(int firstSubindex)
        {
            this.firstSubindex = firstSubindex;
        }
        /// <summary>
        /// Returns object's first sub-object (if any)
        /// </summary>
        /// <returns> first sub-object</returns>
        public int getFirstSubindex()
        {
            return firstSubindex;
        }
        /// <summary>
        /// Sets CANopen object's last sub-object (if any)
        /// </summary>
        /// <param name="lastSubindex">Index of the last CANopen sub-object (if any)</param>
        public void setLastSubindex(int lastSubindex)
        {
            this.lastSubindex = lastSubindex;
        }
        /// <summary>
        /// Returns object's last sub-object (if any)
        /// </summary>
        /// <returns>last sub-object</returns>
        public int getLastSubindex()
        {
            return lastSubindex;
        }
        /// <summary>
        /// Sets if the object (and its sub-object(s) if any) may be PDO mapped
        /// </summary>
        /// <param name="pdoMappable">Tells whether the (sub-)object may be mapped ot not</param>
        public void setPdoMappable(bool pdoMappable)
        {
            this.pdoMappable = pdoMappable;
        }
        /// <summary>
        /// Returns false if object (or at least on of its sub-objects) is not PDO mappable
        /// </summary>
        /// <returns>mappable</returns>
        public bool isPdoMappable()
        {
            return pdoMappable;
        }

        /// <summary>
        /// Returns the innsat order of this CANopen object as it will be listed in the
        /// .XDD or .EDS file
        /// </summary>
        /// <returns>index in XDD or EDS file (zero-based)</returns>
        public int getElm()
        {
            return elm;
        }

    }

}
