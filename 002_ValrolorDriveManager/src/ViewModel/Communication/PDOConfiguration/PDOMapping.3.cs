/*
 * Keeps a view-model copy of one receive or transmit PDO mapping object of a drive axis in step
 * with the axis object dictionary. RxPDOMapping and TxPDOMapping each hold two things: a
 * map-number object, whose Count property is registered against subindex 0 of the mapping object,
 * and a list of RxPDO or TxPDO entries, one for each slot from 0 to Count minus 1. RefreshContent
 * and ReloadContent first update Count, then clear the list and rebuild both the entries and the
 * ByteSize total from it. WriteContent pushes Count and each entry's content to the axis and then
 * calls ReloadContent. An optional slave axis is passed on to every entry these classes create.
 */
using System;

namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    /// <summary>
    /// Rx PDO Mapping
    /// </summary>
    public class RxPDOMapping : PDOMapping
    {
        /// <summary>
        /// Object containing number of PDO objects mapped
        /// </summary>
        private RxPDOMapNumber mapNumber;
        /// <summary>
        /// Exposes the map-number object so bindings can read or set Count directly. The private
        /// field behind it is assigned only in the constructors and never replaced.
        /// </summary>
        public RxPDOMapNumber MapNumber
        {
            get { return mapNumber; }
        }

        /// <summary>
        /// Creates new Rx PDO Mapping in passed axis and mapping object index
        /// </summary>
        /// <param name="axis">Parent axis</param>
        /// <param name="mapObjIndex">Mapping object index</param>
        public RxPDOMapping(Model.DriveAxis axis, int mapObjIndex)
        {
            // The axis, the mapping index and the direction are stored first because the refresh,
            // reload and write methods rebuild their entries from these fields later.
            this.axis = axis;
            this.pdoMapObjectIndex = mapObjIndex;
            this.Direction = PDODirection.RECEIVE;
            // ID and Index are chosen from the mapping index. 0x1600 and 0x1601 are always
            // labelled first and second. 0x1602 and 0x1603 are labelled first and second again on
            // an ECAT axis, and third and fourth otherwise. For example, 0x1602 on an ECAT axis
            // gives "1st Receive PDO Mapping" and "0x1602". Any other index leaves ID and Index
            // unassigned here.
            if (mapObjIndex == 0x1600)
            {
                this.ID = "1st Receive PDO Mapping";
                this.Index = "0x1600";
            }
            else if (mapObjIndex == 0x1601)
            {
                this.ID = "2nd Receive PDO Mapping";
                this.Index = "0x1601";
            }
            else if (mapObjIndex == 0x1602)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "1st Receive PDO Mapping";
                    this.Index = "0x1602";
                }
                else
                {
                    this.ID = "3rd Receive PDO Mapping";
                    this.Index = "0x1602";
                }
            }
            else if (mapObjIndex == 0x1603)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "2nd Receive PDO Mapping";
                    this.Index = "0x1603";
                }
                else
                {
                    this.ID = "4th Receive PDO Mapping";
                    this.Index = "0x1603";
                }
            }
                
            //create number of PDOs in mapping
            mapNumber = new RxPDOMapNumber(axis, mapObjIndex);
                
            //create PDO objects for each in mapping
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                // One entry is created per slot: with Count 3 the loop builds entries for slots 0,
                // 1 and 2. Entries are only constructed here, not refreshed, and ByteSize is not
                // computed until RefreshContent or ReloadContent runs.
                RxPDO pdo = new RxPDO(axis, mapObjIndex, i);
                this.Add(pdo);
            }

        }

        /// <summary>
        /// Creates new Rx PDO Mapping in passed axis and mapping object index
        /// </summary>
        /// <param name="axis1">Parent axis</param>
        /// <param name="mapObjIndex">Mapping object index</param>
        /// <param name="axis2">Slave axis</param>
        public RxPDOMapping(Model.DriveAxis axis1, int mapObjIndex, Model.DriveAxis axis2)
        {
            // Works like the single-axis constructor but also stores the slave axis. From then on,
            // every entry built by this object, here or in the refresh, reload and write paths,
            // receives that slave as a fourth argument.
            this.axis = axis1;
            this.slaveAxis = axis2;
            this.pdoMapObjectIndex = mapObjIndex;
            this.Direction = PDODirection.RECEIVE;
            if (mapObjIndex == 0x1600)
            {
                this.ID = "1st Receive PDO Mapping";
                this.Index = "0x1600";
            }
            else if (mapObjIndex == 0x1601)
            {
                this.ID = "2nd Receive PDO Mapping";
                this.Index = "0x1601";
            }
            else if (mapObjIndex == 0x1602)
            {
                // Here axis is the field just set from axis1, so the ECAT check and the map-number
                // object below both use the parent axis, not the slave.
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "1st Receive PDO Mapping";
                    this.Index = "0x1602";
                }
                else
                {
                    this.ID = "3rd Receive PDO Mapping";
                    this.Index = "0x1602";
                }
            }
            else if (mapObjIndex == 0x1603)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "2nd Receive PDO Mapping";
                    this.Index = "0x1603";
                }
                else
                {
                    this.ID = "4th Receive PDO Mapping";
                    this.Index = "0x1603";
                }
            }

            //create number of PDOs in mapping
            mapNumber = new RxPDOMapNumber(axis, mapObjIndex);

            //create PDO objects for each in mapping
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                // Each entry gets both the parent axis and axis2, while the map number is built on
                // the parent axis only.
                RxPDO pdo = new RxPDO(axis, mapObjIndex, i, axis2);
                this.Add(pdo);
            }
        }

        /// <summary>
        /// Updates axis values from file results
        /// </summary>
        public override void RefreshContent()
        {
            // ByteSize is reset because the loop below adds it up again from nothing for the
            // rebuilt list.
            this.ByteSize = 0;
         
            // Count must be refreshed before Clear and the loop, since the loop bound is the newly
            // loaded Count. Existing entries are thrown away and new ones created, rather than
            // updated in place.
            mapNumber.RefreshContent();
            this.Clear();
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO pdo;
                // slaveAxis is null when the two-argument constructor was used, so the entry is
                // then built without a slave.
                if (this.slaveAxis != null)
                {
                    pdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    pdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i);
                }
                this.Add(pdo);
                // The entry is added before its content is refreshed, so a bound view first sees
                // the item appear and then sees its values change.
                pdo.RefreshContent();

                // Each entry's bit size is turned into whole bytes by integer division and added
                // to the total. For example, entries of 16 and 32 bits give ByteSize 2 + 4 = 6.
                this.ByteSize += (byte)(pdo.BitSize / 8);
            }
        }

        /// <summary>
        /// Updates axis values from results from drive flash. New results won't be updated in file
        /// </summary>
        public override void ReloadContent()
        {
            // Unlike RefreshContent, Count is re-read through UpdateSync, which takes the value
            // from the data service and sets it by reflection. Each new entry likewise refreshes
            // its PDOContent through UpdateSync.
            this.ByteSize = 0;
            
            mapNumber.UpdateSync("Count");
            this.Clear();
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO pdo;
                if (this.slaveAxis != null)
                {
                    pdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    pdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i);
                }
                this.Add(pdo);
                pdo.UpdateSync("PDOContent");
                this.ByteSize += (byte)(pdo.BitSize / 8);
            }
        }

        /// <summary>
        /// Write contents of ViewModel to axis
        /// </summary>
        public override void WriteContent()
        {
            // Count is set from the number of entries in this list before any entry is handled,
            // and the Count setter forwards it to the object dictionary. The cast keeps only the
            // low byte, so 256 entries would store 0 and the loop would not run.
            mapNumber.Count = (byte)this.Count;
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                PDO localPdo = (PDO)this[i];

                RxPDO remotePdo;
                if (this.slaveAxis != null)
                {
                    // For each list item, a new entry is created for the same axis, mapping index
                    // and slot i, and the item's PDOContent is copied onto it. The list items
                    // themselves are only read here.
                    remotePdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    remotePdo = new RxPDO(this.axis, this.pdoMapObjectIndex, i);
                }
                 

                remotePdo.PDOContent = localPdo.PDOContent;
            }

            // The list is then rebuilt from the drive's values. After a write, the collection
            // holds new entry objects, and references to the old ones no longer belong to it.
            this.ReloadContent();
        }
    }

    /// <summary>
    /// Tx PDO Mapping
    /// </summary>
    public class TxPDOMapping : PDOMapping
    {
        /// <summary>
        /// Object containing number of PDO objects mapped
        /// </summary>
        private TxPDOMapNumber mapNumber;
        public TxPDOMapNumber MapNumber
        {
            get { return mapNumber; }
        }

        /// <summary>
        /// Creates new Tx PDO Mapping in passed axis and mapping object index
        /// </summary>
        /// <param name="axis">Parent axis</param>
        /// <param name="mapObjIndex">Mapping object index</param>
        public TxPDOMapping(Model.DriveAxis axis, int mapObjIndex)
        {
            // Mirrors the receive constructor with the transmit direction and mapping indexes
            // 0x1A00 to 0x1A03, and also starts ByteSize at 0.
            this.axis = axis;
            this.pdoMapObjectIndex = mapObjIndex;
            this.Direction = PDODirection.TRANSMIT;

            this.ByteSize = 0;

            // The labelling follows the receive case. For example, 0x1A03 on an axis that is not
            // ECAT gives "4th Transmit PDO Mapping" and "0x1A03".
            if (mapObjIndex == 0x1A00)
            {
                this.ID = "1st Transmit PDO Mapping";
                this.Index = "0x1A00";
            }
            else if (mapObjIndex == 0x1A01)
            {
                this.ID = "2nd Transmit PDO Mapping";
                this.Index = "0x1A01";
            }
            else if (mapObjIndex == 0x1A02)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "1st Transmit PDO Mapping";
                    this.Index = "0x1A02";
                }
                else
                {
                    this.ID = "3rd Transmit PDO Mapping";
                    this.Index = "0x1A02";
                }
            }
            else if (mapObjIndex == 0x1A03)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "2nd Transmit PDO Mapping";
                    this.Index = "0x1A03";
                }
                else
                {
                    this.ID = "4th Transmit PDO Mapping";
                    this.Index = "0x1A03";
                }
            }

            //create number of PDOs in mapping
            this.mapNumber = new TxPDOMapNumber(axis, mapObjIndex);
                        
            //create PDO objects for each in mapping
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                // The entries are created but not refreshed, so ByteSize stays 0 until a refresh
                // or reload runs.
                TxPDO pdo = new TxPDO(axis, mapObjIndex, i);
                this.Add(pdo);
            }

        }

        /// <summary>
        /// Creates new Tx PDO Mapping in passed axis and mapping object index
        /// </summary>
        /// <param name="axis1">Parent axis</param>
        /// <param name="mapObjIndex">Mapping object index</param>
        /// <param name="axis2">Slave axis</param>
        public TxPDOMapping(Model.DriveAxis axis1, int mapObjIndex, Model.DriveAxis axis2)
        {
            // Stores the slave axis so that every TxPDO built by this object, now and on each
            // later rebuild, is created with it.
            this.axis = axis1;
            this.slaveAxis = axis2;
            this.pdoMapObjectIndex = mapObjIndex;
            this.Direction = PDODirection.TRANSMIT;

            this.ByteSize = 0;

            if (mapObjIndex == 0x1A00)
            {
                this.ID = "1st Transmit PDO Mapping";
                this.Index = "0x1A00";
            }
            else if (mapObjIndex == 0x1A01)
            {
                this.ID = "2nd Transmit PDO Mapping";
                this.Index = "0x1A01";
            }
            else if (mapObjIndex == 0x1A02)
            {
                // axis here is the field assigned from axis1, so the label and the map number
                // depend only on the parent axis.
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "1st Transmit PDO Mapping";
                    this.Index = "0x1A02";
                }
                else
                {
                    this.ID = "3rd Transmit PDO Mapping";
                    this.Index = "0x1A02";
                }
            }
            else if (mapObjIndex == 0x1A03)
            {
                if (axis.SWVersion.ComConfiguration == Model.ProtocolConfigurationEnum.ECAT)
                {
                    this.ID = "2nd Transmit PDO Mapping";
                    this.Index = "0x1A03";
                }
                else
                {
                    this.ID = "4th Transmit PDO Mapping";
                    this.Index = "0x1A03";
                }
            }

            //create number of PDOs in mapping
            this.mapNumber = new TxPDOMapNumber(axis, mapObjIndex);

            //create PDO objects for each in mapping
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO pdo = new TxPDO(axis, mapObjIndex, i, axis2);
                this.Add(pdo);
            }
        }

        /// <summary>
        /// Updates axis values from file results
        /// </summary>
        public override void RefreshContent()
        {
            this.ByteSize = 0;

            // Count is loaded before the list is cleared, because it sets how many entries are
            // rebuilt.
            mapNumber.RefreshContent();
            this.Clear();
                        
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO pdo;
                if (this.slaveAxis != null)
                {
                    pdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    pdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i);
                }
                this.Add(pdo);
                // The entry's content is refreshed after it joins the list, and its bit size is
                // added to ByteSize in whole bytes. For example, 8 + 16 bits gives 1 + 2 = 3.
                pdo.RefreshContent();
                this.ByteSize += (byte)(pdo.BitSize / 8);
            }
        }

        /// <summary>
        /// Updates axis values from results from drive flash. New results won't be updated in file
        /// </summary>
        public override void ReloadContent()
        {
            this.ByteSize = 0;
             
            // Count is read from the data service rather than refreshed, and each rebuilt entry
            // then syncs its PDOContent the same way.
            mapNumber.UpdateSync("Count");
            this.Clear();
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO pdo;
                if (this.slaveAxis != null)
                {
                    pdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    pdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i);
                }
                this.Add(pdo);
                pdo.UpdateSync("PDOContent");
                this.ByteSize += (byte)(pdo.BitSize / 8);
            }
        }

        /// <summary>
        /// Write contents of ViewModel to axis
        /// </summary>
        public override void WriteContent()
        {
            // Count is taken from the list size and truncated to a byte. Each item's PDOContent is
            // then copied onto a new entry for the same slot, and the list is rebuilt by
            // ReloadContent.
            mapNumber.Count = (byte)this.Count;
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                PDO localPdo = (PDO)this[i];

                TxPDO remotePdo;
                if (this.slaveAxis != null)
                {
                    remotePdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i, this.slaveAxis);
                }
                else
                {
                    remotePdo = new TxPDO(this.axis, this.pdoMapObjectIndex, i);
                }

                remotePdo.PDOContent = localPdo.PDOContent;
            }

            this.ReloadContent();
        }
    }

    /// <summary>
    /// Object containing number of mapped PDO objects
    /// </summary>
    public class PDOMapNumber : AbstractViewModel
    {
        /// <summary>
        /// Number of part elements in mapping
        /// </summary>
        public byte Count
        {
            get { return count; }
            set
            {
                // Every assignment, including the one UpdateSync makes by reflection, calls
                // UpdateObjectDictionary with the Count key and then raises a change notification
                // for Count.
                count = value;
                this.UpdateObjectDictionary("Count", value);
                OnPropertyChanged("Count");
            }
        }
        private byte count;

        public PDOMapNumber(Model.DriveAxis axis)
            : base(axis)
        {
        }

        /// <summary>
        /// Looks up the object-dictionary key registered for propertyName, reads that key from the
        /// data service, and assigns the result to the property of the same name by reflection.
        /// This lets it serve any property added with AddProperty.
        /// </summary>
        public override void UpdateSync(string propertyName)
        {
            // writeEnabled stays false while the value is set through the property and is set back
            // to true afterwards.
            this.writeEnabled = false;

            // propertyName must be registered in propertyMap. For the map-number classes, Count is
            // registered only when the mapping object was found in the axis object dictionary.
            String key = this.propertyMap[propertyName];
            object value = this.dataService.ReadUpdated(key);

            if (value != null)
            {
                // A non-null value is converted with Enum.ToObject only when the target property
                // is an enum type. Count is a byte, so its value is assigned as read.
                Type propType = this.GetType().GetProperty(propertyName).PropertyType;
                if (propType.IsEnum)
                {
                    value = Enum.ToObject(propType, value);
                }
            }
            this.GetType().GetProperty(propertyName).SetValue(this, value, null);

            this.writeEnabled = true;
        }
    }

    public class RxPDOMapNumber : PDOMapNumber
    {
        public RxPDOMapNumber(Valrolor.DriveManager.Model.DriveAxis axis, int mapObjIndex)
            : base(axis)
        {
            // Count is tied to the ID of subindex 0 of the mapping object, and only when the axis
            // object dictionary contains that object. The lookup runs twice: once to test for the
            // object and once to read its ID.
            if (axis.OD.findObject(mapObjIndex, 0) != null)
            {
                String mapID = axis.OD.findObject(mapObjIndex, 0).ID;
                AddProperty("Count", mapID);
            }
        }
    }

    public class TxPDOMapNumber : PDOMapNumber
    {
        public TxPDOMapNumber(Valrolor.DriveManager.Model.DriveAxis axis, int mapObjIndex)
            : base(axis)
        {
            // Same registration as the receive class: Count is bound only when subindex 0 of the
            // transmit mapping object exists.
            if (axis.OD.findObject(mapObjIndex, 0) != null)
            {
                String mapID = axis.OD.findObject(mapObjIndex, 0).ID;
                AddProperty("Count", mapID);
            }
        }
    }
}
