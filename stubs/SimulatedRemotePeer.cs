// Stand-in for the remote peer of 005's RemoteConnection: the other program that attaches itself as the
// connection's IObserver (Valrolor.IO.Remote) and reaches a drive for it. It offers the one port "peer0" and
// carries the 8-byte SDO frames the code sends to its SimulatedDrive, and the drive's answers back.
// It has IObserver's members; the stand-ins can't reference 005, so the user declares the interface on it
// (class Peer : SimulatedRemotePeer, IObserver { }).
using System.Collections.Generic;

namespace Stubs
{
    public class SimulatedRemotePeer
    {
        public readonly SimulatedDrive Drive = new SimulatedDrive(1);
        private readonly Queue<byte[]> answers = new Queue<byte[]>();
        public string Port;
        public void Notify(string text) { }
        public bool DetectHardware(string port) { return port == "peer0"; }
        public string[] ScanPorts() { return new[] { "peer0" }; }
        public string[] GetAvailableBaudRates() { return new string[0]; }
        public void OpenReceiveChannel() { }
        public void OpenTransmitChannel() { }
        public void CloseChannels() { }
        public bool SendMessage(byte[] data, byte dataLength)
        {
            lock (answers) answers.Enqueue(Drive.HandleSdo(data));
            return true;
        }
        public bool TryReceive(ref byte[] msg)
        {
            lock (answers)
            {
                if (answers.Count == 0) return false;
                msg = answers.Dequeue();
                return true;
            }
        }
        public void Connect(string port, string baud) { Port = port; }
        public void Disconnect() { Port = null; }
    }
}
