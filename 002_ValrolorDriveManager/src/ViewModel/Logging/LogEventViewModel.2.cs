/*
 * Turns 32-bit drive log event codes into readable messages and reports CAN bus error states.
 * ReadMessageByCode splits a code into a type byte and an event ID, picks a prefix and text for
 * that type, and sets a severity in InfoType as a side effect for the caller to read afterwards;
 * boot events also set IsBootMessage. Fault texts depend on the axis software configuration, its
 * protocol and its object dictionary. GetCanMsgFrameB tests an SDOhandler's pending error frame
 * without changing it, while GetCanMsgFrameS formats that frame and then clears it.
 */
using System;
using Valrolor.IO.CANopen;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel.Logging
{
  class LogEventViewModel : AbstractViewModel
  {
    #region EVENT TYPES

    /// <summary>
    /// Each type value sets only bits 16 to 23, matching the mask applied in ReadMessageByCode, so
    /// it compares directly with the masked code; although declared int, each is a positive
    /// constant and converts implicitly to uint in the case labels.
    /// </summary>
    public const int BOOT_LOG_EVENT         = 0x00F10000;
    public const int FAULT_LOG_EVENT        = 0x00F20000;
    public const int CIA402_EV_LOG_EVENT    = 0x00F30000;
    public const int CIA402_ST_LOG_EVENT    = 0x00F40000;
    public const int CIA402_SF_LOG_EVENT    = 0x00F50000;
    public const int CIA402_OPMODE_LOG_EVENT = 0x00F60000;
    public const int PHASING_SERVICE_EVENT  = 0x00F70000;
    public const int BRAKE_CONTROLLER_EVENT = 0x00F80000;
    public const int DATABASE_ERROR_EVENT   = 0x00F90000;
    public const int GANTRY_EVENT           = 0x00FA0000;
    public const int CABINET_EVENT          = 0x00FB0000;
    public const int INTERNAL_CAN_EVENT     = 0x00FC0000;
    public const int BUS_CONTROL_EVENT      = 0x00FD0000;

    #endregion

    #region BOOT MESSAGE

    /// <summary>
    /// Shares the value 0 with NOT_READY_TO_SWITCH_ON and PARAMETER_ERROR without conflict, because
    /// each group is matched only inside the branch for its own event type.
    /// </summary>
    public const int DRIVE_INITIALIZED      = 0;

    #endregion

    #region CIA402 EVENTS

    /// <summary>
    /// CiA402 event IDs, compared against the low byte of the code only.
    /// </summary>
    public const int SHUTDOWN               = 1;
    public const int SWITCH_ON              = 2;
    public const int ENABLE_OPERATION       = 3;
    public const int DISABLE_OPERATION      = 4;
    public const int QUICK_STOP             = 5;
    public const int QUICK_STOP_COMPLETED   = 6;
    public const int DISABLE_VOLTAGE        = 7;
    public const int FAULT_EVENT            = 8;
    public const int FAULT_REACTION_COMPLETED = 9;
    public const int FAULT_RESET            = 10;

    #endregion

    #region CIA402 STATES

    public const int NOT_READY_TO_SWITCH_ON  = 0;
    public const int SWITCH_ON_DISABLED     = 1;
    public const int READY_TO_SWITCH_ON     = 2;
    public const int SWITCHED_ON            = 3;
    public const int OPERATION_ENABLE       = 4;
    public const int QUICK_STOP_ACTIVE      = 5;
    public const int FAULT_REACTION_ACTIVE  = 6;
    public const int FAULT                  = 7;
    #endregion

    #region PHASING SERVICE 

    /// <summary>
    /// Phasing, brake and bus-control IDs are also compared against the low byte only, so bits 8 to
    /// 15 are ignored for those types.
    /// </summary>
    public const int SERVICE_STARTED              = 1;
    public const int SET_POSITION_DONE            = 2;
    public const int SERVICE_COMPLETED            = 3;
    public const int ERROR_INVALID_DRIVE_STATUS   = 4;
    public const int ERROR_INVALID_SERVICE_STATUS = 5;
    public const int ERROR_SETTING_POSITION       = 6;
    public const int ERROR_RESETTING_TRANDUCER    = 7;

    #endregion

    #region BRAKE CONTROLLER

    /// <summary>
    /// Commands 1 to 4 and their completions 5 to 8 are separate IDs, so a brake log shows the
    /// request and its outcome as two events.
    /// </summary>
    public const int OPEN_ASYNC_CMD         = 1;
    public const int CLOSE_ASYNC_CMD        = 2;
    public const int CLOSE_SYNC_CMD         = 3;
    public const int OPEN_SYNC_CMD          = 4;

    public const int BRAKE_OPEN_ASYNC       = 5;
    public const int BRAKE_CLOSE_ASYNC      = 6;
    public const int BRAKE_OPEN_SYNC        = 7;
    public const int BRAKE_CLOSE_SYNC       = 8;

    public const int BRAKE_CONTROLLER_FAULT = 9;

    #endregion

    #region DATABASE ERROR

    /// <summary>
    /// Database error kinds live in bits 12 to 15 of the code; the lower 12 bits carry a parameter
    /// ID when the kind is PARAMETER_ERROR.
    /// </summary>
    public const int CRC_SIZE_ERROR         = 0xE000;
    public const int CRC_VALUE_ERROR        = 0xF000;
    public const int PARAMETER_ERROR        = 0x0000;

    #endregion

    #region BUS CONTROL

    public const int OPEN_SOFTSTART_CMD     = 1;
    public const int CLOSE_SOFTSTART_CMD    = 2;
    public const int ERROR_VOLTAGE_BUS      = 3;

    #endregion

    /// <summary>
    /// Every path through ReadMessageByCode sets this, so it always describes the most recently
    /// decoded code and must be read after that call.
    /// </summary>
    private InfoTypeEnum infoType;
    public InfoTypeEnum InfoType
    {
      get { return infoType; }
      set { infoType = value; }
    }

    /// <summary>
    /// Only ever set to true here, by a boot event; it stays true on later calls until something
    /// outside sets it back to false.
    /// </summary>
    private bool isBootMessage = false;
    public bool IsBootMessage
    {
      get { return isBootMessage; }
      set { isBootMessage = value; }
    }

    /// <summary>
    /// Bits 24 to 31 play no part in the type match, so 0x01F10000 still decodes as a boot message.
    /// Worked example: 0x00F23200 masks to type 0x00F20000 and ID 0x3200, giving "[Fault Event] ::
    /// Over Current" with InfoType Error. The axis argument is read only for fault events.
    /// </summary>
    public string ReadMessageByCode(uint code, Model.DriveAxis axis)
    {
      /*
       * Parse the 32 bit log event code to decode the log event message.
       * 
       * 16:24 Log event type
       * 0:16 Event ID
       */
      string msg = string.Empty;

      uint type = (code & 0xFF0000);
      // Declared at method scope but assigned only in the fault branch, which is also the only
      // place they are read.
      bool EtherCAT, isEndDumpingEVDetected;
      switch (type)
      {
      #region ========================================================= BOOT MESSAGE

        case BOOT_LOG_EVENT:
          msg = "******************* Boot Message *******************";
          InfoType = InfoTypeEnum.Info;
          IsBootMessage = true;
          break;

      #endregion

      #region ========================================================= FAULT LOG EVENT

        case FAULT_LOG_EVENT:
          {
            #region FAULTS

            // The fault IDs are local constants so they can serve as case labels, and the braces
            // around this case keep them scoped to it.
            const uint SHORT_CIRCUIT_U_LOW = 0x2344;
            const uint SHORT_CIRCUIT_U_HI = 0x2345;
            const uint SHORT_CIRCUIT_V_LOW = 0x2346;
            const uint SHORT_CIRCUIT_V_HI = 0x2347;
            const uint SHORT_CIRCUIT_W_LOW = 0x2348;
            const uint SHORT_CIRCUIT_W_HI = 0x2349;
            const uint SHORT_CIRCUIT_RECOVERY = 0x2351;

            const uint AC_VOLTAGE = 0x3100;
            const uint OVER_CURRENT = 0x3200;
			const uint OVER_CURRENT_SC = 0x3201;
			const uint OVER_CURRENT_W = 0x3202;
			const uint OVER_VOLTAGE = 0x3210;
			const uint OVER_VOLTAGE_SC = 0x3211;
			const uint UNDER_VOLTAGE = 0x3220;
			const uint OVER_VOLTAGE_AUX = 0x3240;
			const uint UNDER_VOLTAGE_AUX = 0x3230;

			const uint TEMPERATURE_DEVICE = 0x4210;
			const uint EXCESS_TEMPERATURE_DRIVE = 0x4310;
			const uint EXCESS_TEMPERATURE_BOARD = 0x4311;

			const uint SAFETY_STAGE_LOW_VOLTAGE = 0x5114;

			const uint DPRAM_ERROR = 0x5510;
			const uint EEPROM_ERROR = 0x5530;
			const uint MEMORY_CARD_ERROR = 0x5540;

			const uint SOFTWARE_WATCHDOG = 0x6010;

			const uint PARAMETER_INIT_ERROR = 0x6320;
			const uint NIDM_CORRUPTED = 0x6311;
			const uint UDM_CORRUPTED = 0x6312;
			const uint RDM_CORRUPTED = 0x6313;
			const uint FDM_CORRUPTED = 0x6314;
			const uint CDM_CORRUPTED = 0x6315;
			const uint DDM_CORRUPTED = 0x6316;

			const uint COMMUTATION_BRAKE_FEEDBACK = 0x7110;
			const uint WARNING_MOTOR_TEMPERTAURE = 0x7124;
			const uint MOTOR_TEMPERTAURE = 0x7125;
			const uint TP_FAULT = 0x7300;

			const uint X3_TP_MISSING = 0x7380;
			const uint X3_RESOLVER_SYNC = 0x738D;
			const uint X3_RESOLVER_SIGNALS = 0x738E;
			const uint X3_GENERAL = 0x7381;

			const uint X2_TP_MISSING = 0x7390;
			const uint X2_HIPERFACE_POS = 0x7393;
			const uint X2_HIPERFACE_STATUS = 0x7394;
			const uint X2_HIPERFACE_TRANSMIT = 0x7395;
			const uint X2_HIPERFACE_RECEIVE = 0x7396;
			const uint X2_ENDAT_NOT_READY = 0x739B;

			const uint X1_TP_MISSING = 0x73A0;
			const uint X1_GENERAL = 0x73A1;
			const uint X1_SINCOS = 0x73A2;
			const uint X1_HIPERFACE_POS = 0x73A3;
			const uint X1_HIPERFACE_STATUS = 0x73A4;
			const uint X1_HIPERFACE_TRANSMIT = 0x73A5;
			const uint X1_HIPERFACE_RECEIVE = 0x73A6;
			const uint X1_ENDAT_WARNING = 0x73A7;
			const uint X1_ENDAT_ERROR_1 = 0x73A8;
			const uint X1_ENDAT_ERROR_2 = 0x73A9;
			const uint X1_ENDAT_CRC = 0x73AA;
			const uint X1_ENDAT_NOT_READY = 0x73AB;
			const uint X1_ENDAT_STROBE = 0x73AC;
			const uint X1_RESOLVER_SYNC = 0x73AD;
			const uint X1_RESOLVER_SIGNALS = 0x73AE;
			const uint X1_BISS_GENERAL = 0x73AF;
			const uint X1_BISS_WATCHDOG = 0x73B0;
			const uint X1_BISS_SC_DATA = 0x73B1;
			const uint X1_BISS_SC_E = 0x73B2;
			const uint X1_BISS_SC_W = 0x73B3;
			const uint X1_BISS_SC_CRC = 0x73B4;
			const uint X1_BISS_SC_NOT_READY = 0x73B5;

			const uint LINK_ETHERCAT = 0x8101;
			const uint PDO_ETHERCAT = 0x8231;
			const uint PDO_CAN = 0x8235;
			const uint PDO_INTERNAL_RX = 0x8183;
			const uint PDO_INTERNAL_TX = 0x8184;

			const uint SPEED = 0x8400;
			const uint FOLLOWING = 0x8611;
			const uint TARGET_POSITION = 0x8612;
			const uint PRESSURE_OVERLIMIT = 0x8614;
			const uint PRESSURE_UNDERLIMIT = 0x8615;
			const uint FLOW_OVERLIMIT = 0x8616;
			const uint POSITION_OVERLIMIT_MAX = 0x8617;
			const uint POSITION_OVERLIMIT_MIN = 0x8618;
			const uint PRESSURE_OVERLIMIT_2 = 0x8623;
			const uint PRESSURE_UNDERLIMIT_2 = 0x8624;

			const uint EXTERNAL_SIGNAL = 0x9000;

			#endregion

			// Fault events always get Error severity, including fault IDs that fall to the unknown
			// text.
			msg = "[Fault Event] :: ";
            InfoType = InfoTypeEnum.Error;
            // The protocol decides whether the two PDO timeout texts name EtherCAT or CAN.
            EtherCAT = axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT;
            // An endDumpingEnable entry in the axis object dictionary switches the AC voltage text
            // to End Dumping Fault.
            isEndDumpingEVDetected = axis.OD.findObject("endDumpingEnable") != null;
            // All 16 low bits are matched here; an unknown ID prints in uppercase hex without a
            // prefix, so 0x00F21234 gives "Unknown (Code 1234)".
            switch (code & 0x0000FFFF)
            {
							#region BRAKE CHOPPER

							case SHORT_CIRCUIT_U_LOW:
								// On the DI2020_SMALL product line the first two short-circuit IDs
								// report IGBT texts instead of phase U texts.
								if (axis.SWVersion.ProductLine == ProductLineEnum.DI2020_SMALL)
									msg += "IGBT switching fault";
								else
									msg += "Short Circuit Phase U Low";
								break;

							case SHORT_CIRCUIT_U_HI:
								if (axis.SWVersion.ProductLine == ProductLineEnum.DI2020_SMALL)
									msg += "IGBT RFE fault";
								else
									msg += "Short Circuit Phase U Hi";
								break;

							case SHORT_CIRCUIT_V_LOW:
								msg += "Short Circuit Phase V Low";
								break;

							case SHORT_CIRCUIT_V_HI:
								msg += "Short Circuit Phase V Hi";
								break;

							case SHORT_CIRCUIT_W_LOW:
								msg += "Short Circuit Phase W Low";
								break;

							case SHORT_CIRCUIT_W_HI:
								msg += "Short Circuit Phase W Hi";
								break;

							case SHORT_CIRCUIT_RECOVERY:
								msg += "Short Circuit IGBT Recovery";
								break;

							#endregion

							#region VOLTAGE MONITORING

							case AC_VOLTAGE:
                if (isEndDumpingEVDetected)
                  msg += "End Dumping Fault";
                else
                  msg += "AC Voltage Fault";
                break;

              case OVER_CURRENT:
                msg += "Over Current";
                break;

							case OVER_CURRENT_SC:
								msg += "Super-Cap Voltage feedback Fault";
								break;

							case OVER_CURRENT_W:
								msg += "Current W feedback Fault";
								break;

							case OVER_VOLTAGE:
								msg += "DC Link Over Voltage";
								break;

							case OVER_VOLTAGE_SC:
								msg += "Super-Cap Over Voltage";
								break;

							case UNDER_VOLTAGE:
								msg += "DC Link Under Voltage";
								break;

							case UNDER_VOLTAGE_AUX:
								msg += "AUX In Under Voltage";
								break;

							case OVER_VOLTAGE_AUX:
								msg += "AUX In Over Voltage";
								break;

							#endregion

							#region TEMPERATURE MONITORING

							case TEMPERATURE_DEVICE:
                msg += "Excess Temperature Device";
                break;

              case EXCESS_TEMPERATURE_DRIVE:
                msg += "Excess Temperature Drive";
                break;

              case EXCESS_TEMPERATURE_BOARD:
                msg += "Excess Temperature Board";
                break;

							#endregion

							#region SAFETY STAGE

							case SAFETY_STAGE_LOW_VOLTAGE:
								msg += "Safety stage low voltage";
								break;

              #endregion

              #region MEMORY FAULT

              case DPRAM_ERROR:
                msg += "DPRAM Error";
                break;

              case EEPROM_ERROR:
                msg += "EEPROM Error";
                break;

              case MEMORY_CARD_ERROR:
                msg += "Memory Card Error";
                break;

              #endregion

							#region WATCHDOG

							case SOFTWARE_WATCHDOG:
								msg += "Software Watchdog";
								break;

							#endregion

							#region PARAMETER INITIALIZATION FAULT

							case PARAMETER_INIT_ERROR:
                msg += "Parameter Initialization Error";
                break;

              case NIDM_CORRUPTED:
                msg += "Node Identifier Data Memory Corrupted";
                break;

              case UDM_CORRUPTED:
                msg += "User Data Memory Corrupted";
                break;

              case RDM_CORRUPTED:
                msg += "Restore Data Memory Corrupted";
                break;

              case FDM_CORRUPTED:
                msg += "Factory Data Memory Corrupted";
                break;

              case CDM_CORRUPTED:
                msg += "Calibration Data Memory Corrupted";
                break;

              case DDM_CORRUPTED:
                msg += "Diagnosis Data Memory Corrupted";
                break;

              #endregion

              #region MOTOR FAULT

              case COMMUTATION_BRAKE_FEEDBACK     : msg += "Brake Feedback Fault"; break;
							case WARNING_MOTOR_TEMPERTAURE			: msg += "Motor Temperature Warning"; break;
							case MOTOR_TEMPERTAURE							:
								// The DE2020 configuration reports this ID as an inductance
								// temperature rather than a motor temperature.
								if (axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
									msg += "Inductance Over Temperature"; 
								else
									msg += "Motor Over Temperature";
								break;

							case TP_FAULT												: msg += "Position Transducer Fault"; break;

							#endregion

							#region X3

							case X3_TP_MISSING: msg += "Interface X3 - Missing Transducer Configuration"; break;
							case X3_RESOLVER_SYNC: msg += "Interface X3 - Resolver Syncronization Fault"; break;
							case X3_RESOLVER_SIGNALS: msg += "Interface X3 - Resolver Signals Fault"; break;
							case X3_GENERAL: msg += "Interface X3 - General Fault"; break;

							#endregion

							#region X2

							case X2_TP_MISSING:					msg += "Interface X2 - Missing Transducer Configuration"; break;
							case X2_HIPERFACE_POS:			msg += "Interface X2 - Hiperface Position Conflict"; break;
							case X2_HIPERFACE_STATUS:		msg += "Interface X2 - Hiperface Status Error"; break;
							case X2_HIPERFACE_TRANSMIT: msg += "Interface X2 - Hiperface Transmit Error"; break;
							case X2_HIPERFACE_RECEIVE:  msg += "Interface X2 - Hiperface Receive Error"; break;
							case X2_ENDAT_NOT_READY:    msg += "Interface X2 - Endat Position Not Ready"; break;

							#endregion

							#region X1

							case X1_TP_MISSING: msg += "Interface X1 - Missing Transducer Configuration"; break;

							case X1_GENERAL:                 msg += "Interface X1 - General Fault"; break;
							case X1_SINCOS:                  msg += "Interface X1 - Erroneous value of sincos signals"; break;
							case X1_HIPERFACE_POS:           msg += "Interface X1 - Hiperface position conflict"; break;
							case X1_HIPERFACE_STATUS:        msg += "Interface X1 - Hiperface status error"; break;
							case X1_HIPERFACE_TRANSMIT:      msg += "Interface X1 - Hiperface transmit error"; break;
							case X1_HIPERFACE_RECEIVE:       msg += "Interface X1 - Hiperface receive error"; break;
							case X1_ENDAT_WARNING:           msg += "Interface X1 - Endat22 warning message"; break;
							case X1_ENDAT_ERROR_1:           msg += "Interface X1 - Endat22 error1 message"; break;
							case X1_ENDAT_ERROR_2:           msg += "Interface X1 - Endat22 error2 message"; break;
							case X1_ENDAT_CRC:               msg += "Interface X1 - Endat22 crc error"; break;
							case X1_ENDAT_NOT_READY:         msg += "Interface X1 - Endat22 position not ready"; break;
							case X1_ENDAT_STROBE:            msg += "Interface X1 - Endat22 not ready for strobe"; break;
							case X1_RESOLVER_SYNC:           msg += "Interface X1 - Resolver synchronization fault"; break;
							case X1_RESOLVER_SIGNALS:        msg += "Interface X1 - Resolver signals fault"; break;
							case X1_BISS_GENERAL:            msg += "Interface X1 - Biss general error"; break;
							case X1_BISS_WATCHDOG:           msg += "Interface X1 - Biss watchdog error"; break;
							case X1_BISS_SC_DATA:            msg += "Interface X1 - Biss SC Data not valid"; break;
							case X1_BISS_SC_E:               msg += "Interface X1 - Biss SC Data error bit"; break;
							case X1_BISS_SC_W:               msg += "Interface X1 - Biss SC Data warning bit"; break;
							case X1_BISS_SC_CRC:             msg += "Interface X1 - Biss SC Data CRC error"; break;
							case X1_BISS_SC_NOT_READY:       msg += "Interface X1 - Biss SC Data not ready"; break;

              #endregion

              #region PDO Communication Faults

              case LINK_ETHERCAT:      msg += "EtherCAT Link Missing"; break;
                // Both PDO timeout IDs take their network name from the protocol flag rather than
                // from the constant name, so PDO_CAN on an EtherCAT axis reads EtherCAT Transmit
                // PDO Timeout.
                case PDO_ETHERCAT:
                  if (EtherCAT)
                    msg += "EtherCAT Receive PDO Timeout";
                  else
                    msg += "CAN Receive PDO Timeout";
                  break;
                case PDO_CAN:
                  if (EtherCAT)
                    msg += "EtherCAT Transmit PDO Timeout";
                  else
                    msg += "CAN Transmit PDO Timeout";
                  break;
                case PDO_INTERNAL_RX:    msg += "Internal Receive PDO Timeout"; break;
                case PDO_INTERNAL_TX:    msg += "Internal Transmit PDO Timeout"; break;

              #endregion

              #region Profile Faults

              // MONITORING PHASE

              case SPEED:              msg += "Speed Overlimit"; break;
              case FOLLOWING:          msg += "Following Error"; break;
              case TARGET_POSITION:    msg += "Target Position Outside Limits"; break;
              case PRESSURE_OVERLIMIT: msg += "Pressure Overlimit"; break;
              case PRESSURE_UNDERLIMIT:msg += "Pressure Underlimit"; break;
              case FLOW_OVERLIMIT:     msg += "Flow Overlimit"; break;
              case POSITION_OVERLIMIT_MAX: msg += "Position Outside Maximum Limit"; break;
              case POSITION_OVERLIMIT_MIN: msg += "Position Outside Minimum Limit"; break;
              case PRESSURE_OVERLIMIT_2: msg += "pressure Overlimit - 2nd sensor"; break;
              case PRESSURE_UNDERLIMIT_2: msg += "Pressure Underlimit - 2nd sensor"; break;

              #endregion

              #region External Signal Faults

              case EXTERNAL_SIGNAL:    msg += "External Signal Fault"; break;

              #endregion

              default:
                msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
                break;
            }

            // For these four configurations every "X1" in the finished message becomes "STD", so
            // "Interface X1 - General Fault" reads "Interface STD - General Fault"; only the X1
            // texts contain that substring, as hex codes use just digits and A to F.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 || axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
              msg = msg.Replace("X1", "STD"); 
					}
          break;

      #endregion

      #region ========================================================= CIA402 EVENTS

        case CIA402_EV_LOG_EVENT:
          msg = "[CiA402 Event] :: ";
          InfoType = InfoTypeEnum.Info;
          // Only the low byte selects the event, yet unknown values print all 16 low bits:
          // 0x00F30112 has low byte 0x12, matches nothing and prints "Unknown (Code 112)". Unknown
          // CiA402 events keep Info severity.
          switch (code & 0x000000FF)
          {
            case DRIVE_INITIALIZED: msg += "Drive Initialised"; break;
            case SHUTDOWN: msg += "Shutdown"; break;
            case SWITCH_ON: msg += "Switch On"; break;
            case ENABLE_OPERATION: msg += "Enable Operation"; break;
            case DISABLE_OPERATION: msg += "Disable Operation"; break;
            case QUICK_STOP: msg += "Quick Stop"; break;
            case QUICK_STOP_COMPLETED: msg += "Quick Stop Completed"; break;
            case DISABLE_VOLTAGE: msg += "Disable Voltage"; break;
            case FAULT_EVENT: msg += "Fault"; break;
            case FAULT_REACTION_COMPLETED: msg += "Fault Reaction Completed"; break;
            case FAULT_RESET: msg += "Fault Reset"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;

      #endregion

      #region ========================================================= CIA402 STATE TRANISITION

        case CIA402_ST_LOG_EVENT:
          msg = "[CiA402 State Transition] :: ";
          InfoType = InfoTypeEnum.Info;
          // 0x11 is the only recognised transition and raises severity to Warning; any other code
          // stays Info and prints as unknown.
          if ((code & 0x000000FF) == 0x11)
          {
            InfoType = InfoTypeEnum.Warning;
            msg += "Transition SO->EO refused! Invalid DC bus state.";
          }
          else
            msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
          break;

      #endregion

      #region ========================================================= HALT FUNCTION

        case CIA402_SF_LOG_EVENT:
          msg = "[Stop Function Activated] :: ";
          InfoType = InfoTypeEnum.Info;
          // Only bits 8 to 15 select the function, so 0x00F50301 and 0x00F50300 both read Quick
          // Stop Function.
          switch(code & 0x0000FF00)
          {
            case 0x0100: msg += "Drive Disable Function"; break;
            case 0x0200: msg += "Shutdown Function"; break;
            case 0x0300: msg += "Quick Stop Function"; break;
            case 0x0400: msg += "Halt Function"; break;
            case 0x0500: msg += "Fault Reaction Function"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;

      #endregion

      #region ========================================================= PHASING SERVICE

        case PHASING_SERVICE_EVENT:
          msg = "[Phasing Service] :: ";
          InfoType = InfoTypeEnum.Info;
          switch (code & 0x000000FF)
          {
            case SERVICE_STARTED: msg += "Service Started"; break;
            case SET_POSITION_DONE: msg += "Set Position Done"; break;
            case SERVICE_COMPLETED: msg += "Service Completed"; break;
            case ERROR_INVALID_DRIVE_STATUS: msg += "Invalid Drive Status Error"; break;
            case ERROR_INVALID_SERVICE_STATUS: msg += "Invalid Service Status Error"; break;
            case ERROR_SETTING_POSITION: msg += "Error Setting Position"; break;
            case ERROR_RESETTING_TRANDUCER: msg += "Error Resetting Transducer"; break;
            // Unknown phasing IDs are raised to Warning, whereas unknown CiA402 events and stop
            // functions stay Info.
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;

      #endregion

      #region ========================================================= BRAKE CONTROLLER EVENT

        case BRAKE_CONTROLLER_EVENT:
          msg = "[Brake Controller] :: ";
          InfoType = InfoTypeEnum.Info;
          // Known brake IDs stay Info, including the feedback error; only unknown IDs are raised
          // to Warning.
          switch (code & 0x000000FF)
          {
            case OPEN_ASYNC_CMD: msg += "Open Async Command"; break;
            case CLOSE_ASYNC_CMD: msg += "Close Async Command"; break;
            case CLOSE_SYNC_CMD: msg += "Close Sync Command"; break;
            case OPEN_SYNC_CMD: msg += "Open Sync Command"; break;
            case BRAKE_OPEN_ASYNC: msg += "Open Async Completed"; break;
            case BRAKE_CLOSE_ASYNC: msg += "Close Async Completed"; break;
            case BRAKE_OPEN_SYNC: msg += "Open Sync Completed"; break;
            case BRAKE_CLOSE_SYNC: msg += "Close Sync Completed"; break;
            case BRAKE_CONTROLLER_FAULT: msg += "Brake Feedback Error"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;

      #endregion

      #region ========================================================= DATABASE ERROR EVENT

        case DATABASE_ERROR_EVENT:
          msg = "[Database Error] :: ";
          InfoType = InfoTypeEnum.Warning;
          // PARAMETER_ERROR is 0, so every code with bits 12 to 15 clear lands there and its ID
          // prints in decimal: 0x00F9002A reads "Parameter Error - ID : 42". Kinds 1 to 0xD in
          // those bits fall to unknown, while 0x00F9E005 reads Crc Size Error.
          switch (code & 0x0000F000)
          {
            case CRC_SIZE_ERROR: msg += "Crc Size Error"; break;
            case CRC_VALUE_ERROR: msg += "Crc Value Error"; break;
            case PARAMETER_ERROR: msg += "Parameter Error - ID : " + ((code & 0x00000FFF).ToString()); break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;

      #endregion

      #region ========================================================= GANTRY EVENT

        case GANTRY_EVENT:
          msg = "[Gantry Controller] :: ";
          InfoType = InfoTypeEnum.Warning;
          // Gantry and cabinet events recognise only ID 0, compared over all 16 low bits, and both
          // report Warning for known and unknown IDs alike.
          switch (code & 0x0000FFFF)
          {
            case 0: msg += "CANbus Initialization Failed"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;

      #endregion

      #region ========================================================= CABINET EVENT

        case CABINET_EVENT:
          msg = "[Cabinet Event] :: ";
          InfoType = InfoTypeEnum.Warning;
          switch (code & 0x0000FFFF)
          {
            case 0: msg += "Catena delle Emergenze Aperta"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;

      #endregion

      #region ========================================================= INTERNAL CAN

        case INTERNAL_CAN_EVENT:
          msg = "[Internal Can] :: ";
          InfoType = InfoTypeEnum.Warning;
          // Internal CAN events start at Warning, which holds for known faults and unknown IDs.
          switch (code & 0x0000FFFF)
          {
            case 0: msg += "CANbus Initialization Failed"; break;
            // ID 1 is the only internal CAN event that sets severity back to Info.
            case 1:
              InfoType = InfoTypeEnum.Info;
              msg += "CANbus ok";
              break;
            case 2: msg += "Missing Ack Response"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              break;
          }
          break;
          
      #endregion

      #region ========================================================= BUS CONTROL

        case BUS_CONTROL_EVENT:
          msg = "[Bus Controller] :: ";
          InfoType = InfoTypeEnum.Info;
          switch (code & 0x000000FF)
          {
            case OPEN_SOFTSTART_CMD: msg += "Open Soft Start Command"; break;
            case CLOSE_SOFTSTART_CMD: msg += "Close Soft Start Command"; break;
            case ERROR_VOLTAGE_BUS: msg += "Motor braking voltage and nominal voltage not compatible!"; break;
            default:
              msg += "Unknown (Code " + (code & 0x0000FFFF).ToString("X") + ")";
              // Only unknown bus-control IDs become Warning; the three known IDs stay Info,
              // ERROR_VOLTAGE_BUS included.
              InfoType = InfoTypeEnum.Warning;
              break;
          }
          break;

      #endregion

        // An unrecognised type prints the whole 32-bit code in hex: 0x12345678 masks to type
        // 0x340000, matches nothing and reads "[Event] :: Unknown (Code 12345678)".
        default:
          InfoType = InfoTypeEnum.Warning;
          msg = "[Event] :: Unknown (Code " + code.ToString("X") + ")";
          break;
      }

      return msg;
    }

    /// <summary>
    /// bool.ToString yields "True" or "False", so the text reads for example "[CAN Bus] :: Error
    /// Overrun True".
    /// </summary>
    public string GetHasErrorOverrun(SDOhandler handler)
    {
      return "[CAN Bus] :: Error Overrun " + handler.HasErrorOverrun.ToString();
    }

    /// <summary>
    /// Reads the pending error frame, formats it and then clears it, so each frame is reported at
    /// most once; a value outside the six known kinds still clears the frame and returns an empty
    /// string. The frame is read through a cast with no null check, so GetCanMsgFrameB is the call
    /// that confirms one is set.
    /// </summary>
    public string GetCanMsgFrameS(SDOhandler handler)
    {
      string msg = "[CAN Bus] :: ";
      switch ((MsgError) handler.CanErrorFrame)
      {
        case MsgError.STUFF_ERROR:
          {
            msg += "Stuff Error";
            break;
          }
        case MsgError.FORM_ERROR:
          {
            msg += "Form Error";
            break;
          }
        case MsgError.ACK_ERROR:
          {
            msg += "Acknowledgment Error";
            break;
          }
        case MsgError.BIT_ERROR:
          {
            msg += "Bit Error";
            break;
          }
        case MsgError.CRC_ERROR:
          {
            msg += "CRC Error";
            break;
          }
        case MsgError.OTHER_ERROR:
          {
            msg += "Other Error";
            break;
          }
        default:
          {
            msg = string.Empty;
            break;
          }
      }

      // Clear Error Frame
      handler.CanErrorFrame = null;
      return msg;
    }

    /// <summary>
    /// True only for a set frame of one of the six known kinds. The frame is left untouched, so
    /// this can be polled repeatedly before GetCanMsgFrameS consumes it.
    /// </summary>
    public bool GetCanMsgFrameB(SDOhandler handler)
    {
      bool result = false;
      if (handler.CanErrorFrame != null)
        switch ((MsgError)handler.CanErrorFrame)
        {
          case MsgError.STUFF_ERROR:
          case MsgError.FORM_ERROR:
          case MsgError.ACK_ERROR:
          case MsgError.BIT_ERROR:
          case MsgError.CRC_ERROR:
          case MsgError.OTHER_ERROR:
            {
              result = true;
              break;
            }
        }
      return result;
    }
  }
}
