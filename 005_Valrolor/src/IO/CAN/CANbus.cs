/*
 * Drives one Ixxat VCI CAN adapter through a single shared instance. Connect selects the first VCI
 * device, opens a channel and a controller at the chosen bit rate, and starts a background thread
 * that reads frames and passes data frames to the registered CANchannel objects by identifier.
 * Channels may be opened before Connect; Connect then gives every listed channel the shared
 * message writer, and the constructor relies on this to register a receiver for boot-up frames.
 * FindCANNodes sends an SDO probe to node ids 1–127 and pauses the receive thread through
 * isAutoScanActive so that it can read the replies itself. Device, sockets and thread are held in
 * static fields, so every caller shares them, and Disconnect or Dispose joins the thread before
 * releasing them.
 */
using System;
using System.Threading;
using Ixxat.Vci4;
using Ixxat.Vci4.Bal.Can;
using System.Collections.Generic;
using System.ComponentModel;
using Valrolor.IO.Resources;

namespace Valrolor.IO.CAN
{
  class CANbus : IDriveConnection, IDisposable
  {
    /// <summary>
    /// SelectDevice raises this for any failure to obtain a device. The type is private, so code
    /// outside this class can only catch it as a plain Exception.
    /// </summary>
    private class DeviceNotFoundException : Exception
    {
      public DeviceNotFoundException()
      {
      }
      public DeviceNotFoundException(string s) : base(s)
      {
      }
      public DeviceNotFoundException(string s, Exception ex) : base(s, ex)
      {
      }
    }

    /// <summary>
    /// Created lazily by getInstance. The hardware handles below are static and are shared with
    /// this instance.
    /// </summary>
    static CANbus canbus = null;
    private static Ixxat.Vci4.IVciDevice mDevice;
    private static ICanChannel CANChannel;
    private static ICanControl CANController;
    private static ICanMessageWriter txChannel;
    private static ICanMessageReader rxChannel;
    private static LinkedList<CANchannel> channelList;
    private static CanBitrate bitRate;

    private static Thread rxThread = null;
    /// <summary>
    /// Starts as true, so no receive loop runs before Connect. Setting it to true makes
    /// ReceiveThreadFunc leave its loop after the current pass.
    /// </summary>
    private static bool rx_terminate = true;
    /// <summary>
    /// While this is true, ReceiveThreadFunc spins without reading, so FindCANNodes is the only
    /// reader of rxChannel.
    /// </summary>
    private static bool isAutoScanActive = false;

    public CanBitrate Bitrate
    {
      get
      {
        return bitRate;
      }
      set
      {
        bitRate = value;
      }
    }

    private short ec_slaveCount;
    public short SlaveCount { get { return ec_slaveCount; } set { ec_slaveCount = value; } }

    /// <summary>
    /// Milliseconds the receive thread sleeps before each read. At most one frame is read per pass,
    /// so this value limits how many frames per second get dispatched.
    /// </summary>
    private int timeoutRxThread = 1;
    public int TimeoutRxThread { get { return timeoutRxThread; } set { timeoutRxThread = value; } }

    private CANchannel bootChannel;
    /// <summary>
    /// Each boot-up frame overwrites this text, so only the most recent node is reported.
    /// </summary>
    private string bootingMessage = string.Empty;
    public string BootingMessage { get { return bootingMessage; } set { bootingMessage = value; } }

    /// <summary>
    /// Guards Connect and Disconnect so that each does its work once per connection cycle.
    /// </summary>
    private bool isOffLine = true;

    private CANbus()
    {
      channelList = new LinkedList<CANchannel>();
      //Display node-id of slaves that are booting
      bootChannel = (CANchannel)OpenChannel(0x700, 0xFF, IChannelDirection.Receive);
      bootChannel.callback += NotifyBootupMessage;
    }

    /// <summary>
    /// Takes the node id from the low byte of the COB-ID. For example, 0x705 &amp; 0xFF gives 5,
    /// which is placed between the two resource strings.
    /// </summary>
    private void NotifyBootupMessage(object sender, EventArgs e)
    {
      Resources.MResources resources = new Resources.MResources();
      uint cobid = 0;
      if (e is ReceiveEventArgs) cobid = ((ReceiveEventArgs)e).COBID;
      switch (cobid)
      {
        //Messages 0x5F6 (1526 decimal) and 0x67E (1654 decimal) are ignored.
        case 0x5F6:
          break;
        case 0x67E:
          break;
        default:
          BootingMessage = resources.GetBootUpNode + " " + (cobid & 0xFF).ToString() + " " + resources.GetBootUpMessage;
          break;
      }
    }

    /// <summary>
    /// Stops the receive thread first, so it no longer touches rxChannel or CANController while
    /// they are released. Exceptions thrown while disposing the sockets are swallowed.
    /// </summary>
    public void Dispose()
    {
      rx_terminate = true;
      if (rxThread != null && rxThread.IsAlive)
        rxThread.Join();
      if (mDevice != null)
      {
        if (mDevice != null)
          mDevice.Dispose();

        if (CANChannel != null)
        {
          try
          {
            CANChannel.Dispose();
            CANController.Dispose();
            txChannel.Dispose();
            rxChannel.Dispose();
          }
          catch (Exception)
          {

          }
        }
      }
      GC.SuppressFinalize(this);
    }

    public void SuspendCanopenCommunication()
    {
      // The receive loop exits after its current pass.
      rx_terminate = true;
    }

    public void ResumeCanopenCommunication()
    {
      // Only clears the flag; this method does not start a receive thread.
      rx_terminate = false;
    }

    /// <summary>
    /// The first call creates the instance, and with it the boot channel.
    /// </summary>
    public static CANbus getInstance()
    {
      if (canbus == null)
      {
        canbus = new CANbus();
      }
      return canbus;
    }

    public string[] GetAvailableBaudRates()
    {
      // Connect compares against these exact strings. Any other text falls back to 1 Mbit.
      string[] baudRates = { "1 Mbps", "500 Kbps", "250 Kbps", "125 Kbps", "100 Kbps", "50 Kbps", "20 Kbps" };
      return baudRates;
    }

    /// <summary>
    /// Does nothing while already online. The port argument is not read; the first VCI device is
    /// used, on controller 0.
    /// </summary>
    public void Connect(string port, string baud)
    {
      if (isOffLine)
      {
        if (baud.Equals("1 Mbps"))
        {
          bitRate = CanBitrate.Cia1000KBit;
        }
        else if (baud.Equals("500 Kbps"))
        {
          bitRate = CanBitrate.Cia500KBit;
        }
        else if (baud.Equals("250 Kbps"))
        {
          bitRate = CanBitrate.Cia250KBit;
        }
        else if (baud.Equals("125 Kbps"))
        {
          bitRate = CanBitrate.Cia125KBit;
        }
        else if (baud.Equals("100 Kbps"))
        {
          bitRate = CanBitrate._100KBit;
        }
        else if (baud.Equals("50 Kbps"))
        {
          bitRate = CanBitrate.Cia50KBit;
        }
        else if (baud.Equals("20 Kbps"))
        {
          bitRate = CanBitrate.Cia20KBit;
        }
        else 
        {
          bitRate = CanBitrate.Empty;
        }

        // Unrecognised text, such as "10 Kbps", ends up here and connects at 1 Mbit/s.
        if (bitRate == CanBitrate.Empty)
        {
          bitRate = CanBitrate.Cia1000KBit;
        }

        SelectDevice();

        Connect(mDevice, 0, bitRate);

        try
        {
          // Only the device handle is released here; the channel, controller, reader and writer
          // opened from it stay in use.
          mDevice.Dispose();
        }
        catch (Exception)
        {

        }

        ushort transmitError = 0;
        ushort timeoutError = 0;

        // Resets the error counters and the hardware-error flag for the new session.
        TransmitError = transmitError;
        TimeoutError = timeoutError;

        rx_terminate = false;
        hasHardwareError = false;
        rxThread = new Thread(new ThreadStart(ReceiveThreadFunc));
        rxThread.Start();

        lock (channelList)
        {
          // Channels opened while offline, including the boot channel, get their writer here.
          foreach (CANchannel ch in channelList)
          {
            ch.SetMessageWriter(txChannel);
          }
        }
        isOffLine = false;
      }
    }

    /// <summary>
    /// Probes node ids 1 to 127 (the pre-increment skips 0) and returns those that answer on 0x580
    /// + node. Connect must have run first. Because ReportProgress is called, the BackgroundWorker
    /// needs WorkerReportsProgress set.
    /// </summary>
    public LinkedList<uint> FindCANNodes(BackgroundWorker bw)
    {
      uint node = 0;
      LinkedList<uint> linkedlist = new LinkedList<uint>();
      isAutoScanActive = true;

      while (++node < 128)
      {
        if (bw.CancellationPending)
        {
          bw.ReportProgress(100, linkedlist.Count);
          break;
        }

        CANchannel channel;
        // The probe channel is not added to channelList, so the receive loop never dispatches to
        // it and channel id numbering is unaffected.
        channel = new CANchannel(0, (uint)(0x600 + node), 0);
        channel.SetMessageWriter(txChannel);

        // Expedited SDO upload request: command byte 0x40, then index 0x6041 in little-endian
        // order, then subindex 0.
        byte[] txdata = { 0x40, 0x41, 0x60, 0, 0, 0, 0, 0 };
        channel.Transmit(txdata, 8);

        // Each node gets 100 ms to answer, so a full scan takes at least 127 × 100 ms = 12.7 s.
        Thread.Sleep(100);

        ICanMessage rxMsg;
        DateTime first = DateTime.Now;

        // Drains the queue until it is empty. Data frames with any other identifier are dropped. A
        // non-data frame that arrives more than 10 ms after draining started ends the drain early.
        while (rxChannel.ReadMessage(out rxMsg))
        {
          if (rxMsg.FrameType == CanMsgFrameType.Data)
          {
            if (rxMsg.Identifier == 0x580 + node)
            {
              linkedlist.AddLast(node);
            }
          }
          else if ((DateTime.Now - first).TotalMilliseconds > 10)
          {
            break;
          }
          Thread.Sleep(1);
        }
        // The factor equals 100/127. Node 127 reports 100, and node 64 reports (int)50.39 = 50.
        bw.ReportProgress((int)(node * 0.7874015748031496062992125984252), linkedlist.Count);
      }
      isAutoScanActive = false;
      bw.ReportProgress(100, linkedlist.Count);
      return linkedlist;
    }

    /// <summary>
    /// Joins the receive thread before disposing the handles it reads. isOffLine becomes true even
    /// if the bus was already offline.
    /// </summary>
    public void Disconnect()
    {
      if (!isOffLine)
      {
        rx_terminate = true;
        rxThread.Join();
        mDevice.Dispose();
        CANChannel.Dispose();
        CANController.Dispose();
        txChannel.Dispose();
        rxChannel.Dispose();
      }
      isOffLine = true;
    }

    public bool IsOffLine { get { return isOffLine; } }
    public ushort TimeoutError { get; set; }
    public ushort TransmitError { get; set; }
    public bool LostSync { get; set; }

    private bool hasErrorOverrun = false;
    public bool HasErrorOverrun { get { return hasErrorOverrun; } }

    private bool hasHardwareError = false;
    public bool HasHardwareError { get { return hasHardwareError; } }

    /// <summary>
    /// Holds the first data byte of the latest error frame, written by the receive thread; it is
    /// null until one arrives.
    /// </summary>
    private MsgError? canErrorFrame;
    public MsgError? CanErrorFrame { get { return canErrorFrame; } set { canErrorFrame = value; } }

    public string GetLineStatus()
    {
      // Requires a prior Connect, because CANController is null until then.
      return CANController.LineStatus.ControllerStatus.ToString();
    }

    public bool SupportsMultipleNodes { get { return true; } }

    /// <summary>
    /// The channel is initialised with a 1024-frame receive FIFO and a 128-frame transmit FIFO, and
    /// activated, before the controller line is configured and started.
    /// </summary>
    private void Connect(IVciDevice CANcontroller, byte canNo, CanBitrate bitRate)
    {
      IBalObject bal = CANcontroller.OpenBusAccessLayer();

      CANChannel = bal.OpenSocket(canNo, typeof(ICanChannel)) as ICanChannel;

      CANChannel.Initialize(1024, 128, false);

      rxChannel = CANChannel.GetMessageReader();
      rxChannel.Threshold = 1;

      txChannel = CANChannel.GetMessageWriter();
      txChannel.Threshold = 1;

      CANChannel.Activate();

      CANController = bal.OpenSocket(canNo, typeof(ICanControl)) as ICanControl;

      // Standard 11-bit frames, plus error frames, which the receive loop stores in canErrorFrame.
      CANController.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame,
                                            bitRate);

      CANController.SetAccFilter(CanFilter.Std, 0x80000000, 0xFFFFFFFF);
      // Each id is shifted left by one bit, leaving bit 0 for the RTR flag. The mask 0xF01
      // compares the top four shifted bits and that flag, so 0x580 << 1 = 0xB00 passes data frames
      // 0x580–0x5FF.
      CANController.AddFilterIds(CanFilter.Std, 0x580 << 1, 0xF01);
      CANController.AddFilterIds(CanFilter.Std, 0x700 << 1, 0xF01);
      CANController.AddFilterIds(CanFilter.Std, 0x300 << 1, 0xF01);


      CANController.StartLine();
      // The bus access layer is released once both sockets are open.
      bal.Dispose();
    }

    private byte getNewChannelID()
    {
      return getNewChannelID(0x00);
    }

    /// <summary>
    /// Finds the first id not in use, counting up from chnID. With channels 0, 1 and 3, a call from
    /// 0 recurses to 1, then to 2, and returns 2.
    /// </summary>
    private byte getNewChannelID(byte chnID)
    {
      foreach (CANchannel c in channelList)
      {
        if (c.ChnID == chnID)
        {
          return (getNewChannelID(chnID += 1));
        }
      }
      return chnID;
    }

    /// <summary>
    /// If called while offline, txChannel is still null, and Connect supplies the writer later.
    /// </summary>
    public IChannel OpenChannel(uint COBID, uint mask, IChannelDirection direction)
    {
      CANchannel channel;
      channel = new CANchannel(getNewChannelID(), COBID, mask);
      channel.SetMessageWriter(txChannel);

      lock (channelList)
      {
        channelList.AddLast(channel);
      }

      return channel;
    }

    /// <summary>
    /// Removes the last channel whose id matches. An unknown id leaves the list unchanged.
    /// </summary>
    public void CloseChannel(byte chnNo)
    {
      lock (channelList)
      {
        CANchannel chn = null;
        foreach (CANchannel c in channelList)
        {
          if (c.ChnID == chnNo)
          {
            chn = c;
          }
        }
        if (chn != null)
        {
          channelList.Remove(chn);
        }
      }
    }

    /// <summary>
    /// Stores the first device listed by the VCI server in the static mDevice and prints its
    /// description and serial number to the console. The list and the manager are disposed in every
    /// case. Each exception is rethrown as DeviceNotFoundException, with a message chosen by the
    /// exception's type.
    /// </summary>
    private static void SelectDevice()
    {
      System.Collections.IEnumerator devMem;
      IVciDeviceManager deviceManager = null;
      IVciDeviceList deviceList = null;

      try
      {
        deviceManager = VciServer.Instance().DeviceManager;
        deviceList = deviceManager.GetDeviceList();
        devMem = deviceList.GetEnumerator();
        devMem.MoveNext();
        mDevice = devMem.Current as IVciDevice;

        object sn_guid = mDevice.UniqueHardwareId;
        var sn_str = GetSerialNumberText(ref sn_guid);

        Console.Write(" Interface    : " + mDevice.Description + "\n");
        Console.Write(" Serial number: " + sn_str + "\n");
      }
      catch (VciException)
      {
        throw new DeviceNotFoundException("Creation of the device list failed");
      }
      catch (ObjectDisposedException)
      {
        throw new DeviceNotFoundException("Object is already disposed");
      }
      catch (Exception)
      {
        throw new DeviceNotFoundException("No VCI device installed");
      }
      finally
      {
        if (deviceList != null)
          deviceList.Dispose();
        if (deviceManager != null)
          deviceManager.Dispose();
      }
    }

    /// <summary>
    /// For a Guid whose first two bytes are 'H' and 'W', the bytes are read as characters up to the
    /// first zero byte or all 16 bytes. Other Guids use Guid.ToString. Any non-Guid value is cast
    /// to a string and cut at its first NUL character.
    /// </summary>
    private static string GetSerialNumberText(ref object serialNumberGuid)
    {
      string serialNumberText;

      if (serialNumberGuid.GetType() == (typeof(Guid)))
      {
        Guid serialNumber = (Guid)serialNumberGuid;
        byte[] snBytes = serialNumber.ToByteArray();

        //If device id equals with "HW" then this sign the serial number consists 
        //of numbers only otherwise convert device id into text
        if ((snBytes[0] == (byte)'H') && (snBytes[1] == (byte)'W'))
        {
          serialNumberText = "";

          byte count = 0;
          do
          {
            if (snBytes[count] == 0)
              break;
            serialNumberText += ((char)snBytes[count]).ToString();
            count++;
          } while (count != snBytes.Length);
        }
        else
        {
          serialNumberText = serialNumberGuid.ToString();
        }
      }
      else
      {
        String serialNumber = (String)serialNumberGuid;
        serialNumberText = "";

        for (int i = 0; i < serialNumber.Length; i++)
        {
          if (serialNumber[i] == 0)
            break;

          serialNumberText += serialNumber[i].ToString();
        }
      }
      return serialNumberText;
    }

    private void ReceiveThreadFunc()
    {
      while (!rx_terminate)
      {
        // Holds the thread here while FindCANNodes owns the reader.
        while (isAutoScanActive)
        {
        };

        Thread.Sleep(timeoutRxThread);

        ICanMessage rxMsg;
        if (rxChannel.ReadMessage(out rxMsg))
        {
          switch (rxMsg.FrameType)
          {
            case CanMsgFrameType.Data:
              if (!rxMsg.RemoteTransmissionRequest)
              {

                lock (channelList)
                {
                  foreach (CANchannel c in channelList)
                  {
                    // Matches identifiers exactly. The 0x700 branch also passes 0x701–0x77F to the
                    // boot channel.
                    if ((c.COBID == rxMsg.Identifier))
                    {
                      c.Receive(rxMsg);
                    }
                    else if (c.COBID == 0x700 && rxMsg.Identifier > 0x700 && rxMsg.Identifier < 0x780)
                    {
                      c.Receive(rxMsg);
                    }
                  }
                }
              }
              else
              {
                Console.Write("\n Time: {0,10}  ID: {1,3:X}  DLC: {2,1}  Remote Frame", rxMsg.TimeStamp, rxMsg.Identifier, rxMsg.DataLength);
              }
              break;
            case CanMsgFrameType.Info:
              // An info frame carries its code in byte 0.
              switch ((CanMsgInfoValue)rxMsg[0])
              {
                case CanMsgInfoValue.Start:
                  Console.Write("\n CAN started...");
                  break;

                case CanMsgInfoValue.Stop:
                  Console.Write("\n CAN stopped...");
                  break;

                case CanMsgInfoValue.Reset:
                  Console.Write("\n CAN reseted...");
                  break;

                default:
                  break;
              }
              break;
            case CanMsgFrameType.Error:
              canErrorFrame = (MsgError)rxMsg[0];
              break;
            default:
              break;
          }
        }
        // Line status is polled on every pass. A VciException sets hasHardwareError, which stays
        // set until the next Connect.
        try
        {
          hasErrorOverrun = CANController.LineStatus.HasErrorOverrun;
        }
        catch (VciException)
        {
          hasHardwareError = true;
        }
      }
    }

    /// <summary>
    /// Returns true if a VCI device can be selected. The device handle is released straight away,
    /// and port is not read.
    /// </summary>
    public bool DetectHardware(string port)
    {
      try
      {
        SelectDevice();
        try
        {
          if (mDevice != null)
            mDevice.Dispose();
        }
        catch (Exception)
        {

        }
        return true;
      }
      catch (Exception)
      {
      }
      return false;
    }
  }
}
