/*
 * Returns what RS232.RS232_Adapter.getInstance gives, typed as an IDriveConnection.
 */
namespace Valrolor.IO.Interfaces
{
  class RS232Factory
  {
    public static IDriveConnection getRS232() {
      return RS232.RS232_Adapter.getInstance();
    }
  }
}
