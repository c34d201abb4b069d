/*
 * Shared contract for a drive bus connection: connect by port and baud, detect hardware, report
 * offline, timeout, transmit and error state, open and close channels, and expose the slave count
 * and receive-thread timeout. EtherCATConnection implements it.
 */
using System;

namespace Valrolor.IO
{
    public interface IDriveConnection : IDisposable
    {
        bool SupportsMultipleNodes { get; }

        string BootingMessage { get; set; }

        bool IsOffLine { get; }

        ushort TimeoutError { get; set; }

        ushort TransmitError { get; set; }

        bool LostSync { get; set; }

        bool HasHardwareError { get; }

        bool HasErrorOverrun { get; }

        MsgError? CanErrorFrame { get; set; }

        IChannel OpenChannel(uint COBID, uint mask, IChannelDirection direction);

        void CloseChannel(byte chnNo);

        bool DetectHardware(string port);

        string[] GetAvailableBaudRates();

        void Disconnect();

        void Connect(string port, string baud);

        short SlaveCount { get; set; }

        int TimeoutRxThread { get; set; }
    }
}
