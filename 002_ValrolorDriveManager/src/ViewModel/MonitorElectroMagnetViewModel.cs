/*
 * Presents live readings of one drive axis to a monitor screen. The constructor registers most
 * displayed properties against drive object names. Board temperature is registered only for the
 * DI2020 software configuration, and the homing, stroke-end and energy-manager entries only when
 * the axis object dictionary contains them. Setters then scale, round or mask incoming raw values
 * and raise change notifications. Packed words such as the I/O status and the energy manager mask
 * are split into boolean flags with their own notifications. MaxTemperature is recomputed on every
 * read and notified whenever either temperature changes.
 */
using System;
using System.Timers;

namespace Valrolor.DriveManager.ViewModel
{
  internal class MonitorElectroMagnetViewModel : AbstractViewModel
  {
    /// <summary>
    /// Keeps bits 0–3, 5 and 6 of the status word and clears the rest before the value is treated
    /// as a CiA 402 state.
    /// </summary>
    private const ushort FSM_MASK = 0x6F;

    /// <summary>
    /// The factor group is looked up through the axis on every access rather than cached, so each
    /// speed or position update uses the factors the axis holds at that moment.
    /// </summary>
    public Valrolor.DriveManager.ViewModel.UnitConversion.FactorGroup FactorGroup { get { return dataService.Axis.FactorGroup; } }

    public MonitorElectroMagnetViewModel(Valrolor.DriveManager.Model.DriveAxis axis) : base(axis)
    {
      ViewModelName = "Monitor";

      AddProperty("DriveStatus", "statusWord");
      AddProperty("SpeedReference", "velocityDemandValue");
      AddProperty("MotorSpeed", "velSensorActualValue");
      AddProperty("DCBus", "dcLinkVoltage");
      AddProperty("HeatsinkTemperature", "heatsinkTemperature");
      // On other configurations BoardTemperature is never fed and stays 0, which still takes part
      // in the MaxTemperature comparison.
      if (axis.SWVersion.Configuration == Model.SoftwareConfiguration.DI2020)
        AddProperty("BoardTemperature", "boardTemperature");
      AddProperty("ActualPosition", "positionActualValue");
      AddProperty("FollowingError", "follErrorActualValue");
      AddProperty("MeasuredIq", "current_Iq");
      AddProperty("MeasuredId", "current_Id");
      AddProperty("ReferenceAmplitude", "Amp_ref");
      AddProperty("MeasuredAmplitude", "Amp_mis_filt");
      AddProperty("OperatingStatus", "FERMA");
      AddProperty("IOStatus", "digitalIOStatus");

      //Check what elements are available on the drive
      if (axis.OD.findObject("lm_homing_done") != null)
        AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");

      if (axis.OD.findObject("strokeEndLimitStatus") != null)
        AddProperty("PositionStatus", "strokeEndLimitStatus");

      // The motor power, recovery power and mask entries are registered as a group only when the
      // mask object exists; otherwise both power flags keep their false defaults.
      if (axis.OD.findObject("enableEnergyManagerMask") != null)
      {
        AddProperty("MotorPower", "actualMotorPower");
        AddProperty("RecoveryPower", "actualRecoveryPower");
        AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");
      }
    }

    private float speedReference;
    public float SpeedReference
    {
      get { return speedReference; }
      set
      {
        // The raw value is multiplied by the velocity factor and rounded to two decimals, for
        // example 12345 with a factor of 0.01 becomes 123.45.
        speedReference = (float)Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
        OnPropertyChanged("SpeedReference");
      }
    }
    private Cia402State driveState;
    public Cia402State DriveStatus
    {
      get { return driveState; }
      set
      {
        // Masking drops the bits outside the state machine, for example 0x0237 & 0x6F gives 0x27,
        // so unrelated status bits do not produce unknown enum values.
        driveState = (Cia402State)((ushort)value & FSM_MASK);
        OnPropertyChanged("DriveStatus");
      }
    }
    private double motorSpeed;
    public double MotorSpeed
    {
      get { return motorSpeed; }
      set
      {
        // Uses the same factor and rounding as SpeedReference, so demanded and measured speed are
        // shown on one scale.
        motorSpeed = Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
        OnPropertyChanged("MotorSpeed");
      }
    }
    private uint dCBus;
    public uint DCBus
    {
      get { return dCBus; }
      set
      {
        // Integer division truncates rather than rounds, so 48750 becomes 48 and anything below
        // 1000 becomes 0.
        dCBus = value / 1000;
        OnPropertyChanged("DCBus");
      }
    }
    

    private bool activeSTO = false;
    /// <summary>
    /// Not registered in the constructor and not derived from IOStatus, so it changes only when
    /// assigned directly; STOIsHigh is the flag decoded from the I/O word.
    /// </summary>
    public bool ActiveSTO
    {
      get { return activeSTO; }
      set
      {
        activeSTO = value;
        base.OnPropertyChanged("ActiveSTO");
      }
    }

    private float referenceAmplitude;
    public float ReferenceAmplitude
    {
      get { return referenceAmplitude; }
      set
      {
        referenceAmplitude = value;
        OnPropertyChanged("ReferenceAmplitude");
      }
    }
    private float measuredAmplitude;
    public float MeasuredAmplitude
    {
      get { return measuredAmplitude; }
      set
      {
        measuredAmplitude = value;
        OnPropertyChanged("MeasuredAmplitude");
      }
    }
    private OperatingStatusEnum operatingStatus;
    public OperatingStatusEnum OperatingStatus
    {
      get { return operatingStatus; }
      set
      {
        operatingStatus = value;
        OnPropertyChanged("OperatingStatus");
      }
    }
    private float heatsinkTemperature;
    public float HeatsinkTemperature
    {
      get { return heatsinkTemperature; }
      set
      {
        heatsinkTemperature = value;
        OnPropertyChanged("HeatsinkTemperature");
        // MaxTemperature has no feed of its own, so each source temperature setter must raise its
        // notification for the binding to refresh.
        OnPropertyChanged("MaxTemperature");
      }
    }
    private float boardTemperature;
    public float BoardTemperature
    {
      get { return boardTemperature; }
      set
      {
        boardTemperature = value;
        OnPropertyChanged("BoardTemperature");
        OnPropertyChanged("MaxTemperature");
      }
    }
    private float maxTemperature;
    public float MaxTemperature
    {
      get
      {
        // Returns the larger of the two readings and prefers the heatsink on a tie; when the board
        // reading is never fed and the heatsink is below zero, the result is 0.
        if (BoardTemperature > HeatsinkTemperature)
          return BoardTemperature;

        return HeatsinkTemperature;
      }
      set
      {
        maxTemperature = value;
        OnPropertyChanged("MaxTemperature");
      }
    }
    private float actualPosition;
    public float ActualPosition
    {
      get { return actualPosition; }
      set
      {        
        // Converts position increments to user units and rounds to two decimals; FollowingError
        // applies the same factor, so both stay comparable.
        actualPosition = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
        OnPropertyChanged("ActualPosition");
      }
    }
    private float followingError;
    public float FollowingError
    {
      get { return followingError; }
      set
      {
        followingError = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
        OnPropertyChanged("FollowingError");
      }
    }
    private float torqueCalc;
    public float TorqueCalc
    {
      get { return torqueCalc; }
      // Only rounds to two decimals and applies no unit factor; no drive object is registered for
      // it in the constructor.
      set { torqueCalc = (float)Math.Round((double)value, 2); OnPropertyChanged("TorqueCalc"); }
    }
    private float measuredIq;
    public double MeasuredIq
    {
      // The raw value is stored unchanged and divided by √2 only on read, rounded to three
      // decimals, for example 1.414 reads as 1.000.
      get { return Math.Round((measuredIq / Math.Sqrt(2)), 3); }
      set { measuredIq = (float)value; OnPropertyChanged("MeasuredIq"); }
    }
    private float measuredId;
    public double MeasuredId
    {
      // Same conversion as MeasuredIq, applied to the d-axis current.
      get { return Math.Round((measuredId / Math.Sqrt(2)), 3); }
      set { measuredId = (float)value; OnPropertyChanged("MeasuredId"); }
    }

    private ushort isLinearPositionStatusVisible;
    /// <summary>
    /// Holds the raw value of the homing object unchanged; it is registered only when that object
    /// exists, so it stays 0 otherwise.
    /// </summary>
    public ushort IsLinearPositionStatusVisible
    {
      get { return isLinearPositionStatusVisible; }
      set
      {        
        isLinearPositionStatusVisible = value;
        OnPropertyChanged("IsLinearPositionStatusVisible");
      }
    }

    private StrokePositionStatusEnum positionStatus;
    public StrokePositionStatusEnum PositionStatus
    {
      get { return positionStatus; }
      set
      {
        positionStatus = (StrokePositionStatusEnum)value;
        OnPropertyChanged("PositionStatus");
      }
    }

    private float motorPower;
    public float MotorPower
    {
      get { return motorPower; }
      set { motorPower = value; OnPropertyChanged("MotorPower"); }
    }
    private float recoveryPower;
    public float RecoveryPower
    {
      get { return recoveryPower; }
      set { recoveryPower = value; OnPropertyChanged("RecoveryPower"); }
    }
    private bool isRecoveryPowerActive_Flag = false;
    public bool IsRecoveryPowerActive_Flag
    {
      get { return isRecoveryPowerActive_Flag; }
      set { isRecoveryPowerActive_Flag = value; OnPropertyChanged("IsRecoveryPowerActive_Flag"); }
    }
    private bool isMotorPowerActive_Flag = false;
    public bool IsMotorPowerActive_Flag
    {
      get { return isMotorPowerActive_Flag; }
      set { isMotorPowerActive_Flag = value; OnPropertyChanged("IsMotorPowerActive_Flag"); }
    }
    private byte enableEnergyManagerMask;
    public byte EnableEnergyManagerMask
    {
      get { return enableEnergyManagerMask; }
      set
      {
        enableEnergyManagerMask = value;
        // Bit 0 drives the motor power flag and bit 1 the recovery power flag, so 0x03 sets both,
        // 0x02 only recovery, and higher bits are ignored.
        IsMotorPowerActive_Flag = ((enableEnergyManagerMask & 0x01) != 0);
        IsRecoveryPowerActive_Flag = ((enableEnergyManagerMask & 0x02) != 0);
        // The two flag notifications are raised before the mask's own notification.
        OnPropertyChanged("EnableEnergyManagerMask");
      }
    }

    #region IOStatus
    private bool input01IsHigh;
    public bool Input01IsHigh
    {
      get { return input01IsHigh; }
      set
      {
        input01IsHigh = value;
        OnPropertyChanged("Input01IsHigh");
      }
    }
    private bool input02IsHigh;
    public bool Input02IsHigh
    {
      get { return input02IsHigh; }
      set
      {
        input02IsHigh = value;
        OnPropertyChanged("Input02IsHigh");
      }
    }
    private bool output01IsHigh;
    public bool Output01IsHigh
    {
      get { return output01IsHigh; }
      set
      {
        output01IsHigh = value;
        OnPropertyChanged("Output01IsHigh");
      }
    }
    private bool output02IsHigh;
    public bool Output02IsHigh
    {
      get { return output02IsHigh; }
      set
      {
        output02IsHigh = value;
        OnPropertyChanged("Output02IsHigh");
      }
    }
    private bool sTOIsHigh;
    public bool STOIsHigh
    {
      get { return sTOIsHigh; }
      set
      {
        sTOIsHigh = value;
        OnPropertyChanged("STOIsHigh");
      }
    }
    private bool isDriveOK;
    public bool IsDriveOK
    {
      get { return isDriveOK; }
      set
      {
        isDriveOK = value;
        OnPropertyChanged("IsDriveOK");
      }
    }
    private bool iOAIsHigh;
    public bool IOAIsHigh
    {
      get { return iOAIsHigh; }
      set
      {
        iOAIsHigh = value;
        OnPropertyChanged("IOAIsHigh");
      }
    }
    private bool iOBIsHigh;
    public bool IOBIsHigh
    {
      get { return iOBIsHigh; }
      set
      {
        iOBIsHigh = value;
        OnPropertyChanged("IOBIsHigh");
      }
    }
    private bool iOCIsHigh;
    public bool IOCIsHigh
    {
      get { return iOCIsHigh; }
      set
      {
        iOCIsHigh = value;
        OnPropertyChanged("IOCIsHigh");
      }
    }
    private ushort iOStatus;
    public ushort IOStatus
    {
      get { return iOStatus; }
      set
      {
        iOStatus = value;
        // Each flag is a single bit of the word: bits 0–1 are inputs, bit 2 is STO, bits 4–6 are
        // IOA to IOC, bits 8–9 are outputs and bit 10 is drive OK. Bits 3, 7 and 11–15 are
        // ignored, so 0x0405 sets Input01, STO and drive OK.
        Input01IsHigh = (iOStatus & 0x1) != 0;
        Input02IsHigh = (iOStatus & 0x2) != 0;
        STOIsHigh = (iOStatus & 0x4) != 0;
        IOAIsHigh = (iOStatus & 0x10) != 0;
        IOBIsHigh = (iOStatus & 0x20) != 0;
        IOCIsHigh = (iOStatus & 0x40) != 0;
        Output01IsHigh = (iOStatus & 0x100) != 0;
        Output02IsHigh = (iOStatus & 0x200) != 0;
        IsDriveOK = (iOStatus & 0x400) != 0;
        // The flag notifications are all raised before the notification for the whole word.
        OnPropertyChanged("IOStatus");
      }
    }
    #endregion
  }
}
