/*
 * Controls eFocus mode for an axis. It binds braking torque and, when the drive has those entries,
 * soft-start acceleration and target velocity, and it starts or stops generation through a
 * StartGen value. The enable and disable commands exclude each other through IsGenEnable: enabling
 * writes StartGen 1 and clears the flag, and disabling writes 0 and sets it again. RefreshContent
 * and ReloadViewSync update the base properties and then any view model placed in ActiveViewModel.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows.Input;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
  internal class WindEFocusViewModel : AbstractViewModel
  {
    #region attributi

    private Dispatcher _dispatcher;

    /// <summary>
    /// Starts true, so at first only the enable command is available.
    /// </summary>
    private bool isGenEnable = true;

    #endregion attributi

    #region proprietà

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
    float brakingTorque;
    public float BrakingTorque
    {
      get
      {
        return brakingTorque;
      }
      set
      {
        brakingTorque = value;
        OnPropertyChanged("BrakingTorque");
        UpdateObjectDictionary("BrakingTorque", brakingTorque);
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

    /// <summary>
    /// Set to 1 by the enable command and to 0 by the disable command, and pushed with
    /// UpdateObjectDictionary on each change.
    /// </summary>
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

        OnPropertyChanged("StartGen");
        UpdateObjectDictionary("StartGen", StartGen);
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
      // Enabling needs a connection and IsGenEnable still set; unlike the sensorless view, drive
      // state and working mode are not checked.
      return connectionManager.IsConnected && IsGenEnable;
    }

    void EnableCommandExecuted()
    {
      // Clearing IsGenEnable after the write turns this command off and DisableCommand on at the
      // next CanExecute query.
      StartGen = 1;
      IsGenEnable = false;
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
      // The mirror of enable: available only after enabling has cleared IsGenEnable.
      return connectionManager.IsConnected && !IsGenEnable;
    }

    void DisableCommandExecuted()
    {
      StartGen = 0;
      IsGenEnable = true;
    }

    #endregion DisableCommand
    #endregion comandi

    public WindEFocusViewModel(Model.DriveAxis axis)
      : base(axis)
    {
      ViewModelName = "eFocus Mode";

      // Braking torque is always bound; acceleration and velocity are bound only when their
      // entries exist in the object dictionary.
      AddProperty("BrakingTorque", "brakingTorque");

      if (axis.Sm.GetODEntry("acc_softStart") != null)
      {
        AddProperty("Acceleration", "acc_softStart");
      }
      if (axis.Sm.GetODEntry("ssTargetVelocity") != null)
      {
        AddProperty("Velocity", "ssTargetVelocity");
      }
    }

    /// <summary>
    /// Updates the base values, then forwards to ActiveViewModel when one has been set.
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
