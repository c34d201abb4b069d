/*
 * Chooses and hosts the test signal view for internal torque or Id current operation of one axis.
 * The constructor picks the display name and the profile group box title from the operating mode,
 * creates the three sub view models once, and pairs FunctionType with its drive key. Each change
 * of FunctionType builds a new view control on the dispatcher thread and binds it to the matching
 * sub view model. Refresh, reload and activation calls are then forwarded to that sub view model.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using Valrolor.DriveManager.View.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{
    internal class InternalTorqueViewModel : AbstractViewModel
    {
        /// <summary>
        /// Dispatcher captured at construction, used to build view controls on its thread when
        /// FunctionType is set from elsewhere.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;
        private ProfileViewModel profileViewModel;

        /// <summary>
        /// Set only by CallSelectedView, so it remains null until FunctionType first changes; every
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
                // Only a real change rebuilds the view. When the value comes from another thread,
                // Invoke runs the rebuild synchronously on the dispatcher thread at DataBind
                // priority.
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
        /// Title for the profile group box, chosen in the constructor from the operating mode.
        /// </summary>
        private string profileNameString;

        /// <summary>
        /// The name of the Profile group box
        /// </summary>
        public string ProfileNameString
        {
            get
            {
                return profileNameString;
            }
            set
            {
                profileNameString = value;
                OnPropertyChanged("ProfileNameString");
            }
        }

        /// <summary>
        /// Initializes an instance of the ViewModel and the function generator ViewModels as well as the properties
        /// and by this the bindings to the view.
        /// </summary>
        /// <param name="axis">Closed Loop Axis</param>
        /// <param name="operating">
        /// OperatingModeEnum value that indicates whether it is a torque or Id reference mode drive. It is mainly used to
        /// set the text in the UI strings for the group boxes for Id and torque reference drives respectively.
        /// </param>
        public InternalTorqueViewModel(DriveAxis axis, OperatingModeEnum operating) : base(axis)
        {
            ViewModelName = "Internal Torque";


            // IdReferenceMode gets the Id current name and title; every other operating mode is
            // treated as torque.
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
            // FUNCTION_ND and FUNCTION_OFF both show the off view and FUNCTION_PROFILE the profile
            // view. Every other value, including FUNCTION_JOG since there is no jog case here,
            // shows the current function generator.
            switch (functionType)
            {

                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    // Each branch builds a new control, binds it to the chosen sub view model and
                    // refreshes that model. It publishes the control through ActiveItem last, so
                    // the view receives it already bound and filled.
                    OffTorqueView offSpeedView = new OffTorqueView();
                    ActiveViewModel = offViewModel;
                    offSpeedView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = offSpeedView;
                    break;

                case FunctionTypeEnum.FUNCTION_PROFILE:
                    ProfileView torqueProfileView = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    torqueProfileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = torqueProfileView;
                    break;

                default:
                    CurrentFunctionGenerator torqueFunctionGeneratorView = new CurrentFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    torqueFunctionGeneratorView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = torqueFunctionGeneratorView;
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
