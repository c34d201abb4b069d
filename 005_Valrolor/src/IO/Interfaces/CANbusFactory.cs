/*
 * Returns the CANbus instance from getInstance as an IDriveConnection.
 */
namespace Valrolor.IO.Interfaces
{
  class CANbusFactory
  {
    public static IDriveConnection getCANbus() {
      return CAN.CANbus.getInstance();
    }
  }
}
