/*
 * Groups the EtherCAT, local CAN and Modbus settings of an axis under one communication view model
 * that owns the three child view models. Refresh, reload and PDO reload requests run the base
 * logic first and are then passed to the children. Two availability flags query the axis
 * dictionary.
 */
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    public class EcatLocalCanViewModel : AbstractViewModel
    {
        private readonly EtherCATViewModel ethercatViewModel;

        public EtherCATViewModel EthercatViewModel
        {
            get { return ethercatViewModel; }
        }
    
        private readonly LocalCanViewModel lCanViewModel;

        public LocalCanViewModel LCanViewModel
        {
            get { return lCanViewModel; }
        }

        private readonly ModbusViewModel modbusViewModel;

        public ModbusViewModel ModbusViewModel
        {
            get { return modbusViewModel; }
        }

        public EcatLocalCanViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameCommunication;

            // All three children are created whether or not the related dictionary objects exist.
            ethercatViewModel = new EtherCATViewModel(axis);

            lCanViewModel = new LocalCanViewModel(axis);

            modbusViewModel = new ModbusViewModel(axis);
        }

        /// <summary>
        /// In the two-axis form, only the local CAN child receives both axes; the EtherCAT and
        /// Modbus children are built for axis1.
        /// </summary>
        public EcatLocalCanViewModel(Model.DriveAxis axis1, Model.DriveAxis axis2)
            : base(axis1)
        {
            ViewModelName = UIStrings.viewNameCommunication;

            ethercatViewModel = new EtherCATViewModel(axis1);
            lCanViewModel = new LocalCanViewModel(axis1, axis2);
            modbusViewModel = new ModbusViewModel(axis1);
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            ethercatViewModel.RefreshContent();
            lCanViewModel.RefreshContent();
            modbusViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            ethercatViewModel.ReloadViewSync();
            lCanViewModel.ReloadViewSync();
            modbusViewModel.ReloadViewSync();
        }

        /// <summary>
        /// After the base reload, PDO assignment content is reloaded for EtherCAT and local CAN;
        /// Modbus has no such step here.
        /// </summary>
        protected override void ReloadExecuted()
        {
            base.ReloadExecuted();
            ethercatViewModel.ReloadPdoAssignContent();
            lCanViewModel.ReloadPdoAssignContent();
        }

        /// <summary>
        /// Evaluated on every read by looking up dictionary index 0x1602.
        /// </summary>
        public bool IsLocalCanAvailable
        {
            get { return Axis.OD.findObject(0x1602) != null; }
        }

        public bool IsModbusAvailable
        {
            get
            {
                return Axis.OD.findObject("modbusnod") != null;
            }
        }
    }
}
