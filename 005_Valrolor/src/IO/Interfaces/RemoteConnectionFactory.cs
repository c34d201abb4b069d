/*
 * Returns what RemoteConnection.getInstance gives, typed as an IDriveConnection.
 */
using Valrolor.IO.EtherCAT;
using Valrolor.IO.Remote;

namespace Valrolor.IO.Interfaces
{
  class RemoteConnectionFactory
  {
    public static IDriveConnection getRemoteConnection()
    {
      return RemoteConnection.getInstance();
    }
  }
}
