/*
 * Serial drive connection that sends a byte buffer addressed to a node id.
 */
using System;

namespace Valrolor.IO.RS232
{
    public interface IRS232Interface : IDriveConnection, IDisposable
    {
        bool SendMessage(byte[] data, byte dataLength, byte nodeID);
    }
}
