/*
 * Chooses and hosts the test signal view for internal velocity operation of one axis. Four sub
 * view models are created once in the constructor. Each change of FunctionType builds a new view
 * control on the dispatcher thread, binds it to the matching sub view model and publishes it
 * through ActiveItem. Refresh, reload and activation calls then reach that sub view model, and
 * FunctionType itself is written to the drive key paired with it in the constructor.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows.Threading;
using System.Threading;
using Valrolor.DriveManager.View.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// This viewmodel allows to configure the internal velocity function type in the function generator tab.
    /// This class inherits AbstractViewModel, so shares the most of its functionalitites
    /// Depending on the function type, the view of one of the sub modules ProfileViewModel, JogViewModel,
    /// FunctionGeneratorViewModel and OffViewModel is shown.
    /// </summary>
    internal class InternalVelocityViewModel : AbstractViewModel
    {
        /// <summary>
        /// Dispatcher captured at construction, used to build view controls on its thread when
        /// FunctionType is set from elsewhere.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        private ProfileViewModel profileViewModel;
        private JogViewModel jogViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;

        /// <summary>
        /// Set only by CallSelectedView, so it stays null until FunctionType first changes; every
        /// forwarding method checks for that.
        /// </summary>
        private AbstractViewModel activeViewModel;
        /// <summary>
        /// This is pointer to the active ViewModel
        /// </summary>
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

        private System.Windows.Controls.Control activeItem;
        /// <summary>
        /// The control of the View that is selected by the ViewModel to fit to the selected FunctionType.
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Because the field starts at FUNCTION_ND, the setter builds a view only once a different
        /// function type is assigned.
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;

        private delegate void SelectView();

        private SelectView selectView;

        /// <summary>
        /// Function Type of the drive as FunctionTypeEnum
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                // Only a real change rebuilds the view. A value set from another thread is handed
                // to the dispatcher, whose Invoke waits until the rebuild has run.
                if (functionType != value)
                {
                    functionType = value;

                    if (_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }


                }


                // Written to the drive and announced on every assignment, changed or not.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Initializates an instance of the ViewModel and the function generator ViewModels as well as the properties
        /// and by this the bindings to the view.
        /// </summary>
        /// <param name="axis">Closed Loop Axis</param>
        public InternalVelocityViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = "Internal Velocity";

            // Captured here so FunctionType can later compare the setting thread against it.
            _dispatcher = Dispatcher.CurrentDispatcher;

            profileViewModel = new ProfileViewModel(Axis, false);
            jogViewModel = new JogViewModel(Axis);
            functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);
            offViewModel = new OffViewModel(Axis);

            // Bound once so direct and dispatched rebuilds run the same method.
            selectView = () => { CallSelectedView(); };


            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            AddProperty("FunctionType", "fcntyp");
        }

        /// <summary>
        /// Refreshes own properties first, then the shown sub view model if one has been chosen.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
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

        /// <summary>
        /// Calls the selected view based on the actual FunctionType
        /// </summary>
        private void CallSelectedView()
        {
            // FUNCTION_PROFILE and FUNCTION_JOG get their own views, FUNCTION_ND and FUNCTION_OFF
            // share the off velocity view, and any other value shows the speed function generator.
            switch (functionType)
            {

                case FunctionTypeEnum.FUNCTION_PROFILE:
                    // Each branch builds a new control, sets the chosen sub view model as its
                    // DataContext and refreshes it. It publishes the control through ActiveItem
                    // last, so the view receives it already bound and filled.
                    ProfileView speedProfileView = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    speedProfileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedProfileView;
                    break;

                case FunctionTypeEnum.FUNCTION_JOG:
                    JogView speedJogView = new JogView();
                    ActiveViewModel = jogViewModel;
                    speedJogView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedJogView;
                    break;

                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    OffVelocityView offSpeedView = new OffVelocityView();
                    ActiveViewModel = offViewModel;
                    offSpeedView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = offSpeedView;
                    break;

                default:
                    SpeedFunctionGenerator speedFunctionGeneratorView = new SpeedFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    speedFunctionGeneratorView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedFunctionGeneratorView;
                    break;
            }
        }

        /// <summary>
        /// Activation goes only to the shown sub view model; while none has been chosen, nothing
        /// happens.
        /// </summary>
        public override void SetActive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        /// <summary>
        /// Deactivation is forwarded the same way, and is likewise skipped while no sub view model
        /// has been chosen.
        /// </summary>
        public override void SetInactive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetInactive();
            }
        }
    }
}
