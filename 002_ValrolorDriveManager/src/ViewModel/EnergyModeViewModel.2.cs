/*
 * Hosts one of three child view models for the energy mode and swaps the matching WPF view into
 * ActiveItem whenever FunctionType changes to a new value. The FunctionType setter runs the view
 * switch on the dispatcher captured in the constructor, so a caller on another thread waits until
 * the switch finishes. The setter then writes the value to the drive object "fcntyp" and raises
 * change notification. RefreshContent, ReloadViewSync, SetActive and SetInactive forward to
 * whichever child is active, so they reach no child before the first switch.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EnergyModeViewModel : AbstractViewModel
    {
        #region Private Attributes

        /// <summary>
        /// Parameterless callback type, so CallSelectedView can be handed to Dispatcher.Invoke.
        /// </summary>
        private delegate void SelectView();

        /// <summary>
        /// Dispatcher of the thread that built this object; the FunctionType setter compares its
        /// thread with the caller's to decide whether to marshal the view switch.
        /// </summary>
        private Dispatcher _dispatcher;

        private ProfileViewModel profileViewModel;
            
        private FunctionGeneratorViewModel functionGeneratorViewModel;
             
        private OffViewModel offViewModel; 
        
        private AbstractViewModel activeViewModel;

        private Control activeItem;

        private SelectView selectView;

        /// <summary>
        /// Starts at FUNCTION_ND, so assigning FUNCTION_ND first fails the change check and builds
        /// no view; ActiveItem stays null until a different value arrives.
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;

        #endregion
        #region Public Attributes

        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        public Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                if (functionType != value)
                {
                    functionType = value;
                    // Invoke is synchronous, so the new view is in place before the object
                    // dictionary update below runs.
                    if(_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }
                // Runs even when the value is unchanged, so assigning the same type again still
                // writes it to the drive and re-notifies.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        #endregion

        #region Constructor

        public EnergyModeViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = "Energy Mode";
            _dispatcher = Dispatcher.CurrentDispatcher;

            this.profileViewModel = new ProfileViewModel(Axis, false);

            this.functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);

            this.offViewModel = new OffViewModel(Axis);

            selectView = new SelectView(()=>CallSelectedView());

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            AddProperty("FunctionType", "fcntyp");
        }

        #endregion

        #region Public Methods

        public override void RefreshContent()
        {
            base.RefreshContent();

            if(ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }


        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Builds a fresh view on every call but reuses the child view model created in the
        /// constructor, so child state survives switches. ND and OFF share the off view; any value
        /// not listed goes to the function generator view. The child is refreshed before ActiveItem
        /// is assigned, so its data is already loaded when the ActiveItem notification fires.
        /// </summary>
        private void CallSelectedView()
        {
            switch (FunctionType)
            {
                case FunctionTypeEnum.FUNCTION_PROFILE:
                    ProfileView pw = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    pw.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = pw;
                    break;
                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    OffEnergyView oe = new OffEnergyView();
                    ActiveViewModel = offViewModel;
                    oe.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = oe;
                    break;
                default:
                    EnergyFunctionGenerator f = new EnergyFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    f.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = f;
                    break;
            }
        }

        /// <summary>
        /// Only the active child is activated; the other two children are not touched.
        /// </summary>
        public override void SetActive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        public override void SetInactive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetInactive();
            }
        }

        #endregion
    }
}
