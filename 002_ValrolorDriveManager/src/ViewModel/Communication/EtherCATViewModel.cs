/*
 * Backs the EtherCAT part of the communication screen: the process-data mappings of the drive's
 * EtherCAT link, two receive mappings (0x1600, 0x1601) and two transmit mappings (0x1A00, 0x1A01),
 * the counterparts of the local CAN mappings 0x1602/0x1603 and 0x1A02/0x1A03. On dual-axis drives
 * the mappings ending in 01 are built with the second axis.
 */
using System.Collections.ObjectModel;

using Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    public class EtherCATViewModel : AbstractViewModel
    {
        #region Attributi
        /// <summary>
        /// Fixed list of four mappings built in the constructors, in the order Rx 0x1600, Rx
        /// 0x1601, Tx 0x1A00, Tx 0x1A01.
        /// </summary>
        ObservableCollection<PDOMapping> ecatPDOMappings;

        /// <summary>
        /// Second axis, set only by the two-axis constructor.
        /// </summary>
        DriveAxis slaveAxis;
        private PDOMapping ecatSelectedMapping;
        private PDO selectedPDO;
        #endregion

        #region Proprietà
        public ObservableCollection<PDOMapping> EcatPDOMappings
        {
            get { return ecatPDOMappings; }
            set
            {
                ecatPDOMappings = value;
                OnPropertyChanged("EcatPDOMappings");
            }
        }
        public PDOMapping EcatSelectedMapping
        {
            get { return ecatSelectedMapping; }
            set
            {
                ecatSelectedMapping = value;
                OnPropertyChanged("EcatSelectedMapping");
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
        public EtherCATViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameCommunication;

            ecatPDOMappings = new ObservableCollection<PDOMapping>();
            ecatPDOMappings.Add(new RxPDOMapping(axis, 0x1600));
            ecatPDOMappings.Add(new RxPDOMapping(axis, 0x1601));
            ecatPDOMappings.Add(new TxPDOMapping(axis, 0x1A00));
            ecatPDOMappings.Add(new TxPDOMapping(axis, 0x1A01));
        }

        public EtherCATViewModel(DriveAxis axis1, DriveAxis axis2)
            : base(axis1)
        {
            ViewModelName = UIStrings.viewNameCommunication;

            slaveAxis = axis2;

            ecatPDOMappings = new ObservableCollection<PDOMapping>();
            ecatPDOMappings.Add(new RxPDOMapping(axis1, 0x1600));
            ecatPDOMappings.Add(new RxPDOMapping(axis1, 0x1601, axis2));
            ecatPDOMappings.Add(new TxPDOMapping(axis1, 0x1A00));
            ecatPDOMappings.Add(new TxPDOMapping(axis1, 0x1A01, axis2));
        }
        #endregion

        #region Metodi
        /// <summary>
        /// Refreshes the base properties first, then each mapping in list order.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            foreach (PDOMapping mapping in ecatPDOMappings)
            {
                mapping.RefreshContent();
            }
        }

        /// <summary>
        /// Reloads every mapping's content; the base properties stay untouched.
        /// </summary>
        public void ReloadPdoAssignContent()
        {
            foreach (PDOMapping mapping in ecatPDOMappings)
            {
                mapping.ReloadContent();
            }
        }
        #endregion
    }
}
