/*
 * Runs a resolver gain compensation routine on one drive axis through CANopen SDO transfers and
 * exposes its progress to a WPF view through bindable properties. Three BackgroundWorkers run in a
 * fixed chain. Initialization reads the hardware and software version strings to decide which
 * resolver interfaces (X1, X3) are present. The start command runs a setup worker that writes
 * sensor and transducer entries, and its completion starts a check worker that samples ADC
 * buffers, validates the carrier, sine and cosine amplitudes and writes a cosine gain per
 * interface. Flags such as IsNotLocked, IsOk and StartCheckResolverCircuit carry state between the
 * workers, and the check's completion stores parameters on the drive only while IsOk is still
 * true.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.IO.CANopen;
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model for the compensation page. Property setters raise OnPropertyChanged with the
    /// property name as a literal string, so renaming a property also means updating that string
    /// and any view binding to it.
    /// </summary>
    class ResolverGainCompensationViewModel : AbstractViewModel
    {
        /// <summary>
        /// Reads the axis version data once at construction; the start command stays disabled while
        /// it is busy.
        /// </summary>
        private BackgroundWorker bwInitialize = new BackgroundWorker();
        /// <summary>
        /// Measures ADC buffers and computes the gains. It is started only from the setup worker's
        /// completion handler, never directly by the command.
        /// </summary>
        private BackgroundWorker bwCheckResolverCircuit = new BackgroundWorker();
        /// <summary>
        /// Puts the drive into resolver mode before the check; it reports errors through
        /// ProgressChanged with percentage -1.
        /// </summary>
        private BackgroundWorker bwSetDrive4Resolver= new BackgroundWorker();
        private DriveAxis axis;

        /// <summary>
        /// Set by the initialize worker and read by both later workers, which cannot start before
        /// initialization finishes because CanExecute checks bwInitialize.IsBusy.
        /// </summary>
        private SoftwareVersion currentVersion;
        private bool isMS = false;
        /// <summary>
        /// Stays "X2" unless initialization finds ProductLineEnum.DM2020, which changes it to "X1".
        /// </summary>
        private string x1_x2_label = "X2";
        /// <summary>
        /// Cleared while either the setup worker or the check worker is running, and set again when
        /// the chain ends; CanExecute refuses to start while it is false.
        /// </summary>
        private bool isNotLocked = true;
        private bool isOk = false;
        private bool isResolverWorking = false;
        /// <summary>
        /// Hand-off flag from the setup worker's DoWork to its completion handler; true means setup
        /// returned 0 and the check should follow. The completion handler always clears it again.
        /// </summary>
        private bool startCheckResolverCircuit = false;
        private bool x3CheckedLed = false;
        /// <summary>
        /// The "inactive" LED flags start true and are turned off by the first write to the
        /// matching CheckedLed property.
        /// </summary>
        private bool x3CheckedInactiveLed = true;
        private bool x1CheckedLed = false;
        private bool x1CheckedInactiveLed = true;
        private bool x1Configured = true;
        private bool x3Configured = true;

        /// <summary>
        /// Wires every worker event and starts initialization immediately, so the version data is
        /// read asynchronously while the view is being built.
        /// </summary>
        public ResolverGainCompensationViewModel(DriveAxis axis) : base(axis) {
            this.axis = axis;

            bwInitialize.DoWork += BwInitialize_DoWork;
            bwInitialize.RunWorkerCompleted += BwInitialize_RunWorkerCompleted;

            bwSetDrive4Resolver.WorkerReportsProgress = true;
            bwSetDrive4Resolver.ProgressChanged += BwSetDrive4Resolver_ProgressChanged;
            bwSetDrive4Resolver.DoWork += BwSetDrive4Resolver_DoWork;
            bwSetDrive4Resolver.RunWorkerCompleted += BwSetDrive4Resolver_RunWorkerCompleted;
            
            bwCheckResolverCircuit.WorkerReportsProgress = true;
            bwCheckResolverCircuit.ProgressChanged += BwCheckResolverCircuit_ProgressChanged;
            bwCheckResolverCircuit.DoWork += BwCheckResolverCircuit_DoWork;
            bwCheckResolverCircuit.RunWorkerCompleted += BwCheckResolverCircuit_RunWorkerCompleted;

            bwInitialize.RunWorkerAsync();
        }

        /// <summary>
        /// Shows any exception from the initialize worker, then asks WPF to requery CanExecute so
        /// the start command becomes enabled now that bwInitialize is no longer busy.
        /// </summary>
        private void BwInitialize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Xceed.Wpf.Toolkit.MessageBox.Show(e.Error.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Decides which resolver interfaces exist. The hardware version string is read by
        /// character index: position 7 for master and single-axis configurations, position 9 for
        /// slave configurations. A string shorter than the index throws IndexOutOfRangeException,
        /// which the completion handler reports.
        /// </summary>
        private void BwInitialize_DoWork(object sender, DoWorkEventArgs e) {
            string hw = (string)axis.OD.findObject("manhdwver").getValue();
            string sw = (string)axis.OD.findObject("mansfwver").getValue();
            currentVersion = new SoftwareVersion(sw);

            // On ProductLineEnum.DM2020, X1 depends on the ordering character and X3 is always
            // present. On DS2020, DR2020 and DI2020, only X1 is present. Any other product line
            // keeps the field defaults, which are both true.
            if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                string last_four_ordering = string.Empty;
                if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.CAN_SINGLE_AXIS ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_SINGLE_AXIS ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) {
                    last_four_ordering = hw[7].ToString();
                }
                if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                    last_four_ordering = hw[9].ToString();
                }

                // The comparison is done after lower-casing, so 'R' and 'r' both enable X1. When
                // no listed configuration matched, the string stays empty and X1 is disabled.
                if (String.Compare(last_four_ordering.ToLower().ToString(), "r") == 0) {
                    X1Configured = true;
                }
                else {
                    X1Configured = false;
                }
                X3Configured = true;
                X1_X2_label = "X1";
            }
            if (currentVersion.ProductLine == ProductLineEnum.DS2020) {
                X1Configured = true;
                X3Configured = false;
            }
            if (currentVersion.ProductLine == ProductLineEnum.DR2020) {
                X1Configured = true;
                X3Configured = false;
            }
            if (currentVersion.ProductLine == ProductLineEnum.DI2020) {
                X1Configured = true;
                X3Configured = false;
            }

            // IsMS is false only for the three slave configurations and true for every other
            // configuration, including ones not named here.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                IsMS = false;
            }
            else {
                IsMS = true;
            }
        }

        public bool IsMS {
            get {
                return isMS;
            }
            set {
                isMS = value;
                OnPropertyChanged("IsMS");
            }
        }
        public bool IsOk {
            get {
                return isOk;
            }
            set {
                isOk = value;
                OnPropertyChanged("IsOk");
            }
        }
        public string X1_X2_label {
            get {
                return x1_x2_label;
            }
            set {
                x1_x2_label = value;
                OnPropertyChanged("X1_X2_label");
            }
        }
        public bool IsNotLocked {
            get {
                return isNotLocked;
            }
            set {
                isNotLocked = value;
                OnPropertyChanged("IsNotLocked");
            }
        }
        public bool IsResolverWorking {
            get {
                return isResolverWorking;
            }
            set {
                isResolverWorking = value;
                OnPropertyChanged("IsResolverWorking");
            }
        }
        public bool StartCheckResolverCircuit {
            get {
                return startCheckResolverCircuit;
            }
            set {
                startCheckResolverCircuit = value;
                OnPropertyChanged("StartCheckResolverCircuit");
            }
        }
        public bool X3CheckedLed {
            get {
                return x3CheckedLed;
            }
            set {
                x3CheckedLed = value;
                // The first true or false written here switches the matching inactive LED off;
                // only ReInitializeLeds turns it back on.
                if(X3CheckedInactiveLed == true) X3CheckedInactiveLed = false;
                OnPropertyChanged("X3CheckedLed");
            }
        }
        public bool X3CheckedInactiveLed {
            get {
                return x3CheckedInactiveLed;
            }
            set {
                x3CheckedInactiveLed = value;
                OnPropertyChanged("X3CheckedInactiveLed");
            }
        }
        public bool X1CheckedLed {
            get {
                return x1CheckedLed;
            }
            set {
                x1CheckedLed = value;
                if (X1CheckedInactiveLed == true) X1CheckedInactiveLed = false;
                OnPropertyChanged("X1CheckedLed");
            }
        }
        public bool X1CheckedInactiveLed {
            get {
                return x1CheckedInactiveLed;
            }
            set {
                x1CheckedInactiveLed = value;
                OnPropertyChanged("X1CheckedInactiveLed");
            }
        }
        public bool X1Configured {
            get {
                return x1Configured;
            }
            set {
                x1Configured = value;
                OnPropertyChanged("X1Configured");
            }
        }
        public bool X3Configured {
            get {
                return x3Configured;
            }
            set {
                x3Configured = value;
                OnPropertyChanged("X3Configured");
            }
        }

        /// <summary>
        /// Restores only the inactive-LED flags. The checked-LED values from a previous run are
        /// left as they were, but they are hidden behind the inactive state until the new check
        /// reports.
        /// </summary>
        private void ReInitializeLeds() {
            X3CheckedInactiveLed = true;
            X1CheckedInactiveLed = true;
        }
        /// <summary>
        /// Created lazily on first access of the property, so every binding shares the same command
        /// instance.
        /// </summary>
        private DelegateCommand startResolverGainCompensation;
        public ICommand StartResolverGainCompensation {
            get {
                if (startResolverGainCompensation == null) {
                    startResolverGainCompensation = new DelegateCommand(StartResolverGainCompensationCommandExecuted, StartResolverGainCompensationCommandCanExecute);
                }
                return startResolverGainCompensation;
            }
        }
        /// <summary>
        /// The command is enabled only when no worker is running and the page is not locked.
        /// Completion handlers call CommandManager.InvalidateRequerySuggested so that WPF re-runs
        /// this method after each state change.
        /// </summary>
        private bool StartResolverGainCompensationCommandCanExecute() {
            if (bwInitialize.IsBusy) {
                return false;
            }
            if (!IsNotLocked) {
                return false;
            }
            if (bwCheckResolverCircuit.IsBusy) {
                return false;
            }
            if (bwSetDrive4Resolver.IsBusy) {
                return false;
            }
            return true;
        }
        private void StartResolverGainCompensationCommandExecuted() {
            // Guards against a second start if the command executes before CanExecute has been
            // re-evaluated, since RunWorkerAsync throws on a busy worker.
            if (!bwSetDrive4Resolver.IsBusy) {
                IsResolverWorking = true;
                bwSetDrive4Resolver.RunWorkerAsync();

            }
        }

        /// <summary>
        /// Runs on a worker thread. It locks the page, resets the LEDs and runs the setup. After
        /// setup there is always a 2-second pause before the outcome is recorded. On failure it
        /// unlocks here, because the check will not run.
        /// </summary>
        private void BwSetDrive4Resolver_DoWork(object sender, DoWorkEventArgs e) {
            IsNotLocked = false;

            ReInitializeLeds();

            int result = SetDrive4Resolver();
            Thread.Sleep(2000);

            if (result == 0) {
                StartCheckResolverCircuit = true;
            }
            else {
                IsNotLocked = true;
            }

        }

        /// <summary>
        /// Percentage -1 carries an error text in UserState; the setup worker reports no other
        /// percentage.
        /// </summary>
        private void BwSetDrive4Resolver_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (e.ProgressPercentage == -1)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(e.UserState.ToString(), "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Raised after setup ends. A successful setup chains straight into the check worker and
        /// keeps IsResolverWorking true. Otherwise the page is released here. The flag is cleared
        /// in both cases so the next run starts clean.
        /// </summary>
        private void BwSetDrive4Resolver_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Xceed.Wpf.Toolkit.MessageBox.Show(e.Error.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (StartCheckResolverCircuit) {
                bwCheckResolverCircuit.RunWorkerAsync();
            }
            else {
                IsResolverWorking = false;
                IsNotLocked = true;
            }
            StartCheckResolverCircuit = false;
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Percentage codes from the check worker: 50 sets the X1 LED and 100 sets the X3 LED from
        /// the bool in UserState, -1 shows a warning text and 2 shows an information text. The cast
        /// to short leaves these small values unchanged.
        /// </summary>
        private void BwCheckResolverCircuit_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if ((short)e.ProgressPercentage == 50) {
                X1CheckedLed = (bool)e.UserState;
            }
            if ((short)e.ProgressPercentage == 100) {
                X3CheckedLed = (bool)e.UserState;
            }
            if((short)e.ProgressPercentage == -1) {
                Xceed.Wpf.Toolkit.MessageBox.Show((string)e.UserState, "Errore", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            if ((short)e.ProgressPercentage == 2)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show((string)e.UserState, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Ends every check run. An exception forces IsOk to false before the handler goes on. The
        /// "ResolverCompensationDone" message is sent whether the check passed or failed, and
        /// parameters are stored only when the store entry exists and IsOk survived the whole
        /// check.
        /// </summary>
        private void BwCheckResolverCircuit_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                IsOk = false;
                Xceed.Wpf.Toolkit.MessageBox.Show(e.Error.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            messageBroker.NotifyColleagues("ResolverCompensationDone");
            ODEntry storePar10000 = axis.OD.findObject("stopar[0]");

            if (storePar10000 != null && IsOk)
            {
                // Raises the handler timeout to 11000 for this single download, then sets it to
                // 1500 afterwards. A return of 0 means the drive accepted the write.
                axis.Handler.Timeout = 11000;
                int ret = axis.Handler.SDODownload(storePar10000, (uint)1702257011);
                axis.Handler.Timeout = 1500;
                if (ret == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowParametersStoredText, UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowParametersNotStoredText, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // The page is unlocked last, after the requery request, so IsNotLocked stays false
            // until all state for this run has been updated.
            IsResolverWorking = false;
            CommandManager.InvalidateRequerySuggested();
            IsNotLocked = true;
        }
        
        /// <summary>
        /// Largest sample in the buffer. Because the search starts from 0, the result is never
        /// below 0, and an empty array returns 0.
        /// </summary>
        private short findMax(short[] array)
        {
            short max = 0;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > max)
                {
                    max = array[i];
                }
            }
            return max;
        }

        /// <summary>
        /// Smallest sample in the buffer. Because the search starts from 4096, the result is never
        /// above 4096, and an empty array returns 4096. Paired with findMax, it gives a
        /// peak-to-peak span.
        /// </summary>
        private short findMin(short[] array)
        {
            short min = 4096;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] < min)
                {
                    min = array[i];
                }
            }
            return min;
        }

        /// <summary>
        /// Minimum peak-to-peak span, in ADC counts, that the carrier signal must reach before the
        /// sine and cosine channels are read.
        /// </summary>
        private const int ADC_PK2PK_TH = 1000;
        /// <summary>
        /// A sine or cosine span is multiplied by this factor before it is compared with the
        /// carrier span.
        /// </summary>
        private const double TRANSFORMER_RATIO = 0.5;
        /// <summary>
        /// Allowed deviation as a fraction of the carrier span. For example, a carrier span of 2000
        /// accepts scaled spans from 1400 to 2600, so raw sine or cosine spans from 2800 to 5200.
        /// </summary>
        private const double TOLERANCE_PERCENTAGE = 0.3;
        /// <summary>
        /// Measures each configured interface in the same order: carrier, then sine, then cosine.
        /// For each channel it selects it through a2d_channel_select, uploads a2d_buffer and takes
        /// max minus min. Any failed transfer or out-of-range span reports -1, clears IsOk and
        /// returns at once, so a failure on X1 also skips X3. IsOk is set true at the start and
        /// only cleared afterwards.
        /// </summary>
        private void BwCheckResolverCircuit_DoWork(object sender, DoWorkEventArgs e){
            int carrier, min, cosine, res, carrier_ext, carrier_cos;
            float gain;
            ODEntry a2d_channel_select_Object = axis.OD.findObject("a2d_channel_select");
            ODEntry a2d_buffer_Object = axis.OD.findObject("a2d_buffer");

            IsNotLocked = false;
            IsResolverWorking = true;
            IsOk = true;

            if (X1Configured)
            {
                // This number only labels the interface in error messages: 1 for master and single
                // configurations, 11 for slave configurations, and 2 for the other product lines.
                int interface_value = 0;
                if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.CAN_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) {
                        interface_value = 1;
                    }
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                        interface_value = 11;
                    }
                }
                if (currentVersion.ProductLine == ProductLineEnum.DS2020 || currentVersion.ProductLine == ProductLineEnum.DR2020 || currentVersion.ProductLine == ProductLineEnum.DI2020) {
                    interface_value = 2;
                }

                // X1's carrier is read from channel 5 on ProductLineEnum.DM2020 and from channel 4
                // on the other product lines. X1 then uses channel 0 for sine and channel 1 for
                // cosine.
                if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)5) != 0) {
                        bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCcarrierChannelX + interface_value.ToString());
                        IsOk = false;
                        return;
                    }
                }
                else {
                    if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)4) != 0) {
                        bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCcarrierChannelX + interface_value.ToString());
                        IsOk = false;
                        return;
                    }
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCcarrierX + interface_value.ToString());
                    IsOk = false;
                    return;
                }
                
                // getValue returns an object. A buffer that is not an Int16 array throws here, and
                // the exception reaches the completion handler as e.Error.
                var buffersInt16 = (Int16[])a2d_buffer_Object.getValue();
                carrier = 0;

                var max_carrier = findMax(buffersInt16);
                carrier = findMin(buffersInt16);
                carrier_ext = max_carrier - carrier;

                // For example, samples ranging from 100 to 900 give a span of 800, which is below
                // the threshold, so the check stops before the sine channel is read.
                if (carrier_ext<ADC_PK2PK_TH){
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingCarrierValueX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)0) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCchannelSineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCchannelSineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                var buffersInt16b = (Int16[])a2d_buffer_Object.getValue();
                min = 0;
                var max_min = findMax(buffersInt16b);
                min = findMin(buffersInt16b);
                res = max_min - min;

                // res is the sine span. It passes when half of it lies within 30 percent of the
                // carrier span; see the tolerance constant for a worked range.
                if (Math.Abs(res * TRANSFORMER_RATIO - carrier_ext) > carrier_ext * TOLERANCE_PERCENTAGE)
                {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingSineXValueCheckResolverConnector + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                System.Threading.Thread.Sleep(500);

                if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)1) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCchannelCosineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCchannelCosineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                var buffersInt16c = (Int16[])a2d_buffer_Object.getValue();
                cosine = 0;
                var max_cos = findMax(buffersInt16c);
                cosine = findMin(buffersInt16c);
                carrier_cos = max_cos - cosine;

                // Because the carrier span is at least 1000, passing this test means carrier_cos
                // is at least 1400, so the division below can never divide by zero.
                if (Math.Abs(carrier_cos * TRANSFORMER_RATIO - carrier_ext) > carrier_ext * TOLERANCE_PERCENTAGE)
                {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingCosineXValueCheckResolverConnector + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                // The sine span divided by the cosine span. It is written only when strictly
                // between 0.98 and 1.12. For example, 4200 / 4000 = 1.05 is written and reported
                // as a green X1 LED, while 4600 / 4000 = 1.15 is not written and reports false.
                gain = (float)res / (float)carrier_cos;
                if (gain < 1.12 && gain > 0.98)
                {
                    ODEntry cosGain_Ax1_Object= axis.OD.findObject("cosGain_Ax1");
                    // A failed gain write clears IsOk, which stops the parameter store in the
                    // completion handler; the LED reports false.
                    if (axis.Handler.SDODownload(cosGain_Ax1_Object, gain) != 0) {
                        IsOk = false;
                        bwCheckResolverCircuit.ReportProgress(50, false);
                    }
                    else {
                        bwCheckResolverCircuit.ReportProgress(50, true);
                    }
                }
                else
                {
                    bwCheckResolverCircuit.ReportProgress(50, false);
                }
            }

            if (X3Configured)
            {
                // Same sequence for X3, with message numbers 3 for master and single
                // configurations and 13 for slave configurations. X3 uses channel 4 for carrier, 2
                // for sine and 3 for cosine.
                int interface_value = 0;
                if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.CAN_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) {
                        interface_value = 3;
                    }
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                    axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                        interface_value = 13;
                    }
                }

                if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)4) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCcarrierChannelX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCcarrierX + interface_value.ToString());
                    IsOk = false;
                    return;
                }
                var buffersInt16 = (Int16[])a2d_buffer_Object.getValue();
                carrier = 0;
                var max_carrier2 = findMax(buffersInt16);
                carrier = findMin(buffersInt16);
                carrier_ext = max_carrier2 - carrier;

                if (carrier_ext<ADC_PK2PK_TH){
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingCarrierValueX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)2) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCchannelSineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCchannelSineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                var buffersInt16b = (Int16[])a2d_buffer_Object.getValue();
                min = 0;
                var max_min2 = findMax(buffersInt16b);
                min = findMin(buffersInt16b);
                res = max_min2 - min;

                if (Math.Abs(res * TRANSFORMER_RATIO - carrier_ext) > carrier_ext * TOLERANCE_PERCENTAGE)
                {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingSineXValueCheckResolverConnector + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                System.Threading.Thread.Sleep(500);

                if (axis.Handler.SDODownload(a2d_channel_select_Object, (ushort)3) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.UnableToSelectADCchannelCosineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                if (axis.Handler.SDOUpload(a2d_buffer_Object) != 0) {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingADCchannelCosineX + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                var buffersInt16c = (Int16[])a2d_buffer_Object.getValue();
                cosine = 0;
                var max_cos2 = findMax(buffersInt16c);
                cosine = findMin(buffersInt16c);
                carrier_cos = max_cos2 - cosine;

                if (Math.Abs(carrier_cos * TRANSFORMER_RATIO - carrier_ext) > carrier_ext * TOLERANCE_PERCENTAGE)
                {
                    bwCheckResolverCircuit.ReportProgress(-1, UIStrings.WrongReadingCosineXValueCheckResolverConnector + interface_value.ToString());
                    IsOk = false;
                    return;
                }

                // Same acceptance window as X1. The accepted value goes to cosGain_Ax2 and the
                // result is reported with percentage 100.
                gain = (float)res / (float)carrier_cos;
                if (gain < 1.12 && gain > 0.98)
                {
                    ODEntry cosGain_Ax2_Object = axis.OD.findObject("cosGain_Ax2");
                    if (axis.Handler.SDODownload(cosGain_Ax2_Object, gain) != 0) {
                        IsOk = false;
                        bwCheckResolverCircuit.ReportProgress(100, false);
                    }
                    else {
                        bwCheckResolverCircuit.ReportProgress(100, true);
                    }
                }
                else
                {
                    bwCheckResolverCircuit.ReportProgress(100, false);
                }
            }
        }

        /// <summary>
        /// Prepares the drive for the check and returns 0 on success or -1 after reporting the
        /// first failed write. Both gain entries are first set to 1, with their write results
        /// ignored. Each interface whose gain entry exists then receives sensor_select 4, drvtrdnum
        /// 1 and drvtrdtyp 5, each followed by a one-second pause. The pause runs before the result
        /// is tested, so a failure still waits one second.
        /// </summary>
        private int SetDrive4Resolver()
        {
            // Sent before any write to the drive; the matching "ResolverCompensationDone" is sent
            // only by the check worker's completion handler.
            messageBroker.NotifyColleagues("ResolverCompensation");
            int interface_value = 0;
            ODEntry cos = axis.OD.findObject("cosGain_Ax1");
            if(cos!=null) {
                axis.Handler.SDODownload(cos, 1f);
            }
            Thread.Sleep(500);
            ODEntry cos2 = axis.OD.findObject("cosGain_Ax2");
            if(cos2!=null) {
                axis.Handler.SDODownload(cos2, 1f);
            }
            Thread.Sleep(500);
            // The existence of cosGain_Ax1 in the object dictionary decides whether the first
            // interface is configured here; it does not depend on X1Configured.
            if (cos!=null){
                if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.CAN_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) {
                        interface_value = 1;
                    }
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                        interface_value = 11;
                    }
                }

                if (currentVersion.ProductLine == ProductLineEnum.DS2020 || currentVersion.ProductLine == ProductLineEnum.DR2020 || currentVersion.ProductLine == ProductLineEnum.DI2020) {
                    interface_value = 2;
                }
                

                ODEntry sensor_select_Object = axis.OD.findObject("sensor_select");
                int ret = axis.Handler.SDODownload(sensor_select_Object, (ushort)4);
                // wait in a second
                Thread.Sleep(1000);
                if ( ret != 0) {
                    bwSetDrive4Resolver.ReportProgress(-1, UIStrings.ResolverSetupError);
                    return -1;
                }

                // For the first interface, drvtrdnum is written only on ProductLineEnum.DM2020;
                // other product lines go straight to drvtrdtyp.
                if (currentVersion.ProductLine == ProductLineEnum.DM2020 && currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    ODEntry drvtrdnum = axis.OD.findObject("drvtrdnum");
                    int ret1 = axis.Handler.SDODownload(drvtrdnum, (byte)1);
                    // wait in a second
                    Thread.Sleep(1000);
                    if (ret1 != 0) {
                        bwSetDrive4Resolver.ReportProgress(-1, UIStrings.UnableToSelectInterfaceX + interface_value.ToString());
                        return -1;
                    }
                }


                ODEntry drvtrdtyp = axis.OD.findObject("drvtrdtyp");
                int ret2 = axis.Handler.SDODownload(drvtrdtyp, (sbyte)5);
                // wait in a second
                Thread.Sleep(1000);
                if (ret2 != 0) {
                    bwSetDrive4Resolver.ReportProgress(-1, UIStrings.ResolverSetupErrorInterfaceX + interface_value.ToString());
                    return -1;
                }
            }
            // The second interface repeats the sequence with drvtrdnum written unconditionally and
            // message numbers 3 or 13. It stays 0 on product lines other than
            // ProductLineEnum.DM2020.
            if(cos2!=null)
            {
                interface_value = 0;
                if (currentVersion.ProductLine == ProductLineEnum.DM2020) {
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.CAN_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_SINGLE_AXIS ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) {
                        interface_value = 3;
                    }
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                        axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) {
                        interface_value = 13;
                    }
                }
                
                
                ODEntry sensor_select_Object = axis.OD.findObject("sensor_select");
                int ret = axis.Handler.SDODownload(sensor_select_Object, (ushort)4);
                // wait in a second
                Thread.Sleep(1000);
                if (ret != 0) {
                    bwSetDrive4Resolver.ReportProgress(-1, UIStrings.ResolverSetupError);
                    return -1;
                }

                ODEntry drvtrdnum = axis.OD.findObject("drvtrdnum");
                int ret1 = axis.Handler.SDODownload(drvtrdnum, (byte)1);
                // wait in a second
                Thread.Sleep(1000);
                if (ret1 != 0) {
                    bwSetDrive4Resolver.ReportProgress(-1, UIStrings.UnableToSelectInterfaceX + interface_value.ToString());
                    return -1;
                }

                ODEntry drvtrdtyp = axis.OD.findObject("drvtrdtyp");
                int ret2 = axis.Handler.SDODownload(drvtrdtyp, (sbyte)5);
                // wait in a second
                Thread.Sleep(1000);
                if (ret2 != 0) {
                    bwSetDrive4Resolver.ReportProgress(-1, UIStrings.ResolverSetupErrorInterfaceX + interface_value.ToString());
                    return -1;
                }
            }

            // Also reached when neither gain entry exists, in which case nothing beyond the
            // message and the two pauses has happened, and the check still follows.
            return 0;
        }
    }
}
