/*
 * Backs the settings screen for the drive's local CAN link. It covers the node address, the baud
 * rate, four process-data event timers and the entries of two receive mappings (0x1602, 0x1603)
 * and two transmit mappings (0x1A02, 0x1A03). The constructors tie the scalar properties to drive
 * objects through AddProperty, and each setter passes its new value on through
 * UpdateObjectDictionary. The add, delete and move commands work on EcatCanSelectedMapping at the
 * position of SelectedPDO, and each one ends with WriteContent so the edited mapping is sent to
 * the drive. On dual-axis drives the mappings ending in 03 are built with the second axis, and the
 * add dialog uses that axis for them too.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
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
    /// Works on one axis, or on a master axis plus a second axis, and exposes the local CAN
    /// settings and the mapping-edit commands for binding.
    /// </summary>
    public class LocalCanViewModel : AbstractViewModel
    {
        #region Attributi
        /// <summary>
        /// Fixed list of four mappings built in the constructors, in the order Rx 0x1602, Rx
        /// 0x1603, Tx 0x1A02, Tx 0x1A03; the refresh and reload methods walk it in that order.
        /// </summary>
        ObservableCollection<PDOMapping> ecatCanPDOMappings;

        /// <summary>
        /// Second axis, set only by the two-axis constructor and null otherwise; while it is null
        /// the add dialog always uses Axis.
        /// </summary>
        DriveAxis slaveAxis;
        private PDOMapping ecatCanSelectedMapping;
        /// <summary>
        /// Entry currently selected inside EcatCanSelectedMapping; the add and move commands find
        /// its position by comparing references against that mapping's entries.
        /// </summary>
        private PDO selectedPDO;
        private CANBaudRate baudrate;
        private byte nodeID;
        private DelegateCommand deletePDOCommand;
        private DelegateCommand addPDOCommand;
        private DelegateCommand moveUpPDOCommand;
        private DelegateCommand moveDownPDOCommand;
        private ushort ecatCanTpdo0EvTim;
        private ushort ecatCanTpdo1EvTim;
        private ushort ecatCanRpdo0EvTim;
        private ushort ecatCanRpdo1EvTim;
        /// <summary>
        /// COB-ID texts shown for the four messages; they are derived from nodeID in the NodeID
        /// setter and are not written to the drive.
        /// </summary>
        private string ecatCanRpdo0CobId;
        private string ecatCanRpdo1CobId;
        private string ecatCanTpdo0CobId;
        private string ecatCanTpdo1CobId;
        #endregion

        #region Proprietà
        public ObservableCollection<PDOMapping> EcatCanPDOMappings
        {
            get { return ecatCanPDOMappings; }
            set
            {
                ecatCanPDOMappings = value;
                OnPropertyChanged("EcatCanPDOMappings");
            }
        }
        public PDOMapping EcatCanSelectedMapping
        {
            get { return ecatCanSelectedMapping; }
            set
            {
                ecatCanSelectedMapping = value;
                OnPropertyChanged("EcatCanSelectedMapping");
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

        #region Costruttore
        public LocalCanViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameCommunication;
            
            ecatCanPDOMappings = new ObservableCollection<PDOMapping>();
            ecatCanPDOMappings.Add(new RxPDOMapping(axis, 0x1602));
            ecatCanPDOMappings.Add(new RxPDOMapping(axis, 0x1603));
            ecatCanPDOMappings.Add(new TxPDOMapping(axis, 0x1A02));
            ecatCanPDOMappings.Add(new TxPDOMapping(axis, 0x1A03));

            // Node ID and baud rate are tied to drive objects only when the object dictionary
            // contains them, so on a drive without these objects the two properties are never
            // registered.
            if (axis.OD.findObject("locmodide") != null)
                AddProperty("NodeID", "locmodide");
            if (axis.OD.findObject("locbdr") != null)
                AddProperty("Baudrate", "locbdr");
            // If any AddProperty call here throws, the exception is swallowed and the timers after
            // it in the block stay unregistered, while construction still completes.
            try
            {
                AddProperty("EcatCanTpdo0EvTim", "locpdttim[0]");
                AddProperty("EcatCanTpdo1EvTim", "locpdttim[1]");
                AddProperty("EcatCanRpdo0EvTim", "locpdrtim[0]");
                AddProperty("EcatCanRpdo1EvTim", "locpdrtim[1]");
            }
            catch {}
        }

        /// <summary>
        /// Two-axis variant with the same mappings and properties, except that the 0x1603 and
        /// 0x1A03 mappings also receive axis2 and slaveAxis is kept for the add dialog.
        /// </summary>
        public LocalCanViewModel(DriveAxis axis1, DriveAxis axis2) : base(axis1)
        {
            ViewModelName = UIStrings.viewNameCommunication;

            slaveAxis = axis2;

            ecatCanPDOMappings = new ObservableCollection<PDOMapping>();
            ecatCanPDOMappings.Add(new RxPDOMapping(axis1, 0x1602));
            ecatCanPDOMappings.Add(new RxPDOMapping(axis1, 0x1603, axis2));
            ecatCanPDOMappings.Add(new TxPDOMapping(axis1, 0x1A02));
            ecatCanPDOMappings.Add(new TxPDOMapping(axis1, 0x1A03, axis2));

            if (axis1.OD.findObject("locmodide") != null)
                AddProperty("NodeID", "locmodide");
            if (axis1.OD.findObject("locbdr") != null)
                AddProperty("Baudrate", "locbdr");
            try
            {
                AddProperty("EcatCanTpdo0EvTim", "locpdttim[0]");
                AddProperty("EcatCanTpdo1EvTim", "locpdttim[1]");
                AddProperty("EcatCanRpdo0EvTim", "locpdrtim[0]");
                AddProperty("EcatCanRpdo1EvTim", "locpdrtim[1]");
            }
            catch { }
        }

        #endregion

        #region Metodi
        /// <summary>
        /// Refreshes the base properties first, then each mapping in list order.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            foreach (PDOMapping mapping in ecatCanPDOMappings)
            {
                mapping.RefreshContent();
            }
        }
        /// <summary>
        /// Reloads every mapping's content; unlike RefreshContent it leaves the base properties
        /// untouched.
        /// </summary>
        public void ReloadPdoAssignContent()
        {
            foreach (PDOMapping mapping in ecatCanPDOMappings)
            {
                mapping.ReloadContent();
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

                // The four COB-IDs follow the node ID by fixed offsets and are written as three
                // hex digits. For node 5 this gives 0x405, 0x505, 0x385 and 0x485, and the largest
                // byte, 255, gives 0x5FF, so three digits always suffice. They are set before the
                // value is written and before NodeID is announced.
                EcatCanRpdo0CobId = "0x" + (nodeID + 0x400).ToString("X3");//Rxpdo1
                EcatCanRpdo1CobId = "0x" + (nodeID + 0x500).ToString("X3");//Rxpdo2
                EcatCanTpdo0CobId = "0x" + (nodeID + 0x380).ToString("X3");//Txpdo1
                EcatCanTpdo1CobId = "0x" + (nodeID + 0x480).ToString("X3");//Txpdo2

                UpdateObjectDictionary("NodeID", value);

                OnPropertyChanged("NodeID");

            }
        }
    
        #region Command
        #region DeletePDOCommand
        /// <summary>
        /// Created on first read, so every binding shares the same command instance; the other
        /// commands follow the same pattern.
        /// </summary>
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

        /// <summary>
        /// Checks only that an entry is selected; the removal itself goes through
        /// EcatCanSelectedMapping.
        /// </summary>
        private bool DeletePDOCommandCanExecute()
        {
            return SelectedPDO != null;
        }

        private void DeletePDOCommandExecuted()
        {
            // The mapping is rewritten on the drive right after the removal, so the drive matches
            // the list shown.
            EcatCanSelectedMapping.Remove(SelectedPDO);
            EcatCanSelectedMapping.WriteContent();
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
        /// Enabled only while a mapping is selected and it uses fewer than 8 bytes, so at least one
        /// byte of the 64-bit message is free.
        /// </summary>
        private bool AddPDOCommandCanExecute()
        {
            if (ecatCanSelectedMapping == null)
                return false;
            return (ecatCanSelectedMapping.ByteSize < 8);
        }

        private void AddPDOCommandExecuted()
        {
            DriveAxis mappingAxis;
            // Indexes are hex strings; a mapping whose index contains "03" (0x1603 or 0x1A03)
            // takes its signals from the second axis when one exists.
            if (ecatCanSelectedMapping.Index.Contains("03") && slaveAxis!=null)
                mappingAxis = slaveAxis;
            else
                mappingAxis = Axis;
            // The last argument is the free bit budget: a mapping that uses 5 bytes leaves 64 - 40
            // = 24 bits for the new signal.
            PDOViewModel pdoViewModel = new PDOViewModel(mappingAxis, ecatCanSelectedMapping.Direction, 64 - ecatCanSelectedMapping.ByteSize * 8);
            if (dialogService.ShowDialog<PDOView>(this, pdoViewModel) == true)
            {
                PDO pdo = null;
                byte i=0;
                // Finds the selected entry's position. If nothing is selected, or the selection is
                // not in this mapping, i ends at Count and the new entry is appended; otherwise it
                // goes in front of the selected entry.
                for (; i < EcatCanSelectedMapping.Count && selectedPDO != ecatCanSelectedMapping[i]; i++) ;
                if (ecatCanSelectedMapping.Direction == PDODirection.RECEIVE)
                {
                    short rx = 0x1602;
                    // The index string is parsed back to a number, e.g. "0x1602" becomes hex 1602
                    // = 5634, which fits in a short; this replaces the preset value.
                    rx = Int16.Parse(ecatCanSelectedMapping.Index.Replace("0x", ""), NumberStyles.HexNumber);
                    // The new entry is built on Axis with insertion position i.
                    pdo = new RxPDO(Axis, rx, i);
                }
                else
                {
                    short tx = 0x1A02;
                    tx = Int16.Parse(ecatCanSelectedMapping.Index.Replace("0x", ""), NumberStyles.HexNumber);
                    pdo = new TxPDO(Axis, tx, i);
                }
                // Only the chosen object's content is copied from the dialog; the entry is then
                // inserted at i and the mapping rewritten on the drive.
                pdo.PDOContent = pdoViewModel.SelectedObject.PDOContent;
                EcatCanSelectedMapping.Insert(i, pdo);
                EcatCanSelectedMapping.WriteContent();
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
        /// The lookup relies on the selected entry being in EcatCanSelectedMapping; the command is
        /// enabled only when that entry is not already first.
        /// </summary>
        private bool MoveUpPDOCommandCanExecute()
        {
            if (selectedPDO == null || ecatCanSelectedMapping == null)
                return false;
            byte i = 0;
            while (i < ecatCanSelectedMapping.Count && selectedPDO != ecatCanSelectedMapping[i]) i++;
            return i > 0 && i < ecatCanSelectedMapping.Count;
        }

        private void MoveUpPDOCommandExecuted()
        {
            byte i = 0;
            while (selectedPDO != ecatCanSelectedMapping[i]) i++;
            // Moves the entry one place up, e.g. from position 2 to 1, then rewrites the mapping
            // so the drive gets the new order.
            EcatCanSelectedMapping.Move(i, (byte)(i - 1));
            EcatCanSelectedMapping.WriteContent();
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
            if (selectedPDO == null || ecatCanSelectedMapping == null)
                return false;
            byte i = 0;
            while (i < ecatCanSelectedMapping.Count && selectedPDO != ecatCanSelectedMapping[i]) i++;
            // Enabled only when the entry is not the last one, so the move to i + 1 stays inside
            // the list.
            return i < ecatCanSelectedMapping.Count - 1;
        }

        private void MoveDownPDOCommandExecuted()
        {
            byte i = 0;
            while (selectedPDO != ecatCanSelectedMapping[i]) i++;
            // Moves the entry one place down, then rewrites the mapping on the drive.
            EcatCanSelectedMapping.Move(i, (byte)(i + 1));
            EcatCanSelectedMapping.WriteContent();
        }
        #endregion
        /// <summary>
        /// Each event timer setter stores the value, hands it to UpdateObjectDictionary under the
        /// property name registered in the constructor, then raises the change notification.
        /// </summary>
        public ushort EcatCanTpdo0EvTim
        {
            get { return this.ecatCanTpdo0EvTim; }
            set 
            {
                this.ecatCanTpdo0EvTim = value;
                UpdateObjectDictionary("EcatCanTpdo0EvTim", value);
                OnPropertyChanged("EcatCanTpdo0EvTim"); 
            }
        }
        public ushort EcatCanTpdo1EvTim
        {
            get { return this.ecatCanTpdo1EvTim; }
            set 
            {
                this.ecatCanTpdo1EvTim = value;
                UpdateObjectDictionary("EcatCanTpdo1EvTim", value);
                OnPropertyChanged("EcatCanTpdo1EvTim"); 
            }
        }
        public ushort EcatCanRpdo0EvTim
        {
            get { return this.ecatCanRpdo0EvTim; }
            set 
            {
                this.ecatCanRpdo0EvTim = value;
                UpdateObjectDictionary("EcatCanRpdo0EvTim", value);
                OnPropertyChanged("EcatCanRpdo0EvTim"); 
            }
        }
        public ushort EcatCanRpdo1EvTim
        {
            get { return this.ecatCanRpdo1EvTim; }
            set 
            {
                this.ecatCanRpdo1EvTim = value;
                UpdateObjectDictionary("EcatCanRpdo1EvTim", value);
                OnPropertyChanged("EcatCanRpdo1EvTim"); 
            }
        }
        /// <summary>
        /// The COB-ID properties only store and announce their text; the NodeID setter fills them.
        /// </summary>
        public String EcatCanRpdo0CobId 
        {
            get { return this.ecatCanRpdo0CobId; }
            set
            {
                this.ecatCanRpdo0CobId = value;
                OnPropertyChanged("EcatCanRpdo0CobId");
            }
        }
        public String EcatCanRpdo1CobId
        {
            get { return this.ecatCanRpdo1CobId; }
            set
            {
                this.ecatCanRpdo1CobId = value;
                OnPropertyChanged("EcatCanRpdo1CobId");
            }
        }
        public String EcatCanTpdo0CobId
        {
            get { return this.ecatCanTpdo0CobId; }
            set
            {
                this.ecatCanTpdo0CobId = value;
                OnPropertyChanged("EcatCanTpdo0CobId");
            }
        }
        public String EcatCanTpdo1CobId
        {
            get { return this.ecatCanTpdo1CobId; }
            set
            {
                this.ecatCanTpdo1CobId = value;
                OnPropertyChanged("EcatCanTpdo1CobId");
            }
        }
        #endregion
    }
}
