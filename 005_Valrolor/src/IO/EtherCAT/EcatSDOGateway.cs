/*
 * Connects the SDO handler interface to an EtherCAT connection for one slave, which it addresses
 * by its incremental address. Reads and writes go through EtherCATConnection.Upload and Download.
 * Each returns 0 on success, 1 on failure and 4 when no connection is set. A write updates the
 * local entry only after the slave accepts it.
 */
using Valrolor.IO.CANopen;

namespace Valrolor.IO.EtherCAT
{
    public class EcatSDOGateway : SDOhandler
    {
        private int sdo_timeout_ms = 1500;

        public override IDriveConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                // Only a non-null EtherCATConnection that differs from the current one is taken;
                // any other value leaves the connection unchanged.
                if (value != connection && value != null && value is EtherCATConnection)
                {
                    connection = value as EtherCATConnection;
                }
            }
        }

        public EcatSDOGateway(int incrementalAddress)
        {
            // The address is narrowed to a byte, so only 0 to 255 keep their value; 257 would
            // become 1.
            nodeID = (byte)incrementalAddress;
        }

        public override void Dispose(byte NodeID)
        {
            if (connection != null)
            {
                _ = connection;
            }
        }

        public override int SDOUpload(ODEntry entry)
        {
            if (connection == null)
            {
                return 4;
            }

            int result = 0;
            // Locking the entry keeps a concurrent download on the same entry from changing it
            // while the slave's value is written into it.
            lock (entry)
            {
                if (!(connection as EtherCATConnection).Upload((ushort)NodeID, entry))
                {
                    result = 1;
                }
            }

            return result;
        }

        public override int SDODownload(ODEntry entry, object new_value)
        {
            if (connection == null)
            {
                return 4;
            }

            // The value goes to the slave from a clone, so a refused write leaves the entry's
            // cached value as it was.
            ODEntry oDEntry = (ODEntry)entry.Clone();
            oDEntry.setValue(new_value);
            int result = 0;
            lock (entry)
            {
                if ((connection as EtherCATConnection).Download((ushort)NodeID, oDEntry))
                {
                    entry.setValue(new_value);
                }
                else
                {
                    result = 1;
                }
            }

            return result;
        }

        public override int Timeout
        {
            get
            {
                return sdo_timeout_ms;
            }
            set
            {
                // The value is multiplied by 1000 before it reaches the bridge, so setting 2
                // passes 2000. With no connection nothing is stored.
                if (connection != null && (connection as EtherCATConnection).ChangeTimeout(value * 1000))
                {
                    sdo_timeout_ms = value;
                }
            }
        }
    }
}
