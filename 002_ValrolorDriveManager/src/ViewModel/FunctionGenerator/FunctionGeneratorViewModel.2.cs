/*
 * Two view models bind function-generator settings for a drive axis: OffViewModel exposes only an
 * offset, while FunctionGeneratorViewModel adds frequency scale, magnitude, frequency, control
 * state, current, angle and manual mode. Each writable setter stores the value, passes it to
 * UpdateObjectDictionary under the name registered with AddProperty in the constructor, and then
 * raises the change notification. While its BackgroundWorker runs, it polls CorrenteIS and
 * ManualControl about once a second. It polls only when a connection is open and neither
 * bootloader is active.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{	
	class OffViewModel : AbstractViewModel
	{
		#region CONSTRUCTOR

		/// <summary>
		/// The first AddProperty argument matches the string the Offset setter passes to
		/// UpdateObjectDictionary, so renaming one means renaming the other.
		/// </summary>
		public OffViewModel (DriveAxis axis) : base(axis)
		{
			ViewModelName = "";

			// Add properties here
			AddProperty("Offset", "fcnofs");
		}

		#endregion CONSTRUCTOR

		#region BINDINGS

		/// <summary>
		/// Read from the axis on every get, so bindings always see the axis's current factor group
		/// rather than a copy held here.
		/// </summary>
		public FactorGroup FactorGroup
		{
			get {
				return this.dataService.Axis.FactorGroup;
			}
		}

		private int offset;
		public int Offset
		{
			get { return offset; }
			// The drive write comes before the notification, so bound controls refresh only after
			// UpdateObjectDictionary has returned.
			set {
				offset = value;
				this.UpdateObjectDictionary("Offset", offset);
				OnPropertyChanged("Offset");
			}
		}

		#endregion
	}

	class FunctionGeneratorViewModel : AbstractViewModel
	{
		#region CONSTRUCTOR

		public FunctionGeneratorViewModel(DriveAxis axis) : base(axis)
		{
      // The worker is set up for progress reports and cancellation: DoWork holds the polling loop
      // and ProgressChanged asks WPF to re-query command states.
      internalMonitor = new BackgroundWorker();
		  internalMonitor.WorkerReportsProgress = true;
		  internalMonitor.DoWork += internalMonitor_DoWork;
      internalMonitor.ProgressChanged += internalMonitor_ProgressChanged;
      internalMonitor.WorkerSupportsCancellation = true;

			ViewModelName = "Function Generator";

			// Add properties here
			AddProperty("FrequencyScale", "fcnprf");
			// Each name registered here is the same string its setter below passes to
			// UpdateObjectDictionary.
			AddProperty("Magnitude", "fcnmag");
			AddProperty("Offset", "fcnofs");
			AddProperty("Frequency", "fcntim");
		}

		#endregion CONSTRUCTOR

	  #region BINDINGS

    /// <summary>
    /// Owned by this view model; its loop ends only once cancellation has been requested, which
    /// sets CancellationPending.
    /// </summary>
    private BackgroundWorker internalMonitor;

	  public FactorGroup FactorGroup
	  {
	    get
	    {
	      return dataService.Axis.FactorGroup;
	    }
	  }

    private FrequencyScaleEnum frequencyScale;
		public FrequencyScaleEnum FrequencyScale
    {
      get { return frequencyScale; }
      set
      {
        frequencyScale = value;
        this.UpdateObjectDictionary("FrequencyScale", frequencyScale);
				OnPropertyChanged("FrequencyScale");
      }
    }

    private int magnitude;
		public int Magnitude
    {
			get { return magnitude; }
      set
      {
				magnitude = value;
				this.UpdateObjectDictionary("Magnitude", magnitude);
				OnPropertyChanged("Magnitude");
			}
    }

    private int offset;
		public int Offset
    {
			get { return offset; }
      set
      {
        offset = value;
        this.UpdateObjectDictionary("Offset", offset);
        OnPropertyChanged("Offset");
      }
    }

		private ushort frequency;
		public ushort Frequency
		{
			get { return frequency; }
			set
			{
				frequency = value;
				this.UpdateObjectDictionary("Frequency", frequency);
				OnPropertyChanged("Frequency");
			}
		}

		private ushort statoControllo;
		public ushort StatoControllo
		{
			get { return statoControllo; }
			set
			{
				statoControllo = value;
				// Maps control-state codes 0 to 5 to a label, for example 3 gives
				// "VOLTAGE_CONTROL"; any other value leaves StatoControlloStr at its previous text
				// while StatoControllo itself still changes.
				switch (statoControllo)
				{
					case 0:
						StatoControlloStr = "CURRENT_CONTROL";
						break;
					case 1:
						StatoControlloStr = "SWITCH_TO_VOLTAGE_CONTROL";
						break;
					case 2:
						StatoControlloStr = "WAITING_FOR_CURRENT_CONTROL";
						break;
					case 3:
						StatoControlloStr = "VOLTAGE_CONTROL";
						break;
					case 4:
						StatoControlloStr = "SWITCH_TO_CURRENT_CONTROL";
						break;
					case 5:
						StatoControlloStr = "WAITING_FOR_VOLTAGE_CONTROL";
						break;
				}
				// StatoControlloStr has already raised its own notification through its setter, so
				// both properties refresh.
				OnPropertyChanged("StatoControllo");
			}
		}

		private string statoControlloStr;
		public string StatoControlloStr
		{
			get { return statoControlloStr; }
			set
			{
				statoControlloStr = value;
				OnPropertyChanged("StatoControlloStr");
			}
		}

		private float correnteIS;
		public float CorrenteIS {
			get { return correnteIS; }
			set
			{
				// Only stores and notifies, with no write back to the drive; the monitor loop
				// requests this value through UpdateSync.
				correnteIS = value;
				OnPropertyChanged("CorrenteIS");
			}
		}

		private float angolo;
		public float Angolo
		{
			get { return angolo; }
			set
			{
				angolo = value;
				this.UpdateObjectDictionary("Angolo", value);
				OnPropertyChanged("Angolo");
			}
		}

		private bool isManualMode;
		public bool IsManualMode {
			get { return isManualMode; }
			set {
				isManualMode = value;
				// Turns the flag into 1 or 0 in manualControl and writes that byte, so
				// IsManualMode and ManualControl describe the same state after either setter.
				if (isManualMode)
					manualControl = 1;
				else
					manualControl = 0;
				this.UpdateObjectDictionary("ManualControl", manualControl);
				OnPropertyChanged("IsManualMode");
			}
		}

		private byte manualControl;
		public byte ManualControl {
			get { return manualControl; }
			set {
				manualControl = value;
				// Only the value 1 counts as manual, so 0, 2 or 255 all read back as false, yet
				// the byte is written unchanged; the notification names IsManualMode so bindings
				// to the flag refresh.
				isManualMode = manualControl == 1 ? true : false;
				this.UpdateObjectDictionary("ManualControl", manualControl);
				OnPropertyChanged("IsManualMode");
			}
		}
	  #endregion

    /// <summary>
    /// Runs on the worker thread. Each pass it requests sync updates for the current and the
    /// manual-control byte, but only while connected and with both the RS-232 and EtherCAT
    /// bootloaders inactive; otherwise it just sleeps. Cancellation is checked once per pass, so
    /// stopping can take up to about a second.
    /// </summary>
    private void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
    {
      while (!internalMonitor.CancellationPending)
      {
        if (connectionManager.IsConnected && !MainWindowViewModel.BootloaderRS232IsActive && !MainWindowViewModel.BootloaderEtherCATIsActive)
        {
					this.UpdateSync("CorrenteIS");
					this.UpdateSync("ManualControl");
        }

				Thread.Sleep(1000);
      }
    }

    /// <summary>
    /// InvalidateRequerySuggested makes WPF call CanExecute again on every command, so buttons
    /// bound to them update their enabled state.
    /// </summary>
    private void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Both overrides are empty, so activating or deactivating this view neither starts nor cancels
    /// the monitor worker.
    /// </summary>
    public override void SetActive()
    {
    }

    public override void SetInactive()
    {
    }
  }
}
