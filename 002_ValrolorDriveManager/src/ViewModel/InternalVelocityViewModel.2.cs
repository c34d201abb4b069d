/*
 * Backs an internal velocity panel that swaps its child view according to FunctionType: off,
 * profile, jog or speed function generator. The FunctionType setter runs CallSelectedView on the
 * dispatcher captured in the constructor. That method wraps one of four child view models, created
 * once, in a new view, refreshes it and publishes the view as ActiveItem. Refresh, reload,
 * activate and deactivate calls are forwarded to the active child.
 */
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.FunctionGenerator;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    internal class InternalVelocityViewModel : AbstractViewModel
    {
        private Dispatcher _dispatcher;
        private ProfileViewModel profileViewModel;
        private JogViewModel jogViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;

        private AbstractViewModel activeViewModel;
        /// <summary>
        /// Changed only by CallSelectedView, with no PropertyChanged. It stays null until the first
        /// switch, hence the null checks in the forwarding methods.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
                activeViewModel = value;
            }
        }

        private System.Windows.Controls.Control activeItem;
        public System.Windows.Controls.Control ActiveItem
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
                // The view is rebuilt only when the value changes. Because the field starts at
                // FUNCTION_ND, assigning that value first builds no view.
                if (functionType != value)
                {
                    functionType = value;
                    // The view must be switched on the dispatcher this view model was created on.
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    else
                        selectView();
                }
                // Written and announced on every assignment, after the synchronous view switch has
                // returned.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        private SelectView selectView;

        /// <summary>
        /// The dispatcher and all four children are set before selectView, since CallSelectedView
        /// may pick any of them.
        /// </summary>
        public InternalVelocityViewModel(Model.DriveAxis axis) : base(axis)
        {
            ViewModelName = "Internal Velocity";
            _dispatcher = Dispatcher.CurrentDispatcher;
            profileViewModel = new ProfileViewModel(Axis, false);
            jogViewModel = new JogViewModel(Axis);
            functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);
            offViewModel = new OffViewModel(Axis);
            selectView = CallSelectedView;

            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            // FunctionType is the only property mapped to the object dictionary.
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
        /// FUNCTION_ND and FUNCTION_OFF share the off velocity view. Profile and jog get their own
        /// views, and any other value gets the speed function generator. Each child is refreshed
        /// before ActiveItem is set, so the new view is populated when bindings learn of it.
        /// </summary>
        private void CallSelectedView()
        {
            switch (functionType)
            {
                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    OffVelocityView offView = new OffVelocityView();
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

                case FunctionTypeEnum.FUNCTION_JOG:
                    JogView jogView = new JogView();
                    ActiveViewModel = jogViewModel;
                    jogView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = jogView;
                    break;

                default:
                    var functionGenerator = new View.SpeedFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    functionGenerator.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = functionGenerator;
                    break;
            }
        }
        /// <summary>
        /// Reads ActiveViewModel once so the null check and the forwarded call see the same child.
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
