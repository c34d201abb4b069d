/*
 * Drives the drive's data logger through its control states and collects the recorded bytes.
 * StartRecording writes the start state and, if the drive accepts it, runs a BackgroundWorker. The
 * worker's DoWork polls the drive's control and progress entries about every 10 ms while it waits
 * for the trigger and records. It then either waits for the drive to finish saving to SD, or reads
 * the recording size and copies the buffer into rawData in chunks. Progress goes through
 * recording_ProgressChanged, and recording_RunWorkerCompleted returns the drive to Configuration
 * and hands rawData to the callback. StopRecording requests cancellation, while DownloadFile
 * fetches a finished recording synchronously.
 */
using Valrolor.IO.CANopen;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public class DataLogger : AbstractViewModel
    {
        OnRecordingDone onRecordingDone;

        DataLoggerError dlError;
        uint recordingSize;
        OutputModeEnum outputMode;
        /// <summary>
        /// 10240 × 500 = 5,120,000 bytes, the size of the single rawData buffer that every upload
        /// fills.
        /// </summary>
        const uint maxMemSize = 10240 * 500;

        private string dlStep;
        private byte dlProgress;
        private DataLoggerControl dlControl;

        #region Properties
        public DataLoggerError DLError
        {
            get
            {
                return dlError;
            }
            set
            {
                dlError = value;
                OnPropertyChanged("DLError");
            }
        }

        public uint RecordingSize
        {
            get
            {
                return recordingSize;
            }
            set
            {
                recordingSize = value;
                OnPropertyChanged("RecordingSize");
            }

        }

        public OutputModeEnum OutputMode
        {
            get
            {
                return outputMode;
            }
            set
            {
                outputMode = value;
            }

        }

        public string DLStep
        {
            get
            {
                return dlStep;
            }
            set
            {
                dlStep = value;
                OnPropertyChanged("DLStep");
            }
        }

        public byte DLProgress
        {
            get
            {
                return dlProgress;
            }
            set
            {
                // A value of 0 is stored as 1 and a value of 100 is stored as 0, so a stored 0
                // marks a count that reached 100, while 57 stays 57.
                dlProgress = System.Math.Max(value, (byte)1); // don't allow a value of 0
                if (dlProgress == 100)
                {
                    dlProgress = 0;
                }
                OnPropertyChanged("DLProgress");
            }
        }

        public bool UpdateDLControl()
        {
            // Takes a snapshot of the state, re-reads the state from the drive and returns true
            // when the drive's value differs from the snapshot.
            DataLoggerControl dLControl = DLControl;
            UpdateSync("DLControl");
            if (dLControl != DLControl)
            {
                return true;
            }
            return false;
        }

        public DataLoggerControl DLControl
        {
            get
            {
                return dlControl;
            }
            set
            {
                dlControl = value;
                // Each state also sets the DLStep label; values not listed leave the previous
                // label in place.
                switch (dlControl)
                {
                    case DataLoggerControl.Configuration:
                        DLStep = string.Empty;
                        break;
                    case DataLoggerControl.WatingForTrigger:
                        DLStep = UIStrings.labelDLStepWaitingForTrigger;
                        break;
                    case DataLoggerControl.Recording:
                        DLStep = UIStrings.labelDLStepSampling;
                        break;
                    case DataLoggerControl.ReadyForDownload:
                        DLStep = UIStrings.labelDLStepDownloading;
                        break;
                    case DataLoggerControl.SavingOnSD:
                        DLStep = UIStrings.labelDLStepSaving;
                        break;
                    case DataLoggerControl.Waiting:
                        DLStep = "Waiting";
                        break;
                    case DataLoggerControl.CancellingOperation:
                        DLStep = UIStrings.labelDLStepCancelledByUser;
                        break;
                    default:
                        break;
                }

                // Every assignment, including those made from the worker thread, is written to the
                // drive before listeners are notified.
                UpdateObjectDictionary("DLControl", dlControl, true);
                OnPropertyChanged("DLControl");
            }
        }
        BackgroundWorker recordingWorker = new BackgroundWorker();
        /// <summary>
        /// Allocated once per instance and reused, so the array handed to the recording callback is
        /// overwritten by the next upload.
        /// </summary>
        byte[] rawData = new byte[maxMemSize];
        #endregion
        public DataLogger(Model.DriveAxis axis) : base(axis)
        {
            AddProperty("DLControl", "dlgctrl");
            AddProperty("DLProgress", "dlgcnt");
            AddProperty("DLError", "dlgerr");
            AddProperty("FunctionTrigger", "fcntrg");
            AddProperty("ActualPosition", "positionActualValue");

            // Both progress reporting and cancellation must be enabled, or ReportProgress and
            // CancelAsync throw InvalidOperationException.
            recordingWorker.WorkerReportsProgress = true;
            recordingWorker.DoWork += new DoWorkEventHandler(recording_DoWork);
            recordingWorker.ProgressChanged += new ProgressChangedEventHandler(recording_ProgressChanged);
            recordingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(recording_RunWorkerCompleted);
            recordingWorker.WorkerSupportsCancellation = true;
        }
        
        private void recording_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Values 0 and 100 are treated as end markers. DoWork forwards DLProgress, whose
            // setter turns 100 into 0, so a drive count of 100 arrives here as 0; uploadMemory
            // caps its reports at 99.
            if (e.ProgressPercentage == 0 || e.ProgressPercentage == 100)
            {
                DLProgress = 0;
                RecordingInProgress = false;
                if (e.ProgressPercentage == 0)
                {
                    RecordingDone = false;
                    // On a report of 0 the error entry is re-read, so the view shows the drive's
                    // current error.
                    UpdateSync("DLError");
                    OnPropertyChanged("DLError");
                }
            }
            else
            {
                DLProgress = (byte)e.ProgressPercentage;
                RecordingInProgress = true;
                RecordingDone = false;
            }
        }

        /// <summary>
        /// Copies recordingSize bytes from repeated reads of dlgbuf into rawData, taking from each
        /// read only as many bytes as are still missing. The argument e is used only when checkStop
        /// is true, which lets DownloadFile pass null. A failed read rethrows at once, leaving
        /// rawData partly filled and skipping the final sleep.
        /// </summary>
        private void uploadMemory(bool checkStop, System.ComponentModel.DoWorkEventArgs e)
        {
            uint expectedRead = recordingSize;
            uint toBeRead = expectedRead;
            uint rawDataIdx = 0;

            while (toBeRead > 0)
            {
                byte[] buff;

                try
                {
                    buff = (byte[])AxisDataService.ReadUpdated("dlgbuf");
                }
                catch (Exception)
                {
                    // If we are unable to retrieve data, abort the read and pass the error on
                    throw;
                }

                // Example: 1000 bytes expected with 256-byte reads gives chunks of 256, 256, 256
                // and 232.
                uint bytesInBuffToRead = Math.Min(toBeRead, (uint)buff.Length);

                Array.Copy(buff, 0, rawData, rawDataIdx, bytesInBuffToRead);
                toBeRead -= bytesInBuffToRead;
                rawDataIdx += bytesInBuffToRead;

                // Percentage of bytes copied: 250 of 1000 gives 100 / 4 = 25. It is capped at 99
                // because ProgressChanged treats 100 as an end marker.
                int percDone = (int)(100 / ((double)expectedRead / (double)rawDataIdx));
                recordingWorker.ReportProgress(Math.Min(percDone, 99));

                // chek for CancelOperation when checkStop is required
                if (checkStop && (recordingWorker.CancellationPending == true))
                {
                    // Cancellation is checked only after a chunk has been copied and reported.
                    e.Cancel = true;
                    DLControl = DataLoggerControl.Configuration;
                    DLProgress = 0;
                    return;
                }
            }
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Create the filename for the next DL file
        /// </summary>
        public string SaveFile()
        {
            // Builds a name of the form yyyy.MM.dd_HH.mm.ss.fff from the local time; no file is
            // created or written here.
            String fileA = string.Empty;
            DateTime now = DateTime.Now;
            fileA += now.ToString("yyyy") + ".";
            fileA += now.ToString("MM") + ".";
            fileA += now.ToString("dd") + "_";
            fileA += now.ToString("HH") + ".";
            fileA += now.ToString("mm") + ".";
            fileA += now.ToString("ss") + ".";
            fileA += now.ToString("fff");

            return fileA;
        }

        private void recording_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            DLProgress = 100;
            System.Threading.Thread.Sleep(10);
            DLProgress = 0;

            // A cancelled run steps the drive through ReadyForDownload back to Configuration, and
            // each state is written twice: once by the setter and once explicitly.
            if (e.Error != null)
            {
                RecordingInProgress = false;
                RecordingDone = false;
                DLControl = DataLoggerControl.Configuration;
                UpdateObjectDictionary("DLControl", DLControl);
                UpdateSync("DLError");
                OnPropertyChanged("DLError");
            }
            else if (e.Cancelled)
            {
                DLControl = DataLoggerControl.ReadyForDownload;
                UpdateObjectDictionary("DLControl", DLControl);
                System.Threading.Thread.Sleep(10);
                DLControl = DataLoggerControl.Configuration;
                UpdateObjectDictionary("DLControl", DLControl);
            }
            else if (recordingDone)
            {
                // A finished run returns the drive to Configuration before the callback receives
                // rawData. If neither branch applies, as after an aborted recording, no callback
                // is made.
                DLControl = DataLoggerControl.Configuration;
                UpdateObjectDictionary("DLControl", DLControl);
                System.Threading.Thread.Sleep(10);
                onRecordingDone(rawData);
            }
            // Makes WPF re-query CanExecute on commands, now that the recording state has changed.
            CommandManager.InvalidateRequerySuggested();

        }

        private void recording_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a pool thread, so every DLControl and DLProgress assignment here writes to
            // the drive from that thread.
            var worker = sender as BackgroundWorker;
            UpdateSync("DLControl");
            // Polls about every 10 ms while the drive waits for the trigger or records, forwarding
            // its progress count to ProgressChanged.
            while (DLControl == DataLoggerControl.WatingForTrigger || DLControl == DataLoggerControl.Recording)
            {
                UpdateSync("DLProgress");
                recordingWorker.ReportProgress((int)DLProgress);
                System.Threading.Thread.Sleep(10);
                UpdateSync("DLControl");
                
                // check for CancelOperation
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    // Setting e.Cancel makes the completed handler take its cancelled branch, and
                    // CancellingOperation is written to the drive.
                    DLControl = DataLoggerControl.CancellingOperation;
                    DLProgress = 0;
                    return;
                }
            }

            // Relies on the numeric order of DataLoggerControl: a state below ReadyForDownload
            // after the loop means the drive left recording with no data to fetch. Reporting 0
            // makes ProgressChanged clear the flags and re-read DLError.
            if (DLControl < DataLoggerControl.ReadyForDownload)
            {
                // It seems that the DL has been aborted before end of recording
                DLControl = DataLoggerControl.Configuration;
                recordingWorker.ReportProgress(0);
                // check for CancelOperation
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    DLControl = DataLoggerControl.CancellingOperation;
                    DLProgress = 0;
                }
                return;
            }

            // OutputMode decides whether the drive keeps the data on its SD card or this code
            // uploads it.
            if (outputMode == OutputModeEnum.SAVE_ON_SD)
            {
                // On SD load and saving into file
                DLControl = DataLoggerControl.SavingOnSD;
                // Waits until the drive itself moves out of SavingOnSD. No bytes are uploaded in
                // this branch, so the callback later receives rawData as it already stands.
                while (DLControl == DataLoggerControl.SavingOnSD)
                {
                    UpdateSync("DLProgress");
                    recordingWorker.ReportProgress(DLProgress == 0 ? 99 : (int)DLProgress);
                    System.Threading.Thread.Sleep(10);
                    UpdateSync("DLControl");
                    
                    // check for CancelOperation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        DLControl = DataLoggerControl.CancellingOperation;
                        DLProgress = 0;
                        return;
                    }
                }
                RecordingInProgress = false;
                RecordingDone = true;
            }
            else
            {
                // No SD
                recordingSize = (uint)dataService.ReadUpdated("dlgsiz");
                // The size is read from dlgsiz first because uploadMemory copies exactly
                // recordingSize bytes, checking for cancellation after each chunk.
                uploadMemory(true, e); //true for checkStop
                // If uploadMemory set e.Cancel, the completed handler takes its cancelled branch
                // regardless of RecordingDone.
                RecordingInProgress = false;
                RecordingDone = true;
            }
        }

       /// <summary>
       /// Blocks the caller while the drive reports Recording. It then uploads, without
       /// cancellation checks, only if the drive is in ReadyForDownload; any other state, including
       /// WatingForTrigger, returns null. The returned array is the shared rawData buffer.
       /// </summary>
       public byte[] DownloadFile()
       {
            UpdateSync("DLControl");
            while (DLControl == DataLoggerControl.Recording)
            {
                System.Threading.Thread.Sleep(10);
                UpdateSync("DLControl");
            }
            if (DLControl == DataLoggerControl.ReadyForDownload)
            {
                recordingSize = (uint)dataService.ReadUpdated("dlgsiz");
                uploadMemory(false, null);
                RecordingInProgress = false;
                RecordingDone = true;
                return rawData;
            }

            return null;
        }

        public ViewModel.UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                return this.dataService.Axis.FactorGroup;
            }
        }

        sbyte functionTrigger;

        float actualPosition;

        bool recordingInProgress;
        bool recordingDone;

        public sbyte FunctionTrigger
        {
            get
            {
                return functionTrigger;
            }

            set
            {
                functionTrigger = value;
                UpdateObjectDictionary("FunctionTrigger", functionTrigger);
                OnPropertyChanged("FunctionTrigger");
            }
        }

        public float ActualPosition
        {
            get
            {
                return actualPosition;
            }

            set
            {
                // Converts drive increments to user units and rounds to two decimals: 12346 with a
                // factor of 0.001 gives 12.35.
                this.actualPosition = (float) System.Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("ActualPosition");
            }
        }

        public bool RecordingInProgress
        {
            get
            {
                return recordingInProgress;
            }

            set
            {
                recordingInProgress = value;
                OnPropertyChanged("RecordingInProgress");
            }
        }

        public bool RecordingDone
        {
            get
            {
                return recordingDone;
            }

            set
            {
                recordingDone = value;
                OnPropertyChanged("RecordingDone");
            }
        }

        #region Methods

        public void StartRecording(OnRecordingDone onRecordingDone)
        {
            this.onRecordingDone = onRecordingDone;
            DLError = DataLoggerError.NO_ERROR;
            // Configuration is written before WatingForTrigger, so the drive always sees a
            // transition into the trigger wait.
            DLControl = DataLoggerControl.Configuration;

            DLControl = DataLoggerControl.WatingForTrigger;

            // Reading the state back tells whether the drive accepted the start. If it stayed in
            // Configuration, the error entry is refreshed and no worker is started.
            UpdateSync("DLControl");
            if (DLControl == DataLoggerControl.Configuration)
            {
                UpdateSync("DLError");
                OnPropertyChanged("DLError");
                return;
            }

            recordingWorker.WorkerSupportsCancellation = true;
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy, so a
            // new recording can start only after the completed handler has run.
            recordingWorker.RunWorkerAsync();
        }

        public void StopRecording()
        {
            // CancelAsync only sets CancellationPending, which DoWork notices at its next poll,
            // while Configuration is written to the drive straight away.
            recordingWorker.CancelAsync();
            DLControl = DataLoggerControl.Configuration;
            RecordingInProgress = false;
            RecordingDone = false;
        }
        #endregion
    }
}
