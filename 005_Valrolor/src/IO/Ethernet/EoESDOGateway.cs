/*
 * Talks to one drive over UDP on port 49152 using 8-byte commands that start with 0xFF; a reply
 * starts with 0xFD and echoes the command. The full constructor connects the socket, performs the
 * CONNECT handshake and adds the gateway to the gateway list of EthernetConnection.getInstance().
 * Single-entry SDO reads and writes are forwarded to the assigned EthernetConnection. SDOUploadAll
 * fetches the whole object dictionary segment by segment while holding a lock on that
 * EthernetConnection instance, so other code locking the same object waits.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Valrolor.IO.CANopen;

namespace Valrolor.IO.Ethernet
{
  public class EoESDOGateway : SDOhandler
  {
    IPAddress serverIp;
    UdpClient client;
    IPEndPoint server;

    int serverPort;

    /// <summary>
    /// Default send and receive timeout, in milliseconds, for the UDP socket.
    /// </summary>
    int sdo_timeout_ms = 1500;
    public bool isServerConnected;
    public ushort PingError;

    #region Public Properties
    public enum ConnectionStatus
    {
      SLAVE_NOT_ANSWERS, SLAVE_ALREADY_CONNECTED, SLAVE_CONNECTED_OK
    }

    //constructor
    public EoESDOGateway(string ipAddr,int incrementalAddress)
    {
      serverPort = 49152;
      
      //the slave ID depends on the total number of EoE gateways connected to EthernetConnection
      this.nodeID = (byte)incrementalAddress;
      this.serverIp = System.Net.IPAddress.Parse(ipAddr);

      this.client = new System.Net.Sockets.UdpClient();
      server = new System.Net.IPEndPoint(this.serverIp, serverPort);

      this.client.Client.SendTimeout = sdo_timeout_ms;
      this.client.Client.ReceiveTimeout = sdo_timeout_ms;

      // Fixes the remote endpoint, so later Send calls need no address.
      client.Connect(server);

      // Both failure statuses leave this false.
      isServerConnected = ConnectToServer() == ConnectionStatus.SLAVE_CONNECTED_OK;

      EthernetConnection connection = EthernetConnection.getInstance(); ;
      if (connection.eoeGatewayList != null)
      {
        connection.eoeGatewayList.Add(this);
      }
    }

    /// <summary>
    /// Creates a gateway without a socket. Send, Receive and DiscardPendingData then return early
    /// through their null checks.
    /// </summary>
    public EoESDOGateway(int incrementalAddress)
    {
      this.nodeID = (byte)incrementalAddress;
    }

    public void SetUdpClientReceiveTimeout(int timeout)
    {
      this.client.Client.ReceiveTimeout = timeout;
    }

    public void SetUdpClientSendTimeout(int timeout)
    {
      this.client.Client.SendTimeout = timeout;
    }


    #endregion  //Public Properties

    public string GetIP()
    {
      return serverIp.ToString();
    }

    public override IDriveConnection Connection
    {
      get
      {
        return connection;
      }
      set
      {
        // Only a non-null EthernetConnection that differs from the current one is accepted; any
        // other value is ignored.
        if (value != connection && value != null)
        {
          if (value is EthernetConnection)
          {
            connection = value as EthernetConnection;
          }
        }
      }
    }

    public override void Dispose(byte NodeID)
    {
      if (connection != null)
      {
        ((EthernetConnection)connection).Disconnect(this);
        ((EthernetConnection)connection).eoeGatewayList.Remove(this);
      }
    }

    /// <summary>
    /// Returns 0 on success, or -1 if there is no socket or a SocketException occurs. Failures
    /// increment TransmitError and a success resets it, so it counts consecutive failures.
    /// </summary>
    public int SendDataToServer(byte[] data)
    {
      if (this.client == null || this.server == null)
      {
        return -1;
      }

      try
      {
        this.client.Send(data, data.Length);
      }
      catch (SocketException)
      {
        //probably due to problems with the server or to sending timeout overrun
        TransmitError++;
        return -1;
      }
      TransmitError = 0;
      return 0;
    }

    /// <summary>
    /// Replaces rxdata with the received datagram, so rxdata's length becomes the datagram length.
    /// A receive timeout surfaces as a SocketException and is counted in TimeoutError.
    /// </summary>
    public int ReceiveDataFromServer(ref byte[] rxdata)
    {
      if (this.client == null || this.server == null)
      {
        return -1;
      }

      try
      {
        rxdata = this.client.Receive(ref this.server);
      }
      catch (SocketException)
      {
        //timeout
        TimeoutError++;
        return -1;
      }

      TimeoutError = 0;
      return 0;
    }

    /// <summary>
    /// Empties queued datagrams so that a late reply to an earlier request is not read as the
    /// answer to the next one.
    /// </summary>
    public void DiscardPendingData()
    {
      if (this.client == null || this.server == null)
      {
        return;
      }
      while (this.client.Available!=0)
	      {
          try
          {
            this.client.Receive(ref this.server);
          }
          catch (SocketException)
          {
            break;
          }
      }
    }

      /// <summary>
      /// Returns SLAVE_CONNECTED_OK only for an exact 0xFD CONNECT echo. Any other reply yields
      /// SLAVE_ALREADY_CONNECTED, and a failed send or receive yields SLAVE_NOT_ANSWERS.
      /// </summary>
      public ConnectionStatus ConnectToServer()
    {
      byte[] rxdata=new byte[8];
      byte[] rq = new byte[8];
      rq[0] = 0xFF;
      rq[1] = (byte)'C';
      rq[2] = (byte)'O';
      rq[3] = (byte)'N';
      rq[4] = (byte)'N';
      rq[5] = (byte)'E';
      rq[6] = (byte)'C';
      rq[7] = (byte)'T';
      DiscardPendingData();
      if (SendDataToServer(rq)==-1)
      {
        return ConnectionStatus.SLAVE_NOT_ANSWERS;
      }

      if (ReceiveDataFromServer(ref rxdata)==-1)
      {
        return ConnectionStatus.SLAVE_NOT_ANSWERS;
      }

      if (rxdata[0]==0xFD && rxdata[1]=='C' && rxdata[2]=='O' && rxdata[3]=='N' && 
          rxdata[4] == 'N' && rxdata[5] == 'E' && rxdata[6] == 'C' && rxdata[7] == 'T')
      {
        return ConnectionStatus.SLAVE_CONNECTED_OK;
      }

      return ConnectionStatus.SLAVE_ALREADY_CONNECTED;   

    }

    /// <summary>
    /// Succeeds only when the reply starts with 0xFD followed by IDLE.
    /// </summary>
    public bool DisconnectServer()
    {
      byte[] rxdata = new byte[8];
      byte[] rq=new byte[8];
      rq[0]=0xFF;
      rq[1]=(byte)'D';
      rq[2]=(byte)'I';
      rq[3]=(byte)'S';
      rq[4]=(byte)'C';
      rq[5]=(byte)'O';
      rq[6]=(byte)'N';
      rq[7]=(byte)'N';
      DiscardPendingData();
      if (SendDataToServer(rq) == -1)
      {
        return false;
      }

      if (ReceiveDataFromServer(ref rxdata) == -1)
      {
        return false;
      }

      if (rxdata[0] == 0xFD && rxdata[1] == 'I' && rxdata[2] == 'D' && rxdata[3] == 'L' &&
          rxdata[4] == 'E')
      {
        return true;
      }
      return false; 
    }

    private const byte SDO_EXTENDED_EOE_SIZE = 112;
    /// <summary>
    /// 112 + 4 + 4 = 120 bytes per segment.
    /// </summary>
    private const byte SDO_TOTAL_EXTENDED_EOE_SIZE = SDO_EXTENDED_EOE_SIZE + 4 + 4;

    //sdo UPLOAD OF THE WHOLE CANOPEN OBJECT DICTIONARY
    public int SDOUploadAll(ref byte[] odData)
    {
      byte[] rxdata = new byte[8];
      byte[] rxsegment = new byte[SDO_TOTAL_EXTENDED_EOE_SIZE];
      lock (EthernetConnection.getInstance())
      {
        DiscardPendingData();
        //od upload request
        byte[] rq = new byte[8];
        rq[0] = 0xFF;
        rq[1] = (byte)'U';
        rq[2] = (byte)'P';
        rq[3] = 0x31;
        rq[4] = rq[5] = rq[6] = rq[7] = 0x00;

        if (SendDataToServer(rq) == -1)
        {
          return -1;
        }
        if (ReceiveDataFromServer(ref rxdata) == -1)
        {
          return -1;
        }
        // An IDLE reply means the session was dropped. The code reconnects, resends the request if
        // the reconnect succeeds, and reads one more reply, which must pass the echo check below.
        if (rxdata[0] != 0xFD || rxdata[1] != 'U' || rxdata[2] != 'P' || rxdata[3] != 0x31)
        {
          //od upload request rejected because of inconsistent state machine
          if (rxdata[0] == 0xFD && rxdata[1] == 'I' && rxdata[2] == 'D' && rxdata[3] == 'L' && rxdata[4] == 'E')
          {
            //we need connect again
            if (ConnectToServer() == ConnectionStatus.SLAVE_CONNECTED_OK)
            {
              if (SendDataToServer(rq) == -1)
              {
                return -1;
              }
            }
            if (ReceiveDataFromServer(ref rxdata) == -1)
            {
              return -1;
            }
          }
        }
        if (rxdata[0] != 0xFD || rxdata[1] != 'U' || rxdata[2] != 'P' || rxdata[3] != 0x31)
        {
          //od upload request impossible
          return -1;
        }

        // The size is little-endian in bytes 4 and 5. For example, 0x34, 0x12 gives 4660 bytes,
        // which is 38 full segments plus 100 bytes, so segnum is 39.
        int total_size = ((ushort)rxdata[5] << 8) | rxdata[4];
        ushort segnum = (ushort)(total_size / SDO_TOTAL_EXTENDED_EOE_SIZE);
        if (total_size % SDO_TOTAL_EXTENDED_EOE_SIZE != 0)
        {
          segnum++;
        }
        int i = 0;
        bool endup = false;
        // Each START request fetches the next segment, which is appended to odData at the running
        // offset i.
        while (!endup)
        {
          //segment request
          rq[0] = 0xFF;
          rq[1] = (byte)'S';
          rq[2] = (byte)'T';
          rq[3] = (byte)'A';
          rq[4] = (byte)'R';
          rq[5] = (byte)'T';
          rq[6] = (byte)0;
          rq[7] = (byte)0;
          if (SendDataToServer(rq) == -1)
          {
            return -1;
          }
          if (ReceiveDataFromServer(ref rxsegment) == -1)
          {
            return -1;
          }
          // An 8-byte 0xFD END reply ends the transfer successfully.
          if (rxsegment.Length == 8 && rxsegment[0] == 0xFD && rxsegment[1] == 'E' && rxsegment[2] == 'N' && rxsegment[3] == 'D')
          {
            endup = true;
            break;
          }

          if (rxsegment.Length == 8 && rxsegment[0] == 0x80)
          {
            //object not found? we stop
            return -1;
          }
          if (rxsegment.Length == 0)
          {
            //a od segment shall have been received, but there is no od segment? we aren't able to download the od
            return -1;
          }
          // odData must already be large enough. On overflow the method returns -1, and the bytes
          // copied so far remain in odData.
          for (int j = 0; j < rxsegment.Length; j++)
          {
            //just a failsafe to verify we aren't receiving more bytes than we foresaw
            if (i < odData.Length)
            {
              odData[i] = rxsegment[j];
            }
            else
            {
              return -1;
            }
            i++;
          }
        }
        return 0;
      }
    }

    public override int SDOUpload(ODEntry entry)
    {
      // Returns 4 when no connection is assigned, 1 when the upload fails, and 0 on success.
      if (connection == null) return 4;
      int ret_val = 0;
      lock (entry)
      {
        if (!((EthernetConnection)connection).Upload(this, entry))
        {
          ret_val = 1;
        }
      }
      return ret_val;
    }

    public override int SDODownload(ODEntry entry, object new_value)
    {
      if (connection == null) return 4;

      // The value is written to a clone first. The caller's entry changes only after the download
      // succeeds, so a failed download leaves it untouched.
      ODEntry odentry_shadow = (ODEntry)entry.Clone();
      odentry_shadow.setValue(new_value);
      int ret_val = 0;

      lock (entry)
      {
        if (((EthernetConnection)connection).Download(this, odentry_shadow))
        {
          entry.setValue(new_value);
        }
        else
        {
          ret_val = 1;
        }
      }

      return ret_val;
    }

    public override int Timeout
    {
      get
      {
        return sdo_timeout_ms;
      }
      set
      {
        // Applies only the receive timeout. The value is ignored if there is no connection or no
        // socket.
        if (connection != null)
        {
          if (client != null)
          {
            client.Client.ReceiveTimeout = value;
            sdo_timeout_ms = value;
          }
        }
      }
    }
  }
}
