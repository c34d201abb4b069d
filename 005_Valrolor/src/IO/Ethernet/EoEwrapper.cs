/*
 * Reads and writes slave object-dictionary entries by exchanging SDO request and reply frames
 * through an EoESDOGateway. The entry size decides whether the exchange is expedited, normal or
 * segmented. Each upload or download first discards pending gateway data, then sends a request and
 * checks the reply's command byte and index. A keep-alive reply leads to a reconnect, followed by
 * one resend for uploads or a full restart for downloads. Segmented uploads are driven by
 * EoESDO_Upload, which calls EoESDO_segmented_upload in a loop with an alternating toggle; the
 * static expectedToggleBit carries the expected reply toggle between those calls. Failed sends,
 * receives and header checks return -1.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace Valrolor.IO.Ethernet
{
    /// <summary>
    /// Instances hold no state of their own, and the only field is static, so all instances share
    /// the segment toggle state.
    /// </summary>
    public class EoEwrapper
    {
        #region SDO Definitions
        /// <summary>
        /// Size threshold in bytes. Uploads announcing more than this are read as segmented, with
        /// the first this-many data bytes in the initial reply at offset 8. Downloads larger than
        /// this are sent in 7-byte segments.
        /// </summary>
        private const byte SDO_EXTENDED_EOE_SIZE = 112;
        /// <summary>
        /// The reply is recognised by comparing its top three bits (mask 0xE0) with this value.
        /// </summary>
        private const byte SDO_UPLOAD_REQUEST = 0x40;
        /// <summary>
        /// EoESDO_segmented_upload ORs the toggle into bit 4, giving 0x60 or 0x70.
        /// </summary>
        private const byte SDO_SEGMENTED_UPLOAD_REQUEST = 0x60;
        /// <summary>
        /// Expedited, size-indicated download; the unused byte count is ORed into bits 2-3.
        /// </summary>
        private const byte SDO_EXP_DOWLOAD_REQUEST = 0x23;
        private const byte SDO_EXP_CONFIRM_MASK = 0xE2;
        private const byte SDO_EXP_UPLOAD_CONFIRM = 0x42;
        /// <summary>
        /// Exact first byte required in the reply to every download initiate request, whichever
        /// size path is taken.
        /// </summary>
        private const byte SDO_EXP_DOWLOAD_CONFIRM = 0x60;
        #endregion

        /// <summary>
        /// Toggle (0x00 or 0x10) that the next upload segment reply must carry in bit 4. It is
        /// reset by EoESDO_Upload before a segmented transfer and flipped by
        /// EoESDO_segmented_upload after each accepted segment.
        /// </summary>
        private static byte expectedToggleBit;

        public EoEwrapper()
        {
        }

        /// <summary>
        /// send an SDO to the slave for reading/uploading a value from the slave
        /// </summary>
        /// <param name="gateway">EoE gateway object</param>
        /// <param name="index">index of the required data</param>
        /// <param name="sub">sub-index of the required index</param>
        /// <param name="size">expected size in terms of bytes</param>
        /// <param name="result">string to hold returned value</param>
        /// <returns>number of bytes read, negative value indicates an error</returns>
        public int EoESDO_Upload(EoESDOGateway gateway, UInt16 index, byte sub, UInt16 size, StringBuilder result)
        {
            // Expedited replies carry up to 4 data bytes from offset 4, while larger values follow
            // an 8-byte header, so the receive buffer is sized size plus this offset.
            byte readOffset = 4;
            if (size > 4)
            {
                readOffset = 8;
            }

            byte[] send = new byte[8];
            byte[] recv = new byte[size + readOffset];
            // Always size bytes long, so the hex string built from it covers size bytes even when
            // the reply carries fewer; the rest stay zero.
            byte[] resultData = new byte[size];
            int offset = 0;


            // Stale bytes left in the gateway would otherwise be read as the reply to this
            // request.
            gateway.DiscardPendingData();

            // Request layout: command byte, index little-endian in bytes 1-2, sub-index in byte 3,
            // and bytes 4-7 zero. For index 0x1018, bytes 1 and 2 are 0x18 and 0x10.
            send[0] = SDO_UPLOAD_REQUEST;
            send[1] = (byte)(index & 0xFF);
            send[2] = (byte)((index >> 8) & 0xFF);
            send[3] = sub;
            for (byte i = 4; i < 8; i++)
                send[i] = 0;

            if (gateway.SendDataToServer(send) == -1)
            {

                return -1;
            }

            if (gateway.ReceiveDataFromServer(ref recv) == -1)
            {

                return -1;

            }

            try
            {
                if (recv[0] == (byte)0xfd && recv[1] == 0x49 && recv[2] == 0x44 && recv[3] == 0x4c && recv[4] == 0x45) //"IDLE" keep alive msg
                {
                    // A keep-alive reply means the request went unanswered, so the gateway is
                    // reconnected and the same request is sent once more.
                    if (gateway.ConnectToServer() == EoESDOGateway.ConnectionStatus.SLAVE_CONNECTED_OK)
                    {
                        gateway.DiscardPendingData();

                        if (gateway.SendDataToServer(send) == -1)
                        {
                            return -1;
                        }
                        
                        if (gateway.ReceiveDataFromServer(ref recv) == -1)
                        {
                            return -1;
                        }

                        // A second keep-alive after reconnecting gives up instead of retrying
                        // again.
                        if (recv[0] == (byte)0xfd && recv[1] == 0x49 && recv[2] == 0x44 && recv[3] == 0x4c && recv[4] == 0x45)
                            return -1;

                    }
                    else
                        return -1;
                }

                // Only the command specifier and index are compared; the reply's sub-index byte is
                // not checked. Any other reply falls through to the final return -1.
                if ((recv[0] & 0xE0) == SDO_UPLOAD_REQUEST
                    && recv[1] == (byte)(index & 0xFF)
                    && recv[2] == (byte)((index >> 8) & 0xFF))
                {

                    // With bit 1 clear (not expedited), bytes 4-5 hold the total length. Only
                    // lengths above 112 go segmented; a non-expedited reply of 112 bytes or fewer
                    // is read directly below.
                    if (((recv[0] & 0x02) == 0) && ((recv[4] | recv[5] << 8) > SDO_EXTENDED_EOE_SIZE)) //segmented SDO
                    {
                        byte toggle = 8;
                        byte numSegment = 0;

                        // get the bytes you want to read (how many bytes the server is gonna send you)
                        // how many will be sent from server
                        int bytesToUpload = (recv[4] | recv[5] << 8);

                        // Kept so the full length can be returned after bytesToUpload has been
                        // counted down to zero.
                        int totalBytes = bytesToUpload;

                        // Each segmented transfer expects toggle 0 in the first segment reply,
                        // matching numSegment 0 in the first request.
                        expectedToggleBit = 0x0;
                        // first we receive the first 112 bytes of the package
                        for (toggle = 0; toggle < SDO_EXTENDED_EOE_SIZE; toggle++)
                        {
                            // The initial reply carries the first 112 data bytes after its 8-byte
                            // header. When the loop ends, toggle is 112, which becomes the write
                            // offset for the first segment.
                            resultData[toggle] = recv[toggle + 8];
                        }

                        //and here we receive the rest of the bytes 
                        bytesToUpload -= SDO_EXTENDED_EOE_SIZE;

                        offset = toggle;

                        while (bytesToUpload > 0)
                        {

                            // Each call stores one segment in resultData at offset and returns how
                            // many bytes remain. Example: 300 bytes announced leaves 188 after the
                            // first 112; the first call copies 119 and returns 69, and the second
                            // copies 69 and returns 0.
                            int bytes_left = EoESDO_segmented_upload(gateway,
                                            bytesToUpload,
                                            numSegment,
                                            resultData, offset);

                            if (bytes_left == -1)
                            {
                                return -1;
                            }

                            // Bytes consumed by this segment equal the drop in the remaining
                            // count.
                            offset += (bytesToUpload - bytes_left);
                            bytesToUpload = bytes_left;

                            if (numSegment == 0)
                            {
                                numSegment = 1;
                            }
                            else
                            {
                                numSegment = 0;
                            }
                        }

                        // The return value is the announced length, not the length of the hex
                        // string.
                        string dataString = EthernetConnection.GetHexString(resultData);

                        result.Append(dataString);

                        return totalBytes;
                    }
                    else
                    {
                        // Used when the size-indicated bit (0x01) is clear: four bytes are read
                        // from the readOffset chosen by size.
                        int dataLength = 4;

                        // length specified
                        if ((recv[0] & 0x1) == 1)
                        {
                            // Size indicated but not expedited: data starts at offset 8, and only
                            // byte 4 is read as the length.
                            if ((recv[0] & 0x2) == 0)
                            {
                                dataLength = recv[4];
                                readOffset = 8;
                            }
                            else
                            {
                                readOffset = 4;
                                // Expedited: bits 2-3 count the unused bytes of the 4-byte field.
                                // Example: command 0x4B gives (0x4B & 0xC) >> 2 = 2, so dataLength
                                // is 2.
                                dataLength = 4 - ((recv[0] & 0xC) >> 2);
                            }
                        }

                        // An index outside either array ends the upload with -1.
                        for (byte i = readOffset; i < (dataLength + readOffset); i++)
                        {
                            try
                            {
                                resultData[i - readOffset] = recv[i];
                            }
                            catch (Exception e)
                            {
                                if (e != null)
                                    return -1;
                            }
                        }

                        string dataString = EthernetConnection.GetHexString(resultData);

                        result.Append(dataString);

                        return dataLength;
                    }
                }
            }
            catch
            {
                // Any exception while decoding, such as reading past the end of recv, is reported
                // as -1.
                return -1;
            }

            // Reached when the reply's command or index does not match the request.
            return -1;
        }

        /// <summary>
        /// Requests one upload segment and copies its data into data starting at index. It returns
        /// the bytes still to come, or -1 on a send, receive or toggle mismatch. The first call
        /// relies on EoESDO_Upload having reset expectedToggleBit.
        /// </summary>
        public int EoESDO_segmented_upload(EoESDOGateway gateway,
                                            int bytesToUpload,
                                             byte toggleBit,
                                             byte[] data,
                                             int index)
        {
            byte[] send = new byte[8];
            byte[] recv = new byte[120];

            int numBytes = 119;
            // toggleBit is 0 or 1; shifted into bit 4, it gives 0x60 or 0x70.
            send[0] = (byte)(SDO_SEGMENTED_UPLOAD_REQUEST | (toggleBit << 4));
            for (byte i = 1; i < 8; i++)
                send[i] = 0;


            // The count to copy comes from the remaining byte count, capped at 119, not from the
            // reply's command byte.
            if (bytesToUpload > 119)
            {
                numBytes = 119;
            }
            else
            {
                numBytes = bytesToUpload;
            }

            if (gateway.SendDataToServer(send) == -1)
            {
                return -1;
            }

            if (gateway.ReceiveDataFromServer(ref recv) == -1)
            {
                return -1;
            }

            // Accepted only when the top three bits are zero and bit 4 equals the expected toggle,
            // so a repeated or skipped segment fails.
            if (((recv[0] & 0xE0) == 0) && ((recv[0] & 0x10) == expectedToggleBit))
            {

                if (expectedToggleBit == 0)
                {
                    expectedToggleBit = 0x10;
                }
                else
                {
                    expectedToggleBit = 0x0;
                }

                // Data starts at recv[1], directly after the command byte.
                for (byte toggle = 1; toggle <= numBytes; toggle++)
                {
                    data[(toggle - 1) + index] = recv[toggle];
                }

                // Example: with 200 bytes left, 119 are copied and 81 is returned.
                return bytesToUpload - numBytes;
            }

            return -1;

        }


        /// <summary>
        /// write a value to the slave
        /// </summary>
        /// <param name="gateway">EoE gateway object</param>
        /// <param name="index">index of the required data</param>
        /// <param name="sub">sub-index of the required index</param>
        /// <param name="size">expected size in terms of bytes</param>
        /// <param name="hexVal">value to be written, passed as hexdecimal string</param>
        /// <returns>negative value indicates an error</returns>
        public int EoESDO_Download(EoESDOGateway gateway, UInt16 index, byte sub, UInt16 size, string hexVal)
        {
            gateway.DiscardPendingData();

            // Sizes above 112 use an initiate request followed by 7-byte segments. Sizes 5 to 112
            // send all data with the initiate request, and sizes up to 4 use an expedited request.
            if (size > SDO_EXTENDED_EOE_SIZE)
            {
                byte[] send = new byte[8];
                byte[] recv = new byte[8];
                // 0x21 marks a size-indicated, non-expedited initiate, with size little-endian in
                // bytes 4-5.
                send[0] = 0x21;
                send[1] = (byte)(index & 0xFF);
                send[2] = (byte)((index >> 8) & 0xFF);
                send[3] = sub;
                send[4] = (byte)(size & 0xFF);
                send[5] = (byte)((size >> 8) & 0xFF);
                send[6] = 0;
                send[7] = 0;

                if (gateway.SendDataToServer(send) == -1)
                {
                    return -1;
                }

                if (gateway.ReceiveDataFromServer(ref recv) == -1)
                {
                    return -1;
                }

                if (recv[0] == (byte)0xfd && recv[1] == 0x49 && recv[2] == 0x44 && recv[3] == 0x4c && recv[4] == 0x45) //"IDLE" keep alive msg
                {
                    if (gateway.ConnectToServer() == EoESDOGateway.ConnectionStatus.SLAVE_CONNECTED_OK)
                    {
                        // The whole download restarts from the initiate request through a
                        // recursive call, and its result is returned directly.
                        return EoESDO_Download(gateway, index, sub, size, hexVal);
                    }
                    else
                        return -1;
                }

                // Segments are sent only after the initiate request is confirmed with 0x60 and a
                // matching index.
                if (recv[0] == SDO_EXP_DOWLOAD_CONFIRM && recv[1] == (byte)(index & 0xFF) && recv[2] == (byte)((index >> 8) & 0xFF))
                {
                    UInt16 bytesSent = 0;
                    byte togg = 0x0;
                    byte length = 7;
                    byte last = 0;
                    UInt16 offset = 0;
                    byte expected = 0x20;
                    byte[] result = EthernetConnection.GetBytes(hexVal);


                    while (bytesSent < size)
                    {
                        // Toggle in bit 4, unused byte count (7 - length) in bits 1-3,
                        // last-segment flag in bit 0. Example: a final 1-byte segment with toggle
                        // 1 gives 0x10 | 0x0C | 0x01 = 0x1D.
                        send[0] = (byte)(togg << 4 | (7 - length) << 1 | last);
                        for (byte toggle = 1; toggle <= length; toggle++)
                        {
                            send[toggle] = result[offset];
                            offset++;
                        }

                        if (gateway.SendDataToServer(send) == -1)
                        {
                            return -1;
                        }

                        if (gateway.ReceiveDataFromServer(ref recv) == -1)
                        {
                            return -1;
                        }

                        // The reply must be exactly 0x20 or 0x30, its bit 4 alternating in step
                        // with the requests and starting at 0x20.
                        if (recv[0] != expected)
                        {
                            return -1;
                        }

                        if (expected == 0x20)
                        {
                            expected = 0x30;
                        }
                        else if (expected == 0x30)
                        {
                            expected = 0x20;
                        }

                        if (togg == 0)
                        {
                            togg = 0x1;
                        }
                        else
                        {
                            togg = 0x0;
                        }

                        bytesSent += 7;
                        // When 7 or fewer bytes remain, the next segment is shortened and flagged
                        // last. Example: size 120 gives 17 full segments (119 bytes), then one of
                        // 1 byte; bytesSent becomes 126 and the loop ends.
                        if ((size - bytesSent) <= 7)
                        {
                            length = (byte)(size - bytesSent);
                            last = 1;
                        }
                    }

                    return 0;
                }
                else
                    return -1;

            }
            else if (size > 4)
            {
                // The 8-byte header is followed directly by all data bytes in one frame.
                byte[] send = new byte[8 + size];
                byte[] recv = new byte[8];
                send[0] = 0x21;
                send[1] = (byte)(index & 0xFF);
                send[2] = (byte)((index >> 8) & 0xFF);
                send[3] = sub;
                send[4] = (byte)(size & 0xFF);
                send[5] = (byte)((size >> 8) & 0xFF);
                send[6] = 0;
                send[7] = 0;
                byte[] dataStream = EthernetConnection.GetBytes(hexVal);
                // The number of bytes copied comes from the converted hex string, not from size.
                for (byte i = 0; i < dataStream.Length; i++)
                {
                    send[i + 8] = dataStream[i];
                }

                if (gateway.SendDataToServer(send) == -1)
                {
                    return -1;
                }

                if (gateway.ReceiveDataFromServer(ref recv) == -1)
                {
                    return -1;
                }

                if (recv[0] == (byte)0xfd && recv[1] == 0x49 && recv[2] == 0x44 && recv[3] == 0x4c && recv[4] == 0x45) //"IDLE" keep alive msg
                {
                    if (gateway.ConnectToServer() == EoESDOGateway.ConnectionStatus.SLAVE_CONNECTED_OK)
                    {
                        // As in the segmented path, a keep-alive reply leads to a reconnect and a
                        // full retry.
                        return EoESDO_Download(gateway, index, sub, size, hexVal);
                    }
                    else
                        return -1;
                }

                if (recv[0] == SDO_EXP_DOWLOAD_CONFIRM && recv[1] == (byte)(index & 0xFF) && recv[2] == (byte)((index >> 8) & 0xFF))
                {
                    return 0;
                }
                else
                    return -1;
            }
            else
            {
                byte[] send = new byte[8];
                byte[] recv = new byte[8];
                send[0] = SDO_EXP_DOWLOAD_REQUEST;

                // Example: size 2 gives (4 - 2) << 2 = 0x08, so the command byte becomes 0x2B.
                byte dataSize = (byte)((4 - size) << 2);

                send[0] |= dataSize;
                send[1] = (byte)(index & 0xFF);
                send[2] = (byte)((index >> 8) & 0xFF);
                send[3] = sub;
                byte[] dataStream = EthernetConnection.GetBytes(hexVal);

                // Data fills the frame from byte 4 onward, in the order GetBytes returns it.
                for (byte i = 0; i < dataStream.Length; i++)
                {
                    send[i + 4] = dataStream[i];
                }

                if (gateway.SendDataToServer(send) == -1)
                {
                    return -1;
                }

                if (gateway.ReceiveDataFromServer(ref recv) == -1)
                {
                    return -1;
                }

                if (recv[0] == (byte)0xfd && recv[1] == 0x49 && recv[2] == 0x44 && recv[3] == 0x4c && recv[4] == 0x45) //"IDLE" keep alive msg
                {
                    if (gateway.ConnectToServer() == EoESDOGateway.ConnectionStatus.SLAVE_CONNECTED_OK)
                    {
                        return EoESDO_Download(gateway, index, sub, size, hexVal);
                    }
                    else
                        return -1;
                }
                if (recv[0] == SDO_EXP_DOWLOAD_CONFIRM && recv[1] == (byte)(index & 0xFF) && recv[2] == (byte)((index >> 8) & 0xFF))
                {
                    return 0;
                }
                else
                    return -1;
            }
        }

        public void Disconnect(EoESDOGateway gateway)
        {
            gateway.DisconnectServer();
        }

        public void Connect(EoESDOGateway gateway)
        {
            // Only failure is recorded here: isServerConnected is set false when the status is not
            // SLAVE_CONNECTED_OK, and otherwise left unchanged.
            if (gateway.ConnectToServer() != EoESDOGateway.ConnectionStatus.SLAVE_CONNECTED_OK)
            {
                gateway.isServerConnected = false;
            }
        }
    }
}
