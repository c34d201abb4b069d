/*
 * Turns 24-bit drive log event codes into a one-line, human-readable text, and reports CAN bus
 * error frames taken from an SDOhandler. ReadMessageByCode first picks a category from bits 16–23
 * of the code. It then reads the detail from a category-specific mask of the lower bits, and for
 * fault events it also adjusts the wording by the axis's software and drive version. Along the way
 * it sets InfoType and can set IsBootMessage as side effects, so a caller reads those properties
 * right after the call for the same code. GetCanMsgFrameB checks whether an error frame is pending
 * without changing it, while GetCanMsgFrameS formats that frame and clears it.
 */
using System;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.DriveManager.Model;
using Abt.Controls.SciChart;

namespace Valrolor.DriveManager.ViewModel.Logging
{
  class LogEventViewModel : AbstractViewModel
  {
    #region Enums, messages
    // event general list type
    public const int BOOT_LOG_EVENT = 0xF10000;
    /// <summary>
    /// Each category constant only has bits 16–23 set, so it matches ReadMessageByCode's masked
    /// value directly.
    /// </summary>
    public const int FAULT_LOG_EVENT = 0xF20000;
    public const int CIA402_EV_LOG_EVENT = 0xF30000;
    public const int CIA402_ST_LOG_EVENT = 0xF40000;
    public const int CIA402_SF_LOG_EVENT = 0xF50000;
    public const int CIA402_OPMODE_LOG_EVENT = 0xF60000;
    public const int PHASING_SERVICE_EVENT = 0xF70000;
    public const int BRAKE_CONTROLLER_EVENT = 0xF80000;
    public const int DATABASE_ERROR_EVENT = 0xF90000;
    public const int GANTRY_EVENT = 0xFA0000;
    public const int CABINET_EVENT = 0xFB0000;
    public const int INTERNAL_CAN_EVENT = 0xFC0000;
    public const int BUS_CONTROL_EVENT = 0xFD0000;

    // event type CiA402
    public const int DRIVE_INITIALIZED = 0x00;
    public const int SHUTDOWN = 0x01;
    public const int SWITCH_ON = 0x02;
    public const int ENABLE_OPERATION = 0x03;
    public const int DISABLE_OPERATION = 0x04;
    public const int QUICK_STOP = 0x05;
    public const int QUICK_STOP_COMPLETED = 0x06;
    public const int DISABLE_VOLTAGE = 0x07;
    public const int FAULT_EVENT = 0x08;
    public const int FAULT_REACTION_COMPLETED = 0x09;
    public const int FAULT_RESET = 0x0A;

    // CiA402 state
    public const int NOT_READY_TO_SWITCH_ON = 0x00;
    public const int SWITCH_ON_DISABLED = 0x01;
    public const int READY_TO_SWITCH_ON = 0x02;
    public const int SWITCHED_ON = 0x03;
    public const int OPERATION_ENABLE = 0x04;
    public const int QUICK_STOP_ACTIVE = 0x05;
    public const int FAULT_REACTION_ACTIVE = 0x06;
    public const int FAULT = 0x07;

    // event type Phasing Service
    public const Int32 SERVICE_STARTED = 1;
    public const Int32 SET_POSITION_DONE = 2;
    public const Int32 SERVICE_COMPLETED = 3;
    public const Int32 ERROR_INVALID_DRIVE_STATUS = 4;
    public const Int32 ERROR_INVALID_SERVICE_STATUS = 5;
    public const Int32 ERROR_SETTING_POSITION = 6;
    public const Int32 ERROR_RESETTING_TRANDUCER = 7;

    // event type Brake
    public const int OPEN_ASYNC_CMD = 1;
    public const int CLOSE_ASYNC_CMD = 2;
    public const int CLOSE_SYNC_CMD = 3;
    public const int OPEN_SYNC_CMD = 4;
    public const int BRAKE_OPEN_ASYNC = 5;
    public const int BRAKE_CLOSE_ASYNC = 6;
    public const int BRAKE_OPEN_SYNC = 7;
    public const int BRAKE_CLOSE_SYNC = 8;
    public const int BRAKE_CONTROLLER_FAULT = 9;

    // event type Database Error
    public const int CRC_SIZE_ERROR = 0xE000;
    public const int CRC_VALUE_ERROR = 0xF000;
    public const int PARAMETER_ERROR = 0x0000;

    // event type Bus Controller
    public const int OPEN_SOFTSTART_CMD = 1;
    public const int CLOSE_SOFTSTART_CMD = 2;
    public const int ERROR_VOLTAGE_BUS = 3;

    #endregion

    #region Private Data
    /// <summary>
    /// Severity of the last message produced by ReadMessageByCode; each branch of that method
    /// overwrites it.
    /// </summary>
    private InfoTypeEnum infoType;
    /// <summary>
    /// ReadMessageByCode only ever writes true here, and only in the boot branch; other codes leave
    /// it as it was.
    /// </summary>
    private Boolean isBootMessage;
    #endregion

    #region Constructor
    # endregion

    #region Public Properties
    public InfoTypeEnum InfoType
    {
      get { return infoType; }
      set { infoType = value; }
    }
    public Boolean IsBootMessage
    {
      get { return isBootMessage; }
      set { isBootMessage = value; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the formatted text and leaves InfoType set to its severity. Example: code 0xF23210
    /// gives category 0xF20000 and detail 0x3210, which produces "[Fault Event] :: DC Link Over
    /// Voltage" with InfoType Error. Unknown details end in "Unknown (Code X)", with X printed in
    /// hex without leading zeros.
    /// </summary>
    public string ReadMessageByCode(UInt32 code, DriveAxis axis)
    {
      String message = String.Empty;
      // Bits above 23 are dropped, so 0x01F23210 falls into the same category as 0xF23210.
      UInt32 eventType = (code & 0xFF0000);

      // The switch value is a UInt32 and the case labels are positive int constants, which convert
      // implicitly.
      switch(eventType)
      {
        // A boot record ignores its lower 16 bits and always yields the same banner line.
        case BOOT_LOG_EVENT:
          message = "******************* Boot Message *******************";
          InfoType = InfoTypeEnum.Info;
          IsBootMessage = true;
          break;
          
        // Every fault code has Error severity, whatever its detail.
        case FAULT_LOG_EVENT:
          message = "[Fault Event] :: ";
          InfoType = InfoTypeEnum.Error;

          // isPNE1 is true when the axis communicates over EtherCAT; it picks the EtherCAT or CAN
          // wording for the PDO timeouts 0x8231 and 0x8235.
          bool isPNE1 = axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT;
          // Only the presence of an object named endDumpingEnable in the axis object dictionary
          // counts here, not its value.
          bool isEndDumpingEnable = axis.OD.findObject("endDumpingEnable") != null;

          // These two flags need major software version 6 together with a WIND_GRID or WIND_GEN
          // drive version. They change the text of 0x7125 and 0x8181–0x8184.
          bool is_DI2020_61_WG = (axis.SWVersion.MajorVersion == (byte)6) &&
                                  (axis.DriveVersion == DriveVersionEnum.WIND_GRID);

          bool is_DI2020_61_WGEN = (axis.SWVersion.MajorVersion == (byte)6) &&
                                   (axis.DriveVersion == DriveVersionEnum.WIND_GEN);

          // The whole lower 16 bits select the fault, so 0xF22344 looks up 0x2344.
          switch (code & 0xFFFF)
          {
            // On the DI2020_SMALL product line, 0x2344 and 0x2345 mean IGBT faults instead of
            // phase U short circuits.
            case 0x2344:
              if (axis.SWVersion.ProductLine == ProductLineEnum.DI2020_SMALL)
              {
                message += "IGBT switching fault";
              }
              else
              {
                message += "Short Circuit Phase U Low";
              }
              break;
            case 0x2345:
              if (axis.SWVersion.ProductLine == ProductLineEnum.DI2020_SMALL)
              {
                message += "IGBT RFE fault";
              }
              else
              {
                message += "Short Circuit Phase U Hi";
              }
              break;
            case 0x2346:
              message += "Short Circuit Phase V Low";
              break;
            case 0x2347:
              message += "Short Circuit Phase V Hi";
              break;
            case 0x2348:
              message += "Short Circuit Phase W Low";
              break;
            case 0x2349:
              message += "Short Circuit Phase W Hi";
              break;
            case 0x2350:
              message += "UVLO Gate Driver";
              break;
            case 0x2351:
              message += "Short Circuit IGBT Recovery";
              break;
            // If the object dictionary holds endDumpingEnable, 0x3100 reads as an end dumping
            // fault; otherwise it is an AC voltage fault.
            case 0x3100:
              if (isEndDumpingEnable)
              {
                message += "End Dumping Fault";
              }
              else
              {
                message += "AC Voltage Fault";
              }
              break;
            case 0x3101:
              message += "AC Frequency Fault";
              break;
            case 0x3200:
              message += "Over Current";
              break;
            case 0x3201:
              message += "Super-Cap Voltage feedback Fault";
              break;
            case 0x3202:
              message += "Current W feedback Fault";
              break;
            case 0x3210:
              message += "DC Link Over Voltage";
              break;
            case 0x3211:
              message += "Super-Cap Over Voltage";
              break;
            case 0x3220:
              message += "DC Link Under Voltage";
              break;
            case 0x3230:
              message += "AUX In Under Voltage";
              break;
            case 0x3240:
              message += "AUX In Over Voltage";
              break;
            case 0x4210:
              message += "Excess Temperature Device";
              break;
            case 0x4310:
              message += "Excess Temperature Drive";
              break;
            case 0x4311:
              message += "Excess Temperature Board";
              break;
            case 0x5114:
              message += "Safety stage low voltage";
              break;
            case 0x5510:
              message += "DPRAM Error";
              break;
            case 0x5530:
              message += "EEPROM Error";
              break;
            case 0x5540:
              message += "Memory Card Error";
              break;
            case 0x6010:
              message += "Software Watchdog";
              break;
            case 0x6320:
              message += "Parameter Initialization Error";
              break;
            case 0x6311:
              message += "Node Identifier Data Memory Corrupted";
              break;
            case 0x6312:
              message += "User Data Memory Corrupted";
              break;
            case 0x6313:
              message += "Restore Data Memory Corrupted";
              break;
            case 0x6314:
              message += "Factory Data Memory Corrupted";
              break;
            case 0x6315:
              message += "Calibration Data Memory Corrupted";
              break;
            case 0x6316:
              message += "Diagnosis Data Memory Corrupted";
              break;
            case 0x7110:
              message += "Brake Feedback Fault";
              break;
            case 0x7124:
              message += "Motor Temperature Warning";
              break;
            // On DE2020 software, or on a version 6 WIND_GRID drive, this code refers to
            // inductance temperature rather than motor temperature.
            case 0x7125:
              if (axis.SWVersion.Configuration == SoftwareConfiguration.DE2020 || is_DI2020_61_WG)
              {
                message += "Inductance Over Temperature";
              }
              else
              {
                message += "Motor Over Temperature";
              }
              break;
            case 0x7300:
              message += "Position Transducer Fault";
              break;
            case 0x7380:
              message += "Interface X3 - Missing Transducer Configuration";
              break;
            case 0x738D:
              message += "Interface X3 - Resolver Syncronization Fault";
              break;
            case 0x738E:
              message += "Interface X3 - Resolver Signals Fault";
              break;
            case 0x7381:
              message += "Interface X3 - General Fault";
              break;
            case 0x7390:
              message += "Interface X2 - Missing Transducer Configuration";
              break;
            case 0x7393:
              message += "Interface X2 - Hiperface Position Conflict";
              break;
            case 0x7394:
              message += "Interface X2 - Hiperface Status Error";
              break;
            case 0x7395:
              message += "Interface X2 - Hiperface Transmit Error";
              break;
            case 0x7396:
              message += "Interface X2 - Hiperface Receive Error";
              break;
            case 0x739B:
              message += "Interface X2 - Endat Position Not Ready";
              break;
            case 0x73A0:
              message += "Interface X1 - Missing Transducer Configuration";
              break;
            case 0x73A1:
              message += "Interface X1 - General Fault";
              break;
            case 0x73A2:
              message += "Interface X1 - Erroneous value of sincos signals";
              break;
            case 0x73A3:
              message += "Interface X1 - Hiperface position conflict";
              break;
            case 0x73A4:
              message += "Interface X1 - Hiperface status error";
              break;
            case 0x73A5:
              message += "Interface X1 - Hiperface transmit error";
              break;
            case 0x73A6:
              message += "Interface X1 - Hiperface receive error";
              break;
            case 0x73A7:
              message += "Interface X1 - Endat22 warning message";
              break;
            case 0x73A8:
              message += "Interface X1 - Endat22 error1 message";
              break;
            case 0x73A9:
              message += "Interface X1 - Endat22 error2 message";
              break;
            case 0x73AA:
              message += "Interface X1 - Endat22 crc error";
              break;
            case 0x73AB:
              message += "Interface X1 - Endat22 position not ready";
              break;
            case 0x73AC:
              message += "Interface X1 - Endat22 not ready for strobe";
              break;
            case 0x73AD:
              message += "Interface X1 - Resolver synchronization fault";
              break;
            case 0x73AE:
              message += "Interface X1 - Resolver signals fault";
              break;
            case 0x73AF:
              message += "Interface X1 - Biss general error";
              break;
            case 0x73B0:
              message += "Interface X1 - Biss watchdog error";
              break;
            case 0x73B1:
              message += "Interface X1 - Biss SC Data not valid";
              break;
            case 0x73B2:
              message += "Interface X1 - Biss SC Data error bit";
              break;
            case 0x73B3:
              message += "Interface X1 - Biss SC Data warning bit";
              break;
            case 0x73B4:
              message += "Interface X1 - Biss SC Data CRC error";
              break;
            case 0x73B5:
              message += "Interface X1 - Biss SC Data not ready";
              break;
            case 0x8100:
              message += "CAN Communication Fault";
              break;
            case 0x8101:
              message += "EtherCAT Link Missing";
              break;
            case 0x8156:
              message += "PSU communication fault";
              break;
            case 0x8200:
              message += "Master Drive Fault State";
              break;
            case 0x8229:
              message += "PSU Fault State";
              break;
            case 0x8231:
              if (isPNE1)
              {
                message += "EtherCAT Receive PDO Timeout";
              }
              else
              {
                message += "CAN Receive PDO Timeout";
              }
              break;
            case 0x8235:
              if (isPNE1)
              {
                message += "EtherCAT Transmit PDO Timeout";
              }
              else
              {
                message += "CAN Transmit PDO Timeout";
              }
              break;
            // Only the version 6 WIND_GRID drive uses the state mismatch text for 0x8181. For
            // 0x8183 and 0x8184 the WIND_GEN drive gets the "Msg" wording too.
            case 0x8181:
              if (is_DI2020_61_WG)
              {
                message += "Internal State Mismatch";
              }
              else
              {
                message += "Internal Communication Fault";
              }
              break;
            case 0x8183:
              if (is_DI2020_61_WG  || is_DI2020_61_WGEN)
              {
                message += "Internal Receive Msg Timeout";
              }
              else
              {
                message += "Internal Receive PDO Timeout";
              }
              break;
            case 0x8184:
              if (is_DI2020_61_WG  || is_DI2020_61_WGEN)
              {
                message += "Internal Transmit Msg Timeout";
              }
              else
              {
                message += "Internal Transmit PDO Timeout";
              }
              break;
            case 0x8400:
              message += "Speed Overlimit";
              break;
            case 0x8401:
              message += "Speed Tracking Error";
              break;
            case 0x8611:
              message += "Following Error";
              break;
            case 0x8612:
              message += "Target Position Outside Limits";
              break;
            case 0x8613:
              message += "Over Frequency";
              break;
            case 0x8614:
              message += "Pressure Overlimit";
              break;
            case 0x8615:
              message += "Pressure Underlimit";
              break;
            case 0x8616:
              message += "Flow Overlimit";
              break;
            case 0x8617:
              message += "Position Outside Maximum Limit";
              break;
            case 0x8618:
              message += "Position Outside Minimum Limit";
              break;
            case 0x8620:
              message += "Not Safe Position to Disable";
              break;
            case 0x8623:
              message += "pressure Overlimit - 2nd sensor";
              break;
            case 0x8624:
              message += "Pressure Underlimit - 2nd sensor";
              break;
            case 0x9000:
              message += "External Signal Fault";
              break;
            // The raw detail is kept in hex, so an unlisted fault such as 0xF20042 shows "Unknown
            // (Code 42)".
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }

          // This relabelling runs after the message is complete, so it affects every text above
          // that contains "X1".
          if (axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
              axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
              axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
              axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
          {
            // String.Replace swaps every "X1", for example turning "Interface X1 - General Fault"
            // into "Interface STD - General Fault".
            message = message.Replace("X1", "STD");
          }

          break;
        case CIA402_EV_LOG_EVENT:
          message = "[CiA402 Event] :: ";
          // CiA402 events are state-machine records and get Info severity, as the other event
          // groups' routine records do.
          InfoType = InfoTypeEnum.Info;

          // Only the low byte selects the event, but the unknown text prints the low 16 bits. For
          // example, 0xF31203 gives "Enable Operation", while 0xF312FF gives "Unknown (Code
          // 12FF)".
          switch (code & 0xFF)
          {
            case 0x00:
              message += "Drive Initialised";
              break;
            case 0x01:
              message += "Shutdown";
              break;
            case 0x2:
              message += "Switch On";
              break;
            case 0x03:
              message += "Enable Operation";
              break;
            case 0x04:
              message += "Disable Operation";
              break;
            case 0x05:
              message += "Quick Stop";
              break;
            case 0x06:
              message += "Quick Stop Completed";
              break;
            case 0x07:
              message += "Disable Voltage";
              break;
            case 0x08:
              message += "Fault";
              break;
            case 0x09:
              message += "Fault Reaction Completed";
              break;
            case 0x0A:
              message += "Fault Reset";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;
        case CIA402_ST_LOG_EVENT:
          message = "[CiA402 State Transition] :: ";
          // Info is the starting severity; only the recognised refusal code raises it to Warning.
          InfoType = InfoTypeEnum.Info;

          // Only low byte 0x11 is recognised. 0xF40011 and 0xF4AB11 both give the refusal message,
          // and every other value is reported as unknown with Info severity.
          if ((code & 0xFF) == 0x11)
          {
            InfoType = InfoTypeEnum.Warning;
            message += "Transition SO->EO refused! Invalid DC bus state.";
          }
          else
          {
            message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
          }
          break;
        case CIA402_SF_LOG_EVENT:
          message = "[Stop Function Activated] :: ";
          InfoType = InfoTypeEnum.Info;

          // The second byte selects the stop function and the low byte is ignored, so 0xF50312
          // gives "Quick Stop Function".
          switch (code & 0xFF00)
          {
            case 0x0100:
              message += "Drive Disable Function";
              break;
            case 0x0200:
              message += "Shutdown Function";
              break;
            case 0x0300:
              message += "Quick Stop Function";
              break;
            case 0x0400:
              message += "Halt Function";
              break;
            case 0x0500:
              message += "Fault Reaction Function";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;
        // Recognised phasing records keep Info severity; the default case below raises unknown
        // details to Warning.
        case PHASING_SERVICE_EVENT:
          message = "[Phasing Service] :: ";
          InfoType = InfoTypeEnum.Info;

          // Only the low byte is matched against the phasing constants 1–7. Low byte 0 or anything
          // above 7 falls through to the default case.
          switch (code & 0xFF)
          {
            case SERVICE_STARTED:
              message += "Service Started";
              break;
            case SET_POSITION_DONE:
              message += "Set Position Done";
              break;
            case SERVICE_COMPLETED:
              message += "Service Completed";
              break;
            case ERROR_INVALID_DRIVE_STATUS:
              message += "Invalid Drive Status Error";
              break;
            case ERROR_INVALID_SERVICE_STATUS:
              message += "Invalid Service Status Error";
              break;
            case ERROR_SETTING_POSITION:
              message += "Error Setting Position";
              break;
            case ERROR_RESETTING_TRANDUCER:
              message += "Error Resetting Transducer";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;
        case BRAKE_CONTROLLER_EVENT:
          message = "[Brake Controller] :: ";
          InfoType = InfoTypeEnum.Info;

          // Low byte values 1–4 are brake commands and 5–8 are their completions; 9 reports a
          // feedback error, still with Info severity.
          switch (code & 0xFF)
          {
            // Event messages
            case OPEN_ASYNC_CMD:
              message += "Open Async Command";
              break;
            case CLOSE_ASYNC_CMD:
              message += "Close Async Command";
              break;
            case CLOSE_SYNC_CMD:
              message += "Close Sync Command";
              break;
            case OPEN_SYNC_CMD:
              message += "Open Sync Command";
              break;
            case BRAKE_OPEN_ASYNC:
              message += "Open Async Completed";
              break;
            case BRAKE_CLOSE_ASYNC:
              message += "Close Async Completed";
              break;
            case BRAKE_OPEN_SYNC:
              message += "Open Sync Completed";
              break;
            case BRAKE_CLOSE_SYNC:
              message += "Close Sync Completed";
              break;
            case BRAKE_CONTROLLER_FAULT:
              message += "Brake Feedback Error";
              break;

            // Log messages
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;
        case DATABASE_ERROR_EVENT:
          message = "[Database Error] :: ";
          // Every database record is a Warning, whether or not its detail is recognised.
          InfoType = InfoTypeEnum.Warning;

          // Only the top 4 bits of the lower 16 select the error type, so detail nibbles 0x1 to
          // 0xD end up in the default case.
          switch (code & 0xF000)
          {
            case CRC_SIZE_ERROR:
              message += "Crc Size Error";
              break;
            case CRC_VALUE_ERROR:
              message += "Crc Value Error";
              break;
            case PARAMETER_ERROR:
              // The remaining 12 bits are appended as a decimal parameter ID. For example,
              // 0xF90123 gives "Parameter Error - ID : 291".
              message += "Parameter Error - ID : " + (code & 0xFFF);
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;

        case GANTRY_EVENT:
          message = "[Gantry Controller] :: ";
          // Gantry and cabinet records only recognise a detail of exactly 0x0000; any other lower
          // 16 bits are reported as unknown with Warning severity.
          InfoType = InfoTypeEnum.Warning;

          switch (code & 0xFFFF)
          {
            // Log messages
            case 0x0000:
              message += "CANbus Initialization Failed";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;
        case CABINET_EVENT:
          message = "[Cabinet Event] :: ";
          InfoType = InfoTypeEnum.Warning;

          switch (code & 0xFFFF)
          {
            // Log messages
            case 0x0000:
              message += "Catena delle Emergenze Aperta";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;
        case INTERNAL_CAN_EVENT:
          message = "[Internal Can] :: ";
          // Warning is the default for this category; only the "CANbus ok" record below lowers it
          // to Info.
          InfoType = InfoTypeEnum.Warning;

          switch (code & 0xFFFF)
          {
            // Event messages
            case 0x0000:
              message += "CANbus Initialization Failed";
              break;
            case 0x0001:
              InfoType = InfoTypeEnum.Info;
              message += "CANbus ok";
              break;

            // Log messages
            case 0x0002:
              message += "Missing Ack Response";
              break;
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              break;
          }
          break;
        case BUS_CONTROL_EVENT:
          message = "[Bus Controller] :: ";
          InfoType = InfoTypeEnum.Info;

          // Only the low byte is matched. Unknown details are raised from Info to Warning, while
          // the voltage mismatch message (3) stays at Info.
          switch (code & 0xFF)
          {
            // Event messages
            case OPEN_SOFTSTART_CMD:
              message += "Open Soft Start Command";
              break;
            case CLOSE_SOFTSTART_CMD:
              message += "Close Soft Start Command";
              break;
            case ERROR_VOLTAGE_BUS:
              message += "Motor braking voltage and nominal voltage not compatible!";
              break;
            // Log messages
            default:
              message += "Unknown (Code " + (code & 0xFFFF).ToString("X") + ")";
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;
        default:
          // Codes whose bits 16–23 match no category end up here. The whole code is printed in
          // hex, so 0x123456 gives "[Event] :: Unknown (Code 123456)".
          InfoType = InfoTypeEnum.Warning;
          message = "[Event] :: Unknown (Code " + code.ToString("X") + ")";
          break;
      }

      return message;
    }

    /// <summary>
    /// The text reads "[CAN Bus] :: Error Overrun " followed by the text of the handler's
    /// HasErrorOverrun value, for example "True" or "False" when it is a bool.
    /// </summary>
    public string GetHasErrorOverrun(SDOhandler handler)
    {
      String message = String.Empty;

      message = "[CAN Bus] :: Error Overrun " + handler.HasErrorOverrun.ToString();

      return message;
    }

    /// <summary>
    /// Formats the pending CAN error frame and consumes it. It reads CanErrorFrame.Value directly,
    /// so it expects a pending frame; GetCanMsgFrameB is the check that leaves the frame in place.
    /// A frame type not listed returns an empty string rather than the "[CAN Bus] :: " prefix.
    /// </summary>
    public string GetCanMsgFrameS(SDOhandler handler)
    {
      String mes = "[CAN Bus] :: ";

      switch (handler.CanErrorFrame.Value)
      {
        case MsgError.Stuff:
          mes += "Stuff Error";
          break;
        case MsgError.Form:
          mes += "Form Error";
          break;
        case MsgError.Acknowledge:
          mes += "Acknowledgment Error";
          break;
        case MsgError.Bit:
          mes += "Bit Error";
          break;
        case MsgError.Crc:
          mes += "CRC Error";
          break;
        case MsgError.Other:
          mes += "Other Error";
          break;
        default:
          mes = string.Empty;
          break;
      } // end case

      // Clearing the frame here means the same error is reported only once; afterwards
      // GetCanMsgFrameB returns false until the handler stores a new frame.
      handler.CanErrorFrame = null;

      return mes;
    }

    /// <summary>
    /// Returns true only when a frame is pending and its type is one of the six listed MsgError
    /// values. A null frame or an unlisted type gives false, and the frame is never cleared here.
    /// </summary>
    public Boolean GetCanMsgFrameB(SDOhandler handler)
    {
      Boolean error = false;

      if (handler.CanErrorFrame != null)
      {
        switch (handler.CanErrorFrame.Value)
        {
          case MsgError.Stuff:
            error = true;
            break;
          case MsgError.Form:
            error = true;
            break;
          case MsgError.Acknowledge:
            error = true;
            break;
          case MsgError.Bit:
            error = true;
            break;
          case MsgError.Crc:
            error = true;
            break;
          case MsgError.Other:
            error = true;
            break;
        } // end case
      }

      return error;
    }

    #endregion
  }
}
