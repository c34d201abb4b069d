/*
 * Returns what Ethernet.EthernetConnection.getInstance gives, typed as an IDriveConnection.
 */
using Valrolor.IO.EtherCAT;

namespace Valrolor.IO.Interfaces
{
  class EthernetConnectionFactory
  {
    public static IDriveConnection getEthernetConnection()
    {
      return Ethernet.EthernetConnection.getInstance();
    }
  }
}
