/*
 * CiA 402 state machine of one axis, used outside a page (the identification wizard): DriveState
 * reads the status word and keeps its state bits (mask 0x6F); DisableDrive and ResetFault send
 * control words through controlLocal, with the values MotionTaskViewModel's commands send.
 */
using System;
using System.Threading;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DriveControlStatus
    {
        private const ushort FSM_MASK = 0x6F;
        private const ushort DISABLE_OPERATION = 0x07;
        private const ushort DISABLE_VOLTAGE = 0x00;
        private const ushort FAULT_RESET = 0x80;

        private readonly IAxisDataService axisDataService;

        public DriveControlStatus(DriveAxis axis)
        {
            axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            axisDataService.Axis = axis;
        }

        public Cia402State DriveState
        {
            get { return (Cia402State)(Convert.ToUInt16(axisDataService.ReadUpdated("statusWord")) & FSM_MASK); }
        }

        /// <summary>
        /// Leaves OPERATION_ENABLE for SWITCHED_ON; true when the drive reports it is no longer enabled.
        /// </summary>
        public bool DisableDrive()
        {
            axisDataService.Write("controlLocal", DISABLE_OPERATION);
            Thread.Sleep(100);
            return DriveState != Cia402State.OPERATION_ENABLE;
        }

        /// <summary>
        /// Fault reset acts on a rising edge of bit 7, so 0x00 is sent first; true when the drive
        /// has left FAULT.
        /// </summary>
        public bool ResetFault()
        {
            axisDataService.Write("controlLocal", DISABLE_VOLTAGE);
            Thread.Sleep(100);
            axisDataService.Write("controlLocal", FAULT_RESET);
            Thread.Sleep(100);
            Cia402State state = DriveState;
            return state != Cia402State.FAULT && state != Cia402State.FAULT_REACTION_ACTIVE;
        }
    }
}
