/*
 * Combines EtherCAT and local CAN communication settings for an axis into one view model. Each
 * refresh, synchronous reload and reload command runs the base handling first and is then
 * forwarded to both child view models.
 */
using System.Windows;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    public class EcatLocalCanViewModel : AbstractViewModel
    {
        readonly EtherCATViewModel ethercatViewModel;

        public EtherCATViewModel EthercatViewModel
        {
            get { return ethercatViewModel; }
        }

        readonly LocalCanViewModel lCanViewModel;

        public LocalCanViewModel LCanViewModel
        {
            get { return lCanViewModel; }
        }

        public EcatLocalCanViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = Resources.UIStrings.viewNameCommunication;
     
            ethercatViewModel = new EtherCATViewModel(axis);
            lCanViewModel = new LocalCanViewModel(axis);

        }

        /// <summary>
        /// In the two-axis variant, the base class and the EtherCAT child follow only the first
        /// axis, while the local CAN child receives both axes.
        /// </summary>
        public EcatLocalCanViewModel(Model.DriveAxis axis1, Model.DriveAxis axis2)
            : base(axis1)
        {
            ViewModelName = Resources.UIStrings.viewNameCommunication;
            
            ethercatViewModel = new EtherCATViewModel(axis1);
            lCanViewModel = new LocalCanViewModel(axis1,axis2);
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            ethercatViewModel.RefreshContent();
            lCanViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            ethercatViewModel.ReloadViewSync();
            lCanViewModel.ReloadViewSync();
        }

        /// <summary>
        /// The reload command also reloads the PDO assignment content of both children, after the
        /// base reload has run.
        /// </summary>
        protected override void ReloadExecuted()
        {
            base.ReloadExecuted();
            ethercatViewModel.ReloadPdoAssignContent();
            lCanViewModel.ReloadPdoAssignContent();
        }
       
    }
}
