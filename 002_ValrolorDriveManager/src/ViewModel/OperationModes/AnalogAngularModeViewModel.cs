/*
 * Holds three angular reference positions for the analog reference mode. Each change is written
 * through UpdateObjectDictionary under the key string that the constructor registers for it. The
 * class also carries an optional child view model, ActiveViewModel. RefreshContent and
 * ReloadViewSync run their own base logic first and then forward the call to that child.
 */
using log4net;

namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    internal class AnalogAngularModeViewModel : AbstractViewModel
    {        
        private System.Windows.Threading.Dispatcher _dispatcher = null;       

        /// <summary>
        /// Changes to this property raise no notification; it is read only when refresh and reload
        /// calls are forwarded.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private System.Windows.Controls.Control activeItem;
        private short auxVoltHomePosition;
        private short auxVoltStrokeEndPosition;
        private short strokeEndPosition;

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return activeViewModel;
            }
            set
            {
                activeViewModel = value;
            }
        }

        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public short AuxVoltHomePosition
        {
            get
            {
                return auxVoltHomePosition;
            }
            set
            {
                auxVoltHomePosition = value;
                OnPropertyChanged("AuxVoltHomePosition");
                UpdateObjectDictionary("AuxVoltHomePosition", value);
            }
        }

        public short AuxVoltStrokeEndPosition
        {
            get
            {
                return auxVoltStrokeEndPosition;
            }
            set
            {
                auxVoltStrokeEndPosition = value;
                OnPropertyChanged("AuxVoltStrokeEndPosition");
                UpdateObjectDictionary("AuxVoltStrokeEndPosition", value);
            }
        }

        public short StrokeEndPosition
        {
            get
            {
                return strokeEndPosition;
            }
            set
            {
                strokeEndPosition = value;
                OnPropertyChanged("StrokeEndPosition");
                UpdateObjectDictionary("StrokeEndPosition", value);
            }
        }

        public AnalogAngularModeViewModel(Valrolor.DriveManager.Model.DriveAxis axis) : base(axis)
        {
            ViewModelName = "Analog Angular Reference Mode";

            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Each position property is paired with its key string. Only these three are
            // registered, so ActiveItem and ActiveViewModel stay local to the view model.
            this.AddProperty("AuxVoltHomePosition", "voltageZeroPosition");
            this.AddProperty("AuxVoltStrokeEndPosition", "voltageStrokeEndPosition");
            this.AddProperty("StrokeEndPosition", "angularStrokeEndPosition");
        }

        /// <summary>
        /// The base refresh runs first and the child's second, so the child always refreshes after
        /// this model's own content.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }         

        /// <summary>
        /// Same order as RefreshContent: this model reloads first, then the child, which is skipped
        /// when no child is set.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
