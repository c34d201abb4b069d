/*
 * Returns what RS232.RS232V2_Adapter.getInstance gives, typed as an IDriveConnection.
 */
namespace Valrolor.IO.Interfaces
{
  class RS232V2Factory
  {
    public static IDriveConnection getRS232V2()
    {
      return RS232.RS232V2_Adapter.getInstance();
    }
  }
}
