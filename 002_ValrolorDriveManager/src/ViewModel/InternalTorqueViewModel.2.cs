/*
 * Backs an internal torque or Id-current panel that swaps its child view according to
 * FunctionType: an off view, a profile view or a current function generator. The FunctionType
 * setter runs CallSelectedView on the dispatcher captured at construction. That method binds a new
 * view to one of three child view models built in the constructor, refreshes the child and
 * publishes the view as ActiveItem. Refresh, reload, activate and deactivate calls are forwarded
 * to whichever child is active.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.View;
    using Valrolor.DriveManager.View.FunctionGenerator;
    using Valrolor.DriveManager.ViewModel.FunctionGenerator;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    internal class InternalTorqueViewModel : AbstractViewModel
    {
        private Dispatcher _dispatcher;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;
        private ProfileViewModel profileViewModel;




        private AbstractViewModel activeViewModel;
        /// <summary>
        /// Changed only by CallSelectedView and raises no PropertyChanged. It stays null until the
        /// first view switch, which is why every forwarding method checks it.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
                activeViewModel = value;
            }
        }

        private Control activeItem;
        public Control ActiveItem
        {
            get { return this.activeItem; }
            set
            {
                this.activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        public FunctionTypeEnum FunctionType
        {
            get { return functionType; }
            set
            {
                // The field starts at FUNCTION_ND and a view is built only on a change, so
                // assigning FUNCTION_ND as the first value leaves ActiveItem null.
                if (functionType != value)
                {
                    functionType = value;
                    // The view must be switched on the dispatcher this view model was created on.
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    else
                        selectView();
                }
                // Written and announced on every assignment. Dispatcher.Invoke is synchronous, so
                // this follows the view switch.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        private string profileNameString;
        public string ProfileNameString
        {
            get { return profileNameString; }
            set { profileNameString = value; OnPropertyChanged("ProfileNameString"); }
        }

        private SelectView selectView;

        /// <summary>
        /// The operating mode sets both the name and the profile group title: IdReferenceMode gives
        /// the Id-current pair, and any other mode gives the torque pair.
        /// </summary>
        public InternalTorqueViewModel(Model.DriveAxis axis, OperatingModeEnum operating) : base(axis)
        {
            ViewModelName = "Internal Torque";
            if (operating == OperatingModeEnum.IdReferenceMode)
            {
                ViewModelName = "Internal Id Current";
                ProfileNameString = UIStrings.groupBoxIdProfile;
            }
            else
            {
                ViewModelName = "Internal Torque";
                ProfileNameString = UIStrings.groupBoxTorqueProfile;
            }
            _dispatcher = Dispatcher.CurrentDispatcher;

            functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);
            profileViewModel = new ProfileViewModel(Axis, true);
            offViewModel = new OffViewModel(Axis);

            // Assigned after all three children exist, since CallSelectedView may pick any of
            // them.
            selectView = CallSelectedView;

            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            // FunctionType is the only property mapped to the object dictionary here.
            AddProperty("FunctionType", "fcntyp");
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
                ActiveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();
        }


        private delegate void SelectView();



        /// <summary>
        /// FUNCTION_ND and FUNCTION_OFF share the off torque view. Every value other than those and
        /// FUNCTION_PROFILE gets the current function generator. The child is refreshed before
        /// ActiveItem is set, so the view shows current data when bindings are notified.
        /// </summary>
        private void CallSelectedView()
        {
            switch (functionType)
            {
                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    OffTorqueView offView = new OffTorqueView();
                    ActiveViewModel = offViewModel;
                    offView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = offView;
                    break;

                case FunctionTypeEnum.FUNCTION_PROFILE:
                    ProfileView profileView = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    profileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = profileView;
                    break;

                default:
                    CurrentFunctionGenerator functionGenerator = new CurrentFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    functionGenerator.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = functionGenerator;
                    break;
            }
        }

        /// <summary>
        /// Reads ActiveViewModel once into a local so the null check and the call use the same
        /// reference.
        /// </summary>
        public override void SetActive()
        {
            AbstractViewModel _ActiveViewModel = ActiveViewModel;
            if (_ActiveViewModel != null)
                _ActiveViewModel.SetActive();
        }

        public override void SetInactive()
        {
            AbstractViewModel _ActiveViewModel = ActiveViewModel;
            if (_ActiveViewModel != null)
                _ActiveViewModel.SetInactive();
        }

    }
}
