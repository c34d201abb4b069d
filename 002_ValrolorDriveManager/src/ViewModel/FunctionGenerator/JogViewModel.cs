/*
 * Controls jog moves and the profile settings used for them on a drive axis. Speed, acceleration
 * and trigger setters write each value to the drive through UpdateObjectDictionary. The JogPlus
 * and JogMinus commands are enabled only while connected and set the trigger to 2 or 3 when their
 * pressed flag is true. On axis software 0.3.3 or newer, a BackgroundWorker then keeps rewriting
 * that trigger about every 10 ms while the button stays pressed, and writes 0 once it is released.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{
  class JogViewModel : AbstractViewModel
  {
    private BackgroundWorker jog_worker;
    /// <summary>
    /// Fixed once in the constructor from the axis software version, so a later change of version
    /// is not picked up by this instance.
    /// </summary>
    private bool newJogFunction;

    public JogViewModel(DriveAxis axis) : base(axis)
    {
      ViewModelName = "Profile";

      // Add properties here
      AddProperty("FunctionSpeed1",    "fcnvel1");
      AddProperty("FunctionTrigger",   "fcntrg");
      AddProperty("Acceleration",      "fcnacc");
      
      jog_worker = new BackgroundWorker();
      jog_worker.DoWork += new DoWorkEventHandler(jog_worker_DoWork);

      newJogFunction = (Axis.SWVersion >= new SoftwareVersion(0, 3, 3));
    }

	  public FactorGroup FactorGroup
	  {
		  get
		  {
        return dataService.Axis.FactorGroup;
      }
	  }


		private float functionSpeed1;
    public float FunctionSpeed1
    {
      get { return functionSpeed1; }
      set
      {
        functionSpeed1 = value;
				this.UpdateObjectDictionary("FunctionSpeed1", functionSpeed1);
				OnPropertyChanged("FunctionSpeed1");
      }
    }

    private float acceleration;
    public float Acceleration
    {
      get { return acceleration; }
      set
      {
        acceleration = value;
				this.UpdateObjectDictionary("Acceleration", acceleration);
				OnPropertyChanged("Acceleration");
      }
    }

    private sbyte functionTrigger;
    public sbyte FunctionTrigger
    {
      get { return functionTrigger; }
      set
      {
        functionTrigger = value;
        this.UpdateObjectDictionary("FunctionTrigger", functionTrigger);
        OnPropertyChanged("FunctionTrigger");
      }
    }

    private ICommand jogMinus;
    public ICommand JogMinus
    {
      get
      {
        if (jogMinus == null)
        {
	        jogMinus = new DelegateCommand(JogMinusExecuted, JogMinusCanExecute);
        }
        return jogMinus;
      }
    }

    private bool JogMinusCanExecute()
    {
      return (connectionManager.IsConnected);
    }

    private void JogMinusExecuted()
    {
      // The IsBusy check keeps a repeated execute during an ongoing jog from starting the worker
      // again; on older software the trigger is written once and this class writes no 0
      // afterwards.
      if (JogMinusIsPressed && !jog_worker.IsBusy)
      {
        FunctionTrigger = 3;
        if (newJogFunction)
          jog_worker.RunWorkerAsync();
      }
    }

    private ICommand jogPlus;
    public ICommand JogPlus
    {
      get
      {
        if (jogPlus == null)
        {
	        jogPlus = new DelegateCommand(JogPlusExecuted, JogPlusCanExecute);
        }
        return jogPlus;
      }
    }

    private bool JogPlusCanExecute()
    {
      return (connectionManager.IsConnected);
    }

    private void JogPlusExecuted()
    {
      if (JogPlusIsPressed && !jog_worker.IsBusy)
      {
        FunctionTrigger = 2;
        if (newJogFunction)
          jog_worker.RunWorkerAsync();
      }
    }

    /// <summary>
    /// Set from outside this class and read by the worker thread on each 10 ms pass, so clearing
    /// the flag is what ends the jog loop.
    /// </summary>
    public bool JogPlusIsPressed { get; set; }
    public bool JogMinusIsPressed { get; set; }

    private uint count;
    DateTime mem;
    TimeSpan elapsed;
    /// <summary>
    /// The branch follows the trigger value written just before RunWorkerAsync; any other value
    /// skips both loops and goes straight to writing 0.
    /// </summary>
    private void jog_worker_DoWork(object sender, DoWorkEventArgs e)
    {
      if (FunctionTrigger == 2)
      {
        mem = DateTime.Now;
        while (JogPlusIsPressed)
        {
          System.Threading.Thread.Sleep(10);
          // Rewriting 2 on every pass keeps sending the jog request to the drive for as long as
          // the button is held.
          FunctionTrigger = 2;
          elapsed = DateTime.Now - mem;

          if (elapsed.Milliseconds > 200)
            count++;

          mem = DateTime.Now;
        }
      }

      else if (FunctionTrigger == 3)
      {
        mem = DateTime.Now;

        while (JogMinusIsPressed)
        {
          System.Threading.Thread.Sleep(10);
          FunctionTrigger = 3;
          elapsed = DateTime.Now - mem;

          if (elapsed.Milliseconds > 200)
            count++;

          mem = DateTime.Now;
        }
      }

      // Reached after either loop ends, so releasing the button always finishes the jog by writing
      // trigger 0.
      FunctionTrigger = 0;
    }

		/// <summary>
		/// Both overrides only forward to the base class behaviour.
		/// </summary>
		public override void RefreshContent()
		{
			base.RefreshContent();
		}

		public override void ReloadViewSync()
		{
			base.ReloadViewSync();
		}
	}
}
