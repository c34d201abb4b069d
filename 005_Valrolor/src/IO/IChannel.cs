/*
 * Contract for a message channel: fixed id, callback event, and byte-buffer Transmit.
 */
using System;

namespace Valrolor.IO
{
    public interface IChannel
    {
        byte ChnID { get; }

        event EventHandler callback;

        bool Transmit(byte[] data, byte dataLength);
    }
}
