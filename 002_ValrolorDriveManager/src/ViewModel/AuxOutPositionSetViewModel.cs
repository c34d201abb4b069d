/*
 * Lets the user set two auxiliary-output trigger positions while the drive's internal actual
 * position is refreshed in the background. The constructor maps the three properties to their
 * dictionary entries. It then starts a BackgroundWorker that polls ActualPosition once a second,
 * but only if a connection exists at that moment, and finally calls RefreshContent. The copy
 * commands take the last polled ActualPosition and assign it through SetPosition0 or SetPosition1,
 * whose setters write it to the drive.
 */
using System.ComponentModel;
using System.Windows.Input;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class AuxOutPositionSetViewModel : AbstractViewModel
    {
        /// <summary>
        /// actualPosition is filled by the background polling, not by the user.
        /// </summary>
        private int actualPosition;
        public int ActualPosition
        {
            set
            {
                actualPosition = value;
                OnPropertyChanged("ActualPosition");
            }
            get
            {
                return actualPosition;
            }
        }
        private int setPosition0;
        public int SetPosition0
        {
            set
            {
                setPosition0 = value;
                OnPropertyChanged("SetPosition0");
                // The view is notified before the value is written to the drive.
                UpdateObjectDictionary("SetPosition0", value);
            }
            get
            {
                return setPosition0;
            }
        }
        private int setPosition1;
        public int SetPosition1
        {
            set
            {
                setPosition1 = value;
                OnPropertyChanged("SetPosition1");
                UpdateObjectDictionary("SetPosition1", value);
            }
            get
            {
                return setPosition1;
            }
        }

        #region Background worker
        /// <summary>
        /// The worker supports cancellation, and its loop checks CancellationPending once each
        /// second.
        /// </summary>
        BackgroundWorker PositionValueRefresh = new BackgroundWorker();

        private void PositionValueRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When polling stops, commands are asked to re-evaluate whether they can run.
            CommandManager.InvalidateRequerySuggested();
        }
  
        private void PositionValueRefresh_DoWork(object sender, DoWorkEventArgs e)
        {
            // The loop ends when the connection drops or cancellation is requested. A value read
            // just before a disconnect stays as the last one shown.
            while (connectionManager.IsConnected && !PositionValueRefresh.CancellationPending)
            {
                // Not UpdateSync, which drops any position the user sets while it reads.
                ActualPosition = System.Convert.ToInt32(dataService.ReadUpdated("posActualInternalValue"));
                // Each pass reads ActualPosition and then sleeps for 1000 ms, so the shown
                // position can be up to about a second old.
                System.Threading.Thread.Sleep(1000);
            }

        }
        #endregion

        public AuxOutPositionSetViewModel(DriveAxis axis) : base(axis)
        {
            AddProperty("ActualPosition", "posActualInternalValue");
            // The two trigger positions are elements 0 and 1 of the same positionForAuxOut entry.
            AddProperty("SetPosition0", "positionForAuxOut[0]");
            AddProperty("SetPosition1", "positionForAuxOut[1]");

            #region Background refeshing
            PositionValueRefresh.DoWork += new DoWorkEventHandler(PositionValueRefresh_DoWork);
            PositionValueRefresh.RunWorkerCompleted += new RunWorkerCompletedEventHandler(PositionValueRefresh_RunWorkerCompleted);
            PositionValueRefresh.WorkerSupportsCancellation = true;
            // The worker starts only if the axis is connected when the view model is built. A
            // later connection does not start it from this code.
            if (!PositionValueRefresh.IsBusy && connectionManager.IsConnected)
            {
                PositionValueRefresh.RunWorkerAsync();
            }
            #endregion
            // RefreshContent runs after the worker has started, so it can overlap the first
            // background read.
            RefreshContent();
        }

        #region Commands
        private DelegateCommand okCommand;
        /// <summary>
        /// OK command.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// OK can execute.
        /// </summary>
        /// <returns>true if can execute otherwise false.</returns>
        private bool OKCanExecute()
        {
            return true;
        }

        /// <summary>
        /// OK executed.
        /// </summary>
        private void OKExecuted()
        {

        }

        private DelegateCommand copyActPosToPos0;
        public ICommand CopyActPosToPos0
        {
            get
            {
                if (copyActPosToPos0 == null)
                {
                    copyActPosToPos0 = new DelegateCommand( CopyActPosToPos0Executed, CopyActPosToPos0CanExecute );
                }
                return copyActPosToPos0;
            }
        }

        private bool CopyActPosToPos0CanExecute()
        {
            return true;
        }

        private void CopyActPosToPos0Executed()
        {
            // This copies the last polled position, not a fresh read, and the SetPosition0 setter
            // writes it to the drive.
            SetPosition0 = ActualPosition;
        }

        private DelegateCommand copyActPosToPos1;
        public ICommand CopyActPosToPos1
        {
            get
            {
                if (copyActPosToPos1 == null)
                {
                    copyActPosToPos1 = new DelegateCommand( CopyActPosToPos1Executed, CopyActPosToPos1CanExecute );
                }
                return copyActPosToPos1;
            }
        }

        private bool CopyActPosToPos1CanExecute()
        {
            return true;
        }

        private void CopyActPosToPos1Executed()
        {
            // This works the same way as CopyActPosToPos0Executed, but writes trigger position 1.
            SetPosition1 = ActualPosition;
        }
        #endregion
    }
}
