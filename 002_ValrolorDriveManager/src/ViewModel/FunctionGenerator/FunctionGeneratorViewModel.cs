/*
 * Holds the drive's function generator settings and a few internal diagnostic values for binding.
 * Each settings setter stores the value, passes it to UpdateObjectDictionary under the property
 * name and raises a property change. A background worker loop, if started, refreshes CorrenteIS
 * and ManualControl once per second while a connection is up and no bootloader is active.
 * IsManualMode and ManualControl share one state: a flag and its byte form.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using log4net;
using Valrolor.DriveManager;
using Valrolor.DriveManager.ViewModel;

namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{
  class FunctionGeneratorViewModel : AbstractViewModel
  {
    #region Private Data
    /// <summary>
    /// The loop runs until CancelAsync sets CancellationPending.
    /// </summary>
    private BackgroundWorker internalMonitor;
    private FrequencyScaleEnum frequencyScale;
    private int magnitude;
    private int offset;
    private UInt16 frequency;
    // canale diagnostica interna
    private UInt16 statoControllo;
    private String statoControlloStr;
    private Single correnteIS;

    // angolo stimato
    private float angolo;
    private Boolean isManualMode;
    private byte manualControl;
    #endregion

    #region Constructor
    public FunctionGeneratorViewModel(DriveAxis axis) 
      : base(axis)
    {
      // Cancellation support is switched on so that the DoWork loop below can be stopped through
      // CancellationPending.
      internalMonitor = new BackgroundWorker();
      internalMonitor.WorkerReportsProgress = true;
      internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
      internalMonitor.ProgressChanged += new ProgressChangedEventHandler(internalMonitor_ProgressChanged);
      internalMonitor.WorkerSupportsCancellation = true;

      ViewModelName = "Function Generator";

      // Each property name is paired with its dictionary key here; the setters later refer to the
      // name only.
      AddProperty("FrequencyScale", "fcnprf");
      AddProperty("Magnitude", "fcnmag");
      AddProperty("Offset", "fcnofs");
      AddProperty("Frequency", "fcntim");
    } // end function
    #endregion

    #region Public Properties
    public FactorGroup FactorGroup
    {
      get { return Axis.FactorGroup; }
    }
    public FrequencyScaleEnum FrequencyScale
    {
      get 
      {
        return frequencyScale;
      }
      set 
      {
        frequencyScale = value;
        UpdateObjectDictionary("FrequencyScale", frequencyScale);
        OnPropertyChanged("FrequencyScale");
      }
    }
    public int Magnitude
    {
      get { return magnitude; }
      set 
      {
        magnitude = value;
        UpdateObjectDictionary("Magnitude", magnitude);
        OnPropertyChanged("Magnitude");
      }
    }
    public int Offset
    {
      get { return offset; }
      set 
      {
        offset = value;
        UpdateObjectDictionary("Offset", offset);
        OnPropertyChanged("Offset");
      }
    }
    public UInt16 Frequency
    {
      get { return frequency; }
      set 
      {
        frequency = value;
        UpdateObjectDictionary("Frequency", frequency);
        OnPropertyChanged("Frequency");
      }
    }
    #region InternalDiagnostic
    /// <summary>
    /// Values 0–5 each map to a control state label. Any other value leaves StatoControlloStr at
    /// its previous text while still updating the number.
    /// </summary>
    public UInt16 StatoControllo
    {
      get { return statoControllo; }
      set
      {
        statoControllo = value;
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
        OnPropertyChanged("StatoControllo");
      }
    }
    public String StatoControlloStr
    {
      get { return statoControlloStr; }
      set
      {
        statoControlloStr = value;
        OnPropertyChanged("StatoControlloStr");
      }
    }
    public Single CorrenteIS
    {
      get { return correnteIS; }
      set
      {
        correnteIS = value;
        OnPropertyChanged("CorrenteIS");
      }
    }

    public float Angolo
    {
      get { return angolo; }
      set
      {
        angolo = value;
        UpdateObjectDictionary("Angolo", value);
        OnPropertyChanged("Angolo");
      }
    }
    # endregion
    /// <summary>
    /// True writes 1 and false writes 0 to the ManualControl entry, so the byte is kept in step
    /// with the flag.
    /// </summary>
    public Boolean IsManualMode
    {
      get { return isManualMode; }
      set 
      {
        isManualMode = value;
        if (isManualMode)
        {
          manualControl = 1;
        }
        else
        {
          manualControl = 0;
        }
        UpdateObjectDictionary("ManualControl", manualControl);
        OnPropertyChanged("IsManualMode");
      }
    }
    /// <summary>
    /// Only 1 counts as manual. A value of 2, for example, makes IsManualMode false but is still
    /// written out as 2. Only the IsManualMode change is raised, so views bound to the flag
    /// refresh.
    /// </summary>
    public byte ManualControl
    {
      get { return manualControl; }
      set 
      {
        manualControl = value;
        isManualMode = (manualControl == 1);
        UpdateObjectDictionary("ManualControl", manualControl);
        OnPropertyChanged("IsManualMode");
      }
    }
    #endregion

    #region Public Methods
    #region InternalDiagnosticMonitoring
    void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
    {
      // CancellationPending is checked once per pass, so a cancel request takes effect within
      // about one second.
      while (!internalMonitor.CancellationPending)
      {
        // Polling is skipped while either bootloader is active or the connection is down, but the
        // loop keeps running and checks again on the next pass.
        if (connectionManager.IsConnected && 
            !MainWindowViewModel.BootloaderRS232IsActive &&
            !MainWindowViewModel.BootloaderEtherCATIsActive)
        {
          UpdateSync("CorrenteIS");
          UpdateSync("ManualControl");
        }

        Thread.Sleep(1000);
      }
    }
    /// <summary>
    /// No call to ReportProgress appears in the loop above.
    /// </summary>
    void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      CommandManager.InvalidateRequerySuggested();
    }
    #endregion

    public override void SetActive()
    {
    }
    public override void SetInactive()
    {
    }
    #endregion
  } // end class
} // end namespace
