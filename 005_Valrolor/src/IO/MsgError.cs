/*
 * Bus frame error kinds with explicit values; 5 is unassigned and Other is 7.
 */
namespace Valrolor.IO
{
    public enum MsgError
    {
        Stuff = 1,
        Form,
        Acknowledge,
        Bit,
        Crc = 6,
        Other
    }
}
