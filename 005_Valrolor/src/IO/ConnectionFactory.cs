/*
 * Picks the connection implementation for an InterfaceType by delegating to that interface's own
 * factory. Any type without a case yields null, so callers must check the result before using it.
 */
using System;
using Valrolor.IO.Interfaces;

namespace Valrolor.IO
{
    class ConnectionFactory
    {
        /// <summary>
        /// Returns the object of a given connection type
        /// </summary>
        /// <param name="type">Type of communication interface</param>
        /// <returns>Connection object</returns>
        public static IDriveConnection getConnection(InterfaceType type)
        {
            // Stays null unless one of the cases below assigns it.
            IDriveConnection connection = null;

            // Each case only forwards to a per-interface factory; whether that factory returns a
            // shared instance or a new one is decided there.
            switch (type)
            {
                case InterfaceType.IXXAT_Interface:
                    {
                        connection = CANbusFactory.getCANbus();
                        break;
                    }
                case InterfaceType.Remote_Interface:
                    {
                        connection = RemoteConnectionFactory.getRemoteConnection();
                        break;
                    }
                case InterfaceType.RS232_Interface:
                    {
                        connection = RS232Factory.getRS232();
                        break;
                    }
                case InterfaceType.RS232V2_Interface:
                    {
                        connection = RS232V2Factory.getRS232V2();
                        break;
                    }
                case InterfaceType.Ftdi_Interface:
                    {
                        connection = FtdiFactory.getFtdi();
                        break;
                    }
                case InterfaceType.EtherCAT_Interface:
                    {
                        connection = EtherCATConnectionFactory.getEtherCATConnection();
                        break;
                    }
                case InterfaceType.Ethernet_Interface:
                    {
                        connection = EthernetConnectionFactory.getEthernetConnection();
                        break;
                    }
                // Unlisted values, including ones cast from integers outside the enum, fall
                // through here and return null.
                default:
                    break;
            }
            return connection;
        }
    }
}
