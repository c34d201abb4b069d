/*
 * Drives a wait dialog: each constructor picks a localized message and chooses between a progress
 * bar and an animated image from the operation kind. The caller then assigns Method and calls
 * BeginAsync. BeginAsync runs Method on a background worker thread and stores its boolean return
 * in Result. When the work ends it raises RequestClose so the view can close the dialog. The view
 * reads OperationMsgType, IsProgressBarVisible and IsGifVisible, with changes announced through
 * PropertyChanged.
 */
using Valrolor.DriveManager.Model;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Controls;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    public class WaitDialogViewModel
    {
        #region Memmber Variables
        /// <summary>
        /// Set only by the two-argument constructor and left null by the one-argument one. It is
        /// protected and not read by this class.
        /// </summary>
        protected DriveAxis wdAxis;
        private string operationMsgType;
        private bool isGifVisible;
        /// <summary>
        /// Defaults to true, so an operation kind the constructors do not handle shows the progress
        /// bar and no image.
        /// </summary>
        private bool isProgressBarVisible = true;
        #endregion

        #region Properties
        /// <summary>
        /// The operation to run. It must be assigned before BeginAsync, because worker_DoWork calls
        /// it without a null check.
        /// </summary>
        public WaitDialogMethod Method { get; set; }
        /// <summary>
        /// Raised once the background work has ended, so the view can close the dialog.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Holds the value returned by Method. It is set to false if Method throws.
        /// </summary>
        public bool Result { get; set; }

        public string OperationMsgType
        {
            get
            {
                return this.operationMsgType;
            }
            set { operationMsgType = System.Convert.ToString(value); OnPropertyChanged("OperationMsgType"); }
        }

        public bool IsProgressBarVisible
        {
            get
            {
                return this.isProgressBarVisible;
            }
            // Also sets the image flag to the opposite value, so exactly one indicator is shown.
            // For example, setting false makes IsGifVisible true.
            set { isProgressBarVisible = value; isGifVisible = !value; OnPropertyChanged("IsProgressBarVisible"); }
        }

        public bool IsGifVisible
        {
            get
            {
                return this.isGifVisible;
            }
            set { isGifVisible = value; OnPropertyChanged("IsGifVisible"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only SaveParameters and ConversionParameters show a progress bar; every other listed
        /// kind shows the image instead. An unlisted kind leaves OperationMsgType null and keeps
        /// the field defaults.
        /// </summary>
        public WaitDialogViewModel(DialogTypeEnum OperationType, DriveAxis axis)
        {
            this.wdAxis = axis;
            switch (OperationType)
            {
                case DialogTypeEnum.SaveParameters:
                    this.OperationMsgType = Resources.UIStrings.labelSaveParameters;
                    this.IsProgressBarVisible = true;
                    break;

                case DialogTypeEnum.ConversionParameters:
                    this.OperationMsgType = Resources.UIStrings.labelConversionParameters;
                    this.IsProgressBarVisible = true;
                    break;

                case DialogTypeEnum.TransferFiles:
                    this.OperationMsgType = Resources.UIStrings.labelCopyingData;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ReloadParameters:
                    this.OperationMsgType = Resources.UIStrings.labelReloadParameters;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ResetDrive:
                    this.OperationMsgType = Resources.UIStrings.labelResetDrive;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ConnectDrive:
                    this.OperationMsgType = Resources.UIStrings.labelConnectingDrive;
                    this.IsProgressBarVisible = false;
                    break;
                case DialogTypeEnum.EraseParameters:
                    this.OperationMsgType = Resources.UIStrings.labelEraseParamsAndResetDrive;
                    this.IsProgressBarVisible = false;
                    break;
                case DialogTypeEnum.DeletePsuFaults:
                    this.OperationMsgType = Resources.UIStrings.labelResettingPsuFaults;
                    this.IsProgressBarVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Uses the same kind-to-message mapping as the constructor above but never sets wdAxis.
        /// </summary>
        public WaitDialogViewModel(DialogTypeEnum OperationType)
        {
            switch (OperationType)
            {
                case DialogTypeEnum.SaveParameters:
                    this.OperationMsgType = Resources.UIStrings.labelSaveParameters;
                    this.IsProgressBarVisible = true;
                    break;

                case DialogTypeEnum.ConversionParameters:
                    this.OperationMsgType = Resources.UIStrings.labelConversionParameters;
                    this.IsProgressBarVisible = true;
                    break;

                case DialogTypeEnum.TransferFiles:
                    this.OperationMsgType = Resources.UIStrings.labelCopyingData;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ReloadParameters:
                    this.OperationMsgType = Resources.UIStrings.labelReloadParameters;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ResetDrive:
                    this.OperationMsgType = Resources.UIStrings.labelResetDrive;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.ConnectDrive:
                    this.OperationMsgType = Resources.UIStrings.labelConnectingDrive;
                    this.IsProgressBarVisible = false;
                    break;

                case DialogTypeEnum.EraseParameters:
                    this.OperationMsgType = Resources.UIStrings.labelEraseParamsAndResetDrive;
                    this.IsProgressBarVisible = false;
                    break;
                case DialogTypeEnum.DeletePsuFaults:
                    this.OperationMsgType = Resources.UIStrings.labelResettingPsuFaults;
                    this.IsProgressBarVisible = false;
                    break;
            }
        }
        #endregion

        #region Public Methods
        public void BeginAsync()
        {
            // A new worker is created on every call, so calling BeginAsync twice starts two runs,
            // and each raises RequestClose.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // Returns immediately, and DoWork then runs on a thread-pool thread.
            worker.RunWorkerAsync();
        }
        #endregion

        #region Methods
        /// <summary>
        /// This method is called when work has been completed.
        /// </summary>
        protected void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Copying the delegate to a local before the null check keeps a handler removed in
            // between from causing a null call. BackgroundWorker raises this event on the
            // synchronization context that called RunWorkerAsync, so it runs on the UI thread when
            // BeginAsync was called from there. It fires even when the work threw, in which case
            // Result is set to false first.
            if (e.Error != null)
            {
                Result = false;
            }

            EventHandler handler = RequestClose;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method is responsible for doing the actual work and is executed on a separte thread.
        /// </summary>
        protected virtual void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread, so Method must not touch UI elements. An exception thrown
            // here is caught by BackgroundWorker and passed to the completed handler, which sets
            // Result to false.
            Result = Method();
        }
        #endregion

        #region Property Changed Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies bindings that the named property changed; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
