/*
 * Backs the settings screen for the drive's CANbus link: node address, baud rate, sync cycle time,
 * guard time and life time factor, plus the entries of the receive and transmit mappings. The
 * constructors always build mappings 0x1600, 0x1601, 0x1A00 and 0x1A01, and add 0x1602, 0x1603,
 * 0x1A02 and 0x1A03 only when the object dictionary holds them. They then tie the scalar
 * properties to drive objects with AddProperty. Setters forward each value through
 * UpdateObjectDictionary. The edit, add, delete and move commands change SelectedMapping at the
 * position of SelectedPDO and finish with WriteContent, and the reload command rereads the base
 * view and then every mapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Valrolor.DriveManager.View.Communication;
using Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    /// <summary>
    /// Works on one axis, or on a master axis plus a second axis, and exposes the CANbus settings
    /// and the mapping-edit commands for binding.
    /// </summary>
    class CANbusViewModel : AbstractViewModel
    {
        #region Attributi
        /// <summary>
        /// Receive mappings first, then transmit mappings, in the order the constructors add them.
        /// </summary>
        ObservableCollection<PDOMapping> pdoMappings;

        /// <summary>
        /// Second axis from the two-axis constructor, null otherwise; when set, the edit and add
        /// dialogs use it for the odd-numbered mappings.
        /// </summary>
        DriveAxis slaveAxis;
        private PDOMapping selectedMapping;
        private PDO selectedPDO;
        private CANBaudRate baudrate;
        private byte nodeID;
        private DelegateCommand reloadCommand;
        private byte lifeTimeFactor;
        private ushort guardTime;
        private ushort cycleTime;
        private uint startAddress;
        private uint stopAddress;
        private DelegateCommand aggiornaCommand;
        private DelegateCommand editPDOCommand;
        private DelegateCommand deletePDOCommand;
        private DelegateCommand addPDOCommand;
        private DelegateCommand moveUpPDOCommand;
        private DelegateCommand moveDownPDOCommand;
        #endregion
        #region Proprietà
        public ObservableCollection<PDOMapping> PDOMappings
        {
            get { return pdoMappings; }
            set
            {
                pdoMappings = value;
                OnPropertyChanged("PDOMappings");
            }
        }
        public PDOMapping SelectedMapping
        {
            get { return selectedMapping; }
            set
            {
                selectedMapping = value;
                OnPropertyChanged("SelectedMapping");
            }
        }
        public PDO SelectedPDO
        {
            get { return selectedPDO; }
            set
            {
                selectedPDO = value;
                OnPropertyChanged("SelectedPDO");
            }
        }
        #endregion
        #region Costruttori
        public CANbusViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = UIStrings.viewNameCommunication;
            
            pdoMappings = new ObservableCollection<PDOMapping>();
            pdoMappings.Add(new RxPDOMapping(axis, 0x1600));
            pdoMappings.Add(new RxPDOMapping(axis, 0x1601));

            // Entry 0x1602, sub-index 0, decides whether the second pair of receive mappings is
            // added; 0x1A02 below does the same for transmit, so the list can hold four, six or
            // eight mappings.
            if ((axis.OD.GetODEntry(0x1602, 0x00) != null))
            {                
                pdoMappings.Add(new RxPDOMapping(axis, 0x1602));
                pdoMappings.Add(new RxPDOMapping(axis, 0x1603));
            }

            pdoMappings.Add(new TxPDOMapping(axis, 0x1A00));
            pdoMappings.Add(new TxPDOMapping(axis, 0x1A01));

            if (axis.OD.GetODEntry(0x1A02, 0x00) != null)
            {
                pdoMappings.Add(new TxPDOMapping(axis, 0x1A02));
                pdoMappings.Add(new TxPDOMapping(axis, 0x1A03));
            }

            // Node ID and baud rate fall back to modide and canbdr when the combican objects are
            // missing.
            if (axis.OD.findObject("combicanAddress") != null)
                AddProperty("NodeID", "combicanAddress");
            else
                AddProperty("NodeID", "modide");            
            if (axis.OD.findObject("combicanBaud") != null)
                AddProperty("Baudrate", "combicanBaud");
            else
                AddProperty("Baudrate", "canbdr");            
            AddProperty("CycleTime", "snctim");
            AddProperty("GuardTime", "grdtim");
            AddProperty("LifeTimeFactor", "liftimfct");
        }
    
        /// <summary>
        /// Two-axis variant in which the odd mappings 0x1601, 0x1603, 0x1A01 and 0x1A03 also
        /// receive axis2.
        /// </summary>
        public CANbusViewModel(DriveAxis axis1, DriveAxis axis2)
            : base(axis1)
        {
            slaveAxis = axis2;

            ViewModelName = UIStrings.viewNameCommunication;
            
            pdoMappings = new ObservableCollection<PDOMapping>();
            pdoMappings.Add(new RxPDOMapping(axis1, 0x1600));
            pdoMappings.Add(new RxPDOMapping(axis1, 0x1601, axis2));

            if ((axis1.OD.GetODEntry(0x1602, 0x00) != null))
            {
                pdoMappings.Add(new RxPDOMapping(axis1, 0x1602));
                pdoMappings.Add(new RxPDOMapping(axis1, 0x1603, axis2));
            }

            pdoMappings.Add(new TxPDOMapping(axis1, 0x1A00));
            pdoMappings.Add(new TxPDOMapping(axis1, 0x1A01, axis2));

            if (axis1.OD.GetODEntry(0x1A02, 0x00) != null)
            {
                pdoMappings.Add(new TxPDOMapping(axis1, 0x1A02));
                pdoMappings.Add(new TxPDOMapping(axis1, 0x1A03, axis2));
            }

            if (axis1.OD.findObject("combicanAddress") != null)
                AddProperty("NodeID", "combicanAddress");
            else
                AddProperty("NodeID", "modide");
            if (axis1.OD.findObject("combicanBaud") != null)
                AddProperty("Baudrate", "combicanBaud");
            else
                AddProperty("Baudrate", "canbdr");
            AddProperty("CycleTime", "snctim");
            AddProperty("GuardTime", "grdtim");
            AddProperty("LifeTimeFactor", "liftimfct");
        }
        #endregion

        #region ReloadCommand
        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    reloadCommand = new DelegateCommand(this.ReloadExecuted);
                }
                return reloadCommand;
            }
        }

        /// <summary>
        /// Reloads the base view first, then rereads each mapping in list order.
        /// </summary>
        protected override void ReloadExecuted()
        {
            base.ReloadViewSync();
            foreach (PDOMapping mapping in pdoMappings)
            {
                mapping.ReloadContent();
            }
        }
        #endregion
        #region Metodi
        /// <summary>
        /// Refreshes the base properties, then each mapping in list order.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            foreach (PDOMapping mapping in pdoMappings)
            {
                mapping.RefreshContent();
            }
        }
        #endregion

        public CANBaudRate Baudrate
        {
            get { return baudrate; }
            set
            {
                baudrate = value;

                UpdateObjectDictionary("Baudrate", value);

                OnPropertyChanged("Baudrate");

            }
        }

        public byte NodeID
        {
            get { return nodeID; }
            set
            {

                nodeID = value;

                UpdateObjectDictionary("NodeID", value);

                OnPropertyChanged("NodeID");

            }
        }
    

        /// <summary>
        /// The timing setters store the value, forward it through UpdateObjectDictionary and then
        /// notify; CycleTime, GuardTime and LifeTimeFactor are registered in the constructors.
        /// </summary>
        public byte LifeTimeFactor
        {
            get { return lifeTimeFactor; }
            set 
            {
                lifeTimeFactor = value;
                UpdateObjectDictionary("LifeTimeFactor", value);
                OnPropertyChanged("LifeTimeFactor"); 
            }
        }
        public ushort GuardTime
        {
            get { return guardTime; }
            set 
            {
                guardTime = value;
                UpdateObjectDictionary("GuardTime", value);
                OnPropertyChanged("GuardTime"); 
            }
        }
        public ushort CycleTime
        {
            get { return cycleTime; }
            set 
            {
                cycleTime = value;
                UpdateObjectDictionary("CycleTime", value);
                OnPropertyChanged("CycleTime"); 
            }
        }
        /// <summary>
        /// StartAddress and StopAddress follow the same store, forward and notify pattern under
        /// their own names.
        /// </summary>
        public uint StartAddress
        {
            get { return startAddress; }
            set 
            {
                startAddress = value;
                UpdateObjectDictionary("StartAddress", value);
                OnPropertyChanged("StartAddress"); 
            }
        }
        public uint StopAddress
        {
            get { return stopAddress; }
            set 
            {
                stopAddress = value;
                UpdateObjectDictionary("StopAddress", value);
                OnPropertyChanged("StopAddress"); 
            }
        }

        #region AggiornaCommand
        public ICommand AggiornaCommand
        {
            get
            {
                if (aggiornaCommand == null)
                {
                    aggiornaCommand = new DelegateCommand(this.AggiornaExecuted);
                }
                return aggiornaCommand;
            }
        }

        private void AggiornaExecuted()
        {
        }
        #endregion

        #region EditPDOCommand
        public ICommand EditPDOCommand
        {
            get
            {
                if (editPDOCommand == null)
                {
                    editPDOCommand = new DelegateCommand(EditPDOCommandExecuted, EditPDOCommandCanExecute);
                }
                return editPDOCommand;
            }
        }

        /// <summary>
        /// Enabled whenever an entry is selected.
        /// </summary>
        private bool EditPDOCommandCanExecute()
        {
            return SelectedPDO != null;
        }

        private void EditPDOCommandExecuted()
        {
            DriveAxis mappingAxis;
            // Index strings containing "01" or "03" (0x1601, 0x1603, 0x1A01, 0x1A03) use the
            // second axis when present; none of the even indexes contains either substring.
            if ((SelectedMapping.Index.Contains("01") || SelectedMapping.Index.Contains("03")) && slaveAxis!=null)
                mappingAxis = slaveAxis;
            else
                mappingAxis = Axis;
            // The budget adds back the edited entry's own bits: 6 bytes used with a 16-bit entry
            // gives 64 - 48 + 16 = 32 bits, so the entry can be replaced by one up to that size.
            PDOViewModel pdoViewModel = new PDOViewModel(mappingAxis, SelectedMapping.Direction, 
                64 - SelectedMapping.ByteSize * 8 + selectedPDO.BitSize);
            // Preselects the first list object whose PDOContent is == to the current entry's, so
            // the dialog opens on the present signal.
            foreach (PDO pdo in pdoViewModel.ObjectList)
            {
                if (pdo.PDOContent == selectedPDO.PDOContent)
                {
                    pdoViewModel.SelectedObject = pdo;
                    break;
                }
            }
            if (dialogService.ShowDialog<PDOView>(this, pdoViewModel) == true)
            {
                // On confirmation the entry keeps its place and only its content changes; the
                // mapping is then rewritten on the drive.
                selectedPDO.PDOContent = pdoViewModel.SelectedObject.PDOContent;
                SelectedMapping.WriteContent();
            }
        }
        #endregion
        #region DeletePDOCommand
        public ICommand DeletePDOCommand
        {
            get
            {
                if (deletePDOCommand == null)
                {
                    deletePDOCommand = new DelegateCommand(DeletePDOCommandExecuted, DeletePDOCommandCanExecute);
                }
                return deletePDOCommand;
            }
        }

        private bool DeletePDOCommandCanExecute()
        {
            return SelectedPDO != null;
        }

        private void DeletePDOCommandExecuted()
        {
            // Removes the entry and rewrites the mapping so the drive matches the list.
            SelectedMapping.Remove(SelectedPDO);
            SelectedMapping.WriteContent();
        }
        #endregion
        #region AddPDOCommand
        public ICommand AddPDOCommand
        {
            get
            {
                if (addPDOCommand == null)
                {
                    addPDOCommand = new DelegateCommand(AddPDOCommandExecuted, AddPDOCommandCanExecute);
                }
                return addPDOCommand;
            }
        }

        /// <summary>
        /// Enabled whenever a mapping is selected: no byte limit is checked here, and only the
        /// budget passed to the dialog bounds the new signal.
        /// </summary>
        private bool AddPDOCommandCanExecute()
        {
            return SelectedMapping != null;
        }

        private void AddPDOCommandExecuted()
        {
            DriveAxis mappingAxis;
            if ((SelectedMapping.Index.Contains("01") || SelectedMapping.Index.Contains("03")) && slaveAxis != null)
                mappingAxis = slaveAxis;
            else
                mappingAxis = Axis;
            // Free bits: a mapping using 8 bytes yields 0, and one using 3 bytes yields 40.
            PDOViewModel pdoViewModel = new PDOViewModel(mappingAxis, SelectedMapping.Direction, 64 - SelectedMapping.ByteSize * 8);
            if (dialogService.ShowDialog<PDOView>(this, pdoViewModel) == true)
            {
                PDO pdo = null;
                byte i = 0;
                // Position of the selected entry, or Count when nothing is selected or the
                // selection is not in this mapping, in which case the new entry is appended.
                for(; SelectedMapping.Count>i && selectedPDO != selectedMapping[i] ; i++);
                if (selectedMapping.Direction == PDODirection.RECEIVE)
                {
                    short rx = 0x1600;
                    // E.g. "0x1A01" is parsed as hex 1A01 = 6657, which replaces the preset value.
                    rx = Int16.Parse(selectedMapping.Index.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    // Built on Axis at position i, then given the dialog's content and inserted in
                    // front of the selected entry.
                    pdo = new RxPDO(Axis, rx, i);
                }
                else
                {
                    short tx = 0x1A00;
                    tx = Int16.Parse(selectedMapping.Index.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    pdo = new TxPDO(Axis, tx, i);
                }
                pdo.PDOContent = pdoViewModel.SelectedObject.PDOContent;
                SelectedMapping.Insert(i, pdo);
                SelectedMapping.WriteContent();
            }
        }
        #endregion
        #region MoveUpPDOCommand
        public ICommand MoveUpPDOCommand
        {
            get
            {
                if (moveUpPDOCommand == null)
                {
                    moveUpPDOCommand = new DelegateCommand(MoveUpPDOCommandExecuted, MoveUpPDOCommandCanExecute);
                }
                return moveUpPDOCommand;
            }
        }

        /// <summary>
        /// Relies on the selected entry belonging to selectedMapping; enabled only when that entry
        /// is not first.
        /// </summary>
        private bool MoveUpPDOCommandCanExecute()
        {
            if (selectedPDO == null || selectedMapping == null) 
                return false;
            byte i = 0;
            while(i < selectedMapping.Count && selectedPDO != selectedMapping[i]) i++;
            return i > 0 && i < selectedMapping.Count;
        }

        private void MoveUpPDOCommandExecuted()
        {
            byte i = 0;
            while (selectedPDO != selectedMapping[i]) i++;
            // Shifts the entry up one place, then rewrites the mapping so the drive gets the new
            // order.
            SelectedMapping.Move(i, (byte)(i - 1));
            SelectedMapping.WriteContent();
        }
        #endregion
        #region MoveDownPDOCommand
        public ICommand MoveDownPDOCommand
        {
            get
            {
                if (moveDownPDOCommand == null)
                {
                    moveDownPDOCommand = new DelegateCommand(MoveDownPDOCommandExecuted, MoveDownPDOCommandCanExecute);
                }
                return moveDownPDOCommand;
            }
        }

        private bool MoveDownPDOCommandCanExecute()
        {
            if (selectedPDO == null || selectedMapping == null) 
                return false;
            byte i = 0;
            while(i < selectedMapping.Count && selectedPDO != selectedMapping[i]) i++;
            // Enabled only when the entry is not last, so i + 1 stays inside the list.
            return i < selectedMapping.Count - 1;
        }

        private void MoveDownPDOCommandExecuted()
        {
            byte i = 0;
            while (selectedPDO != selectedMapping[i]) i++;
            // Shifts the entry down one place, then rewrites the mapping.
            SelectedMapping.Move(i, (byte)(i + 1));
            SelectedMapping.WriteContent();
        }
        #endregion
    }
}
