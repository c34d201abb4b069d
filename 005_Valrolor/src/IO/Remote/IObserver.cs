/*
 * Contract for a remote link endpoint: it receives text notifications, detects hardware, scans
 * ports and baud rates, connects, opens and closes channels, and sends or polls raw byte messages.
 * TryReceive fills msg by reference.
 */
namespace Valrolor.IO.Remote
{
    public interface IObserver
    {
        void Notify(string text);

        bool DetectHardware(string port);

        string[] ScanPorts();

        string[] GetAvailableBaudRates();

        void OpenReceiveChannel();

        void OpenTransmitChannel();

        void CloseChannels();

        bool SendMessage(byte[] data, byte dataLength);

        bool TryReceive(ref byte[] msg);

        void Connect(string port, string baud);

        void Disconnect();
    }
}
