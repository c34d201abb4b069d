/*
 * Implements IChannel with fixed behaviour: ChnID is 0, Receive does nothing, Transmit returns
 * false, and the constructor argument is not stored.
 */
using System;

namespace Valrolor.IO.Ethernet
{
    class EthernetChannel: IChannel
    {
        public event EventHandler callback;

        public byte ChnID
        {
            get { return 0; }
        }

        public EthernetChannel(EthernetChannel messageWriter)
        {
        }

        public void Receive(object msg)
        {
        }

        public bool Transmit(Byte[] data, Byte dataLength)
        {
            return false;
        }
    }
}
