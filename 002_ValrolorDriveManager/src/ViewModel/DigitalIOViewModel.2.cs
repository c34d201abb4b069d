/*
 * View-model for a drive axis's digital and analog I/O setup page. Each settable I/O property
 * stores its value, passes it to UpdateObjectDictionary under the property's own name, and raises
 * change notifications, including for derived flags that read it. The constructor links those
 * property names to object-dictionary entry names through AddProperty. It also decides, from the
 * dictionary and the axis software version, whether the input filter and marker position are
 * offered. The simulated-encoder word is split into a pulse-resolution part and an
 * electrical-angle bit, exposed as two properties that write back through the combined word, and
 * lazily built commands open the related setting dialogs.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
  /// <summary>
  /// Drive setup digital I/O setup view-model.
  /// </summary>
  internal class DigitalIOViewModel : AbstractViewModel
  {
    /// <summary>
    /// Besides its own name, the setter raises IsDigTemperatureSelected, because that flag reads
    /// both digital outputs.
    /// </summary>
    public DigitalOutputEnum DigitalOutput1
    {
      get { return digitalOutput1; }
      set
      {
        digitalOutput1 = value;
        UpdateObjectDictionary("DigitalOutput1", value);
        OnPropertyChanged("DigitalOutput1");
        OnPropertyChanged("IsDigTemperatureSelected");
      }
    }

    public DigitalOutputEnum DigitalOutput2
    {
      get { return digitalOutput2; }
      set
      {
        digitalOutput2 = value;
        UpdateObjectDictionary("DigitalOutput2", value);
        OnPropertyChanged("DigitalOutput2");
        OnPropertyChanged("IsDigTemperatureSelected");
      }
    }

    public DigitalIOSelectEnum DigitalInput1
    {
      get { return digitalInput1; }
      set
      {
        digitalInput1 = value;
        UpdateObjectDictionary("DigitalInput1", value);
        OnPropertyChanged("DigitalInput1");
      }
    }

    public DigitalIOSelectEnum DigitalInput2
    {
      get { return digitalInput2; }
      set
      {
        digitalInput2 = value;
        UpdateObjectDictionary("DigitalInput2", value);
        OnPropertyChanged("DigitalInput2");
      }
    }

    public DigitalIOSelectEnum DIOBSelect
    {
      get { return dIOBSelect; }
      set
      {
        dIOBSelect = value;
        UpdateObjectDictionary("DIOBSelect", value);
        OnPropertyChanged("DIOBSelect");
      }
    }

    public DigitalIOSelectEnum DIOASelect
    {
      get { return dIOASelect; }
      set
      {
        dIOASelect = value;
        UpdateObjectDictionary("DIOASelect", value);
        OnPropertyChanged("DIOASelect");
      }
    }

    public DigitalIOSelectEnum DIOCSelect
    {
      get { return dIOCSelect; }
      set
      {
        dIOCSelect = value;
        UpdateObjectDictionary("DIOCSelect", value);
        OnPropertyChanged("DIOCSelect");
      }
    }

    /// <summary>
    /// Setting the slot configuration re-raises every flag that compares against X5Selection, so
    /// views bound to them can switch which controls apply.
    /// </summary>
    public X5SelectionEnum X5Selection
    {
      get { return x5Selection; }
      set
      {
        // Assigns the same resource string the constructor sets.
        ViewModelName = Resources.UIStrings.viewNameDigitalStandardIO;
        x5Selection = value;
        UpdateObjectDictionary("X5Selection", value);
        OnPropertyChanged("X5Selection");
        OnPropertyChanged("SimulatedEncoderIsSelected");
        OnPropertyChanged("DigitalIOConfig0IsSelected");
        OnPropertyChanged("DigitalIOConfig1IsSelected");
        OnPropertyChanged("DigitalIOConfig3IsSelected");
        OnPropertyChanged("DigitalIOConfig4IsSelected");
        OnPropertyChanged("DigitalIOConfig5IsSelected");
        OnPropertyChanged("DigitalIOConfig6IsSelected");
        OnPropertyChanged("DigitalIOConfig7IsSelected");
      }
    }

    /// <summary>
    /// Raw word kept in the object dictionary: the low 8 bits (PULSES_MASK) hold the resolution
    /// enum and bit 8 (ELECTRICAL_MASK) the electrical-angle flag. For example, 0x0105 decodes to
    /// resolution value 5 with SEElectricalAngle true.
    /// </summary>
    public ushort SimEncoderResolution
    {
      get { return simEncoderResolution; }
      set
      {
        simEncoderResolution = value;
        UpdateObjectDictionary("SimEncoderResolution", simEncoderResolution);
        // Only the masked low byte is cast, so the electrical bit never leaks into the enum value.
        simulatedEncoderResolution = (SimulatedEncoderResolutionEnum)(simEncoderResolution & PULSES_MASK);
        seElectricalAngle = ((simEncoderResolution & ELECTRICAL_MASK) != 0) ? true : false;
        OnPropertyChanged("SimulatedEncoderResolution");
        OnPropertyChanged("SEElectricalAngle");
      }
    }

    /// <summary>
    /// These masks are the contract between the combined word and its two decoded properties; the
    /// setters below depend on them not overlapping.
    /// </summary>
    private const ushort PULSES_MASK = 0xFF;
    private const ushort ELECTRICAL_MASK = 0x100;


    public SimulatedEncoderResolutionEnum SimulatedEncoderResolution
    {
      get { return simulatedEncoderResolution; }
      set
      {
        // Keeps the current electrical bit and replaces the pulse bits, then goes through
        // SimEncoderResolution so the dictionary and decoded fields update. For example, word
        // 0x0105 set to value 3 becomes 0x0100 | 3 = 0x0103.
        SimEncoderResolution = (ushort)((simEncoderResolution & ELECTRICAL_MASK) | ((ushort)value));
      }
    }

    public bool SEElectricalAngle
    {
      get 
      { return seElectricalAngle; }
      set
      {
        // Clears the electrical bit in the field directly, without notification, so that the
        // public setter below receives a word whose bit matches the requested value. For example,
        // 0x0105 set to false becomes 0x0005.
        simEncoderResolution = (ushort)(simEncoderResolution & PULSES_MASK);       
        if (value)
        {
          SimEncoderResolution = (ushort)(simEncoderResolution | ELECTRICAL_MASK);
        }
        else
        {
          // Passing the field back through the property still runs the setter, writing the cleared
          // word and re-decoding both parts.
          SimEncoderResolution = simEncoderResolution;
        }
      }
    }

    public SimulatedEncoderMarkerEnum SimulatedEncoderMarker
    {
      get { return simulatedEncoderMarker; }
      set
      {
        simulatedEncoderMarker = value;
        UpdateObjectDictionary("SimulatedEncoderMarker", simulatedEncoderMarker);
        OnPropertyChanged("SimulatedEncoderMarker");
      }
    }

    /// <summary>
    /// Derived from X5Selection alone and has no setter. Its change is raised by the X5Selection
    /// setter.
    /// </summary>
    public bool SimulatedEncoderIsSelected
    {
      get { return X5Selection == (X5SelectionEnum.SIMULATED_ENCODER); }
    }

    /// <summary>
    /// Each configuration flag tests X5Selection against a single enum member, so at most one of
    /// these flags is true at a time.
    /// </summary>
    public bool DigitalIOConfig0IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.RS232_AB_IN_PIN6_RX_PIN7_TX); }
    }

    public bool DigitalIOConfig1IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.RS232_A_OUT_B_IN_PIN6_RX_PIN7_RX); }
    }

    public bool DigitalIOConfig3IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.SYNC_OUT); }
    }

    public bool DigitalIOConfig4IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.CH_ABC_IN); }
    }

    public bool DigitalIOConfig5IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.CH_ABC_OUT); }
    }

    public bool DigitalIOConfig6IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.CH_A_IN_BC_OUT); }
    }

    public bool DigitalIOConfig7IsSelected
    {
      get { return X5Selection == (X5SelectionEnum.CH_A_OUT_BC_IN); }
    }

    /// <summary>
    /// Its dictionary mapping is added in the constructor only when a digitalInputFilter entry
    /// exists.
    /// </summary>
    public ushort DigitalInputFilter
    {
      get { return digitalInputFilter; }
      set
      {
        digitalInputFilter = value;
        UpdateObjectDictionary("DigitalInputFilter", value);
        OnPropertyChanged("DigitalInputFilter");
      }
    }

    /// <summary>
    /// Also raises IsAuxPositionSelected, which reads both analog outputs.
    /// </summary>
    public AnalogOutputEnum AnalogOutput1
    {
      get { return analogOutput1; }
      set
      {
        analogOutput1 = value;
        UpdateObjectDictionary("AnalogOutput1", analogOutput1);
        OnPropertyChanged("AnalogOutput1");
        OnPropertyChanged("IsAuxPositionSelected");
      }
    }
     
    public AnalogOutputEnum AnalogOutput2
    {
      get { return analogOutput2; }
      set
      {
        analogOutput2 = value;
        UpdateObjectDictionary("AnalogOutput2", analogOutput2);
        OnPropertyChanged("AnalogOutput2");
        OnPropertyChanged("IsAuxPositionSelected");
      }
    }

    public AnalogInputEnum AnalogInput2
    {
      get { return analogInput2; }
      set
      {
        analogInput2 = value;
        UpdateObjectDictionary("AnalogInput2", analogInput2); 
        OnPropertyChanged("AnalogInput2");
      }
    }

    public AnalogInputEnum AnalogInput1
    {
      get { return analogInput1; }
      set
      {
        analogInput1 = value;
        UpdateObjectDictionary("AnalogInput1", analogInput1);
        OnPropertyChanged("AnalogInput1");
      }
    }

    /// <summary>
    /// whether the digital input filter is availible.
    /// </summary>
    public bool IsDigitalInputFilterOk
    {
      // Set only by the constructor's configuration and version check. Unlike the I/O properties,
      // it is not written to the object dictionary.
      get { return isDigitalInputFilterOk; }
      set
      {
        isDigitalInputFilterOk = value;
        OnPropertyChanged("IsDigitalInputFilterOk");
      }
    }

    /// <summary>
    /// Built on first access and cached in the field, so every binding receives the same command
    /// instance.
    /// </summary>
    public ICommand ShowsOffsetCalibration
    {
      get
      {
        if (showsOffsetCalibration == null)
          showsOffsetCalibration = new DelegateCommand(ShowsOffsetCalibrationExecuted);
        return showsOffsetCalibration;
      }
    }

    /// <summary>
    /// Opens the offset calibration dialog for the same axis, passing this view-model to
    /// dialogService as the owner.
    /// </summary>
    private void ShowsOffsetCalibrationExecuted()
    {
      var calibratinOffsetViewModel = new CalibrationOffsetViewModel(this.Axis);
      dialogService.ShowDialog<CalibrationOffsetView>(this, calibratinOffsetViewModel);
    }

    public ICommand ShowsAuxPositionConfiguration
    {
      get
      {
        if (showsAuxPositionConfiguration == null)
          showsAuxPositionConfiguration = new DelegateCommand(ShowsAuxPositionConfigurationExecuted);
        return showsAuxPositionConfiguration;
      }
    }

    private void ShowsAuxPositionConfigurationExecuted()
    {
      // Uses the same pattern as the other dialog commands: a fresh child view-model bound to this
      // axis on every execution.
      var auxOutPositionSetViewModel = new AuxOutPositionSetViewModel(this.Axis);
      dialogService.ShowDialog<AuxOutPositionSetView>(this, auxOutPositionSetViewModel);
    }

    public ICommand ShowDigOutTemperatureConfiguration
    {
      get
      {
        if (showDigOutTemperatureConfiguration == null)
          showDigOutTemperatureConfiguration = new DelegateCommand(ShowDigOutTemperatureConfigurationExecuted);
        return showDigOutTemperatureConfiguration;
      }
    }

    private void ShowDigOutTemperatureConfigurationExecuted()
    {
      var digitOutTemperatureViewModel = new DigitalOutTemperatureViewModel(this.Axis);
      dialogService.ShowDialog<DigitalOutTemperatureView>(this, digitOutTemperatureViewModel);
    }

    /// <summary>
    /// The property name differs from its handler's name. The command runs
    /// ShowMarkerPositionExecuted.
    /// </summary>
    public ICommand ShowsMarkerSetting
    {
      get
      {
        if (showsMarkerSetting == null)
          showsMarkerSetting = new DelegateCommand(ShowMarkerPositionExecuted);
        return showsMarkerSetting;
      }
    }

    private void ShowMarkerPositionExecuted()
    {
      var markerPositionViewModel = new MarkerPositionViewModel(this.Axis);
      dialogService.ShowDialog<MarkerPositionView>(this, markerPositionViewModel);
    }
    
    /// <summary>
    /// True only when AccessMode equals ADVANCED_LEVEL. It is computed on each read and raises no
    /// change notification of its own.
    /// </summary>
    public bool IsAdvancedMode
    {
      get { return AccessLevel.ADVANCED_LEVEL == AccessMode; }
    }



    /// <summary>
    /// Decided once in the constructor from whether the simEncoderPositionMarker dictionary entry
    /// exists.
    /// </summary>
    public bool IsMarkerPositionAvailable
    {
      get { return isMarkerPositionAvailable; }
      set
      {
        isMarkerPositionAvailable = value;
        OnPropertyChanged("IsMarkerPositionAvailable");
      }
    }


    private DigitalOutputEnum digitalOutput1;
    private DigitalOutputEnum digitalOutput2;
    private DigitalIOSelectEnum digitalInput1;
    private DigitalIOSelectEnum digitalInput2;
    private DigitalIOSelectEnum dIOBSelect;
    private DigitalIOSelectEnum dIOASelect;
    private DigitalIOSelectEnum dIOCSelect;
    private X5SelectionEnum x5Selection;
    private ushort simEncoderResolution;
    private SimulatedEncoderResolutionEnum simulatedEncoderResolution;
    private bool seElectricalAngle;
    private SimulatedEncoderMarkerEnum simulatedEncoderMarker;
    private ushort digitalInputFilter;
    private AnalogOutputEnum analogOutput1;
    private AnalogOutputEnum analogOutput2;
    private AnalogInputEnum analogInput2;
    private AnalogInputEnum analogInput1;
    private bool isDigitalInputFilterOk;
    private DelegateCommand showsOffsetCalibration;
    private DelegateCommand showsAuxPositionConfiguration;
    private DelegateCommand showDigOutTemperatureConfiguration;
    private DelegateCommand showsMarkerSetting;
    private bool isMarkerPositionAvailable;

    /// <summary>
    /// The order matters here: property-to-entry mappings are registered before any availability
    /// flag is computed.
    /// </summary>
    public DigitalIOViewModel(Model.DriveAxis axis)
      : base(axis)
    {
      ViewModelName = Resources.UIStrings.viewNameDigitalStandardIO;

      // The first argument must match the name each setter passes to UpdateObjectDictionary. The
      // second is the object-dictionary entry it maps to.
      AddProperty("X5Selection", "IO_SlotConfig");
      AddProperty("DigitalOutput1", "DO01_select");
      AddProperty("DigitalOutput2", "DO02_select");
      AddProperty("DigitalInput1", "DI01_select");
      AddProperty("DigitalInput2", "DI02_select");
      AddProperty("DIOASelect", "DIOA_select");
      AddProperty("DIOBSelect", "DIOB_select");
      AddProperty("DIOCSelect", "DIOC_select");
      AddProperty("AnalogOutput1", "aux1_out_select");
      AddProperty("AnalogOutput2", "aux2_out_select");
      AddProperty("AnalogInput1", "aux1_in_select");
      AddProperty("AnalogInput2", "aux2_in_select");
      AddProperty("SimEncoderResolution", "simEncoderResolution");
      AddProperty("SimulatedEncoderMarker", "simEncoderMarker");
      // Drives without this entry get no mapping, so setting DigitalInputFilter on them has no
      // registered entry to update.
      if (dataService.GetODEntry("digitalInputFilter") != null)
      {
        AddProperty("DigitalInputFilter", "digitalInputFilter");
      }

      if (dataService.GetODEntry("simEncoderPositionMarker") != null)
      {
        IsMarkerPositionAvailable = true;
      }
      else
      {
        IsMarkerPositionAvailable = false;
      }

      // Threshold version 1.0.7. An axis at 1.0.6 gets no input filter, while 1.0.7 and any
      // version at or above it by SoftwareVersion's >= get it.
      SoftwareVersion awinOfflineUpdateDateVersion = new SoftwareVersion(1, 0, 7);
      // Rebuilds the axis version from major, minor and revision only, so the configuration takes
      // no part in the comparison.
      SoftwareVersion axisversion = new SoftwareVersion(axis.SWVersion.MajorVersion, axis.SWVersion.MinorVersion, axis.SWVersion.Revision);

      // DR2020 and DI2020 configurations are excluded before the version test, so they never get
      // the filter, whatever their version.
      if ((axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
           || (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020))
      {
        IsDigitalInputFilterOk = false;
      }
      else if (axisversion >= awinOfflineUpdateDateVersion)
      {
        IsDigitalInputFilterOk = true;
      }
      else
      {
        IsDigitalInputFilterOk = false;
      }

    }

    /// <summary>
    /// True when either analog output is SPD_TEST. The AnalogOutput1 and AnalogOutput2 setters
    /// raise its change.
    /// </summary>
    public bool IsAuxPositionSelected
    {
      get { return AnalogOutput1 == AnalogOutputEnum.SPD_TEST || AnalogOutput2 == AnalogOutputEnum.SPD_TEST; }
    }

    /// <summary>
    /// True when either digital output is TURBINE_STATUS. Both DigitalOutput setters raise its
    /// change.
    /// </summary>
    public bool IsDigTemperatureSelected
    {
      get { return DigitalOutput1 == DigitalOutputEnum.TURBINE_STATUS || DigitalOutput2 == DigitalOutputEnum.TURBINE_STATUS; }
    }
  }
}
