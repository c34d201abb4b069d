using System.Threading;
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.Model
{
    /// <summary>
    /// CiA 402 state of an axis and the commands the identification wizard sends to it: the
    /// status word ("statusWord") is read and the control word ("controlLocal") written over the
    /// axis's SDO handler, with the command values MotionTaskViewModel uses.
    /// </summary>
    public class DriveControlStatus
    {
        private const ushort FSM_MASK = 0x006F;
        private const ushort DISABLE_VOLTAGE_COMMAND = 0x00;
        private const ushort DISABLE_OPERATION_COMMAND = 0x07;
        private const ushort FAULT_RESET_COMMAND = 0x80;

        private readonly DriveAxis axis;

        public DriveControlStatus(DriveAxis axis)
        {
            this.axis = axis;
        }

        /// <summary>State read from the drive now; NOT_READY_TO_SWITCH_ON when the status word can't be read.</summary>
        public Cia402State DriveState
        {
            get
            {
                ODEntry status = axis.OD.findObject("statusWord");
                if (status == null || axis.Handler.SDOUpload(status) != 0)
                    return Cia402State.NOT_READY_TO_SWITCH_ON;
                return (Cia402State)(System.Convert.ToUInt16(status.getValue()) & FSM_MASK);
            }
        }

        /// <summary>Sends "disable operation"; true when the drive confirmed the write.</summary>
        public bool DisableDrive()
        {
            return WriteControl(DISABLE_OPERATION_COMMAND);
        }

        /// <summary>
        /// Fault reset acts on a rising edge of bit 7: the control word is cleared first, then 0x80
        /// is sent. True when the drive is out of FAULT afterwards.
        /// </summary>
        public bool ResetFault()
        {
            if (!WriteControl(DISABLE_VOLTAGE_COMMAND))
                return false;
            Thread.Sleep(100);
            if (!WriteControl(FAULT_RESET_COMMAND))
                return false;
            Thread.Sleep(100);
            Cia402State state = DriveState;
            return state != Cia402State.FAULT && state != Cia402State.FAULT_REACTION_ACTIVE;
        }

        private bool WriteControl(ushort command)
        {
            ODEntry control = axis.OD.findObject("controlLocal");
            return control != null && axis.Handler.SDODownload(control, command) == 0;
        }
    }
}
