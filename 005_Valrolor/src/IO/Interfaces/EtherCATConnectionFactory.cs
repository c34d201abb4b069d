/*
 * Returns what EtherCATConnection.getInstance gives, typed as an IDriveConnection.
 */
using Valrolor.IO.EtherCAT;

namespace Valrolor.IO.Interfaces
{
  class EtherCATConnectionFactory
  {
    public static IDriveConnection getEtherCATConnection()
    {
      return EtherCATConnection.getInstance();
    }
  }
}
