/*
 * Represents one receive or transmit mapping object as an observable list of its mapped entries,
 * while a companion map-number object bound to subindex 0 holds the entry count. Constructors name
 * the mapping from its index and create one entry per slot. RefreshContent and ReloadContent clear
 * the list, rebuild it from the drive and sum entry sizes into ByteSize. WriteContent pushes the
 * list's length and then each entry, and ends with a reload so the list shows what the drive now
 * reports. A second axis, when given, is stored and passed into every entry created later, so all
 * rebuilds use the same form.
 */
using Valrolor.DriveManager.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    /// <summary>
    /// The class is itself the collection of entries, so the UI binds directly to it. ByteSize and
    /// MappingNumber report changes through the PropertyChanged event declared here.
    /// </summary>
    public abstract class PDOMapping : ObservableCollection<PDO>, INotifyPropertyChanged
    {
        /// <summary>
        /// Primary axis; the map number, the entry slots and the ECAT naming check all use it.
        /// </summary>
        protected DriveAxis axis;
        /// <summary>
        /// Null unless the three-argument constructor ran. Every rebuild and write checks it to
        /// choose which entry constructor to call.
        /// </summary>
        protected DriveAxis slaveAxis;
        /// <summary>
        /// Index of the mapping object, such as 0x1600 or 0x1A00, kept so that rebuilds and writes
        /// create entries for the same object.
        /// </summary>
        protected int pdoMapObjectIndex;

        //store byte size
        byte byteSize;

        //number of mappings for the index
        byte mappingNumber;

        /// <summary>
        /// Rebuilds the list through the RefreshContent of the map number and of each entry.
        /// </summary>
        public abstract void RefreshContent();

        /// <summary>
        /// Rebuilds the list through UpdateSync, which reads the latest values and assigns them
        /// through the property setters.
        /// </summary>
        public abstract void ReloadContent();

        /// <summary>
        /// Writes the count and entries from the list, then reloads.
        /// </summary>
        public abstract void WriteContent();

        public PDODirection Direction { get; set; }

        /// <summary>
        /// ID is the display name and Index the hex text. Both stay null when the constructors do
        /// not recognise the index.
        /// </summary>
        public string ID { get; set; }
        public string Index { get; set; }

        public byte ByteSize
        {
            get
            {
                return byteSize;
            }

            set
            {
                byteSize = value;
                OnPropertyChanged("ByteSize");
            }
        }

        public byte MappingNumber
        {
            get
            {
                return mappingNumber;
            }

            set
            {
                mappingNumber = value;
                OnPropertyChanged("MappingNumber");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


    public class RxPDOMapping : PDOMapping
    {
        /// <summary>
        /// Bound to subindex 0 of the mapping object; its Count decides how many entry slots are
        /// created.
        /// </summary>
        RxPDOMapNumber mapNumber;

        public RxPDOMapNumber MapNumber
        {
            get { return mapNumber; }
        }

        /// <summary>
        /// Naming depends on the protocol for the upper two indices. With ECAT, 0x1602 and 0x1603
        /// are labelled 1st and 2nd, the same as 0x1600 and 0x1601; otherwise they are 3rd and 4th.
        /// Entries for slots 0 to Count-1 are only created here. Their content is loaded later by
        /// RefreshContent or ReloadContent.
        /// </summary>
        public RxPDOMapping(DriveAxis axis, int mapObjIndex)
        {
            this.axis = axis;
            pdoMapObjectIndex = mapObjIndex;

            Direction = PDODirection.RECEIVE;

            //name the mapping object
            if (mapObjIndex == 0x1600)
            {
                ID = "1st Receive PDO Mapping";
                Index = "0x1600";
            }
            else if (mapObjIndex == 0x1601)
            {
                ID = "2nd Receive PDO Mapping";
                Index = "0x1601";
            }
            else if (mapObjIndex == 0x1602)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "1st Receive PDO Mapping";
                    Index = "0x1602";
                }
                else
                {
                    ID = "3rd Receive PDO Mapping";
                    Index = "0x1602";
                }
            }

            else if (mapObjIndex == 0x1603)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "2nd Receive PDO Mapping";
                    Index = "0x1603";
                }
                else
                {
                    ID = "4th Receive PDO Mapping";
                    Index = "0x1603";
                }
            }
            //fetch mapping number
            mapNumber = new RxPDOMapNumber(axis, mapObjIndex);

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO temp = new RxPDO(axis, mapObjIndex, i);
                this.Add(temp);
            }
        }

        /// <summary>
        /// Works like the single-axis form but keeps axis2 as slaveAxis and passes it to each
        /// entry. The map number and the ECAT check still come from axis1.
        /// </summary>
        public RxPDOMapping(DriveAxis axis1, int mapObjIndex, DriveAxis axis2)
        {
            axis = axis1;
            slaveAxis = axis2;
            pdoMapObjectIndex = mapObjIndex;

            Direction = PDODirection.RECEIVE;

            //name the mapping object
            if (mapObjIndex == 0x1600)
            {
                ID = "1st Receive PDO Mapping";
                Index = "0x1600";
            }
            else if (mapObjIndex == 0x1601)
            {
                ID = "2nd Receive PDO Mapping";
                Index = "0x1601";
            }
            else if (mapObjIndex == 0x1602)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "1st Receive PDO Mapping";
                    Index = "0x1602";
                }
                else
                {
                    ID = "3rd Receive PDO Mapping";
                    Index = "0x1602";
                }
            }

            else if (mapObjIndex == 0x1603)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "2nd Receive PDO Mapping";
                    Index = "0x1603";
                }
                else
                {
                    ID = "4th Receive PDO Mapping";
                    Index = "0x1603";
                }
            }
            //fetch mapping number
            mapNumber = new RxPDOMapNumber(axis, mapObjIndex);

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO temp = new RxPDO(axis, mapObjIndex, i, axis2);
                this.Add(temp);
            }
        }

        /// <summary>
        /// Order matters. ByteSize is reset first so the sum starts at zero. The count is refreshed
        /// before the loop so the number of slots is current. The list is cleared so that no old
        /// entries remain. Example: slots holding a 16-bit and a 32-bit entry give a ByteSize of 2
        /// + 4 = 6.
        /// </summary>
        public override void RefreshContent()
        {
            //clear the byte size
            ByteSize = 0x00;

            //get the number of mapped objects
            mapNumber.RefreshContent();

            //empty the existing pdo mappings
            this.Clear();

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i);
                }
                this.Add(temp);

                //populate the objects
                temp.RefreshContent();
                // The entry is added and then refreshed, and its BitSize is read only afterwards,
                // so the sum uses the value just loaded.
                ByteSize += (byte)(temp.BitSize / 8);
            }
        }

        /// <summary>
        /// Works like RefreshContent but reads through UpdateSync. Count comes from
        /// PDOMapNumber.UpdateSync, and each entry is synced on PDOContent. That assignment unpacks
        /// the index, subindex and bit size before BitSize is added to the sum.
        /// </summary>
        public override void ReloadContent()
        {
            //clear the byte size
            ByteSize = 0x00;

            //get the number of mapped objects
            mapNumber.UpdateSync("Count");

            //empty the existing pdo mappings
            this.Clear();

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                RxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i);
                }
                this.Add(temp);

                //populate the objects
                temp.UpdateSync("PDOContent");
                ByteSize += (byte)(temp.BitSize / 8);
            }
        }

        /// <summary>
        /// Sends the count first, taken as the list's current length. Then, for each slot, it
        /// creates a fresh entry for that slot and assigns the UI entry's packed content; the
        /// PDOContent setter passes that value to UpdateObjectDictionary. The UI entries themselves
        /// are not written, and the closing ReloadContent replaces them with what the drive
        /// reports.
        /// </summary>
        public override void WriteContent()
        {
            // The Count setter hands the value to UpdateObjectDictionary immediately, before any
            // entry is written.
            mapNumber.Count = (byte)Count;

            for (byte i = 0; i < mapNumber.Count; i++)
            {
                //get the current ui pdo content
                PDO curtemp = this[i];

                //generate the temporary pdo for the mapping number
                RxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new RxPDO(axis, pdoMapObjectIndex, i);
                }
                temp.PDOContent = curtemp.PDOContent;
            }

            //re-load content
            ReloadContent();
        }
    }

    public class TxPDOMapping : PDOMapping
    {
        TxPDOMapNumber mapNumber;

        public TxPDOMapNumber MapNumber
        {
            get
            {
                return mapNumber;
            }
        }

        /// <summary>
        /// Transmit counterpart of RxPDOMapping, with the same naming rules applied to 0x1A00
        /// through 0x1A03. It also zeroes ByteSize at construction.
        /// </summary>
        public TxPDOMapping(DriveAxis axis, int mapObjIndex)
        {
            this.axis = axis;
            this.pdoMapObjectIndex = mapObjIndex;

            Direction = Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration.PDODirection.TRANSMIT;
            ByteSize = 0x00;

            //name the mapping object
            if (mapObjIndex == 0x1A00)
            {
                ID = "1st Transmit PDO Mapping";
                Index = "0x1A00";
            }
            else if (mapObjIndex == 0x1A01)
            {
                ID = "2nd Transmit PDO Mapping";
                Index = "0x1A01";
            }
            else if (mapObjIndex == 0x1A02)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "1st Transmit PDO Mapping";
                    Index = "0x1A02";
                }
                else
                {
                    ID = "3rd Transmit PDO Mapping";
                    Index = "0x1A02";
                }
            }

            else if (mapObjIndex == 0x1A03)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "2nd Transmit PDO Mapping";
                    Index = "0x1A03";
                }
                else
                {
                    ID = "4th Transmit PDO Mapping";
                    Index = "0x1A03";
                }
            }
            //fetch mapping number
            mapNumber = new TxPDOMapNumber(axis, mapObjIndex);

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO temp = new TxPDO(axis, mapObjIndex, i);
                this.Add(temp);
            }
        }

        /// <summary>
        /// Stores axis2 for all later rebuilds and writes; naming and the map number use axis1.
        /// </summary>
        public TxPDOMapping(DriveAxis axis1, int mapObjIndex, DriveAxis axis2)
        {
            this.axis = axis1;
            this.slaveAxis = axis2;
            this.pdoMapObjectIndex = mapObjIndex;

            Direction = Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration.PDODirection.TRANSMIT;
            ByteSize = 0x00;

            //name the mapping object
            if (mapObjIndex == 0x1A00)
            {
                ID = "1st Transmit PDO Mapping";
                Index = "0x1A00";
            }
            else if (mapObjIndex == 0x1A01)
            {
                ID = "2nd Transmit PDO Mapping";
                Index = "0x1A01";
            }
            else if (mapObjIndex == 0x1A02)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "1st Transmit PDO Mapping";
                    Index = "0x1A02";
                }
                else
                {
                    ID = "3rd Transmit PDO Mapping";
                    Index = "0x1A02";
                }
            }

            else if (mapObjIndex == 0x1A03)
            {
                if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                {
                    ID = "2nd Transmit PDO Mapping";
                    Index = "0x1A03";
                }
                else
                {
                    ID = "4th Transmit PDO Mapping";
                    Index = "0x1A03";
                }
            }
            //fetch mapping number
            mapNumber = new TxPDOMapNumber(axis, mapObjIndex);

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO temp = new TxPDO(axis, mapObjIndex, i, axis2);
                this.Add(temp);
            }
        }

        /// <summary>
        /// Follows the same steps as the receive refresh. The slaveAxis check picks the entry
        /// constructor, so rebuilt entries match the form used at construction.
        /// </summary>
        public override void RefreshContent()
        {
            //clear the byte size
            ByteSize = 0x00;

            //get the number of mapped objects
            mapNumber.RefreshContent();

            //empty the existing pdo mappings
            this.Clear();

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i);
                }

                this.Add(temp);

                //populate the objects
                temp.RefreshContent();
                ByteSize += (byte)(temp.BitSize / 8);
            }
        }

        /// <summary>
        /// Reloads through UpdateSync on Count and on each entry's PDOContent, mirroring
        /// RxPDOMapping.ReloadContent.
        /// </summary>
        public override void ReloadContent()
        {
            //clear the byte size
            ByteSize = 0x00;

            //get the number of mapped objects
            mapNumber.UpdateSync("Count");

            //empty the existing pdo mappings
            this.Clear();

            //generate the PDOs from number obtained
            for (byte i = 0; i < mapNumber.Count; i++)
            {
                TxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i);
                }

                this.Add(temp);

                //populate the objects
                temp.UpdateSync("PDOContent");
                ByteSize += (byte)(temp.BitSize / 8);
            }
        }

        /// <summary>
        /// Uses the same write order as the receive side: count first, then each slot, then a
        /// reload from the drive.
        /// </summary>
        public override void WriteContent()
        {
            mapNumber.Count = (byte)Count;

            for (byte i = 0; i < mapNumber.Count; i++)
            {
                //get the current ui pdo content
                PDO curtemp = this[i];

                //generate the temporary pdo for the mapping number
                TxPDO temp;
                if (slaveAxis != null)
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i, slaveAxis);
                }
                else
                {
                    temp = new TxPDO(axis, pdoMapObjectIndex, i);
                }

                temp.PDOContent = curtemp.PDOContent;
            }

            //re-load content
            ReloadContent();
        }
    }

    /// <summary>
    /// Holds the number of mapped entries of one mapping object; the subclasses bind Count to
    /// subindex 0 of that object.
    /// </summary>
    public class PDOMapNumber : AbstractViewModel
    {
        byte count;

        public byte Count
        {
            get
            {
                return count;
            }

            // Every assignment, including the one made by UpdateSync, passes the value to
            // UpdateObjectDictionary before raising Count.
            set
            {
                count = value;
                UpdateObjectDictionary("Count", value);
                OnPropertyChanged("Count");
            }
        }

        public PDOMapNumber(DriveAxis axis)
            : base(axis)
        {
        }

        //we need to override the function because the value put at subindex 0 describes how many objects are mapped
        public override void UpdateSync(String propertyName)
        {
            // Looks up the object ID bound to the property and reads its latest value with
            // DriveAxis.ReadUpdated. It converts the value to the enum type when the property is
            // an enum, then assigns it by reflection so the property's own setter runs. That
            // setter runs while writeEnabled is false.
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

            this.GetType().GetProperty(propertyName).SetValue(this, update, null);

            writeEnabled = true;
        }
    }

    public class RxPDOMapNumber : PDOMapNumber
    {
        /// <summary>
        /// Count is bound only when axis.OD has subindex 0 of the mapping object; otherwise no
        /// property is added.
        /// </summary>
        public RxPDOMapNumber(DriveAxis axis, int mapObjIndex)
            : base(axis)
        {
            if (axis.OD.findObject(mapObjIndex, 0) != null)
            {
                string objID = axis.OD.findObject(mapObjIndex, 0).ID;
                AddProperty("Count", objID);
            }
        }
    }

    public class TxPDOMapNumber : PDOMapNumber
    {
        public TxPDOMapNumber(DriveAxis axis, int mapObjIndex)
            : base(axis)
        {
            // Same binding rule as RxPDOMapNumber, applied to a transmit mapping index.
            if (axis.OD.findObject(mapObjIndex, 0) != null)
            {
                string objID = axis.OD.findObject(mapObjIndex, 0).ID;
                AddProperty("Count", objID);
            }
        }
    }
}
