/*
 * Lets the user run an axis in sensorless mode. It binds working mode, acceleration, velocity,
 * function type and offset to object-dictionary entries and hosts a speed function-generator
 * panel. The constructor registers each property with AddProperty, and each setter writes its
 * value back through UpdateObjectDictionary under that same property name. The enable and disable
 * commands act only in local working mode; they start or stop the drive by writing the offset, and
 * on enable the velocity becomes the offset. RefreshContent and ReloadViewSync run the base class
 * first and then the hosted function-generator view model.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
  internal class SensorlessModeViewModel : AbstractViewModel
  {
    #region attributi

    private bool isGenEnable = true;

    #endregion attributi

    #region costanti

    /// <summary>
    /// Keeps bits 12 and 13 of the status word, the two bits the drive state is read from.
    /// </summary>
    private const ushort FSM_MASK = 0x3000;

    #endregion costanti

    #region proprietà

    DriveStatusEnum driveState;
    public DriveStatusEnum DriveStatus
    {
      get
      {
        return driveState;
      }
      set
      {
        // [BC#6244] Al verificarsi di un errore, la macchina a stati non passa verso uno stato diverso da "ERROR" (FSM = 0b11)
        // La modifica che è stata apportata è di forzare alla visuale un valore univoco nel caso in cui lo stato sia "ERROR".
        driveState = (DriveStatusEnum)((ushort)value & FSM_MASK);
        // Example: a status word of 0x3081 masks to 0x3000, with both bits set, so the state
        // becomes ERROR; 0x1081 masks to 0x1000 and is kept as is.
        if (driveState == (DriveStatusEnum)FSM_MASK)
          driveState = DriveStatusEnum.ERROR;

        OnPropertyChanged("DriveStatus");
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



    float acceleration;
    public float Acceleration
    {
      get
      {
        return acceleration;
      }
      set
      {
        acceleration = value;
        OnPropertyChanged("Acceleration");
        UpdateObjectDictionary("Acceleration", acceleration);
      }
    }

    int velocity;
    public int Velocity
    {
      get
      {
        return velocity;
      }
      set
      {
        velocity = value;
        OnPropertyChanged("Velocity");
        UpdateObjectDictionary("Velocity", velocity);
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

    int offset;
    public int Offset
    {
      get
      {
        return offset;
      }
      set
      {
        offset = value;
        UpdateObjectDictionary("Offset", offset);
        OnPropertyChanged("Offset");
      }
    }

    /// <summary>
    /// The low four bits of locmod hold the working-mode number, and bit 4 (0x10) is a separate
    /// flag that a working-mode change keeps.
    /// </summary>
    private const int LOCMOD_MASK = 0xF;
    private const int VOLTAGE_ENABLE_MASK = 0x10;
    WorkingModeEnum workingMode;
    public WorkingModeEnum WorkingMode
    {
      get
      {
        return workingMode;
      }
      set
      {
        workingMode = value;

        if (connected)
        {
          // Rebuilds locmod from its 0x10 bit plus the mode number: locmod 0x13 with mode 2 gives
          // 0x10 + 2 = 0x12. Assigning Locmod writes it to the drive and re-derives workingMode.
          // When disconnected, only the local field changes.
          Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
        }
        OnPropertyChanged("WorkingMode");
      }
    }

    sbyte locmod;
    public sbyte Locmod
    {
      get
      {
        return locmod;
      }
      set
      {
        locmod = value;
        UpdateObjectDictionary("Locmod", value);
        // Assigns the workingMode field directly rather than WorkingMode, so the Locmod rebuild in
        // that setter is not re-entered; the 0x10 flag is dropped from the mode. Only a
        // WorkingMode change is raised, and none for Locmod itself.
        workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);

        OnPropertyChanged("WorkingMode");
      }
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

    /// <summary>
    /// Enabling needs a connection, local working mode, and a drive state of either 0 or ERROR.
    /// </summary>
    private bool EnableCommandCanExecute()
    {
      return connectionManager.IsConnected && WorkingMode == WorkingModeEnum.Local && (DriveStatus == 0 || DriveStatus == DriveStatusEnum.ERROR);
    }

    void EnableCommandExecuted()
    {

      FunctionType = FunctionTypeEnum.FUNCTION_OFF;
      // Function generation is switched off first. Then the offset is cleared when it is non-zero,
      // so the drive receives a 0 before the velocity is written as the new offset.
      if (Offset != 0)
      {
        Offset = 0;
      }
      Offset = Velocity;
      // Asks WPF to re-query CanExecute so that the enable and disable buttons update at once.
      CommandManager.InvalidateRequerySuggested();
    }



    #endregion EnableCommand

    /// <summary>
    /// Holds FUNCTION_ND until a value is read from or written to the drive.
    /// </summary>
    FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
    public FunctionTypeEnum FunctionType
    {
      get
      {
        return functionType;
      }
      set
      {
        functionType = value;
        UpdateObjectDictionary("FunctionType", functionType);
        OnPropertyChanged("FunctionType");
      }
    }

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
      // Disabling needs a connection, local working mode, and a drive state of OK.
      return connectionManager.IsConnected && WorkingMode == WorkingModeEnum.Local && DriveStatus == DriveStatusEnum.OK;
    }

    void DisableCommandExecuted()
    {
      // Stopping only writes a zero offset; FunctionType is left unchanged.
      Offset = 0;
      CommandManager.InvalidateRequerySuggested();
    }

    #endregion DisableCommand
    #endregion comandi

    public SensorlessModeViewModel(Model.DriveAxis axis)
      : base(axis)
    {
      ViewModelName = "Sensorless Mode";

      AddProperty("FunctionType", "fcntyp");
      AddProperty("Offset", "fcnofs");
      AddProperty("Locmod", "locmod");
      AddProperty("DriveStatus", "statusWord");

      // Acceleration and Velocity are bound only when the drive's object dictionary has these
      // entries; on other drives the two properties stay unregistered.
      if (axis.Sm.GetODEntry("acc_softStart") != null)
      {
        AddProperty("Acceleration", "acc_softStart");
      }
      if (axis.Sm.GetODEntry("ssTargetVelocity") != null)
      {
        AddProperty("Velocity", "ssTargetVelocity");
      }

      // Builds the speed function-generator panel, binds it to a FunctionGeneratorViewModel for
      // the same axis, refreshes that view model once, and exposes the panel through ActiveItem.
      // Only ActiveItem raises a change notification.
      SpeedFunctionGenerator w = new SpeedFunctionGenerator();
      ActiveViewModel = new FunctionGeneratorViewModel(Axis);
      w.DataContext = ActiveViewModel;
      ActiveViewModel.RefreshContent();
      ActiveItem = w;
    }

    /// <summary>
    /// Refreshes this view model's own bound values first, then those of the hosted function
    /// generator.
    /// </summary>
    public override void RefreshContent()
    {
      base.RefreshContent();
      if (ActiveViewModel != null)
        ActiveViewModel.RefreshContent();
    }

    public override void ReloadViewSync()
    {
      base.ReloadViewSync();
      if (ActiveViewModel != null)
        ActiveViewModel.ReloadViewSync();
    }

  }
}
