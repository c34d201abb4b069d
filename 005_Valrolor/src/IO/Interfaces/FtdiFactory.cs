/*
 * Returns what RS232.FtdiAdapter.getInstance gives, typed as an IDriveConnection.
 */
namespace Valrolor.IO.Interfaces
{
  class FtdiFactory
  {
    public static IDriveConnection getFtdi()
    {
      return RS232.FtdiAdapter.getInstance();
    }
  }
}
