/*
 * Presents one resolver interface to the view and keeps its settings and status in step with a
 * copy of the drvtrdstc words. The Strutturona setter is the hub: it decodes the theta angle from
 * two words and the resolver state and option bits from the flags word, raises notifications, and
 * sends words back through UpdateObjectDictionary under the conditions it checks.
 * TransducerElement1–3, ThetaAngle before 1.0.0, Sin2Cos2Tolerant and LongCableCompensation all
 * edit the array and then run that setter. Cable compensation starts from a command, is tracked by
 * a BackgroundWorker that polls the flags until the resolver state leaves its compensation range,
 * and shows up in CompensationNeeded, CompensationInProgress and CompensationDone.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class ResolverViewModel : AbstractViewModel
    {
        private const int FLAGS_OFFSET = 38;
        private const int THETA_OFFSET = 42;

        /// <summary>
        /// Bit masks within the flags word at optionOffset + FLAGS_OFFSET. Bits 8–11 (0x0f00) are
        /// read separately as the resolver state.
        /// </summary>
        private const ushort CABLE_COMP_DONE_MASK = 0x0040;
        private const ushort USE_FIR_FILTER_MASK = 0x1000;
        private const ushort USE_SIN2COS2_TOLERANT_MASK = 0x2000;
        private const ushort USE_LONG_CABLE_COMP_MASK = 0x4000;
        private const ushort PHASING_DONE_MASK = 0x0001;        

        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        private ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        /// <summary>
        /// Set by the Strutturona setter when the tolerant bit differs from sin2Cos2Tolerant, and
        /// cleared when it does not, so it reflects only the latest decode.
        /// </summary>
        private bool sin2cos2limit_changed = false;

        public ushort[] Strutturona
        {
            get { return strutturona; }
            
            set
            {
                strutturona = value;
                // These locals record what this decode changed, so the write-back below sends the
                // theta words and raises the option notifications only when they are affected.
                bool thetaAngleChanged = false;
                bool longCableCompChanged = false;

                byte[] theta = new byte[4];
                // The word at THETA_OFFSET gives bytes 0–1 of a float and the next word bytes 2–3.
                // On little-endian hardware, words 0x0000 and 0x3F80 decode to 1.0f.
                theta[0] = (byte)(strutturona[optionOffset + THETA_OFFSET] & 0x00ff);
                theta[1] = (byte)((strutturona[optionOffset + THETA_OFFSET] & 0xff00) >> 8);
                theta[2] = (byte)(strutturona[optionOffset + THETA_OFFSET + 1] & 0x00ff);
                theta[3] = (byte)((strutturona[optionOffset + THETA_OFFSET + 1] & 0xff00) >> 8);

                // A float equal to the stored angle counts as no change. NaN never compares equal,
                // so a NaN angle is flagged as changed on every decode.
                if (BitConverter.ToSingle(theta, 0) != thetaAngle)
                {
                    thetaAngleChanged = true;
                    thetaAngle = BitConverter.ToSingle(theta, 0);
                    OnPropertyChanged("ThetaAngle");
                }

                // Example: flags 0x2340 give state 3, mark compensation done, turn sin2cos2
                // tolerance on and leave long-cable compensation off.
                uint flags = strutturona[optionOffset + FLAGS_OFFSET];
                ResolverState = (ResolverStateEnum)(int)((flags & 0x0f00) >> 8);

                // CompensationDone and CompensationNeeded are always set here as opposites, driven
                // by the CABLE_COMP_DONE_MASK bit.
                if ((flags & CABLE_COMP_DONE_MASK) != 0)
                {
                    CompensationDone = true;
                    CompensationNeeded = false;
                }
                else
                {
                    CompensationNeeded = true;
                    CompensationDone = false;
                }

                // sin2Cos2Tolerant and longCableCompensation are assigned only in this decode.
                // Their public setters just edit the flags word and rely on this comparison to
                // store the new state.
                bool sin2cos2tolCtrlBitSet = (flags & USE_SIN2COS2_TOLERANT_MASK) != 0;
                if (sin2cos2tolCtrlBitSet != this.sin2Cos2Tolerant)
                {
                    this.sin2Cos2Tolerant = sin2cos2tolCtrlBitSet;
                    this.sin2cos2limit_changed = true;
                }
                else
                {
                    this.sin2cos2limit_changed = false;
                }
                
                bool longCableCompBitSet = (flags & USE_LONG_CABLE_COMP_MASK) != 0;
                if (longCableCompBitSet != this.longCableCompensation)
                {
                    longCableCompensation = longCableCompBitSet;
                    longCableCompChanged = true;
                }

                // Words are sent back only for software before 1.0.0, after an option bit changed,
                // or with writeEnabled. On later software, a theta or state change alone is
                // decoded and shown but not written.
                if (Axis.SWVersion < new SoftwareVersion(1, 0, 0) || this.sin2cos2limit_changed || longCableCompChanged || writeEnabled)
                {
                    // With per-word keys, only the flags word is sent, as TransducerElement3.
                    // Otherwise the whole array is sent.
                    if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        UpdateObjectDictionary("TransducerElement3", strutturona[optionOffset + FLAGS_OFFSET]); // Control Word
                    else
                        UpdateObjectDictionary("Strutturona", strutturona);
                    
                    // The theta words are sent only when the decoded angle differs from the stored
                    // one.
                    if (thetaAngleChanged)
                    {
                        if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        {
                            UpdateObjectDictionary("TransducerElement1", strutturona[optionOffset + THETA_OFFSET]); // Theta angle response reg.
                            UpdateObjectDictionary("TransducerElement2", strutturona[optionOffset + THETA_OFFSET + 1]); // Theta angle response reg.
                        }
                        else
                            UpdateObjectDictionary("Strutturona", strutturona);
                        
                        if (thetaAngleChanged)
                            OnPropertyChanged("ThetaAngle");
                    }

                    // Any option-bit change forces entry into this branch, so its notification is
                    // never skipped.
                    if (this.sin2cos2limit_changed)
                        OnPropertyChanged("Sin2Cos2Tolerant");

                    if (longCableCompChanged)
                        OnPropertyChanged("LongCableCompensation");
                }
            }
        }

        private ushort transducerElement1;

        /// <summary>
        /// Per-word counterpart of Strutturona for the low theta word: the value is placed in the
        /// array and the full decode reruns.
        /// </summary>
        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                transducerElement1 = value;
                if (strutturona != null)
                {
                    strutturona[optionOffset + THETA_OFFSET] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private ushort transducerElement2;

        /// <summary>
        /// Same as TransducerElement1, for the high theta word.
        /// </summary>
        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                transducerElement2 = value;
                if (strutturona != null)
                {
                    strutturona[optionOffset + THETA_OFFSET + 1] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private ushort transducerElement3;

        /// <summary>
        /// Same, for the flags word. With per-word keys, this is the key the compensation worker
        /// refreshes on each poll.
        /// </summary>
        public ushort TransducerElement3
        {
            get { return transducerElement3; }
            set
            {
                transducerElement3 = value;
                if (strutturona != null)
                {
                    strutturona[optionOffset + FLAGS_OFFSET] = value;
                    Strutturona = this.strutturona;
                }
            }
        }

        private bool isEqualOrGreaterThanSw203;

        public bool IsEqualOrGreaterThanSw203
        {
            get { return isEqualOrGreaterThanSw203; }
            set 
            {
                isEqualOrGreaterThanSw203 = value;
                OnPropertyChanged("IsEqualOrGreaterThanSw203");
            }
        }

        private Sin2Cos2LowLimitEnum sin2Cos2LowLimit;

        public Sin2Cos2LowLimitEnum Sin2Cos2LowLimit
        {
            get { return sin2Cos2LowLimit; }
            set
            {
                // Written only on change, but the notification is raised on every assignment, so
                // the view re-reads even an equal value.
                if (value != this.sin2Cos2LowLimit)
                {
                    this.sin2Cos2LowLimit = value;
                    UpdateObjectDictionary("Sin2Cos2LowLimit", value);
                }
                OnPropertyChanged("Sin2Cos2LowLimit");
            }
        }

        private ResolverFilterCounterEnum resolverFilterCounter;

        public ResolverFilterCounterEnum ResolverFilterCounter
        {
            get { return resolverFilterCounter; }
            set
            {
                // Same write-on-change, always-notify pattern as Sin2Cos2LowLimit.
                if (this.resolverFilterCounter != value)
                {
                    this.resolverFilterCounter = value;
                    UpdateObjectDictionary("ResolverFilterCounter", value);
                }
                OnPropertyChanged("ResolverFilterCounter");
            }
        }

        private ResolverStateEnum resolverState;

        public ResolverStateEnum ResolverState
        {
            get { return resolverState; }
            set
            {
                // Never written back. It is fed from the flags word by the Strutturona decode and
                // polled by cableCompensation_DoWork to decide when compensation has finished.
                if (this.resolverState != value)
                {
                    this.resolverState = value;
                    OnPropertyChanged("ResolverState");
                }
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                // Unlike the plain display properties, Description is passed to
                // UpdateObjectDictionary, but only when it changes.
                if (this.description != value)
                {
                    description = value;
                    UpdateObjectDictionary("Description", value);
                    OnPropertyChanged("Description");
                }
            }
        }

        private float resolverPoles;
        public float ResolverPoles
        {
            get { return resolverPoles; }
            set
            {
                lock (this)
                {
                    if (this.resolverPoles != value || writeEnabled)
                    {
                        this.resolverPoles = value;
                        UpdateObjectDictionary("ResolverPoles", value);
                        OnPropertyChanged("ResolverPoles");
                    }
                }
            }
        }

        private int actualValue;
        public int ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                // Every assignment is written, even an unchanged value.
                UpdateObjectDictionary("ActualValue", actualValue);
                OnPropertyChanged("ActualValue");
            }
        }

        private float thetaAngle;
        public float ThetaAngle
        {
            get { return thetaAngle; }
            set
            {
                lock (this)
                {
                    // From 1.0.0 the angle has its own key, drvtrdpar4, bound in the constructor.
                    // Earlier software holds it only as two words in the array.
                    if (Axis.SWVersion >= new SoftwareVersion(1, 0, 0))
                    {
                        if (this.thetaAngle != value || writeEnabled)
                        {
                            this.thetaAngle = value;
                            UpdateObjectDictionary("ThetaAngle", value);
                            OnPropertyChanged("ThetaAngle");
                        }
                    }
                    else
                    {
                        // Example: 1.0f gives bytes 00 00 80 3F on little-endian hardware, so the
                        // low word becomes 0x0000 and the high word 0x3F80.
                        byte[] theta = BitConverter.GetBytes(value);
                        strutturona[optionOffset + THETA_OFFSET] = (ushort)((theta[1] << 8) + theta[0]);
                        strutturona[optionOffset + THETA_OFFSET + 1] = (ushort)((theta[3] << 8) + theta[2]);

                        // Each route runs the Strutturona setter, which always writes back on this
                        // software. With per-word keys, the first call already sees the new angle
                        // and sends both theta words; the second sends only the flags word again.
                        if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        {
                            TransducerElement1 = strutturona[optionOffset + THETA_OFFSET];
                            TransducerElement2 = strutturona[optionOffset + THETA_OFFSET + 1];
                        }
                        else
                        {
                            Strutturona = this.strutturona;
                        }
                        // The field is set after the write-back, so the Strutturona decode still
                        // compares against the old angle and treats the new words as a change.
                        // Setting it first would skip sending the theta words.
                        this.thetaAngle = value;
                    }
                }
            }
        }

        private DelegateCommand cableCompensationCommand;
        public ICommand CableCompensationCommand
        {
            get
            {
                // Built once on first access and then reused.
                if (this.cableCompensationCommand == null)
                    this.cableCompensationCommand = new DelegateCommand(this.CableCompensationExecuted, this.CableCompensationCanExecute);
                return this.cableCompensationCommand;
            }
        }

        private bool CableCompensationCanExecute()
        {
            // Prevents a second start while the worker is still polling; RunWorkerAsync throws if
            // called while IsBusy.
            return !cableCompWorker.IsBusy;
        }

        private void CableCompensationExecuted()
        {
            // The request value 1 is stored and sent first. The worker starts only if
            // UpdateObjectDictionary reports success; otherwise an error box is shown over the
            // main window and nothing changes except CableCompensation.
            CableCompensation = 1;
            bool ok = UpdateObjectDictionary("CableCompensation", cableCompensation);
            if (ok)
            {
                cableCompWorker.RunWorkerAsync();
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(
                     Application.Current.MainWindow,
                     UIStrings.DlgShowCompensationError,
                     UIStrings.DlgShowErrorTitle,
                     MessageBoxButton.OK,
                     MessageBoxImage.Hand);
            }
        }

        private DelegateCommand resolverGainCompensationCommand = null;
        public ICommand ResolverGainCompensationCommand
        {
            get
            {
                if (this.resolverGainCompensationCommand == null)
                    this.resolverGainCompensationCommand = new DelegateCommand(this.ResolverGainCompensationrExecuted, this.ResolverGainCompensationCanExecute);
                return this.resolverGainCompensationCommand;
            }
        }

        /// <summary>
        /// Besides advanced mode, this also needs the worker to be idle and a cosGain_Ax1 entry to
        /// be found, so it stays disabled during cable compensation.
        /// </summary>
        private bool ResolverGainCompensationCanExecute()
        {
            // enable this compensation only in advanced mode
            return !cableCompWorker.IsBusy && this.Axis.OD.findObject("cosGain_Ax1") != null && IsAdvancedMode;
        }

        private void ResolverGainCompensationrExecuted()
        {
            // Each run creates a new dialog view model for the same axis.
            ResolverGainCompensationViewModel dialogViewModel = new ResolverGainCompensationViewModel(Axis);
            dialogService.ShowDialog<ResolverGainCompensationView>(this, dialogViewModel);
        }

        /// <summary>
        /// Polls compensation progress off the UI thread. Its handlers and progress reporting are
        /// attached at the end of the constructor.
        /// </summary>
        private BackgroundWorker cableCompWorker = new BackgroundWorker();

        /// <summary>
        /// Option. The offset varies per option.
        /// </summary>
        private ushort optionOffset;

        public ResolverViewModel(DriveAxis axis, short itfNumber)
            : base(axis)
        {
            // Interface 1 gives offset 0 and interface 2 gives 104, so the second interface's
            // flags word is index 142 and its theta words are 146 and 147.
            optionOffset = (ushort)((itfNumber - 1) * 104);
            this.ViewModelName = "Resolver";

            AddProperty("Description", "drvtrddsc");

            // When drvtrdstc[0] is found, the two theta words and the flags word are each bound
            // only if their own index is found. Otherwise the whole array is bound to Strutturona.
            // The class repeats this same test wherever it writes or polls, so both paths stay
            // consistent.
            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                AddProperty("TransducerElement1", "drvtrdstc[" + (optionOffset + THETA_OFFSET).ToString() + "]");
                if (axis.OD.findObject("drvtrdstc[" + (optionOffset + THETA_OFFSET + 1).ToString() + "]") != null)
                    AddProperty("TransducerElement2", "drvtrdstc[" + (optionOffset + THETA_OFFSET + 1).ToString() + "]");
                if (axis.OD.findObject("drvtrdstc[" + (optionOffset + FLAGS_OFFSET).ToString() + "]") != null)
                    AddProperty("TransducerElement3", "drvtrdstc[" + (optionOffset + FLAGS_OFFSET).ToString() + "]");
            }
            else
                AddProperty("Strutturona", "drvtrdstc");

            AddProperty("ResolverPoles", "drvtrdpar1");
            AddProperty("CableCompensation", "drvtrdcomp");

            if (axis.OD.findObject("drvtrditfval[0]") == null)
                AddProperty("ActualValue", "drvtrditfval");
            else
                AddProperty("ActualValue", "drvtrditfval[" + (itfNumber - 1).ToString() + "]");

            // ThetaAngle gets its own key only on 1.0.0 or later, matching the branch in its
            // setter.
            if (axis.SWVersion >= new SoftwareVersion(1, 0, 0))
                AddProperty("ThetaAngle", "drvtrdpar4");

            // Sin2cos2 tolerance support comes either from the standard build at 1.0.7 or later or
            // from the wind-generator test below. Long-cable compensation support comes only from
            // the wind-generator test.
            if (this.IsStandardVersion && axis.SWVersion >= new SoftwareVersion(1, 0, 7))
                this.Sin2Cos2ToleranceSupported = true;

            if (this.IsWindGenVersion && (axis.SWVersion.Revision >= 6 || axis.SWVersion >= new SoftwareVersion(1, 0, 6)))
            {
                this.Sin2Cos2ToleranceSupported = true;
                this.LongCableCompensationSupported = true;
            }

            /* Wind 7 Compatibility - START*/
            if (axis.SWVersion >= new SoftwareVersion(2, 0, 3))
            {
                // On 2.0.3 or later, the filter counter and low limit are bound only if a
                // sin2cos2LowLimit entry is found, and only then is IsEqualOrGreaterThanSw203 set.
                if (axis.OD.findObject("sin2cos2LowLimit") != null)
                {
                    AddProperty("ResolverFilterCounter", "resolverFilterCounter");
                    AddProperty("Sin2Cos2LowLimit", "sin2cos2LowLimit");
                    this.IsEqualOrGreaterThanSw203 = true;
                }
            }

            // The three tests below leave at most one of AdvancedThreshold and BasicThreshold
            // true: advanced with the 2.0.3 limit entries, basic without them, and neither when
            // tolerance is unsupported.
            if (this.Sin2Cos2ToleranceSupported && this.IsEqualOrGreaterThanSw203)
            {
                this.AdvancedThreshold = true;
                this.BasicThreshold = false;
            }

            if (this.Sin2Cos2ToleranceSupported && !this.IsEqualOrGreaterThanSw203)
            {
                this.AdvancedThreshold = false;
                this.BasicThreshold = true;
            }

            if (!this.Sin2Cos2ToleranceSupported)
            {
                this.AdvancedThreshold = false;
                this.BasicThreshold = false;
            }
            /* Wind 7 Compatibility - END */

            cableCompWorker.WorkerReportsProgress = true;
            // Setting WorkerReportsProgress just above is required, because DoWork calls
            // ReportProgress, which throws when progress reporting is off.
            cableCompWorker.DoWork += new DoWorkEventHandler(cableCompensation_DoWork);
            cableCompWorker.ProgressChanged += new ProgressChangedEventHandler(cableCompensation_ProgressChanged);
            cableCompWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(cableCompensation_RunWorkerCompleted);
        }

        /// <summary>
        /// Maps the worker's progress codes. 0 ends with compensation needed again, 100 ends with
        /// compensation done, and any other value means running, with both status flags cleared.
        /// </summary>
        private void cableCompensation_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0 || e.ProgressPercentage == 100)
            {
                CompensationInProgress = false;
                if (e.ProgressPercentage == 0)
                {
                    CompensationNeeded = true;
                    CompensationDone = false;
                }
                else
                {
                    CompensationNeeded = false;
                    CompensationDone = true;
                }
            }
            else
            {
                CompensationInProgress = true;
                CompensationNeeded = false;
                CompensationDone = false;
            }
        }

        private void cableCompensation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Makes WPF re-query CanExecute, so both compensation commands re-enable once IsBusy
            // has cleared.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Runs on the worker thread. It refreshes the flags through UpdateSync, using the same
        /// per-word or whole-array choice as the constructor.
        /// </summary>
        private void cableCompensation_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Axis.OD.findObject("drvtrdstc[0]") != null)
                UpdateSync("TransducerElement3");
            else
                UpdateSync("Strutturona");
            // Polls every 250 ms, reporting progress 1, while the state lies from
            // RES_OFFSET_COMPENSATION up to but not including RES_INIT_OK. In this class
            // resolverState changes only through the Strutturona decode, so the loop ends only
            // when a refresh delivers a state outside that range. If the first refresh already
            // does, the loop is skipped.
            while (resolverState >= ResolverStateEnum.RES_OFFSET_COMPENSATION && resolverState < ResolverStateEnum.RES_INIT_OK)
            {
                cableCompWorker.ReportProgress(1);
                Thread.Sleep(250);

                if (Axis.OD.findObject("drvtrdstc[0]") != null)
                    UpdateSync("TransducerElement3");
                else
                    UpdateSync("Strutturona");
            }

            // The final state decides the outcome: RES_INIT_OK reports 100, and any other state
            // reports 0.
            if (resolverState == ResolverStateEnum.RES_INIT_OK)
                cableCompWorker.ReportProgress(100);
            else
                cableCompWorker.ReportProgress(0);
        }

        private ushort cableCompensation;
        /// <summary>
        /// Holds the last requested compensation value. Setting it only notifies; the write happens
        /// in CableCompensationExecuted.
        /// </summary>
        public ushort CableCompensation
        {
            get { return cableCompensation; }
            set
            {
                cableCompensation = value;
                OnPropertyChanged("CableCompensation");
            }
        }

        private string statusLabel;
        public string StatusLabel
        {
            get { return statusLabel; }
            set
            {
                statusLabel = value;
                OnPropertyChanged("StatusLabel");
            }
        }

        private bool compensationInProgress;
        public bool CompensationInProgress
        {
            get { return compensationInProgress; }
            set
            {
                compensationInProgress = value;
                OnPropertyChanged("CompensationInProgress");
            }
        }

        private bool basicThreshold;
        public bool BasicThreshold
        {
            get { return basicThreshold; }
            set
            {
                basicThreshold = value;
                OnPropertyChanged("BasicThreshold");
            }
        }

        private bool advancedThreshold;
        public bool AdvancedThreshold
        {
            get { return advancedThreshold; }
            set
            {
                advancedThreshold = value;
                OnPropertyChanged("AdvancedThreshold");
            }
        }

        private bool sin2Cos2ToleranceSupported;
        public bool Sin2Cos2ToleranceSupported
        {
            get { return this.sin2Cos2ToleranceSupported; }
            set
            {
                this.sin2Cos2ToleranceSupported = value;
                OnPropertyChanged("Sin2Cos2ToleranceSupported");
            }
        }

        private bool longCableCompensationSupported;
        public bool LongCableCompensationSupported
        {
            get { return longCableCompensationSupported; }
            set
            {
                longCableCompensationSupported = value;
                OnPropertyChanged("LongCableCompensationSupported");
            }
        }

        private bool sin2Cos2Tolerant;
        public bool Sin2Cos2Tolerant
        {
            get { return sin2Cos2Tolerant; }
            set
            {
                // The new state is not stored here. The bit is set or cleared in the flags word
                // and pushed through TransducerElement3 or Strutturona, whose decode updates
                // sin2Cos2Tolerant. For example, clearing it turns flags 0x2340 into 0x0340.
                if (this.sin2Cos2Tolerant != value || writeEnabled)
                {
                    ushort tempFlags = strutturona[optionOffset + FLAGS_OFFSET];
                    if (value)
                        tempFlags |= USE_SIN2COS2_TOLERANT_MASK;
                    else
                        tempFlags = (ushort)(tempFlags & ~USE_SIN2COS2_TOLERANT_MASK);
                    strutturona[optionOffset + FLAGS_OFFSET] = tempFlags;
                    if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        TransducerElement3 = strutturona[optionOffset + FLAGS_OFFSET];
                    else
                        Strutturona = strutturona;
                }

                // Raised on every assignment, so the view re-reads the state even when the request
                // matched it.
                OnPropertyChanged("Sin2Cos2Tolerant");
            }
        }

        private bool longCableCompensation;
        public bool LongCableCompensation
        {
            get { return longCableCompensation; }
            set
            {
                // Same as Sin2Cos2Tolerant, for the 0x4000 bit; setting it on flags 0x2340 gives
                // 0x6340.
                if (this.longCableCompensation != value || writeEnabled)
                {
                    ushort tempFlags = strutturona[optionOffset + FLAGS_OFFSET];
                    if (value)
                        tempFlags |= USE_LONG_CABLE_COMP_MASK;
                    else
                        tempFlags = (ushort)(tempFlags & ~USE_LONG_CABLE_COMP_MASK);
                    strutturona[optionOffset + FLAGS_OFFSET] = tempFlags;
                    if (Axis.OD.findObject("drvtrdstc[0]") != null)
                        TransducerElement3 = strutturona[optionOffset + FLAGS_OFFSET];
                    else
                        Strutturona = strutturona;
                }

                OnPropertyChanged("LongCableCompensation");
            }
        }

        private bool compensationDone;
        /// <summary>
        /// This class assigns CompensationDone and CompensationNeeded only as a pair: as opposites
        /// at the end of a decode or a run, and both false while compensation runs.
        /// </summary>
        public bool CompensationDone
        {
            get { return compensationDone; }
            set
            {
                compensationDone = value;
                OnPropertyChanged("CompensationDone");
            }
        }

        private bool compensationNeeded;
        public bool CompensationNeeded
        {
            get { return compensationNeeded; }
            set
            {
                compensationNeeded = value;
                OnPropertyChanged("CompensationNeeded");
            }
        }
    }
}
