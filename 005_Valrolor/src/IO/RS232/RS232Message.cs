/*
 * Defines the 8-byte message container, the channel that adapters deliver received messages to and
 * transmit through, and RS232V2_Adapter, a multi-node serial adapter built on RS232_Adapter. The
 * adapter frames each outgoing message as node ID, eight data bytes and an XOR checksum, 10 bytes
 * in all, and expects 0xAA back before its receive thread reads a reply. Its receive thread reads
 * 10-byte frames, checks the checksum, answers 0xAA and hands the payload to every registered
 * receive channel whose node ID matches the first byte. The serial port lock is taken before the
 * channel list lock on both the send and receive paths.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Timers;
using System.Threading;

namespace Valrolor.IO.RS232
{
    /// <summary>
    /// Fixed 8-byte payload; the indexer throws IndexOutOfRangeException outside 0 to 7, and
    /// DataLength is set separately by the adapter.
    /// </summary>
    class RS232Message
    {
        public byte DataLength { get; set; }

        byte[] data = new byte[8];

        public byte this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }
    }
    /// <summary>
    /// Binds a node ID and channel number to the adapter that sends for it; Receive turns a message
    /// into ReceiveEventArgs and raises callback.
    /// </summary>
    class RS232Channel : IChannel
    {
        private IRS232Interface messageWriter;
        private byte nodeID;
        private byte chnNo;

        /// <summary>
        /// Receive invokes this without a null check, so a handler has to be attached before the
        /// adapter delivers messages.
        /// </summary>
        public event EventHandler callback;

        public byte NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }
        public byte ChnID
        {
            get
            {
                return chnNo;
            }
        }

        /// <summary>
        /// The node ID is cut to its low byte, e.g. 0x1FF becomes 0xFF.
        /// </summary>
        public RS232Channel(RS232_Adapter messageWriter, uint nodeID, byte chnID)
        {
            this.messageWriter = messageWriter;
            this.NodeID = (byte)nodeID;
            this.chnNo = chnID;
        }
        public RS232Channel(FtdiAdapter messageWriter, uint nodeID, byte chnID)
        {
             this.messageWriter = messageWriter;
            this.NodeID = (byte)nodeID;
            this.chnNo = chnID;
        }

        #region Public methods
        /// <summary>
        /// Copies DataLength bytes into the event's 8-byte array; both adapters shown set
        /// DataLength to 8.
        /// </summary>
        public void Receive(Object msg)
        {
            RS232Message rs232Msg = (RS232Message)msg;
            ReceiveEventArgs receiveEventArgs = new ReceiveEventArgs();
            receiveEventArgs.dataLength = rs232Msg.DataLength;
            for (int i = 0; i < rs232Msg.DataLength; i++)
            {
                receiveEventArgs.data[i] = rs232Msg[i];
            }
            this.callback(this, receiveEventArgs);
        }

        /// <summary>
        /// Sends through the owning adapter with this channel's node ID.
        /// </summary>
        public bool Transmit(byte[] data,  byte dataLength)
        {
            return messageWriter.SendMessage(data, dataLength, this.NodeID);
        }
        #endregion public methods
    }
    class RS232V2_Adapter : RS232_Adapter
    {
        /// <summary>
        /// Stored with the base type and cast back in getInstance.
        /// </summary>
        static RS232_Adapter rS232V2_Adapter;
        /// <summary>
        /// Shared by all instances; each constructor call assigns a new empty list.
        /// </summary>
        static LinkedList<RS232Channel> channelList;

        public static new RS232V2_Adapter getInstance()
        {

            if(rS232V2_Adapter == null)
            {
             rS232V2_Adapter = new RS232V2_Adapter();
             }

          return (RS232V2_Adapter)rS232V2_Adapter;
        }

        public override bool SupportsMultipleNodes
        {
            get { return true; }
        }
        public RS232V2_Adapter()
        {
            channelList = new LinkedList<RS232Channel>();
        }

        /// <summary>
        /// Returns a new channel with the lowest free ID, but only receive channels join the list,
        /// so a transmit-only channel's ID stays free for reuse.
        /// </summary>
        public override IChannel OpenChannel(uint nodeID, uint mask, IChannelDirection direction)
        {
            byte chnID = getNewChannelID();
            RS232Channel channel = new RS232Channel(this, nodeID, chnID);
            lock (channelList)
            {
                if (direction == IChannelDirection.Receive)
                {
                    channelList.AddLast(channel);
                }
            }
            return channel;
        }

        private byte getNewChannelID()
        {
            return getNewChannelID(0);
        }

        /// <summary>
        /// Tries chnID and restarts the scan at chnID + 1 whenever a listed channel uses it.
        /// Example: IDs 0, 1 and 3 in use give 0 taken, 1 taken, 2 free, so 2 is returned.
        /// </summary>
        private byte getNewChannelID(byte chnID)
        {
            foreach (RS232Channel channel in channelList)
            {
                if (channel.ChnID == chnID)
                {
                    return getNewChannelID(++chnID);
                }
            }
            return chnID;
        }

        /// <summary>
        /// Removes the last channel with that number; an unknown number leaves the list unchanged.
        /// </summary>
        public override void CloseChannel(byte chnNo)
        {
            lock (channelList)
            {
                RS232Channel removeChn = null;
                foreach (RS232Channel channel in channelList)
                {
                    if (channel.ChnID == chnNo)
                    {
                        removeChn = channel;
                    }
                }
                if (removeChn != null)
                {
                    channelList.Remove(removeChn);
                }
            }
        }

        /// <summary>
        /// Sends only while at least one receive channel is registered, holding the port lock and
        /// then the list lock, the same order the receive thread uses.
        /// </summary>
        public override bool SendMessage(byte[] data, byte dataLength, byte node_ID)
        {
            lock (RS232_Adapter.sp)
            lock (channelList)
            {
                if (channelList.Count != 0)
                {
                byte checksum;
                // Frame is node ID, data[0] to data[7], then the XOR of all nine; data must hold
                // at least 8 bytes. Example: node 0x01, first byte 0x02, rest zero gives checksum
                // 0x03.
                byte[] message = new byte[10];
                message[0] = node_ID;
                checksum = node_ID;

                for (int index = 1; index <= 8; index++)
                {
                    message[index] = data[index - 1];
                    checksum = (byte)(checksum ^ System.Byte.Parse(message[index].ToString()));
                }
                message[9] = checksum;

                sp.Write(message, 0, message.Length);
                try
                {
                    // 0xAA arms the receive thread; any other byte is answered with 0xAA and the
                    // send reports false, and a SerialPort read timeout also reports false.
                    byte reply = (byte)sp.ReadByte();
                    if (reply == 0x0AA)
                    {
                        waitingForMessage = true;
                        return true;
                    }
                    else
                    {
                        byte[] buffer = new byte[1];
                        buffer[0] = 0x0AA;
                        sp.Write(buffer, 0, buffer.Length);
                        return false;
                    }

                }
                catch (TimeoutException ex)
                {
                    return false;
                }
            }
          }
         return false;
        }

        /// <summary>
        /// Poll loop run on the receive thread, taking the serial port lock each pass.
        /// </summary>
        protected override void ReceiveThreadFunc()
        {
            RS232Message message = new RS232Message();
            byte[] buffer = new byte[10];
            while (!rx_terminate)
            {
                try
                {
                    Thread.Sleep(1);
                    lock (RS232_Adapter.sp)
                    {
                        // Waits for a complete 10-byte frame and an acknowledged send before
                        // reading.
                        if (RS232_Adapter.sp.BytesToRead >= buffer.Length && RS232_Adapter.waitingForMessage)
                        {
                            waitingForMessage = false;
                            if (RS232_Adapter.sp.Read(buffer, 0, buffer.Length) != buffer.Length)
                            {
                                throw new Exception("Message Length error");
                            }
                            else
                            {
                                byte checksum = 0x00;

                                message.DataLength = 8;
                                // Index 0 (node ID) only enters the checksum, indexes 1 to 8 fill
                                // message[0] to message[7], and buffer[9] is compared with the XOR
                                // of the first nine bytes.
                                for (int index = 0; index < (buffer.Length - 1); index++)
                                {
                                    if (index == 0)
                                    {
                                        checksum = (byte)(checksum ^ buffer[index]);
                                        continue;
                                    }
                                    message[index - 1] = buffer[index];
                                    checksum = (byte)(checksum ^ System.Byte.Parse(buffer[index].ToString()));
                                }
                                // A mismatch sends no acknowledgement and drops the frame.
                                if (checksum == buffer[9])
                                {
                                    byte[] sendBuffer = new byte[1];
                                    sendBuffer[0] = 0x0AA;
                                    sp.Write(sendBuffer, 0, sendBuffer.Length);
                                    lock (channelList)
                                    {
                                        foreach (RS232Channel channel in channelList)
                                        {
                                            // Delivered to every receive channel with that node
                                            // ID; if none match, the frame is discarded.
                                            if (channel.NodeID == buffer[0])
                                            {
                                                channel.Receive(message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (channelList.Count == 0 && RS232_Adapter.sp.BytesToRead != 0)
                        {
                            // With no channels registered, pending input is discarded.
                            RS232_Adapter.sp.DiscardInBuffer();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are written to debug output and polling continues.
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
            }
        }
    }
}
