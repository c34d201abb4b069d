/*
 * Configures and runs wind-generator mode for an axis. The constructor maps each property to an
 * object-dictionary entry with AddProperty, picking the over-power gain entries by firmware
 * revision, and each setter that calls UpdateObjectDictionary pushes its value back to the drive.
 * Some values are converted between drive units and display units: braking torque is derived from
 * maxTorque and the rated current, and the wind-speed threshold is scaled by a
 * volts-per-metre-per-second factor. StartGen (0 from the disable command, 1 or 2 from the two
 * enable commands) and ManualControl drive the derived flags IsStartEnabled, IsAutoMode and
 * IsAutoMode2. A separate power-curve view model is refreshed together with this one and opened as
 * a dialog.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.OperationModes;
using Valrolor.DriveManager.Resources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
  internal class WindGenModeViewModel : AbstractViewModel
  {
    #region attributi

    /// <summary>
    /// Created once in the constructor and never replaced, so RefreshContent, ReloadViewSync and
    /// the lookup-table command use it without a null check.
    /// </summary>
    private readonly PowerCurveViewModel powerCurveViewModel;

    private bool isGenEnable = true;

    #endregion attributi

    #region costanti

    /// <summary>
    /// Keeps bits 15 and 8 of the status word.
    /// </summary>
    private const ushort FSM_MASK = 0x8100;

    #endregion costanti

    #region proprietà

    DriveStatusWindGenEnum driveState;
    public DriveStatusWindGenEnum DriveStatus
    {
      get
      {
        return driveState;
      }
      set
      {
        // [BC#6244] Al verificarsi di un errore, la macchina a stati non passa verso uno stato diverso da "ERROR" (BIT_RUNNING e BIT_ERROR attivi)
        // La modifica che è stata apportata è di forzare alla visuale un valore univoco nel caso in cui lo stato sia "ERROR".
        driveState = (DriveStatusWindGenEnum)((ushort)value & FSM_MASK);
        // Example: 0x8142 masks to 0x8100, with both bits set, and is shown as ERROR; 0x0142 masks
        // to 0x0100 and is kept.
        if (driveState == (DriveStatusWindGenEnum)FSM_MASK)
          driveState = DriveStatusWindGenEnum.ERROR;

        OnPropertyChanged("DriveStatus");
      }
    }

    PositionVelocityFeedbackEnum velocityFeedback;
    bool isSensorless;
    public bool IsSensorless
    {
      get
      {
        return isSensorless;
      }
      set
      {
        isSensorless = value;
        OnPropertyChanged("IsSensorless");
      }
    }

    ushort selectionCode;
    public ushort SelectionCode
    {
      get
      {
        return selectionCode;
      }
      set
      {
        selectionCode = value;

        // The feedback source is the high byte of the selection code, so 0x0A03 gives 0x0A. This
        // setter raises no change for SelectionCode; only IsSensorless announces the result.
        velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);

        IsSensorless = velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input;
      }
    }

    AbstractViewModel activeViewModel;
    public AbstractViewModel ActiveViewModel
    {
      get
      {
        return activeViewModel;
      }
      set
      {
        activeViewModel = value;
      }
    }


    System.Windows.Controls.Control activeItem;
    public System.Windows.Controls.Control ActiveItem
    {
      get
      {
        return activeItem;
      }
      set
      {
        activeItem = value;
        OnPropertyChanged("ActiveItem");
      }
    }

    byte direction;
    public byte Direction
    {
      get
      {
        return direction;
      }
      set
      {
        direction = value;
        OnPropertyChanged("Direction");
        UpdateObjectDictionary("Direction", direction);
      }
    }

    float windMinSpeed;
    public float WindMinSpeed
    {
      get
      {
        return windMinSpeed;
      }
      set
      {
        windMinSpeed = value;
        OnPropertyChanged("WindMinSpeed");
        UpdateObjectDictionary("WindMinSpeed", windMinSpeed);
      }
    }

    float windMaxSpeed;
    public float WindMaxSpeed
    {
      get
      {
        return windMaxSpeed;
      }
      set
      {
        windMaxSpeed = value;
        OnPropertyChanged("WindMaxSpeed");
        UpdateObjectDictionary("WindMaxSpeed", windMaxSpeed);
      }
    }

    float rateLimit1;
    public float RateLimit1
    {
      get
      {
        return rateLimit1;
      }
      set
      {
        rateLimit1 = value;
        OnPropertyChanged("RateLimit1");
        UpdateObjectDictionary("RateLimit1", rateLimit1);
      }
    }

    float rateLimit2;
    public float RateLimit2
    {
      get
      {
        return rateLimit2;
      }
      set
      {
        rateLimit2 = value;
        OnPropertyChanged("RateLimit2");
        UpdateObjectDictionary("RateLimit2", rateLimit2);
      }
    }

    float powerThreeshold1;
    public float PowerThreeshold1
    {
      get
      {
        return powerThreeshold1;
      }
      set
      {
        powerThreeshold1 = value;
        OnPropertyChanged("PowerThreeshold1");
        UpdateObjectDictionary("PowerThreeshold1", powerThreeshold1);
      }
    }

    float powerThreeshold2;
    public float PowerThreeshold2
    {
      get
      {
        return powerThreeshold2;
      }
      set
      {
        powerThreeshold2 = value;
        OnPropertyChanged("PowerThreeshold2");
        UpdateObjectDictionary("PowerThreeshold2", powerThreeshold2);
      }
    }

    float powerThreeshold3;
    public float PowerThreeshold3
    {
      get
      {
        return powerThreeshold3;
      }
      set
      {
        powerThreeshold3 = value;
        OnPropertyChanged("PowerThreeshold3");
        UpdateObjectDictionary("PowerThreeshold3", powerThreeshold3);
      }
    }

    float overTime;
    public float OverTime
    {
      get
      {
        return overTime;
      }
      set
      {
        overTime = value;
        OnPropertyChanged("OverTime");
        UpdateObjectDictionary("OverTime", overTime);
      }
    }

    float nominalTime;
    public float NominalTime
    {
      get
      {
        return nominalTime;
      }
      set
      {
        nominalTime = value;
        OnPropertyChanged("NominalTime");
        UpdateObjectDictionary("NominalTime", nominalTime);
      }
    }

    float kpOverPower;
    public float KpOverPower
    {
      get
      {
        return kpOverPower;
      }
      set
      {
        kpOverPower = value;
        OnPropertyChanged("KpOverPower");
        UpdateObjectDictionary("KpOverPower", kpOverPower);
      }
    }

    float tiOverPower;
    public float TiOverPower
    {
      get
      {
        return tiOverPower;
      }
      set
      {
        tiOverPower = value;
        OnPropertyChanged("TiOverPower");
        UpdateObjectDictionary("TiOverPower", tiOverPower);
      }
    }

    float jTurbina;
    public float JTurbina
    {
      get
      {
        return jTurbina;
      }
      set
      {
        jTurbina = value;
        OnPropertyChanged("JTurbina");
        UpdateObjectDictionary("JTurbina", jTurbina);
      }
    }
    byte startGen;
    public byte StartGen
    {
      get
      {
        return startGen;
      }
      set
      {
        startGen = value;
        // Any non-zero value, including 2 from EnableCommand2, counts as started. IsAutoMode2
        // depends on StartGen being exactly 1, so it is re-announced as well.
        isStartEnabled = startGen >= 1;

        OnPropertyChanged("StartGen");
        OnPropertyChanged("IsAutoMode2");
        OnPropertyChanged("IsStartEnabled");
        UpdateObjectDictionary("StartGen", StartGen);
      }
    }
    float constantPower;
    public float ConstantPower
    {
      get
      {
        return constantPower;
      }
      set
      {
        constantPower = value;
        OnPropertyChanged("ConstantPower");
        UpdateObjectDictionary("ConstantPower", constantPower);
      }
    }
    public bool IsGenEnable
    {
      get
      {
        return isGenEnable;
      }
      set
      {
        isGenEnable = value;
        OnPropertyChanged("IsGenEnable");
      }
    }

    uint ratedCurrent;
    public uint RatedCurrent
    {
      get
      {
        return ratedCurrent;
      }
      set
      {
        // Raises no change and writes nothing back; it is only read, in mA, as the scale for the
        // torque conversion.
        ratedCurrent = value;
      }
    }

    ushort maximumTorqueCiA402;
    public ushort MaximumTorqueCiA402
    {
      get
      {
        return maximumTorqueCiA402;
      }
      set
      {
        maximumTorqueCiA402 = value;

        // Valori in memoria:    mA
        // Valore sulla scheda:  mV corrispondenti al decimale di mA
        // Es. Rated=1000mA ==> 1000mV corrispondono a 1A
        brakingTorque = (double)((float)RatedCurrent / 1000) * ((float)value / 1000);
        // Example: RatedCurrent 2500 and maxTorque 800 give 2.5 times 0.8 = 2.0, rounded to one
        // decimal. The field is set directly and only BrakingTorque is announced, so the reverse
        // conversion in the BrakingTorque setter does not run.
        brakingTorque = Math.Round(brakingTorque, 1);

        UpdateObjectDictionary("MaximumTorqueCiA402", value);
        OnPropertyChanged("BrakingTorque");
      }
    }

    double brakingTorque;
    public double BrakingTorque
    {
      get
      {
        return brakingTorque;
      }
      set
      {
        // A negative torque is clamped to zero before the conversion.
        value = Math.Max(value, 0);

        // The value is converted and written only while connected; otherwise the input is dropped
        // and brakingTorque keeps its last value. Example: 2.0 with RatedCurrent 2500 gives 2.0 /
        // 2.5 * 1000 = 800 for maxTorque, whose setter then recomputes and announces the displayed
        // 2.0.
        if (connected)
        {
          MaximumTorqueCiA402 = (ushort)Math.Round((value / (ratedCurrent / (float)1000)) * 1000);
        }
      }
    }

    byte manualControl;
    public byte ManualControl
    {
      get
      {
        return manualControl;
      }
      set
      {
        manualControl = value;
        // Only a value of exactly 1 means manual, and every other value counts as automatic.
        // ManualControl itself raises no change notification.
        isManualMode = manualControl == 1;

        UpdateObjectDictionary("ManualControl", manualControl);
        OnPropertyChanged("IsManualMode");
        OnPropertyChanged("IsAutoMode");
        OnPropertyChanged("IsAutoMode2");
      }
    }

    bool isManualMode;
    public bool IsManualMode
    {
      get
      {
        return isManualMode;
      }
      set
      {
        isManualMode = value;
        // Writes the manualControl field rather than ManualControl, so the two setters never call
        // each other.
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
        OnPropertyChanged("IsAutoMode");
        OnPropertyChanged("IsAutoMode2");
      }
    }

    bool isStartEnabled;
    public bool IsStartEnabled
    {
      get
      {
        return isStartEnabled;
      }
      set
      {
        isStartEnabled = value;
        // Turning this on always writes 1, so a StartGen of 2 becomes 1. Only the field changes,
        // so no StartGen change is raised.
        if (isStartEnabled)
        {
          startGen = 1;
        }
        else
        {
          startGen = 0;
        }
        UpdateObjectDictionary("StartGen", startGen);
        OnPropertyChanged("IsStartEnabled");
        OnPropertyChanged("IsAutoMode2");
      }
    }

    float windSpeedThreeshold;
    public float WindSpeedThreeshold
    {
      get
      {
        return windSpeedThreeshold;
      }

      set
      {
        if (connected)
        {
          // When connected, value is the display speed: it is multiplied by the factor and rounded
          // to two decimals for the drive, so 4 with factor 0.5 stores 2.00. The display setter
          // called next stores its field before calling back here, so the second round returns at
          // its equality check.
          windSpeedThreeshold = (float)Math.Round(value * voltPerMtPerSec, 2);
          OnPropertyChanged("WindSpeedThreeshold");
          UpdateObjectDictionary("WindSpeedThreeshold", windSpeedThreeshold);
          WindSpeedThreesholdDisplay = value;
        }
        else
        {
          // When disconnected, value is taken in drive units and only converted for display, so 2
          // with factor 0.5 shows 4. windSpeedThreeshold itself is not updated on this path.
          float NewWindSpeedThreesholdDisplay = value / voltPerMtPerSec;
          if (WindSpeedThreesholdDisplay != NewWindSpeedThreesholdDisplay)
          {
            WindSpeedThreesholdDisplay = value;
          }
        }
      }
    }

    float voltPerMtPerSec;
    public float VoltPerMtPerSec
    {
      get
      {
        return voltPerMtPerSec;
      }

      set
      {
        if (value != voltPerMtPerSec)
        {
          voltPerMtPerSec = (float)Math.Round(value, 2);
          OnPropertyChanged("VoltPerMtPerSec");
          UpdateObjectDictionary("VoltPerMtPerSec", voltPerMtPerSec);
          // Re-applies the displayed threshold so that, when connected, the drive value is
          // recomputed with the new factor; display 4 with a new factor of 0.6 gives 2.40.
          WindSpeedThreeshold = WindSpeedThreesholdDisplay;
        }
      }
    }

    float windSpeedThreesholdDisplay;
    public float WindSpeedThreesholdDisplay
    {
      get
      {
        return windSpeedThreesholdDisplay;
      }
      set
      {
        if (connected)
        {
          // Only a changed value goes on. The field is stored before WindSpeedThreeshold is
          // called, and that setter calls back here with the same value, which stops at this
          // check.
          if (value != windSpeedThreesholdDisplay)
          {
            windSpeedThreesholdDisplay = value;
            float NewWindSpeedThreesholdDisplay = WindSpeedThreeshold / voltPerMtPerSec;
            if (value != NewWindSpeedThreesholdDisplay)
            {
              WindSpeedThreeshold = value;
            }
            OnPropertyChanged("WindSpeedThreesholdDisplay");
          }
        }
        else
        {
          // When disconnected, value arrives in drive units and is divided by the factor before it
          // is stored.
          windSpeedThreesholdDisplay = value / voltPerMtPerSec;
          OnPropertyChanged("WindSpeedThreesholdDisplay");
        }
      }
    }

    public bool IsAutoMode
    {
      get { return !isManualMode; }
    }

    public bool IsAutoMode2
    {
      // True only for automatic control with StartGen exactly 1, so a StartGen of 2 from
      // EnableCommand2 leaves it false.
      get { return !isManualMode && StartGen == 1; }
    }

    #endregion proprietà

    #region comandi

    #region EnableCommand

    ICommand enableCommand;
    public ICommand EnableCommand
    {
      get
      {
        if (enableCommand == null)
          enableCommand = new DelegateCommand(EnableCommandExecuted, EnableCommandCanExecute);
        return enableCommand;
      }
    }
    private bool EnableCommandCanExecute()
    {
      // Available only from the stopped state 0.
      return connectionManager.IsConnected && StartGen == 0;
    }
    void EnableCommandExecuted()
    {
      StartGen = 1;
    }
    #endregion EnableCommand
    #region DisableCommand
    ICommand disableCommand;
    public ICommand DisableCommand
    {
      get
      {
        if (disableCommand == null)
          disableCommand = new DelegateCommand(DisableCommandExecuted, DisableCommandCanExecute);
        return disableCommand;
      }
    }

    private bool DisableCommandCanExecute()
    {
      // Depends on IsGenEnable rather than StartGen: the command is available only while
      // IsGenEnable is false.
      return connectionManager.IsConnected && !IsGenEnable;
    }

    void DisableCommandExecuted()
    {
      StartGen = 0;
      IsGenEnable = true;
    }

    #endregion DisableCommand

    #region EnableCommand2
    ICommand enableCommand2;
    public ICommand EnableCommand2
    {
      get
      {
        if (enableCommand2 == null)
          enableCommand2 = new DelegateCommand(EnableCommand2Executed, EnableCommand2CanExecute);
        return enableCommand2;
      }

    }
    private bool EnableCommand2CanExecute()
    {
      // Available from 0 or 1, so it also switches a running StartGen of 1 to 2.
      return connectionManager.IsConnected && StartGen != 2;
    }
    void EnableCommand2Executed()
    {
      StartGen = 2;
    }


    #endregion EnableCommand2


    #region ConfigLookupTableCommand
    private DelegateCommand<Control> configLookupTableCommand;
    public ICommand ConfigLookupTableCommand
    {
      get
      {
        if (configLookupTableCommand == null)
          configLookupTableCommand = new DelegateCommand<Control>(ConfigLookupTableExecuted);
        return configLookupTableCommand;
      }
    }

    private void ConfigLookupTableExecuted(Control parameter)
    {
      // Reloads the power-curve values before opening PowerCurveView through dialogService, with
      // this view model as owner.
      powerCurveViewModel.ReloadViewSync();
      dialogService.ShowDialog<PowerCurveView>(this, powerCurveViewModel);
    }

    #endregion ConfigLookupTableCommand
    #endregion comandi

    public WindGenModeViewModel(Model.DriveAxis axis)
      : base(axis)
    {
      ViewModelName = UIStrings.ViewModelWindGenMode;

      AddProperty("Direction", "direction");

      AddProperty("WindMinSpeed", "gen_speed1");
      AddProperty("WindMaxSpeed", "gen_speed2");
      AddProperty("JTurbina", "JTurbina");

      AddProperty("RateLimit1", "rate_limit1");
      AddProperty("RateLimit2", "rate_limit2");

      AddProperty("PowerThreeshold1", "power_thresold1");
      AddProperty("PowerThreeshold2", "power_thresold2");
      AddProperty("PowerThreeshold3", "power_thresold3");

      AddProperty("OverTime", "OverTime");
      AddProperty("NominalTime", "NominalTime");

      // Firmware revision 5 or newer, or any drive that has vel_kp_over, gets the dedicated
      // over-power gains. Older firmware maps the same two properties to the general vel_kp and
      // vel_ki entries.
      if (axis.SWVersion.Revision >= 5 || ObjectExists("vel_kp_over"))
      {
        AddProperty("KpOverPower", "vel_kp_over");
        AddProperty("TiOverPower", "vel_Ti_over");
      }
      else
      {
        AddProperty("KpOverPower", "vel_kp");
        AddProperty("TiOverPower", "vel_ki");
      }

      AddProperty("ConstantPower", "cost_power");

      AddProperty("StartGen", "AVVIA");
      AddProperty("DriveStatus", "statusWord");
      AddProperty("SelectionCode", "sensorSelectionCode");

      // maxTorque and motorRatedCurrent together give the displayed BrakingTorque.
      AddProperty("MaximumTorqueCiA402", "maxTorque");
      AddProperty("RatedCurrent", "motorRatedCurrent");

      AddProperty("ManualControl", "manualControl");

      // The threshold is held on the drive as vel_minima in scaled units, and VoltPerMtPerSec
      // supplies the factor that converts it.
      AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
      AddProperty("WindSpeedThreeshold", "vel_minima");

      powerCurveViewModel = new PowerCurveViewModel(axis);
    }

    public override void RefreshContent()
    {
      base.RefreshContent();
      if (ActiveViewModel != null)
        ActiveViewModel.RefreshContent();

      // powerCurveViewModel is refreshed on every call, while ActiveViewModel is forwarded to only
      // when set.
      powerCurveViewModel.RefreshContent();
    }

    public override void ReloadViewSync()
    {
      base.ReloadViewSync();
      if (ActiveViewModel != null)
        ActiveViewModel.ReloadViewSync();
      powerCurveViewModel.ReloadViewSync();
    }

  }
}
