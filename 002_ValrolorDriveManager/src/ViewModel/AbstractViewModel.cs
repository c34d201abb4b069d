/*
 * Base for axis screens whose properties are bound to entries of the drive's object dictionary
 * through propertyMap. RefreshContent, ReloadViewSync, UpdateSync and the per-field upload command
 * read values through IAxisDataService and assign them by reflection, turning drive numbers into
 * enum members where a property is an enum. UpdateObjectDictionary is the write path: it validates
 * and writes, but does nothing while the writeEnabled flag is cleared by those read loops, so assigning a
 * value just read never writes it back. The access level is static and shared by every instance,
 * and changes reach each one through an AccessLevelChanged message.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.Ethernet;
using Valrolor.DriveManager.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Valrolor.DriveManager.HelpProvider;
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO;

using log4net;

namespace Valrolor.DriveManager.ViewModel
{
    public abstract class AbstractViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// READ_ONLY_LEVEL makes UpdateObjectDictionary refuse every write. ADVANCED_LEVEL turns on
        /// the IsAdvancedMode family of flags.
        /// </summary>
        public enum AccessLevel
        {
            READ_ONLY_LEVEL,
            NORMAL_LEVEL,
            ADVANCED_LEVEL
        }

        /// <summary>
        /// Every read, write, object lookup and validation goes through this service. The Axis
        /// setter points it at this view model's axis.
        /// </summary>
        protected readonly IAxisDataService dataService;
        private string viewModelName;
        private DriveAxis driveAxis;

        // The pattern that underlies MVVM involves relaying
        // events between the view models and views using delegates
        // to "call back" methods in the parent view model. 
        public delegate void RefreshDelegate();
        protected readonly ConnectionManager connectionManager;
        protected readonly IDialogService dialogService;
        public readonly IMessageBroker messageBroker;

        /// <summary>
        /// Static, so a single flag covers every view model. ReloadCanExecute keeps Reload disabled
        /// while it is set.
        /// </summary>
        protected static bool refreshViewIsBusy = false;

        /// <summary>
        /// Image and Title raise no notification when set. IsActiveRefresh raises Image explicitly.
        /// </summary>
        private BitmapImage image;

        private string title;
        
        private byte nodeID = 127;
        private string nodeName;
        private string ip;

        // la stringa nel dizionario è il nome della proprietà nella view
        // cioè tutte le proprietà devono averlo, sarebbe meglio usare il nome
        // nella property del modelView
        protected readonly Dictionary<string, string> propertyMap;

        /// <summary>
        /// Static: a change made through AccessMode applies to all view models at once.
        /// </summary>
        protected static AccessLevel accessMode = AccessLevel.NORMAL_LEVEL;


        private DelegateCommand reloadCommand;
        public string NodeName
        {
            get { return this.nodeName; }
            set
            {
                this.nodeName = value;
                OnPropertyChanged("NodeName");
            }
        }
        public byte NodeID
        {
            get { return this.nodeID; }
            set
            {
                this.nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }
        public string IP
        {
            get { return this.ip; }
            set
            {
                this.ip = value;
            }
        }
        /// <summary>
        /// False when no axis is set, so a view model without an axis counts as active.
        /// </summary>
        public bool IsInactive {
            get {
                return ( (Axis != null) && (Axis.IsDisabled) );
            }
        }
        public bool IsActive
        {
            get
            {
                return !IsInactive;
            }
        }

        /// <summary>
        /// Checks the singleton's current connection on every call, so the result follows
        /// connection changes even though no notification is raised.
        /// </summary>
        public bool IsEthConnection
        {
            get
            {
                if (ConnectionManager.getInstance().Connection is EthernetConnection)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// These properties have no setters, so bindings re-read them only when this method raises
        /// their names. Image is included so an overriding getter is evaluated again.
        /// </summary>
        public void IsActiveRefresh()
        {
            OnPropertyChanged("IsInactive");
            OnPropertyChanged("IsActive");
            OnPropertyChanged("Image");
        }

        /// <summary>
        /// Unlike the private log below, this dereferences driveAxis directly and throws when no
        /// axis is set.
        /// </summary>
        public ILog Log
        {
            get { return driveAxis.LogAxis; }
        }

        public virtual BitmapImage Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        private readonly MWDriveResources DriveResources = new MWDriveResources();
        /// <summary>
        /// Any exception while reaching the axis logger, such as a missing axis, yields null.
        /// </summary>
        private ILog log
        {
            get
            {
                try
                {
                    return this.Axis.LogAxis;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }


        public virtual string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Any exception, for instance no axis or no version information, makes this check and the
        /// version checks down to IsSPVersion return false.
        /// </summary>
        public bool IsStandardVersion
        {
            get
            {
                try
                {
                    return (Axis.DriveVersion == DriveVersionEnum.STD);
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsWindGenVersion
        {
            get
            {
                try
                {
                    return (Axis.DriveVersion == DriveVersionEnum.WIND_GEN);
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsWindGridVersion
        {
            get
            {
                try
                {
                    return (Axis.DriveVersion == DriveVersionEnum.WIND_GRID);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True for either the DE2020 or the GRID software configuration.
        /// </summary>
        public bool IsWindGridOrDE2020Version
        {
            get
            {
                try
                {
                    return (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020 || Axis.SWVersion.Configuration == SoftwareConfiguration.GRID);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsDE2020Version
        {
            get
            {
                try
                {
                    return (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Requires the STD drive version together with one of the four pump configurations.
        /// </summary>
        public bool IsSPVersion
        {
            get
            {
                try
                {
                    return ((this.Axis.DriveVersion == DriveVersionEnum.STD) &&
                        ((Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER) ||
                        (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) ||
                        (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) ||
                        (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// There is no try/catch here, so a missing axis or version throws. Major version exactly 6
        /// selects IsGenPecos and IsGridPecos. Below 6 gives IsStandardWindGen, and above 6 none of
        /// the three is true.
        /// </summary>
        public bool IsGenPecos
        {
            get
            {
                if (Axis.SWVersion.MajorVersion == 6 && IsWindGenVersion)
                    return true;
                else
                    return false;
            }
        }

        public bool IsGridPecos
        {
            get
            {
                if (Axis.SWVersion.MajorVersion == 6 && IsWindGridVersion)
                    return true;
                else
                    return false;
            }
        }

        public bool IsStandardWindGen
        {
            get
            {
                if (Axis.SWVersion.MajorVersion < 6 && IsWindGenVersion)
                    return true;
                else
                    return false;
            }
        }

        public Dictionary<string, string> PropertyMap
        {
            get { return this.propertyMap; }
        }

        /// <summary>
        /// Adds the mapping only when an axis is set and its object dictionary contains the object.
        /// Otherwise the call is skipped silently and the property is never read or written. A
        /// second call with the same key throws, as Dictionary.Add does for duplicate keys.
        /// </summary>
        public void AddProperty(string propetyKey, string propertyValue)
        {
            if (Axis != null)
            {
                if (Axis.OD.findObject(propertyValue) != null)
                {
                    this.propertyMap.Add(propetyKey, propertyValue);
                }
            }
        }

        /// <summary>
        /// True when the axis's object dictionary holds the named object.
        /// </summary>
        protected bool ObjectExists(string objectName)
        {
            return this.dataService.GetODEntry(objectName) != null;
        }

        public IAxisDataService AxisDataService
        {
            get { return this.dataService; }
        }

        public string ViewModelName
        {
            get { return this.viewModelName; }
            set
            {
                this.viewModelName = value;
                OnPropertyChanged("ViewModelName");
            }
        }

        /// <summary>
        /// The service is repointed only when the axis actually changes, but Axis is notified on
        /// every set.
        /// </summary>
        public DriveAxis Axis
        {
            get { return this.driveAxis; }
            set
            {
                if (this.driveAxis != value)
                {
                    this.dataService.Axis = value;
                }
                this.driveAxis = value;
                OnPropertyChanged("Axis");
            }
        }

        /// <summary>
        /// Only a real change reaches TreeViewManager, which receives both the old and the new
        /// level. Instance flags are not notified here; ChangeAccessLevel does that when an
        /// AccessLevelChanged message arrives.
        /// </summary>
        public static AccessLevel AccessMode
        {
            get { return accessMode; }
            set
            {
                if (accessMode != value)
                {
                    AccessLevel oldAccessMode = accessMode;
                    accessMode = value;
                    TreeViewManager.switchAccessLevel(oldAccessMode, accessMode);
                }
            }
        }
        
        public bool IsAdvancedMode
        {
            get
            {
                return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

        public bool IsAdvancedModeAndSupportsFPGAUpdates
        {
            get
            {
                return IsAdvancedMode && Axis.SupportsFPGAUpdates;
            }
        }

        public bool IsLinearMotorAndIsAdvancedMode
        {
            get
            {
                return IsAdvancedMode && Axis.IsLinearMotor;
            }
        }

        /// <summary>
        /// Overridable, and UpdateObjectDictionary checks this property rather than accessMode. An
        /// override therefore changes which writes are refused.
        /// </summary>
        public virtual bool IsReadOnlydMode
        {
            get
            {
                return AccessMode == AccessLevel.READ_ONLY_LEVEL;
            }
        }
        /// <summary>
        /// Callback registered for AccessLevelChanged. IsReadOnlydMode is not raised again here.
        /// </summary>
        protected virtual void ChangeAccessLevel()
        {
            this.OnPropertyChanged("IsAdvancedMode");
            this.OnPropertyChanged("IsAdvancedModeAndSupportsFPGAUpdates");
            this.OnPropertyChanged("IsLinearMotorAndIsAdvancedMode");
        }

        /// <summary>
        /// Leaves Axis null. Nothing is added to a VM list, no message is registered, and
        /// AddProperty registers nothing until an axis is set.
        /// </summary>
        public AbstractViewModel()
        {
            this.messageBroker = ServiceLocator.Resolve<IMessageBroker>();
            this.dataService = ServiceLocator.Resolve<IAxisDataService>();
            this.propertyMap = new Dictionary<string, string>();
            this.connectionManager = ConnectionManager.getInstance();
            this.dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        public AbstractViewModel(DriveAxis axis) : this(axis, true)
        {
        }

        /// <summary>
        /// axis must not be null: the lock, the list and the message registration all dereference
        /// it. Axis is assigned first so the data service targets this axis before any subclass
        /// code runs.
        /// </summary>
        public AbstractViewModel(DriveAxis axis, bool addToVMList)
        {
            this.messageBroker = ServiceLocator.Resolve<IMessageBroker>();
            this.dataService = ServiceLocator.Resolve<IAxisDataService>();
            Axis = axis;
            if (addToVMList)
            {
                // RelatedVMList is shared by all view models of the axis, so each addition holds a
                // lock on the list itself.
                lock (axis.RelatedVMList)
                {
                    axis.RelatedVMList.Add(this);
                }
            }
            RefreshDelegate accessDl = ChangeAccessLevel;
            string accessMessage = "AccessLevelChanged";
            // The message name being registered must match the one being sent 
            // in order for the callback to be invoked when the message is sent.
            
            messageBroker.Register(accessMessage, accessDl, axis);

            // Created before the subclass constructor body runs, so AddProperty calls made there
            // find the map ready.
            this.propertyMap = new Dictionary<string, string>();

            this.connectionManager = ConnectionManager.getInstance();

            this.dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        #region Commands

        /// <summary>
        /// The worker's handlers are attached on first access, when the command is created, so they
        /// are attached exactly once. Reload therefore works only through a command obtained here.
        /// </summary>
        public virtual ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    reloadCommand = new DelegateCommand(
                        ReloadExecuted,
                        ReloadCanExecute);

                    uploader.DoWork += uploader_DoWork;
                    uploader.RunWorkerCompleted += uploader_RunWorkerCompleted;
                }

                return reloadCommand;
            }
        }

        /// <summary>
        /// Asks bindings to query ReloadCanExecute again once the worker has finished, so the
        /// control re-enables.
        /// </summary>
        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.reloadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Apart from the shared flag, this stops RunWorkerAsync from being called on a busy
        /// worker, which throws InvalidOperationException.
        /// </summary>
        private bool ReloadCanExecute()
        {
            return !uploader.IsBusy && !refreshViewIsBusy;
        }

        protected virtual void ReloadExecuted()
        {
            uploader.RunWorkerAsync();
        }
        /// <summary>
        /// Runs on a thread-pool thread, so ReloadViewSync and the property setters it invokes run
        /// off the UI thread.
        /// </summary>
        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            ReloadViewSync();
        }

        BackgroundWorker uploader = new BackgroundWorker();

        private readonly object reloadLock = new object();

        /// <summary>
        /// Reads every mapped object with ReadUpdated and assigns it by reflection, keeping writeEnabled
        /// false meanwhile so UpdateSync and UpdateObjectDictionary do nothing. reloadLock stops two
        /// reloads of the same instance from overlapping.
        /// </summary>
        public virtual void ReloadViewSync()
        {
            lock (reloadLock)
            {
                writeEnabled = false;
                try
                {
                for (int i = 0; i < this.propertyMap.Count; i++)
                {
                    // A Dictionary enumerates Keys and Values in matching order, so index i pairs
                    // a property with its object name. Both lists are rebuilt on every pass.
                    string propertyKey = this.propertyMap.Values.ToList()[i]; // end name
                    object newValue = this.dataService.ReadUpdated(propertyKey);
                    string propertyName = this.propertyMap.Keys.ToList()[i];
                    if(null != newValue)
                    {
                        // Throws if propertyName is not a public property of the runtime type,
                        // because GetProperty then returns null.
                        Type t = GetType().GetProperty(propertyName).PropertyType;
                        if (t.IsEnum)
                        {
                            // Enum values may arrive as float: 3f becomes "3", then short 3, then
                            // the enum member whose value is 3. A fractional value makes
                            // short.Parse throw, and nothing in this method catches it.
                            if(newValue is float)
                                newValue = short.Parse(newValue.ToString());
                            newValue = Enum.ToObject(t, newValue);
                        }
                    }
                    // A null read is assigned unchanged.
                    GetType().GetProperty(propertyName).SetValue(this, newValue, null);
                }
                }
                finally
                {
                    writeEnabled = true;
                }
            }
        }

        private readonly object updateSyncLock = new object();
        /// <summary>
        /// Re-reads a single mapped property. It returns at once while writeEnabled is false, that is, while
        /// another read is assigning values. Names missing from propertyMap are logged and skipped.
        /// </summary>
        public virtual void UpdateSync(string propertyName)
        {
            lock (updateSyncLock)
            {
                if (!writeEnabled)
                {
                    return;
                }
                if (!this.propertyMap.ContainsKey(propertyName))
                {
                    this.Log.Error(propertyName + " " + DriveResources.GetDriveAxisObjectNotFound);
                    return;
                }

                writeEnabled = false;
                try
                {
                string propertyKey = this.propertyMap[propertyName]; // end name
                object newValue = this.dataService.ReadUpdated(propertyKey);
                if(null != newValue)
                {
                    Type t = GetType().GetProperty(propertyName).PropertyType;
                    if (t.IsEnum)
                    {
                        if(newValue is float)
                            newValue = short.Parse(newValue.ToString());
                        newValue = Enum.ToObject(t, newValue);
                    }
                }
                GetType().GetProperty(propertyName).SetValue(this, newValue, null);
                }
                finally
                {
                    writeEnabled = true;
                }
            }
        }

        public virtual void SetActive()
        {
            this.RefreshContent();
        }

        public virtual void SetInactive()
        {
        }

        /// <summary>
        /// Full read of every mapped object using Read, not ReadUpdated. It is skipped for an
        /// inactive axis on an Ethernet connection and during a global upload; in both cases the
        /// properties keep their old values.
        /// </summary>
        public virtual void RefreshContent()
        {
            if (IsEthConnection && IsInactive)
            {
                return;
            }

            if (MainWindowViewModel.UploadInProgress)
            {
                return;
            }

            writeEnabled = false;

            for (int i = 0; i < this.propertyMap.Count; i++)
            {
                string propertyKey = this.propertyMap.Values.ToList()[i]; // end name

                object newValue = this.dataService.Read(propertyKey);
                string propertyName = this.propertyMap.Keys.ToList()[i];
                if(null != newValue)
                {
                    Type t = GetType().GetProperty(propertyName).PropertyType;
                    
                    if (t.IsEnum)
                    {
                        // Here a float that fails to parse, such as 2.5f, becomes 0, so the
                        // property gets the enum's zero value instead of an exception.
                        if(newValue is float)
                        {
                            try
                            {
                                newValue = short.Parse(newValue.ToString());
                            }
                            catch (Exception)
                            {
                                newValue = 0;
                            }
                        }
                        newValue = Enum.ToObject(t, newValue);
                    }
                }
                GetType().GetProperty(propertyName).SetValue(this, newValue, null);
            }
            writeEnabled = true;
        }
        #endregion

        #region PROPERTY COMMAND
        private DelegateCommand<Control> propertyCommand;
        /// <summary>
        /// Opens help for one field. The command parameter is that field's control.
        /// </summary>
        public ICommand PropertyCommand
        {
            get
            {
                if (this.propertyCommand == null)
                {
                    this.propertyCommand = new DelegateCommand<Control>(
                        PropertyExecuted,
                        PropertyCanExecute);
                }

                return this.propertyCommand;
            }
        }

        /// <summary>
        /// Enabled only for a TextBox bound through Text or a ComboBox bound through SelectedValue.
        /// The binding path must be a propertyMap key whose object name is non-empty and found by
        /// the data service. Since the path must equal the key exactly, a nested path such as A.B
        /// never matches. The upload and download checks below apply the same rule.
        /// </summary>
        private bool PropertyCanExecute(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            if (textBoxTextBindingExpression != null)
            {
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;

                if (this.propertyMap.Keys.Contains(activeProperty) == true)
                {
                    string activePropObjName = this.propertyMap[activeProperty];
                    if (activePropObjName != null)
                        if (activePropObjName != string.Empty)
                            if (this.dataService.GetODEntry(this.propertyMap[activeProperty]) != null)
                                return true;
                    return false; // cannot find
                }
            }
            return false;
        }

        /// <summary>
        /// Any failure while finding the entry, such as no binding or an unmapped path, is caught
        /// and leaves item null, which shows the not-found box. Otherwise help opens for the
        /// entry's ID.
        /// </summary>
        private void PropertyExecuted(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            ODEntry item = null;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            try
            {
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;
                item = this.dataService.GetODEntry(this.propertyMap[activeProperty]);
            }
            catch (Exception)
            {
            }

            if (item == null) // not found -> error
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowNotFoundText, UIStrings.DlgShowNotFoundTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            HelpProvider.Help help = new HelpProvider.Help();
            help.CallHelpByKeyWord(item.ID);
        }

        #endregion

        #region UPLOAD COMMAND

        private DelegateCommand<Control> upLoadCommand;

        public ICommand UpLoadCommand
        {
            get
            {
                if (this.upLoadCommand == null)
                {
                    this.upLoadCommand = new DelegateCommand<Control>(
                        UpLoadExecuted,
                        UpLoadCanExecute);
                }

                return this.upLoadCommand;
            }
        }

        private bool UpLoadCanExecute(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            if (textBoxTextBindingExpression != null)
            {
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;

                if (this.propertyMap.Keys.Contains(activeProperty) == true)
                {
                    string activePropObjName = this.propertyMap[activeProperty];
                    if (activePropObjName != null)
                        if (activePropObjName != string.Empty)
                            if (this.dataService.GetODEntry(this.propertyMap[activeProperty]) != null)
                                return true;
                    return false; // cannot find
                }
            }
            return false;
        }


        /// <summary>
        /// Re-reads one field's object with ReadUpdated and assigns it with writeEnabled false, so
        /// UpdateObjectDictionary writes nothing while it is assigned. Enum values go to
        /// Enum.ToObject, a float first becoming a short. Every exception is caught, and writeEnabled is restored
        /// after the catch.
        /// </summary>
        private void UpLoadExecuted(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            this.writeEnabled = false;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            try
            {
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;
                if (this.propertyMap.Keys.Contains(activeProperty) == true)
                {
                    string propertyKey = this.propertyMap[activeProperty]; // end name
                    object newValue = this.dataService.ReadUpdated(propertyKey);
                    
                    if(null != newValue)
                    {
                        Type t = GetType().GetProperty(activeProperty).PropertyType;
                        if (t.IsEnum)
                        {
                            if(newValue is float)
                                newValue = short.Parse(newValue.ToString());
                            newValue = Enum.ToObject(t, newValue);
                        }
                    }
                    GetType().GetProperty(activeProperty).SetValue(this, newValue, null);
                }
                else
                {
                    this.Log.Warn(DriveResources.GetDriveAxisObjectNotFound);
                }
            }
            catch (Exception)
            {
            }
            this.writeEnabled = true;
        }

        #endregion

        #region DOWNLOAD COMMAND

        private DelegateCommand<Control> downLoadCommand;

        public ICommand DownLoadCommand
        {
            get
            {
                if (this.downLoadCommand == null)
                {
                    this.downLoadCommand = new DelegateCommand<Control>(
                        DownLoadExecuted,
                        DownLoadCanExecute);
                }

                return this.downLoadCommand;
            }
        }

        private bool DownLoadCanExecute(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            if (textBoxTextBindingExpression != null)
            {
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;

                if (this.propertyMap.Keys.Contains(activeProperty) == true)
                {
                    string activePropObjName = this.propertyMap[activeProperty];
                    if (activePropObjName != null)
                        if (activePropObjName != string.Empty)
                            if (this.dataService.GetODEntry(this.propertyMap[activeProperty]) != null)
                                return true;
                    return false; // cannot find
                }
            }
            return false;
        }


        /// <summary>
        /// Takes the control's current text or selected value, converts it to the property's type
        /// and assigns it. writeEnabled stays true, so a setter that calls UpdateObjectDictionary writes the
        /// value to the drive. Convert.ChangeType parses strings using the current culture. A
        /// failed conversion is caught and the property keeps its previous value.
        /// </summary>
        private void DownLoadExecuted(Control parameter)
        {
            BindingExpression textBoxTextBindingExpression = null;
            if (parameter is TextBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(TextBox.TextProperty);
            }
            else if (parameter is ComboBox)
            {
                textBoxTextBindingExpression = parameter.GetBindingExpression(Selector.SelectedValueProperty);
            }
            try
            {
                object newValue = new object();
                string activeProperty = textBoxTextBindingExpression.ParentBinding.Path.Path;
                if (this.propertyMap.Keys.Contains(activeProperty) == true)
                {
                    if (parameter is TextBox)
                    {
                        newValue = parameter.GetValue(TextBox.TextProperty);
                    }
                    else if (parameter is ComboBox)
                    {
                        newValue = parameter.GetValue(Selector.SelectedValueProperty);
                    }
                    if (newValue != null)
                    {
                        Type t = GetType().GetProperty(activeProperty).PropertyType;
                        if (t.IsEnum)
                            newValue = Enum.ToObject(t, newValue);
                        else
                            newValue = Convert.ChangeType(newValue, t);
                    }
                    GetType().GetProperty(activeProperty).SetValue(this, newValue, null);
                }
                else
                {
                    this.Log.Warn(DriveResources.GetDriveAxisObjectNotFound);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion


        /// <summary>
        /// Cleared while values read from the drive are assigned. UpdateSync and
        /// UpdateObjectDictionary do nothing while it is false.
        /// </summary>
        protected bool writeEnabled = true;
        private readonly object writeLock = new object();

        // funzione che aggiorna l'object dictionary di una entry, 
        // in silent operation o write
        // non legge in output error msg ma come return false
        // l'eventuale return è sempre false se ci sono errori
        protected bool UpdateObjectDictionary(string propertyName, object value)
        {
            return UpdateObjectDictionary(propertyName, value, false);
        }

        /// <summary>
        /// Checks run in this order. A global upload or a false writeEnabled returns true without writing.
        /// Read-only mode, an unmapped name, a missing object or a value the service rejects each
        /// return false with a log entry. Otherwise the write result is returned, using SilentWrite
        /// when silent is set.
        /// </summary>
        protected bool UpdateObjectDictionary(string propertyName, object value, bool silent)
        {
            // Checked before the lock is taken, so during an upload callers see success although
            // nothing is written.
            if (MainWindowViewModel.UploadInProgress)
                return true;

            lock (writeLock)
            {
                if (!writeEnabled)
                {
                    return true;
                }
                if (IsReadOnlydMode)
                {
                    this.log.Error("Read Only Mode!!");
                    return false;
                }
                if (this.propertyMap.Keys.Contains(propertyName) == true)
                {
                    string propertyKey = this.propertyMap[propertyName]; // end name
                    // Looked up before any conversion or validation. A mapped name whose object is
                    // missing is logged with the object name, not the property name.
                    ODEntry item = this.dataService.GetODEntry(propertyKey);
                    // prima controlla se item != null
                    if (item == null)
                    {
                        this.Log.Error(propertyKey + ":" + DriveResources.GetDriveAxisObjectNotFound);
                        return false;
                    }
                    // Enum values are converted to the object's own value type before validation,
                    // so the service receives a number rather than an enum member.
                    if (GetType().GetProperty(propertyName).PropertyType.IsEnum)
                    {
                        Type t = this.dataService.GetODEntry(propertyKey).getValueType();
                        value = Convert.ChangeType(value, t, null);
                    }
                    if (!this.dataService.IsValidValue(propertyKey, value))
                    {
                        this.Log.Error(propertyName + ": " + DriveResources.GetDriveAxisInvalidValue);
                        return false;
                    }
                    else if(silent)
                        return this.dataService.SilentWrite(propertyKey, value);
                    else
                        return this.dataService.Write(propertyKey, value);
                }
                else
                {
                    this.Log.Error(propertyName + ": " + DriveResources.GetDriveAxisPropertyNameNotFound);
                    return false;
                }
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on whichever thread runs the setter, including the reload worker's thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members


        #region IDataErrorInfo Members

        /// <summary>
        /// There is no object-level error; validation happens per property through the indexer.
        /// </summary>
        public string Error { get { return null; } }

        /// <summary>
        /// Bindings that validate on data errors call this for each property. A mapped property
        /// gets whatever message the data service's IsValidValue sets for its current value. An
        /// unmapped Smorzamento is range-checked here for 0 to 2 inclusive, so 2.5 gives the
        /// damping-limits message and the default 1 gives none. All other properties return null.
        /// </summary>
        public virtual string this[string propertyName]
        {
            get
            {
                string error = null;
                {
                    if (this.propertyMap.ContainsKey(propertyName) && this.dataService != null)
                    {
                        string attributeKey = this.propertyMap[propertyName]; // end name
                        var newValue = GetType().GetProperty(propertyName).GetValue(this, null);
                        this.dataService.IsValidValue(attributeKey, newValue, out error);
                    }
                    else if (propertyName.Equals("Smorzamento"))
                    {
                        // Casts straight to float, so an unmapped Smorzamento property of any
                        // other type throws here.
                        float newValue = (float)GetType().GetProperty(propertyName).GetValue(this, null);
                        if (newValue < 0 || newValue > 2)
                            error = UIStrings.lblDampingRedLimits;
                    }
                }
                return error;
            }
        }


        #endregion // IDataErrorInfo Members

    }
}
