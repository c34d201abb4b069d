/*
 * Runs CANopen SDO transfers with one slave node: SDOUpload reads an object-dictionary entry and
 * SDODownload writes one, each choosing an expedited (single frame) or segmented exchange. Every
 * request is sent on a transmit channel and the caller blocks on a wait handle until
 * NotifySDOResponse, the receive-channel callback, copies the reply into rxdata and releases it.
 * SDOReceive then decodes that reply against the shared SDOState record and advances its state,
 * throwing on any reply that does not fit. Both public methods hold the entry lock and then the
 * connection lock, and they turn every outcome into one of the SDO_* result codes.
 */
using System;
using System.Threading;
using System.Runtime;
using System.Text;

namespace Valrolor.IO.CANopen
{
    /// <summary>
    /// Class handling SDO communication with a slave
    /// </summary>
    public class SDOhandler
    {
        #region results

        /// <summary>
        /// Result codes returned by SDOUpload and SDODownload; CONFIRMED means the slave accepted
        /// the request and, for an upload, the entry now holds the read value.
        /// </summary>
        public const int SDO_CONFIRMED = 0;
        public const int SDO_ABORTED = 1;
        public const int SDO_TIMEOUT = 2;
        public const int SDO_GENERAL_ERROR = 3;
        public const int SDO_OFFLINE = 4;
        public const int SDO_TRANSMIT_ERROR = 5;

        #endregion

        #region CAN constants   

        /// <summary>
        /// Abort reply; SDOReceive compares the whole command byte against it, not a masked part.
        /// </summary>
        private const byte SDO_ABORT = 0x80;

        private const byte SDO_SEG_UPLOAD_CONFIRM = 0x41;
        private const byte SDO_EXP_UPLOAD_CONFIRM = 0x42;
        private const byte SDO_EXP_DOWLOAD_CONFIRM = 0x60;
        private const byte SDO_SEG_DOWNLOAD_CONFIRM = 0x20;

        /// <summary>
        /// Keeps the command specifier and the expedited bit of an upload reply, so any reply of
        /// the form 0x42-0x4F with bit 1 set gives 0x42; for example 0x4B &amp; 0xE2 = 0x42.
        /// </summary>
        private const byte SDO_EXP_CONFIRM_MASK = 0xE2;
        private const byte SDO_DATA_SET_SIZE_MASK = 0x01;
        private const byte SDO_SEG_CONFIRM_MASK = 0x11;
        /// <summary>
        /// Selects the three "bytes without data" bits of a segment command byte; shifted right by
        /// one they give the count of unused bytes out of 7.
        /// </summary>
        private const byte SDO_LAST_SEG_NODATA_MASK = 0x0E;
        /// <summary>
        /// Selects the two "bytes without data" bits of an expedited upload reply; shifted right by
        /// two they give the count of unused bytes out of 4.
        /// </summary>
        private const byte SDO_EXP_UPLOAD_NODATA_MASK = 0x0C;

        private const byte SDO_UPLOAD_REQUEST = 0x40;
        private const byte SDO_EXP_DOWLOAD_REQUEST = 0x23;
        private const byte SDO_SEGMENTED_UPLOAD_REQUEST = 0x60;
        private const byte SDO_SEG_DOWLOAD_REQUEST = 0x21;

        #endregion

        // message size for sended message
        protected int rxdataLength;
        protected int txdataLength;

        /// <summary>
        /// Progress record of the one SDO transfer in flight; a single instance is shared by
        /// uploads and downloads and must be back at SDO_STATE_READY before a new request starts.
        /// </summary>
        private class State
        {
            // state machine stating SDO procedure 
            public int state;
            // entry related to message SDO
            public ODEntry entry;
            // number of byte uploaded in case of segmented SDO
            public uint uploadedSize;
            // number of byte downloaded in the case of segmented SDO
            public uint downloadedSize;
            // number of byte to transfered in case of segmented SDO
            public uint segmentedSize;
            // toggle bit
            public byte toggleBit;
            // temporary buffer for segmented SDO transfert
            public object segmentedTempValue;

            /// <summary>
            /// Request states (EXP_*, SEG_*) are set by the public methods before sending; ABORTED,
            /// CONFIRMED and SEG_CONFIRMED are set by SDOReceive from the reply.
            /// </summary>
            public const int SDO_STATE_READY = 0;
            public const int SDO_STATE_EXP_UPLOAD = 1;
            public const int SDO_STATE_EXP_DOWNLOAD = 2;
            public const int SDO_STATE_SEG_UPLOAD = 3;
            public const int SDO_STATE_SEG_DOWNLOAD = 4;
            public const int SDO_STATE_ABORTED = 5;
            public const int SDO_STATE_CONFIRMED = 6;
            public const int SDO_STATE_SEG_CONFIRMED = 7;
            /// <summary>
            /// Bit 4 of a segment command byte; it alternates between 0 and this value on each
            /// segment, and SDOReceive only accepts a segment reply whose toggle matches toggleBit.
            /// </summary>
            public const byte SDO_TOGGLE_BIT = 0x10;
            /// <summary>
            /// Bit 0 of a segment command byte, set on the final segment of a segmented transfer.
            /// </summary>
            public const byte SDO_LAST_SEGMENT = 1;
            public State()
            {
                state = SDO_STATE_READY;
                entry = null;
            }
        };
        /// <summary>
        /// Only the NodeID constructor creates this record, and SDOUpload and SDODownload
        /// dereference it, so an instance built with the parameterless constructor cannot run
        /// transfers as shown.
        /// </summary>
        private State SDOState; // SDO current state

        /// <summary>
        /// Connection used for communication with the slave
        /// </summary>
        protected IDriveConnection connection;
        /// <summary>
        /// NodeID of the slave
        /// </summary>
        protected byte nodeID;

        /// <summary>
        /// Channel pair on which SDO frames are received from and sent to the slave; both are
        /// opened together and closed together whenever the connection changes.
        /// </summary>
        protected IChannel rxChannel;
        protected IChannel txChannel;

        /// <summary>
        /// Prop~ to acess lowlevel connection used for SDO communication
        /// </summary>
        public virtual IDriveConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                // Assigning the same connection again does nothing, so channels are not reopened
                // needlessly.
                if (value != connection)
                {
                    if (connection != null)
                    {
                        // The callback is detached before the channels are closed so the old
                        // receive channel can no longer write rxdata or signal the wait handle.
                        rxChannel.callback -= NotifySDOResponse;
                        connection.CloseChannel(rxChannel.ChnID);
                        connection.CloseChannel(txChannel.ChnID);
                    }
                    connection = value;
                    if (connection != null)
                    {
                        // The RS232 adapter addresses the slave by its node ID directly, while a
                        // CAN connection uses the standard CANopen SDO identifiers: 0x580 + node
                        // ID for replies from the slave and 0x600 + node ID for requests to it, so
                        // node 5 gives 0x585 and 0x605.
                        if (value is RS232.RS232V2_Adapter)
                        {
                            rxChannel = connection.OpenChannel(NodeID, 0, IChannelDirection.Receive); // Tx
                            txChannel = connection.OpenChannel(NodeID,0, IChannelDirection.Transmit); // Rx
                        }
                        else
                        {
                            rxChannel = connection.OpenChannel(0x580u + NodeID, 0, IChannelDirection.Receive); // Tx
                            txChannel = connection.OpenChannel(0x600u + NodeID, 0, IChannelDirection.Transmit); // Rx
                        }
                        rxChannel.callback += NotifySDOResponse;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the latest reply; NotifySDOResponse replaces this reference with the array carried
        /// by the receive event rather than copying into it.
        /// </summary>
        protected byte[] rxdata = new byte[8]; // receive  SDO buffer

        /// <summary>
        /// Request frame buffer reused for every frame; each request fills all eight bytes before
        /// sending so no bytes from an earlier frame leak through.
        /// </summary>
        protected byte[] txdata = new byte[8]; // transmit SDO buffer

        // Prop~ to access the number of timeout errors occured since the instanciation of the object or the lastTimeoutError reset
        public ushort TimeoutError { get; set; }

        // Prop~ to access the number of transmit errors occured since the instanciation of the object or the lastTransmitError reset
        public ushort TransmitError { get; set; }

        // Prop~ to access message used to boot the slave
        private string bootingMessage = string.Empty;
        /// <summary>
        /// Reading returns the stored booting message; the stored text is taken from the connection
        /// when the property is assigned.
        /// </summary>
        public string BootingMessage
        {
            get
            {
                return bootingMessage;
            }
            set
            {
                bootingMessage = connection.BootingMessage;
            }
        }

        /// <summary>
        /// Prop~ to know if the serial input buffer is in overrun mode. Only implemented for WCAN_CT100 for the moment
        /// </summary>
        public bool HasErrorOverrun
        {
            // Passes straight through to the connection, so it requires a connection to be set.
            get
            {
                return connection.HasErrorOverrun;
            }
        }

        /// <summary>
        /// Prop~ to know the state of the linux4 USB bus. returns null if the status is successfull
        /// </summary>
        public MsgError? CanErrorFrame
        {
            get 
            {
                return connection.CanErrorFrame;
            }
            set
            {
                connection.CanErrorFrame = null;
            }
        }

        /// <summary>
        /// Prop~ to acess SDO timeout delay in ms
        /// </summary>
        public virtual int Timeout
        {
            get
            {
                // Milliseconds each WaitOne in SDOUpload and SDODownload waits for one reply
                // frame; a segmented transfer waits this long per segment, not for the whole
                // transfer.
                return sdo_timeout_ms;
            }
            set
            {
                sdo_timeout_ms = value;
            }
        }
        /// <summary>
        /// Prop~ to acess nodeId used by SDO communication
        /// </summary>
        public byte NodeID
        {
            // Fixed by the constructor; it has no setter, so changing the node means building a
            // new handler.
            get
            {
                return nodeID;
            }
        }

        /// <summary>
        /// Signalled by NotifySDOResponse when a reply arrives and reset just before each request
        /// is sent, so a reply that comes back before WaitOne is called is still seen.
        /// </summary>
        private System.Threading.EventWaitHandle wh;

        // timeout value in ms
        private int sdo_timeout_ms;

        /// <summary>
        /// constructor without any acess to network mandatory to use Valrolor_Communication_ServicesHandler
        /// </summary>
        public SDOhandler()
        {
            
        }

        /// <summary>
        /// constructor with an acess to a network
        /// </summary>
        /// <param name="NodeID"> NodeId of target slave</param>
        public SDOhandler(byte NodeID)
        {
            // record nodeId
            nodeID = NodeID;
            // set SDO state
            SDOState = new State();
            // set channels for SDO connection
            if (connection != null)
            {
                if (connection is RS232.RS232V2_Adapter)
                {
                    rxChannel = connection.OpenChannel(NodeID, 0, IChannelDirection.Receive); // Tx
                    txChannel = connection.OpenChannel(NodeID, 0, IChannelDirection.Transmit); // Rx
                }
                else
                {
                    // Same channel choice as the Connection setter: node ID for the RS232 adapter,
                    // otherwise the 0x580/0x600 CANopen SDO identifiers.
                    rxChannel = connection.OpenChannel(0x580u + NodeID, 0, IChannelDirection.Receive); // Tx
                    txChannel = connection.OpenChannel(0x600u + NodeID, 0, IChannelDirection.Transmit); // Rx
                }
                rxChannel.callback += NotifySDOResponse;
            }
            // set timeout delay value to default
            sdo_timeout_ms = 1500;
            // set wait handle to default state (allow to go by without stopping if set is called)
            wh = new System.Threading.ManualResetEvent(true);
        }

        /// <summary>
        /// destructor
        /// </summary>
        /// <param name="NodeID"></param>
        public virtual void Dispose(byte NodeID)
        {
            // Closes both SDO channels when a connection is set; the callback stays attached to
            // the receive channel object.
            if (connection != null)
            {
                connection.CloseChannel(rxChannel.ChnID);
                connection.CloseChannel(txChannel.ChnID);
            }
        }

        /// <summary>
        /// Callback for message recieve on rx CAN channel reserved for SDO responses
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifySDOResponse(object sender, EventArgs e)
        {
            // Events of other types are ignored, so they neither change rxdata nor release a
            // waiting transfer.
            if (e is ReceiveEventArgs)
            {
                // record data and size of the message
                rxdata = ((ReceiveEventArgs)e).data;
                // The length is recorded for callers of the protected field; SDOReceive itself
                // reads fixed byte positions of rxdata.
                rxdataLength = ((ReceiveEventArgs)e).dataLength;
                // release wait handle start by SDOUpload/SDODownload
                wh.Set();
            }
        }

        /// <summary>
        /// function called to read SDO response and update the SDO state
        /// </summary>
        private void SDOReceive()
        {
            // An abort reply ends any transfer state at once; the public methods report it as
            // SDO_ABORTED.
            if (rxdata[0] == SDO_ABORT)
            {
                SDOState.state = State.SDO_STATE_ABORTED;
                SDOState.entry = null;
                return;
            }
            // Expedited upload reply: the value is carried in bytes 4-7 of this single frame. It
            // is also accepted while a segmented upload was requested, in which case the slave
            // answered the whole value at once and the upload ends confirmed.
            if ((rxdata[0] & SDO_EXP_CONFIRM_MASK) == SDO_EXP_UPLOAD_CONFIRM)
            {
                //case 2 bytes read coef 42
                if (SDOState.state != State.SDO_STATE_EXP_UPLOAD && SDOState.state != State.SDO_STATE_SEG_UPLOAD)
                {
                    throw new Exception("Invalid SDO state");
                }

                // The reply must echo the requested index, low byte in rxdata[1] and high byte in
                // rxdata[2]; index 0x6041 must come back as 0x41, 0x60.
                if (rxdata[1] != SDOState.entry.getIndex() % 256 || rxdata[2] != SDOState.entry.getIndex() / 256)
                {
                    throw new Exception("Invalid SDO index response");
                }
                // A sub-entry must echo its subindex; a plain entry must echo subindex 0.
                if ((SDOState.entry is ODSubEntry) && rxdata[3] != ((ODSubEntry)SDOState.entry).getSubindex())
                {
                    throw new Exception("Invalid SDO subindex response");
                }
                else if (!(SDOState.entry is ODSubEntry) && rxdata[3] != 0)
                {
                    throw new Exception("Invalid SDO subindex response");
                }
                // Data types without a case here leave the entry's value unchanged, yet the
                // transfer is still marked confirmed below.
                switch (SDOState.entry.getDataType())
                {
                    case ODSubEntry.OD_INTEGER8:
                        SDOState.entry.setValue((sbyte)rxdata[4]);
                        break;
                    case ODSubEntry.OD_UNSIGNED8:
                        SDOState.entry.setValue(rxdata[4]);
                        break;
                    case ODSubEntry.OD_INTEGER16:
                        // BitConverter reads in the platform's byte order, which matches the
                        // little-endian CANopen payload on little-endian hosts.
                        SDOState.entry.setValue(BitConverter.ToInt16(rxdata, 4));
                        break;
                    case ODSubEntry.OD_UNSIGNED16:
                        SDOState.entry.setValue(BitConverter.ToUInt16(rxdata, 4));
                        break;
                    case ODSubEntry.OD_INTEGER32:
                        SDOState.entry.setValue(BitConverter.ToInt32(rxdata, 4));
                        break;
                    case ODSubEntry.OD_UNSIGNED32:
                        SDOState.entry.setValue(BitConverter.ToUInt32(rxdata, 4));
                        break;
                    case ODSubEntry.OD_REAL32:
                        Single value = BitConverter.ToSingle(rxdata, 4);
                        SDOState.entry.setValue(value);
                        break;
                    case ODSubEntry.OD_VISIBLE_STRING:
                        // Without the size-indicated bit all four data bytes are taken as text.
                        uint dataSize = 4;
                        if ((rxdata[0] & SDO_DATA_SET_SIZE_MASK) == SDO_DATA_SET_SIZE_MASK)
                        {
                            // Example: command byte 0x4B has size-indicated set and (0x4B & 0x0C)
                            // >> 2 = 2 unused bytes, so 4 - 2 = 2 characters are read from
                            // rxdata[4] and rxdata[5].
                            dataSize = 4 - (uint)((rxdata[0] & SDO_EXP_UPLOAD_NODATA_MASK) >> 2);
                        }
                        string str_val = System.Text.Encoding.ASCII.GetString(rxdata, 4, (int)dataSize);
                        SDOState.entry.setValue(str_val);
                        break;
                }
                SDOState.state = State.SDO_STATE_CONFIRMED;
                SDOState.entry = null;
                return;
            }
            else if (rxdata[0] == SDO_SEG_UPLOAD_CONFIRM)
            {
                // Segmented upload initiate reply: announces the total size, and the data then
                // follows in separate segment frames requested by SDOUpload.
                if (SDOState.state != State.SDO_STATE_SEG_UPLOAD)
                {
                    throw new Exception("Invalid SDO state");
                }
                if (rxdata[1] != SDOState.entry.getIndex() % 256 || rxdata[2] != SDOState.entry.getIndex() / 256)
                {
                    throw new Exception("Invalid SDO index response");
                }
                if (rxdata[3] != 0) // must be egal to subindex 255 but this information in rxdata is in reality an information about upload size in the case of data set in the case of segmented SDO
                {
                    throw new Exception("Invalid SDO subindex response");
                }
                // Only the low 16 bits of the announced size are kept; rxdata[4] = 0x14 and
                // rxdata[5] = 0x00 give 20 bytes to collect.
                SDOState.segmentedSize = (((uint)rxdata[5]) << 8) + rxdata[4];
                if (SDOState.segmentedSize == 0)
                {
                    throw new Exception("segmented SDO upload - invalid data size");
                }
                // Sets up the accumulator for the segments: an empty string for text, or an array
                // sized by the entry's element count for the three numeric array types; other
                // types leave segmentedTempValue unchanged.
                if (SDOState.entry.getDataType() == ODSubEntry.OD_VISIBLE_STRING)
                {
                    SDOState.segmentedTempValue = string.Empty;
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED8)
                {
                    SDOState.segmentedTempValue = new byte[SDOState.entry.getElementNumber()];
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED16)
                {
                    SDOState.segmentedTempValue = new UInt16[SDOState.entry.getElementNumber()];
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_INTEGER16)
                {
                    SDOState.segmentedTempValue = new Int16[SDOState.entry.getElementNumber()];
                }

                // SDOState.entry is kept here, unlike in the confirm branches, because the segment
                // branches still need its data type.
                SDOState.state = State.SDO_STATE_SEG_CONFIRMED;
                return;
            }
            else if (rxdata[0] == SDO_EXP_DOWLOAD_CONFIRM)
            {
                if (SDOState.state != State.SDO_STATE_EXP_DOWNLOAD && SDOState.state != State.SDO_STATE_SEG_DOWNLOAD)
                {
                    throw new Exception("Invalid SDO state");
                }
                if (rxdata[1] != SDOState.entry.getIndex() % 256 || rxdata[2] != SDOState.entry.getIndex() / 256)
                {
                    throw new Exception("Invalid SDO index response");
                }
                if ((SDOState.entry is ODSubEntry) && rxdata[3] != ((ODSubEntry)SDOState.entry).getSubindex())
                {
                    throw new Exception("Invalid SDO subindex response");
                }
                else if (!(SDOState.entry is ODSubEntry) && rxdata[3] != 0)
                {
                    throw new Exception("Invalid SDO subindex response");
                }
                SDOState.state = State.SDO_STATE_CONFIRMED;
                SDOState.entry = null;
                return;
            }
            else if ((rxdata[0] & ~State.SDO_TOGGLE_BIT) == SDO_SEG_DOWNLOAD_CONFIRM
                && ((rxdata[0] & State.SDO_TOGGLE_BIT) == SDOState.toggleBit))
            {
                // Reply confirming one downloaded segment; it matches only when its toggle bit
                // equals the one just sent, and the toggle is then flipped for the next segment.
                if (SDOState.state != State.SDO_STATE_SEG_DOWNLOAD)
                {
                    throw new Exception("Invalid SDO state");
                }
                // The toggle alternates 0, 0x10, 0, 0x10, ... across successive segments.
                if (SDOState.toggleBit == 0)
                {
                    SDOState.toggleBit = State.SDO_TOGGLE_BIT;
                }
                else
                {
                    SDOState.toggleBit = 0;
                }
                // CONFIRMED tells the SDODownload loop to send the next segment; entry is not
                // consulted here, so it may already be null.
                SDOState.state = State.SDO_STATE_CONFIRMED;
                return;
            }
            else if (SDOState.state == State.SDO_STATE_SEG_UPLOAD
                && (rxdata[0] & State.SDO_TOGGLE_BIT) == SDOState.toggleBit && (rxdata[0] & State.SDO_LAST_SEGMENT) == 0)
            {
                // Middle segment of a segmented upload: the toggle bit must match and the
                // last-segment bit must be clear. The toggle is flipped before decoding so the
                // next request asks for the other toggle value.
                if (SDOState.toggleBit == 0)
                {
                    SDOState.toggleBit = State.SDO_TOGGLE_BIT;
                }
                else
                {
                    SDOState.toggleBit = 0;
                }
                // Valid bytes are 7 minus the unused count; command byte 0x06 gives (0x06 & 0x0E)
                // >> 1 = 3 unused, so bytes rxdata[1]-rxdata[4] carry data.
                uint dataSize = 7 - ((uint)(rxdata[0] & SDO_LAST_SEG_NODATA_MASK) >> 1);
                if (SDOState.entry.getDataType() == ODSubEntry.OD_VISIBLE_STRING)
                {
                    byte[] temp = new byte[dataSize];
                    for (int i = 0; i < dataSize; i++)
                    {
                        temp[i] = rxdata[i + 1];
                    }
                    // Concatenating onto the object-typed field produces a new string holding the
                    // text so far plus this segment.
                    SDOState.segmentedTempValue += Encoding.ASCII.GetString(temp);
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED8)
                {
                    for (int i = 0; i < dataSize; i++)
                    {
                        ((byte[])SDOState.segmentedTempValue)[SDOState.uploadedSize + i] = rxdata[i + 1];
                    }
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED16)
                {
                    byte[] rawData = new byte[2];
                    for (int i = 1; i <= dataSize; i++)
                    {
                        // Each received byte is placed by its running byte position: element pos /
                        // 2, byte pos % 2 of that element in BitConverter order. Example: after 7
                        // bytes, the first byte of the next segment has pos 7, so it becomes byte
                        // 1 of element 3.
                        uint pos = SDOState.uploadedSize + (uint)i - 1;
                        rawData = BitConverter.GetBytes(((UInt16[])SDOState.segmentedTempValue)[pos / 2]);
                        rawData[pos % 2] = rxdata[i];
                        ((UInt16[])SDOState.segmentedTempValue)[pos / 2] = BitConverter.ToUInt16(rawData, 0);

                    }
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_INTEGER16)
                {
                    byte[] rawData = new byte[2];
                    for (int i = 1; i <= dataSize; i++)
                    {
                        uint pos = SDOState.uploadedSize + (uint)i - 1;
                        rawData = BitConverter.GetBytes(((Int16[])SDOState.segmentedTempValue)[pos / 2]);
                        rawData[pos % 2] = rxdata[i];
                        ((Int16[])SDOState.segmentedTempValue)[pos / 2] = BitConverter.ToInt16(rawData, 0);
                    }
                }
                // Each middle segment ends as SEG_CONFIRMED so SDOUpload sends the next segment
                // request; uploadedSize is advanced after the bytes were placed because placement
                // uses the old offset.
                SDOState.state = State.SDO_STATE_SEG_CONFIRMED;
                SDOState.uploadedSize += dataSize;
            }
            else if (SDOState.state == State.SDO_STATE_SEG_UPLOAD
                && (rxdata[0] & (~SDO_LAST_SEG_NODATA_MASK)) == (SDOState.toggleBit | State.SDO_LAST_SEGMENT))
            {
                // Final segment: its command byte, with the unused-count bits masked off, must
                // equal the expected toggle plus the last-segment bit. The toggle is reset to 0
                // for the next transfer.
                SDOState.toggleBit = 0;

                // last segement size
                uint dataSize = 7 - ((uint)(rxdata[0] & SDO_LAST_SEG_NODATA_MASK) >> 1);
                if (SDOState.entry.getDataType() == ODSubEntry.OD_VISIBLE_STRING)
                {
                    byte[] temp = new byte[dataSize];
                    for (int i = 0; i < dataSize; i++)
                    {
                        temp[i] = rxdata[i + 1];
                    }
                    SDOState.segmentedTempValue += Encoding.ASCII.GetString(temp);
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED8)
                {
                    for (int i = 0; i < dataSize; i++)
                    {
                        ((byte[])SDOState.segmentedTempValue)[SDOState.uploadedSize + i] = rxdata[i + 1];
                    }
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_UNSIGNED16)
                {
                    byte[] rawData = new byte[2];
                    for (int i = 1; i <= dataSize; i++)
                    {
                        uint pos = SDOState.uploadedSize + (uint)i - 1;
                        rawData = BitConverter.GetBytes(((UInt16[])SDOState.segmentedTempValue)[pos / 2]);
                        rawData[pos % 2] = rxdata[i];
                        ((UInt16[])SDOState.segmentedTempValue)[pos / 2] = BitConverter.ToUInt16(rawData, 0);

                    }
                }
                else if (SDOState.entry.getDataType() == ODSubEntry.OD_INTEGER16)
                {
                    byte[] rawData = new byte[2];
                    for (int i = 1; i <= dataSize; i++)
                    {
                        uint pos = SDOState.uploadedSize + (uint)i - 1;
                        rawData = BitConverter.GetBytes(((Int16[])SDOState.segmentedTempValue)[pos / 2]);
                        rawData[pos % 2] = rxdata[i];
                        ((Int16[])SDOState.segmentedTempValue)[pos / 2] = BitConverter.ToInt16(rawData, 0);
                    }
                }
                // The collected byte total must equal the size announced in the initiate reply,
                // otherwise the whole upload fails rather than storing a partial value.
                SDOState.uploadedSize += dataSize;
                if (SDOState.uploadedSize != SDOState.segmentedSize)
                {
                    throw new Exception("SDO last segment upload - invalid size");
                }
                // Only here, after the last segment, is the accumulated value written into the
                // entry.
                SDOState.entry.setValue(SDOState.segmentedTempValue);
                SDOState.state = State.SDO_STATE_SEG_CONFIRMED;
                return;
            }
            else
            {
                // Any reply that fits no branch, including a segment with the wrong toggle bit,
                // ends the transfer as aborted and throws, which the public methods turn into
                // SDO_GENERAL_ERROR.
                SDOState.state = State.SDO_STATE_ABORTED;
                throw new Exception("Invalid SDO response");
            }
        }

        /// <summary>
        /// function called to abort any SDO communication
        /// </summary>
        private void SDOReset()
        {
            // Returns to READY so the next request is accepted; toggleBit and the byte counters
            // are not cleared here, so the segmented loops reset them before use.
            SDOState.state = State.SDO_STATE_READY;
            SDOState.entry = null;
        }

        /// <summary>
        /// function called to interogate a slave OD content by SDO
        /// </summary>
        /// <param name="entry"> ODEntry object containing all information to request entry of inerest</param>
        /// <returns> the state id of SDO request</returns>
        public virtual int SDOUpload(ODEntry entry)
        {                                    
            // Checked before any lock, because lock(connection) needs a non-null object.
            if (connection == null)
            {
                return SDO_OFFLINE;
            }   
            int result = SDO_CONFIRMED;            
            // Entry lock first, connection lock second; SDODownload takes them in the same order,
            // and keeping that order avoids the two methods blocking each other across entries.
            lock (entry) // entry = object to request to the slave
            {
                lock (connection)
                {
                    // sdo communication impossible if offline
                    if (connection.IsOffLine)
                        return SDO_OFFLINE;
                    // Every request frame is sent with all eight bytes.
                    txdataLength = 8; // default value when data lenght id unknown
                    // check if SDO connection state is ready to send a request
                    if (SDOState.state != State.SDO_STATE_READY)
                    {
                        result = SDO_GENERAL_ERROR;
                        SDOReset();
                        return result;
                    }
                    // check if entry element number is superior to one 
                    if (entry.getElementNumber() > 1 && !(entry is ODSubEntry))
                    {
                        SDOState.state = State.SDO_STATE_SEG_UPLOAD;
                        SDOState.entry = entry;
                        txdata[0] = SDO_UPLOAD_REQUEST;
                        txdata[1] = (byte)(entry.getIndex() & 0xFF);
                        txdata[2] = (byte)((entry.getIndex() >> 8) & 0xFF);
                        txdata[3] = (byte)0;
                        txdata[4] = (byte)0;
                        txdata[5] = (byte)0;
                        txdata[6] = (byte)0;
                        txdata[7] = (byte)0;
                        // Reset before Transmit so the handle can only be released by the reply to
                        // this request.
                        wh.Reset();
                        if (!txChannel.Transmit(txdata, (byte)txdataLength))
                        {
                            SDOReset();
                            Connection.TransmitError++;
                            TransmitError++;
                            return SDO_TRANSMIT_ERROR;
                        }
                        // A timeout on the initiate reply skips straight to the return with
                        // SDO_TIMEOUT after clearing the state.
                        if (!wh.WaitOne(sdo_timeout_ms))
                        {
                            Connection.TimeoutError++;
                            TimeoutError++;
                            result = SDO_TIMEOUT;
                            SDOReset();
                            goto then;
                        }
                        else
                        {
                            try
                            {
                                SDOReceive();
                            }
                            catch (Exception)
                            {
                                SDOReset();
                                // A reply that SDOReceive rejects marks the connection as out of
                                // sync; any reply that is accepted, confirmed or aborted, clears
                                // that flag and the error counters.
                                Connection.LostSync = true;
                                return SDO_GENERAL_ERROR;
                            }
                        }
                        // CONFIRMED here means the slave answered with an expedited reply, so the
                        // value is already stored and no segments are needed.
                        if (SDOState.state == State.SDO_STATE_CONFIRMED)
                        {
                            SDOReset();
                            Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                            Connection.LostSync = false;
                            return SDO_CONFIRMED;
                        }
                        else if (SDOState.state != State.SDO_STATE_SEG_CONFIRMED)
                        {
                            SDOReset();
                            Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                            Connection.LostSync = false;
                            return SDO_ABORTED;
                        }
                        else
                        {
                            // SEG_CONFIRMED after the initiate reply starts the segment loop, with
                            // toggle 0 and nothing collected yet.
                            SDOState.state = State.SDO_STATE_SEG_UPLOAD;
                            SDOState.toggleBit = 0;
                            SDOState.uploadedSize = 0;
                            // One request per segment until the announced size is reached; the
                            // last-segment branch of SDOReceive throws if the total does not
                            // match, so the loop cannot silently stop short or run past it.
                            while (SDOState.uploadedSize < SDOState.segmentedSize)
                            {
                                // Segment request command 0x60 carrying the current toggle bit;
                                // SDOReceive flips toggleBit after each accepted segment.
                                txdata[0] = (byte)(SDO_SEGMENTED_UPLOAD_REQUEST | SDOState.toggleBit);
                                txdata[1] = (byte)(entry.getIndex() & 0xFF);
                                txdata[2] = (byte)((entry.getIndex() >> 8) & 0xFF);
                                txdata[3] = (byte)0x00;
                                txdata[4] = (byte)0x00;
                                txdata[5] = (byte)0x00;
                                txdata[6] = (byte)0x00;
                                txdata[7] = (byte)0x00;
                                wh.Reset();
                                if (!txChannel.Transmit(txdata, (byte)txdataLength))
                                {
                                    SDOReset();
                                    Connection.TransmitError++;
                                    TransmitError++;
                                    return SDO_TRANSMIT_ERROR;
                                }
                                if (!wh.WaitOne(sdo_timeout_ms))
                                {
                                    Connection.TimeoutError++;
                                    TimeoutError++;
                                    result = SDO_TIMEOUT;
                                    // A timeout in the middle of the segments stops the loop and
                                    // returns SDO_TIMEOUT; the value collected so far is not
                                    // written to the entry.
                                    break;
                                }
                                else
                                {
                                    try
                                    {
                                        SDOReceive();
                                    }
                                    catch (Exception)
                                    {
                                        SDOReset();
                                        Connection.LostSync = true;
                                        return SDO_GENERAL_ERROR;
                                    }
                                    // Any state other than SEG_CONFIRMED, such as an abort, ends
                                    // the upload as SDO_ABORTED.
                                    if (SDOState.state != State.SDO_STATE_SEG_CONFIRMED)
                                    {
                                        SDOReset();
                                        return SDO_ABORTED;
                                    }
                                    else
                                    {
                                        SDOState.state = State.SDO_STATE_SEG_UPLOAD;
                                    }
                                }
                            }
                            SDOReset();
                        }
                    }
                    else
                    {
                        // single value SDO upload
                        SDOState.state = State.SDO_STATE_EXP_UPLOAD;
                        SDOState.entry = entry;
                        txdata[0] = SDO_UPLOAD_REQUEST;
                        txdata[1] = (byte)(entry.getIndex() & 0xFF);
                        txdata[2] = (byte)((entry.getIndex() >> 8) & 0xFF);
                        if (entry is ODSubEntry)
                        {
                            // A sub-entry sends its own subindex; a plain entry uses subindex 0.
                            txdata[3] = (byte)(((ODSubEntry)entry).getSubindex());
                        }
                        else
                        {
                            txdata[3] = 0;
                        }                        
                        txdata[4] = (byte)0;
                        txdata[5] = (byte)0;
                        txdata[6] = (byte)0;
                        txdata[7] = (byte)0;
                        wh.Reset();
                        if (!txChannel.Transmit(txdata, (byte)txdataLength))
                        {
                            SDOReset();
                            Connection.TransmitError++;
                            TransmitError++;
                            return SDO_TRANSMIT_ERROR;
                        }
                        // On timeout the code still falls through to SDOReset below, so the state
                        // returns to READY before SDO_TIMEOUT is returned.
                        if (!wh.WaitOne(sdo_timeout_ms))
                        {
                            Connection.TimeoutError++;
                            TimeoutError++;
                            result = SDO_TIMEOUT;
                        }
                        else
                        {
                            try
                            {
                                SDOReceive();
                            }
                            catch (Exception)
                            {
                                SDOReset();
                                Connection.LostSync = true;
                                return SDO_GENERAL_ERROR;
                            }
                            // Only CONFIRMED or ABORTED can reach this switch, because every other
                            // outcome of SDOReceive in the expedited-upload state throws.
                            switch (SDOState.state)
                            {
                                case State.SDO_STATE_CONFIRMED:

                                    Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                                    Connection.LostSync = false;
                                    result = SDO_CONFIRMED;
                                    break;
                                case State.SDO_STATE_ABORTED:

                                    Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                                    Connection.LostSync = false;
                                    result = SDO_ABORTED;
                                    break;
                            }
                        }
                        SDOReset();
                    }
                }
            // Reached by the goto on an initiate timeout and by normal completion of both paths,
            // still inside the entry lock.
            then:                
                return result;
            }
        }

        /// <summary>
        /// function called to set or change an entry of the OD of a slave thanks to SDO protocol 
        /// </summary>
        /// <param name="entry"> ODEntry object containing all information to access the entry</param>
        /// <param name="new_value">the value that we wanna set. </param>
        /// <returns> the state id of SDO request</returns>
        public virtual int SDODownload(ODEntry entry, object new_value)
        {
            if (connection == null)
            {
                return SDO_OFFLINE;
            }
            int result = SDO_CONFIRMED;
            ODEntry tempEntry;
            lock (entry) // entry = object to request to the slave
            {
                // The new value is applied to a clone so it can be encoded for sending while the
                // caller's entry keeps its old value until the slave confirms.
                tempEntry = (ODEntry)entry.Clone();
                tempEntry.setValue(new_value);

                lock (connection)
                {
                    // sdo communication impossible if offline
                    if (connection.IsOffLine)
                    {
                        // While offline the value is stored locally at once, and SDO_OFFLINE is
                        // returned without any frame being sent.
                        entry.setValue(new_value);
                        return SDO_OFFLINE;
                    }
                    txdataLength = 8; // default value when data lenght id unknown
                    // check if SDO connection state is ready to send a request
                    if (SDOState.state != State.SDO_STATE_READY)
                    {
                        result = SDO_GENERAL_ERROR;
                        SDOReset();
                        return result;
                    }
                    
                    // check if entry element number is superior to one and data size is superior to 4 bytes
                    if (tempEntry.getElementNumber() > 1 
                        && !(tempEntry is ODSubEntry) 
                        && tempEntry.getBytes().Length > 4)
                    {
                        // Segmented download is used only for array entries whose encoded value is
                        // longer than the four bytes an expedited frame can carry.
                        SDOState.state = State.SDO_STATE_SEG_DOWNLOAD;
                        SDOState.entry = tempEntry;
                        // Initiate command with the size-indicated bit; the total byte count
                        // follows in txdata[4]-txdata[7] in BitConverter byte order.
                        txdata[0] = SDO_SEG_DOWLOAD_REQUEST;
                        txdata[1] = (byte)(tempEntry.getIndex() & 0xFF);
                        txdata[2] = (byte)((tempEntry.getIndex() >> 8) & 0xFF);
                        txdata[3] = (byte)0;
                        txdata[4] = (byte)0;
                        txdata[5] = (byte)0;
                        txdata[6] = (byte)0;
                        txdata[7] = (byte)0;

                        SDOState.segmentedSize = (UInt32)tempEntry.getBytes().Length;
                        byte[] number = BitConverter.GetBytes(SDOState.segmentedSize);
                        for (int i = 0; i < 4; i++)
                        {
                            txdata[4 + i] = number[i];
                        }

                        wh.Reset();
                        if (!txChannel.Transmit(txdata, (byte)txdataLength))
                        {
                            SDOReset();
                            Connection.TransmitError++;
                            TransmitError++;
                            return SDO_TRANSMIT_ERROR;
                        }
                        if (!wh.WaitOne(sdo_timeout_ms))
                        {
                            Connection.TimeoutError++;
                            TimeoutError++;
                            result = SDO_TIMEOUT;
                            SDOReset();
                            goto then;
                        }
                        else
                        {
                            try
                            {
                                // Unlike SDOUpload, a rejected reply here leaves
                                // Connection.LostSync unchanged.
                                SDOReceive();
                            }
                            catch (Exception)
                            {
                                SDOReset();
                                return SDO_GENERAL_ERROR;
                            }
                        }
                        // The initiate reply 0x60 is decoded by the expedited-download-confirm
                        // branch of SDOReceive, which also accepts the segmented-download state
                        // and clears SDOState.entry; the segment loop does not need that field.
                        if (SDOState.state != State.SDO_STATE_CONFIRMED)
                        {
                            SDOReset();
                            Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                            Connection.LostSync = false;
                            return SDO_ABORTED;
                        }
                        else
                        {
                            SDOState.state = State.SDO_STATE_SEG_DOWNLOAD;
                            SDOState.toggleBit = 0;
                            SDOState.downloadedSize = 0;
                            // decompose the byte a serial of little byte
                            while (SDOState.downloadedSize < SDOState.segmentedSize)
                            {
                                // Each segment carries up to 7 bytes; a 10-byte value is sent as 7
                                // bytes and then 3 bytes.
                                UInt32 sizeToDownload = Math.Min(
                                    SDOState.segmentedSize - SDOState.downloadedSize, 7u);
                                // when there is less than 7 bytes of data cette bit must be put to 1
                                if (SDOState.segmentedSize - SDOState.downloadedSize <= 7)
                                {
                                    // The remaining bytes fit in this frame, so it is marked as
                                    // the last segment.
                                    txdata[0] = (byte)(SDOState.toggleBit | State.SDO_LAST_SEGMENT);
                                }
                                else
                                {
                                    txdata[0] = SDOState.toggleBit;
                                }
                                // The unused-byte count goes into bits 1-3. For the 10-byte
                                // example the second frame is 0x10 | 0x01 + (4 << 1) = 0x19, with
                                // toggle 0x10 because the first segment's confirm flipped it.
                                txdata[0] += (byte)((7 - sizeToDownload) << 1);
                                txdata[1] = 0x00;
                                txdata[2] = 0x00;
                                txdata[3] = 0x00;
                                txdata[4] = 0x00;
                                txdata[5] = 0x00;
                                txdata[6] = 0x00;
                                txdata[7] = 0x00;
                                // Re-encodes the clone's value for each segment; the loop relies
                                // on getBytes returning the same bytes every time.
                                byte[] data = tempEntry.getBytes();
                                for (int i = 0; i < sizeToDownload; i++)
                                {
                                    txdata[1 + i] = data[SDOState.downloadedSize + i];
                                }
                                // Advanced before the frame is sent, so once the last segment is
                                // confirmed the loop condition ends the transfer.
                                SDOState.downloadedSize += sizeToDownload;
                                
                                wh.Reset();
                                if (!txChannel.Transmit(txdata, (byte)txdataLength))
                                {
                                    SDOReset();
                                    Connection.TransmitError++;
                                    TransmitError++;
                                    return SDO_TRANSMIT_ERROR;
                                }
                                if (!wh.WaitOne(sdo_timeout_ms))
                                {
                                    Connection.TimeoutError++;
                                    TimeoutError++;
                                    result = SDO_TIMEOUT;
                                    break;
                                }
                                else
                                {
                                    try
                                    {
                                        SDOReceive();
                                    }
                                    catch (Exception)
                                    {
                                        SDOReset();
                                        return SDO_GENERAL_ERROR;
                                    }
                                    // A confirm whose toggle does not match throws in SDOReceive,
                                    // so reaching a non-CONFIRMED state here means an abort from
                                    // the slave.
                                    if (SDOState.state != State.SDO_STATE_CONFIRMED)
                                    {
                                        SDOReset();
                                        Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                                        Connection.LostSync = false;
                                        return SDO_ABORTED;
                                    }
                                    else
                                    {
                                        SDOState.state = State.SDO_STATE_SEG_DOWNLOAD;
                                    }
                                }
                            }
                            SDOReset();
                        }
                    }
                    else
                    {
                        // single value SDO download
                        SDOState.state = State.SDO_STATE_EXP_DOWNLOAD;
                        SDOState.entry = tempEntry;
                        // sdo command = coded on one byte 0x23 or 0x2F
                        txdata[0] = SDO_EXP_DOWLOAD_REQUEST;
                        // Additive operators bind tighter than shifts, so this is (4 - size) << 2,
                        // the unused-byte count in bits 2-3. A 2-byte value gives 2 << 2 = 0x08
                        // and command 0x23 | 0x08 = 0x2B; a 4-byte value leaves 0x23 and a 1-byte
                        // value gives 0x2F.
                        byte firstByte = (byte)(4 - tempEntry.size() << 2);

                        txdata[0] |= firstByte;
                        txdata[1] = (byte)((tempEntry.getIndex()) & 0xFF);
                        txdata[2] = (byte)((tempEntry.getIndex() >> 8) & 0xFF);
                        if (tempEntry is ODSubEntry)
                        {
                            txdata[3] = (byte)((tempEntry as ODSubEntry).getSubindex());
                        }
                        else
                        {
                            txdata[3] = (byte)0;
                        }                        
                        txdata[4] = (byte)0;
                        txdata[5] = (byte)0;
                        txdata[6] = (byte)0;
                        txdata[7] = (byte)0;
                        // transcript to type of data before transmission on the network
                        byte[] data = tempEntry.getBytes();
                        // Copies the encoded value into the data bytes, which assumes the value
                        // encodes to at most four bytes, as the segmented-path test above arranges
                        // for array entries.
                        for (int i = 0; i < data.Length; i++)
                        {
                            txdata[4 + i] = data[i];
                        }
                        
                        wh.Reset();
                        if (!txChannel.Transmit(txdata, (byte)txdataLength))
                        {
                            SDOReset();
                            Connection.TransmitError++;
                            TransmitError++;
                            return SDO_TRANSMIT_ERROR;
                        }
                        if (!wh.WaitOne(sdo_timeout_ms))
                        {
                            Connection.TimeoutError++;
                            TimeoutError++;
                            result = SDO_TIMEOUT;
                        }
                        else
                        {
                            try
                            {
                                SDOReceive();
                            }
                            catch (Exception)
                            {
                                SDOReset();
                                return SDO_GENERAL_ERROR;
                            }
                            // Only CONFIRMED or ABORTED can reach this switch, because every other
                            // reply in the expedited-download state throws in SDOReceive.
                            switch (SDOState.state)
                            {
                                case State.SDO_STATE_CONFIRMED:
                                    result = SDO_CONFIRMED;

                                    Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                                    Connection.LostSync = false;
                                    break;
                                case State.SDO_STATE_ABORTED:
                                    result = SDO_ABORTED;

                                    Connection.TimeoutError = TimeoutError = Connection.TransmitError = TransmitError = 0;
                                    Connection.LostSync = false;
                                    break;
                            }
                        }
                        SDOReset();
                    }
                }
            // Reached by the goto on an initiate timeout and by normal completion of either
            // download path.
            then:              
                if (result == SDO_CONFIRMED)
                {
                    // The caller's entry takes the new value only when the slave confirmed the
                    // write; a timeout, abort or error leaves its old value in place.
                    entry.setValue(new_value);
                }
                return result;
            }
        }

    }
}
