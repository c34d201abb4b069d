/*
 * Lets the user set two auxiliary-output positions, optionally by copying the drive's actual
 * position, which a background loop keeps refreshing while connected. The constructor pairs three
 * properties with drive objects through AddProperty, starts a BackgroundWorker if a connection is
 * up, and then calls RefreshContent. The worker reads ActualPosition from the drive about once a
 * second until the connection drops or cancellation is pending. When it finishes, WPF is asked to
 * re-query command states. The copy commands assign ActualPosition to SetPosition0 or
 * SetPosition1, whose setters notify the view and pass the value to UpdateObjectDictionary.
 */
using Valrolor.DriveManager.Model;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    internal class AuxOutPositionSetViewModel : AbstractViewModel
    {
        private int actualPosition;
        /// <summary>
        /// Property which holds the command function of 'Actual Position' value
        /// </summary>
        public int ActualPosition
        {
            set
            {
                actualPosition = value;
                // This setter only notifies the view. Unlike the two set positions, it never
                // passes its value to UpdateObjectDictionary.
                OnPropertyChanged("ActualPosition");
            }
            get { return actualPosition; }
        }

        private int setPosition0;
        /// <summary>
        /// Property which holds the command function of 'Set position0' value
        /// </summary>
        public int SetPosition0
        {
            set
            {
                setPosition0 = value;
                OnPropertyChanged("SetPosition0");
                // The view is notified before the value is passed to UpdateObjectDictionary.
                UpdateObjectDictionary("SetPosition0", value);
            }
            get { return setPosition0; }
        }

        private int setPosition1;
        /// <summary>
        /// Property which holds the command function of 'Set position1' value
        /// </summary>
        public int SetPosition1
        {
            set
            {
                setPosition1 = value;
                OnPropertyChanged("SetPosition1");
                UpdateObjectDictionary("SetPosition1", value);
            }
            get { return setPosition1; }
        }
        /// <summary>
        /// One worker is created per instance, and its handlers are attached once in the
        /// constructor.
        /// </summary>
        BackgroundWorker PositionValueRefresh = new BackgroundWorker();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis"></param>
        public AuxOutPositionSetViewModel(DriveAxis axis) : base(axis)
        {
            this.AddProperty("ActualPosition", "posActualInternalValue");
            this.AddProperty("SetPosition0", "positionForAuxOut[0]");
            this.AddProperty("SetPosition1", "positionForAuxOut[1]");
            PositionValueRefresh.DoWork += new DoWorkEventHandler(PositionValueRefresh_DoWork);
            PositionValueRefresh.RunWorkerCompleted += new RunWorkerCompletedEventHandler(PositionValueRefresh_RunWorkerCompleted);
            PositionValueRefresh.WorkerSupportsCancellation = true;
            // The poll starts only if a connection exists when the view model is built. Nothing in
            // this class starts it again if a connection appears later.
            if (!PositionValueRefresh.IsBusy && connectionManager.IsConnected)
                PositionValueRefresh.RunWorkerAsync();
            RefreshContent();
        }
        private void PositionValueRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Prompts WPF to re-evaluate every command's CanExecute once polling stops.
            CommandManager.InvalidateRequerySuggested();
        }

        private void PositionValueRefresh_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both conditions are checked only between passes, so after a disconnect or
            // cancellation the loop can still sleep for up to one more second before exiting.
            while (connectionManager.IsConnected && !PositionValueRefresh.CancellationPending)
            {
                // This runs on the worker thread, once per pass, and is the only source of fresh
                // ActualPosition values in this class.
                ActualPosition = System.Convert.ToInt32(dataService.ReadUpdated("posActualInternalValue"));
                //Actual position refresh in Auxout page
                Thread.Sleep(1000);
            }
        }
        #region Command Implementation

        /// <summary>
        /// Variable for ok command function for ok command
        /// </summary>
        DelegateCommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// OK Command can execute
        /// </summary>
        /// <returns></returns>
        private bool OKCanExecute()
        {
            // Always true, and OKExecuted does nothing, so the command performs no action of its
            // own.
            return true;
        }

        /// <summary>
        /// OK Command executed
        /// </summary>
        private void OKExecuted()
        {
            //nothing to do here for ok button
        }

        /// <summary>
        /// Variable for copy command function for copy command
        /// </summary>
        DelegateCommand copyActPosToPos0;
        public ICommand CopyActPosToPos0
        {
            get
            {
                if (copyActPosToPos0 == null)
                {
                    copyActPosToPos0 = new DelegateCommand(CopyActPosToPos0Executed, CopyActPosToPos0CanExecute);
                }
                return copyActPosToPos0;
            }
        }

        /// <summary>
        /// Copy Command can execute
        /// </summary>
        /// <returns></returns>
        private bool CopyActPosToPos0CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Copy Command executed
        /// </summary>
        private void CopyActPosToPos0Executed()
        {
            // This copies the last polled value, which can be up to about one second old. The
            // SetPosition0 setter then forwards it to UpdateObjectDictionary.
            SetPosition0 = ActualPosition;
        }

        /// <summary>
        /// Variable for copy command function for copy command
        /// </summary>
        DelegateCommand copyActPosToPos1;
        public ICommand CopyActPosToPos1
        {
            get
            {
                if (copyActPosToPos1 == null)
                {
                    copyActPosToPos1 = new DelegateCommand(CopyActPosToPos1Executed, CopyActPosToPos1CanExecute);
                }
                return copyActPosToPos1;
            }
        }

        /// <summary>
        /// Copy Command can execute
        /// </summary>
        /// <returns></returns>
        private bool CopyActPosToPos1CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Copy Command executed
        /// </summary>
        private void CopyActPosToPos1Executed()
        {
            // As with position 0, the copied value is only as fresh as the last one-second poll,
            // and the SetPosition1 setter forwards it.
            SetPosition1 = ActualPosition;
        }
        #endregion Command Implementation
    }
}
