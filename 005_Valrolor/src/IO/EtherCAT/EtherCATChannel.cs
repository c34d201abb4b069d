/*
 * IChannel for EtherCAT with channel id 0. Receive does nothing and Transmit always returns false.
 */
using System;

namespace Valrolor.IO.EtherCAT
{
    internal class EtherCATChannel : IChannel
    {
        public byte ChnID => 0;

        public event EventHandler callback;

        public EtherCATChannel(EtherCATChannel messageWriter)
        {
        }

        public void Receive(object msg)
        {
        }

        public bool Transmit(byte[] data, byte dataLength)
        {
            return false;
        }
    }
}
