/*
 * Direction of a channel opened through IDriveConnection.OpenChannel: receive or transmit.
 */
namespace Valrolor.IO
{
    public enum IChannelDirection
    {
        Receive,
        Transmit
    }
}
