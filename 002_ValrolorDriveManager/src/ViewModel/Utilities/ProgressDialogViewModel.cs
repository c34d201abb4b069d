/*
 * Drives a progress dialog by running a ProgressDialogMethod over and over on a BackgroundWorker.
 * Each return value of Method becomes the progress percentage. The loop ends when that value
 * reaches 100 or drops to -1 or below, when CancelCommand requests cancellation, or when
 * CancelSync sets the stop flag. Completion of the worker raises RequestClose for the view. Method
 * must be set before BeginAsync, and the bindable properties raise PropertyChanged on every set.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// ViewModel class for the progress dialog window.
    /// </summary>
    public class ProgressDialogViewModel : INotifyPropertyChanged
    {
        private BackgroundWorker worker = new BackgroundWorker();

        private int progressBarValue;

        private string description;

        private bool isProgressBarIndeterminate;

        private DelegateCommand cancelCommand;

        /// <summary>
        /// Stop flag shared between CancelSync and the worker loop; the value "stop" ends the loop
        /// at its next check.
        /// </summary>
        String stopWorker = String.Empty;

        public ProgressDialogMethod Method { get; set; }

        public ProgressDialogViewModel()
        {
            
        }

        public int ProgressBarValue
        {
            get
            {
                return progressBarValue;
            }

            set
            {
                progressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        public String Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public bool IsProgressBarIndeterminate
        {
            get
            {
                return isProgressBarIndeterminate;
            }

            set
            {
                isProgressBarIndeterminate = value;
                OnPropertyChanged("IsProgressBarIndeterminate");
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(CancelCommandExecuted, CancelCommandCanExecute);
                }

                return cancelCommand;
            }
        }

        private bool CancelCommandCanExecute()
        {
            // The cancel command is enabled only while the worker is running.
            return worker.IsBusy;
        }

        private void CancelCommandExecuted()
        {
            // Only sets CancellationPending; the loop checks it before and after each Method call,
            // and Method can poll IsCancellationPending to stop sooner.
            worker.CancelAsync();
        }

        public event EventHandler RequestClose;


        /// <summary>
        /// Launch the Method in a Background Worker Thread.
        /// </summary>
        public void BeginAsync()
        {
            // Handlers are attached on every call, so calling BeginAsync twice on one instance
            // subscribes them twice.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancel the Method being executed in the Background Worker Thread.
        /// </summary>
        public void CancelSync()
        {
            // Returns after a fixed 100 ms sleep whether or not the worker has stopped by then.
            lock (stopWorker)
            {
                stopWorker = "stop";
            }
           
            // Wait for worker to finish or someone else finished him
            Thread.Sleep(100);
        }

        /// <summary>
        /// Returns if a request to cancel the execution of the Method has been placed.
        /// </summary>
        /// <returns>if the execution of the method is being cancelled.</returns>
        public bool IsCancellationPending()
        {
            return worker.CancellationPending;
        }

        /// <summary>
        /// Launches when the progress of the execution of the Method is reported
        /// by the Method thread.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the context captured by RunWorkerAsync, so when
            // started from the UI thread the bound progress bar is updated there.
            ProgressBarValue = e.ProgressPercentage;
        }

        /// <summary>
        /// Launches when the execution of the Method has ended execution.
        /// </summary>
        protected void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after normal completion, after cancellation, and when Method threw, since
            // BackgroundWorker reports all of them through RunWorkerCompleted; the error itself is
            // not inspected.
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Isolated worker thread method.
        /// Launches the Method and checks for its progress and cancellation.
        /// </summary>
        protected virtual void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                // ProgressBarValue is set by worker_ProgressChanged; a Method returning 40 and
                // then 100 ends the loop right after 100 is returned; returning
                // -1 stops it as well.
                if (ProgressBarValue >= 100 || ProgressBarValue <= -1 || worker.CancellationPending) break;

                lock (stopWorker)
                {
                    if (stopWorker.Equals("stop")) break;
                }

                int newProgress = Method();

                // Reports only changes: returns of 10, 10, 40 produce two reports.
                if (newProgress != ProgressBarValue)
                {
                    worker.ReportProgress(newProgress);
                }

                if (worker.CancellationPending || newProgress >= 100 || newProgress <= -1)
                {
                    break;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

}
