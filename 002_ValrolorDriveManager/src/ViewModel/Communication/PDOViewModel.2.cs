/*
 * Supplies the list of objects a user can pick for a receive or transmit PDO mapping, together
 * with the current selection. One constructor fills a fixed list chosen by direction and by the
 * axis software configuration. The other scans the axis object dictionary and keeps each mappable
 * entry or subentry whose access type suits the direction and whose bit size fits the space given.
 * SelectedObject drives IsPDOValid, which is true only while a selection exists.
 */
using Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration;
using System;
using System.Collections.ObjectModel;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    /// <summary>
    /// Object view for PDO mapping. Contains collection of Mapping objects
    /// </summary>
    public class PDOViewModel : AbstractViewModel
    {
        /// <summary>
        /// The direction is set at construction and decides which candidate list is built and which
        /// access-type codes are excluded.
        /// </summary>
        private PDOConfiguration.PDODirection pDOdirection;


        /// <summary>
        /// Object list within the indicated mapping
        /// </summary>
        public ObservableCollection<PDOConfiguration.PDO> ObjectList
        {
            // The same collection instance lasts for the life of the view model, and only the
            // constructors fill it.
            get { return this.objectList;}
        }
        private ObservableCollection<PDOConfiguration.PDO> objectList;

        /// <summary>
        /// Selected object within mapping
        /// </summary>
        public PDOConfiguration.PDO SelectedObject 
        {
            get { return selectedObject; }
            set { 
                // IsPDOValid is derived from the selection, so its change is raised together with
                // SelectedObject's to keep bindings on it current.
                selectedObject = value;
                OnPropertyChanged("SelectedObject");
                OnPropertyChanged("IsPDOValid");
            } 
        }
        private PDOConfiguration.PDO selectedObject;

        /// <summary>
        /// Determines whether there is any object selected within mapping
        /// </summary>
        public bool IsPDOValid
        {
            get { return selectedObject != null; }
        }

        private Model.DriveAxis axis;

        /// <summary>
        /// Builds a fixed candidate list without reading the object dictionary. Transmit starts
        /// with twelve common entries and receive with eight, all at subindex 0 except the last
        /// receive entry, which uses subindex 1. Every entry is 16 or 32 bits.
        /// </summary>
        public PDOViewModel(Model.DriveAxis axis, PDODirection direction)
        {
            this.axis = axis;
            this.pDOdirection = direction;
            this.objectList = new ObservableCollection<PDOConfiguration.PDO>();

            if(pDOdirection == PDODirection.TRANSMIT)
            {

                //objects common to all axes
                this.objectList.Add(new PDOConfiguration.PDO("0x6041", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x6064", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x6063", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x606C", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x6077", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x6078", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x6079", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x3208", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x3209", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x60FA", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x603F", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x60FD", 0, 32));

                //single axis cylinder objects
                if (this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DS2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DR2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DI2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.PUMP_DS)
                {
                    // A second group of the same shape and sizes is added only when the software
                    // configuration is none of DS2020, DR2020, DI2020 or PUMP_DS. Those four get
                    // 12 transmit or 8 receive candidates; any other configuration gets 24 or 16.
                    this.objectList.Add(new PDOConfiguration.PDO("0x6841", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6864", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6863", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x686C", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6877", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6878", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6879", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x5208", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x5209", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68FA", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x683F", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68FD", 0, 32));
                }
            }
            else
            {
                //objects common to all axes
                this.objectList.Add(new PDOConfiguration.PDO("0x6040", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x607A", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x60FF", 0, 32));
                this.objectList.Add(new PDOConfiguration.PDO("0x6071", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x6072", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x60E0", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x60E1", 0, 16));
                this.objectList.Add(new PDOConfiguration.PDO("0x60FE", 1, 32));

                //single axis cylinder objects
                if (this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DS2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DR2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.DI2020 &&
                    this.axis.SWVersion.Configuration != Model.SoftwareConfiguration.PUMP_DS)
                {
                    // This receive group mirrors the common receive group, including subindex 1 on
                    // its last entry.
                    this.objectList.Add(new PDOConfiguration.PDO("0x6840", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x687A", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68FF", 0, 32));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6871", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x6872", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68E0", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68E1", 0, 16));
                    this.objectList.Add(new PDOConfiguration.PDO("0x68FE", 1, 32));
                }
            }

        }

        /// <summary>
        /// Builds the candidate list from the axis object dictionary. availableBitSize is the free
        /// space in the mapping, and each candidate must fit into it on its own. For example, with
        /// 24 bits free, a 2-byte entry of 16 bits is kept and a 4-byte entry of 32 bits is
        /// dropped.
        /// </summary>
        public PDOViewModel(Model.DriveAxis axis, PDODirection direction, int availableBitSize)
        {
            this.axis = axis;
            this.pDOdirection = direction;
            this.objectList = new ObservableCollection<PDOConfiguration.PDO>();

            foreach (IO.CANopen.ODEntry element in this.axis.OD.GetObjectList())
            {
                element.getIndex();
                // An entry with subentries contributes only its mappable subentries, each listed
                // under the parent's index. An entry without subentries is tested itself, with
                // subindex 0.
                if (element.hasSubEntries())
                {
                    foreach (IO.CANopen.ODSubEntry subElement in element.subNodes)
                    {
                        if (subElement.isPdoMappable())
                        {
                            // The key is "0x" followed by the index in uppercase hex without
                            // padding, so index 0x606C gives "0x606C" and 0x1A gives "0x1A".
                            String key = "0x" + element.getIndex().ToString("X");
                            byte subIndex = (byte)subElement.getSubindex();
                            int direc = subElement.getAccessType();

                            // Access-type codes filter by direction: transmit lists drop code 5
                            // and receive lists drop codes 0 and 1. Every other code passes for
                            // both directions.
                            if (pDOdirection != PDODirection.TRANSMIT || (direc != 5) ) // Write direction and PDO Mapping == TxPDO
                            {
                                if (!(pDOdirection == PDODirection.RECEIVE && (direc == 0 || direc == 1)) ) // Read or read/write direction and PDO Mapping == RxPDO
                                {
                                    // Sizes are in bytes, so they are multiplied by 8 both for the
                                    // comparison with the free bits and for the stored bit size.
                                    if (subElement.size() * 8 <= availableBitSize)
                                    {
                                        objectList.Add(new PDOConfiguration.PDO(key, subIndex, (byte)(subElement.size() * 8), axis));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (element.isPdoMappable())
                {
                    // The same key, access and size rules as for subentries apply to the entry
                    // itself, using subindex 0.
                    String key = "0x" + element.getIndex().ToString("X");
                    byte subIndex = (byte)0;
                    int direc = element.getAccessType();

                    if (pDOdirection != PDODirection.TRANSMIT || (direc != 5)) // Write direction and PDO Mapping == TxPDO
                    {
                        if (!(pDOdirection == PDODirection.RECEIVE && (direc == 0 || direc == 1))) // Read or read/write direction and PDO Mapping == RxPDO
                        {
                            if (element.size() * 8 <= availableBitSize)
                            {
                                objectList.Add(new PDOConfiguration.PDO(key, subIndex, (byte)(element.size() * 8), axis));
                            }
                        }
                    }
                }
            }
        }
    }
}
