/*
 * Supplies the list of candidate objects a user can pick when adding an entry to a receive or
 * transmit mapping, and holds the current pick. One constructor fills the list from a fixed set of
 * indices per direction, adding a second-axis block unless the drive's software configuration is
 * one of four listed variants. The other scans axis.OD and keeps entries that are mappable, pass
 * an access-type screen for the direction and fit a bit budget. The UI binds to ObjectList, writes
 * SelectedObject and reads IsPDOValid to know whether a pick exists.
 */
using System.Collections.ObjectModel;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration;


namespace Valrolor.DriveManager.ViewModel.Communication
{
    public class PDOViewModel : AbstractViewModel
    {
        /// <summary>
        /// Fixed at construction; it decides which fixed block is built or which access types are
        /// screened out.
        /// </summary>
        PDODirection pDOdirection;

        //selected PDO from the list of PossiblePDOObjects
        PDO selectedObject;

        //objects available for being stored into the PDO
        ObservableCollection<PDO> objectList;

        /// <summary>
        /// Read only in the constructors, for its software configuration and for axis.OD.
        /// </summary>
        DriveAxis axis;

        /// <summary>
        /// Builds the fixed candidate list, and any direction other than TRANSMIT gets the receive
        /// set. Entries use the axis-less PDO constructor, so their names come from the built-in
        /// table in PDO. Sizes are in bits, so 0x10 is 16 and 0x20 is 32. Example: the first
        /// transmit entry packs to the content value 0x60410010.
        /// </summary>
        public PDOViewModel(DriveAxis axis, PDODirection direction)
        {
            this.axis = axis;
            pDOdirection = direction;
            objectList = new ObservableCollection<PDO>();

            if (pDOdirection == PDODirection.TRANSMIT)
            {
                objectList.Add(new PDO("0x6041", 0x00, 0x10)); //status word
                objectList.Add(new PDO("0x6064", 0x00, 0x20)); //position actual value
                objectList.Add(new PDO("0x6063", 0x00, 0x20)); //position actual internal value
                objectList.Add(new PDO("0x606C", 0x00, 0x20)); //velocity actual value
                objectList.Add(new PDO("0x6077", 0x00, 0x10)); //torque actual value
                objectList.Add(new PDO("0x6078", 0x00, 0x10)); //current actual value
                objectList.Add(new PDO("0x6079", 0x00, 0x20)); // DC link circuit voltage
                objectList.Add(new PDO("0x3208", 0x00, 0x20)); //current iq actual value
                objectList.Add(new PDO("0x3209", 0x00, 0x20)); //current id actual value
                objectList.Add(new PDO("0x60FA", 0x00, 0x20)); //control effort
                objectList.Add(new PDO("0x603F", 0x00, 0x10)); //error code
                objectList.Add(new PDO("0x60FD", 0x00, 0x20)); //digital inputs

                //add axis 2 objects if the axis 1 drive is not 2020 version
                if ((axis.SWVersion.Configuration != SoftwareConfiguration.DS2020) && (axis.SWVersion.Configuration != SoftwareConfiguration.DR2020) &&
                    (axis.SWVersion.Configuration != SoftwareConfiguration.DI2020) && (axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS))
                {
                    // Reached unless the configuration is DS2020, DR2020, DI2020 or PUMP_DS. This
                    // block has the same 12 entries as the first under second-axis indices, so a
                    // dual-axis transmit list holds 24 candidates.
                    objectList.Add(new PDO("0x6841", 0x00, 0x10)); //status word
                    objectList.Add(new PDO("0x6864", 0x00, 0x20)); //position actual value
                    objectList.Add(new PDO("0x6863", 0x00, 0x20)); //position actual internal value
                    objectList.Add(new PDO("0x686C", 0x00, 0x20)); //velocity actual value
                    objectList.Add(new PDO("0x6877", 0x00, 0x10)); //torque actual value
                    objectList.Add(new PDO("0x6878", 0x00, 0x10)); //current actual value
                    objectList.Add(new PDO("0x6879", 0x00, 0x20)); // DC link circuit voltage
                    objectList.Add(new PDO("0x5208", 0x00, 0x20)); //current iq actual value
                    objectList.Add(new PDO("0x5209", 0x00, 0x20)); //current id actual value
                    objectList.Add(new PDO("0x68FA", 0x00, 0x20)); //control effort
                    objectList.Add(new PDO("0x683F", 0x00, 0x10)); //error code
                    objectList.Add(new PDO("0x68FD", 0x00, 0x20)); //digital inputs
                }
            }
            else
            {
                objectList.Add(new PDO("0x6040", 0x00, 0x10)); //control word
                objectList.Add(new PDO("0x607A", 0x00, 0x20)); //target position
                objectList.Add(new PDO("0x60FF", 0x00, 0x20)); //target velocity
                objectList.Add(new PDO("0x6071", 0x00, 0x10)); //target torque
                objectList.Add(new PDO("0x6072", 0x00, 0x10)); //max torque
                objectList.Add(new PDO("0x60E0", 0x00, 0x10)); //positive max torque
                objectList.Add(new PDO("0x60E1", 0x00, 0x10)); //negative max torque
                // Digital outputs are listed at subindex 0x01, and that is also the only subindex
                // the PDO name table calls Digital Outputs Value.
                objectList.Add(new PDO("0x60FE", 0x01, 0x20)); //dig outputs value

                //add axis 2 objects if the axis 1 drive is not 2020 version
                if ((axis.SWVersion.Configuration != SoftwareConfiguration.DS2020) && (axis.SWVersion.Configuration != SoftwareConfiguration.DR2020) &&
                     (axis.SWVersion.Configuration != SoftwareConfiguration.DI2020) && (axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS))
                {
                    // Eight entries matching the first receive block, giving 16 receive candidates
                    // on a dual-axis drive.
                    objectList.Add(new PDO("0x6840", 0x00, 0x10)); //control word
                    objectList.Add(new PDO("0x687A", 0x00, 0x20)); //target position
                    objectList.Add(new PDO("0x68FF", 0x00, 0x20)); //target velocity
                    objectList.Add(new PDO("0x6871", 0x00, 0x10)); //target torque
                    objectList.Add(new PDO("0x6872", 0x00, 0x10)); //max torque
                    objectList.Add(new PDO("0x68E0", 0x00, 0x10)); //positive max torque
                    objectList.Add(new PDO("0x68E1", 0x00, 0x10)); //negative max torque
                    objectList.Add(new PDO("0x68FE", 0x01, 0x20)); //dig outputs value
                }
            }
        }

        /// <summary>
        /// Builds the list from the drive instead of a fixed set. It keeps every entry, or every
        /// subentry when the entry has subentries, that reports itself mappable, passes the
        /// access-type screen and whose size in bits fits availableBitSize. These candidates get
        /// the axis, so their names come from the axis.OD description rather than the fixed table.
        /// </summary>
        public PDOViewModel(DriveAxis axis, PDODirection direction, int availableBitSize)
        {
            this.axis = axis;
            pDOdirection = direction;
            objectList = new ObservableCollection<PDO>();

            //add all pdo mappable objects from the OD
            foreach (Valrolor.IO.CANopen.ODEntry entry in axis.OD.GetObjectList())
            {
                entry.getIndex();
                // An entry with subentries is judged only through its subentries, and the parent
                // itself is never added.
                if (entry.hasSubEntries())
                {
                    foreach (Valrolor.IO.CANopen.ODSubEntry subEntry in entry.subNodes)
                    {
                        if (subEntry.isPdoMappable())
                        {
                            // The index is written as uppercase hex without padding, for example
                            // "0x1A00". The PDO constructor strips the two-character prefix again
                            // before parsing it.
                            string index = "0x" + entry.getIndex().ToString("X");
                            byte subindex = (byte)subEntry.getSubindex();
                            // Transmit candidates drop access type 5 and receive candidates drop
                            // types 0 and 1. Every other access type is kept for both directions.
                            int accessType = subEntry.getAccessType();

                            //screen for tx /rx/ tpdo/rpdo access
                            if (pDOdirection == PDODirection.TRANSMIT && accessType == 5)
                                continue;
                            else if (pDOdirection == PDODirection.RECEIVE && (accessType == 0 || accessType == 1))
                                continue;

                            //finally screen bitsize
                            if ((subEntry.size() << 3) <= availableBitSize)
                                objectList.Add(new PDO(index, subindex, (byte)(subEntry.size() << 3), axis));
                        }
                    }
                }
                else
                {
                    // A plain entry is screened the same way, with its subindex fixed at 0x00.
                    if (entry.isPdoMappable())
                    {
                        string index = "0x" + entry.getIndex().ToString("X");
                        byte subindex = 0x00;
                        // size() is shifted left by 3, which multiplies it by 8, to compare it
                        // with the bit budget. Example: size 4 becomes 32 and is kept only when
                        // availableBitSize is at least 32; the same 32 is stored as the
                        // candidate's bit size.
                        int accessType = entry.getAccessType();

                        //screen for tx /rx/ tpdo/rpdo access
                        if (pDOdirection == PDODirection.TRANSMIT && accessType == 5)
                            continue;
                        else if (pDOdirection == PDODirection.RECEIVE && (accessType == 0 || accessType == 1))
                            continue;

                        //finally screen bitsize
                        if ((entry.size() << 3) <= availableBitSize)
                            objectList.Add(new PDO(index, subindex, (byte)(entry.size() << 3), axis));
                    }
                }
            }
        }

        public ObservableCollection<PDO> ObjectList
        {
            get
            {
                return objectList;
            }
        }

        /// <summary>
        /// Changing the selection also raises IsPDOValid, because that property is computed from
        /// the selection and has no setter of its own to announce the change.
        /// </summary>
        public PDO SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                selectedObject = value;
                OnPropertyChanged("SelectedObject");
                OnPropertyChanged("IsPDOValid"); ////single property changed event to tell that the pdo selection changed
            }
        }

        /// <summary>
        /// True whenever a selection exists; a null selection gives false.
        /// </summary>
        public bool IsPDOValid
        {
            get
            {
                if (selectedObject == null)
                    return false;
                else
                    return true;
            }
        }
    }
}
