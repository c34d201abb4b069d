/*
 * Drives the energy-mode screen by swapping an embedded function sub-view to match the drive's
 * function type. It follows the same scheme as the current tuning screen. A FunctionType change
 * runs CallSelectedView on the UI dispatcher, which picks one of three sub-view-models built in
 * the constructor, binds a new energy-specific view control to it and publishes it through
 * ActiveItem. Refresh, reload and activation calls are forwarded to the sub-view-model chosen
 * last.
 */
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for Energy Mode 
    /// </summary>
    class EnergyModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Taken from the constructing thread; view switches requested from other threads are
        /// marshalled to it.
        /// </summary>
        private Dispatcher _dispatcher;
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        private ProfileViewModel profileViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;   
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private SelectView selectView;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis"> Axis on which the operation is applied  </param>
        public EnergyModeViewModel(Valrolor.DriveManager.Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Energy Mode";
            _dispatcher = Dispatcher.CurrentDispatcher;
            // The profile sub-view-model is created with false here, where the current tuning
            // screen passes true.
            profileViewModel = new  ProfileViewModel(this.Axis, false);
            functionGeneratorViewModel = new FunctionGeneratorViewModel(this.Axis);            
            offViewModel = new OffViewModel(this.Axis);
            selectView = new SelectView(() => CallSelectedView());

            // Update Current fuction view
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // FunctionType is the only property tied to a drive parameter on this screen.
            AddProperty("FunctionType", "fcntyp");

        }

        /// <summary>
        /// Current ViewModel
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        /// <summary>
        /// Active Element on Current View
        /// </summary>
        public Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value; OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Current FunctionType property
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return this.functionType;
            }

            set
            {
                // Only a changed value triggers a view switch; the drive write and notification
                // run on every set.
                if (functionType != value)
                {
                    functionType = value;
                    // Creating WPF controls needs the dispatcher thread; Invoke waits for the
                    // switch to finish before the drive write below runs.
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }
                this.UpdateObjectDictionary("FunctionType", functionType);
                this.OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Delegate Function for SelectView 
        /// </summary>
        private delegate void SelectView();

        /// <summary>
        /// Call a selected Current ViewModel
        /// </summary>
        private void CallSelectedView()
        {
            // FUNCTION_ND and FUNCTION_OFF share the off view; FUNCTION_GENERATOR and every
            // unlisted value fall through to the energy function generator view.
            switch (FunctionType)
            {
           
                    case FunctionTypeEnum.FUNCTION_PROFILE:

                        // Each branch builds a new control, binds it, refreshes the sub-view-model
                        // and then publishes the control through ActiveItem.
                        Valrolor.DriveManager.View.FunctionGenerator.ProfileView profileView = new Valrolor.DriveManager.View.FunctionGenerator.ProfileView();
                        ActiveViewModel = profileViewModel;
                        profileView.DataContext = ActiveViewModel;
                        this.ActiveViewModel.RefreshContent();
                        this.ActiveItem = profileView;
                        return;

                    case FunctionTypeEnum.FUNCTION_ND:
                    case FunctionTypeEnum.FUNCTION_OFF:

                    Valrolor.DriveManager.View.OffEnergyView offView = new Valrolor.DriveManager.View.OffEnergyView();
                    ActiveViewModel = offViewModel;
                    offView.DataContext = ActiveViewModel;
                    this.ActiveViewModel.RefreshContent();
                    this.ActiveItem = offView;
                    return;
             
                case FunctionTypeEnum.FUNCTION_GENERATOR:
                default:

                    Valrolor.DriveManager.View.EnergyFunctionGenerator functionView = new Valrolor.DriveManager.View.EnergyFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    functionView.DataContext = ActiveViewModel;
                    this.ActiveViewModel.RefreshContent();
                    this.ActiveItem = functionView;
                    return;
            }
        }

        /// <summary>
        /// Refresh current viell properties
        /// </summary>
        public override void RefreshContent()
        {
            // Own properties are refreshed first, then the selected sub-view-model once one has
            // been chosen.
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        /// <summary>
        /// Reload current view
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }

        /// <summary>
        ///  SetActive function of the first ViewModel on the Function Type setted
        /// </summary>
        public override void SetActive()
        {
            // Forwards to the sub-view-model from the last CallSelectedView, if one has been
            // selected; no activity state is tracked here.
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        /// <summary>
        ///  SetInctive function of the first ViewModel on the Function Type setted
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
