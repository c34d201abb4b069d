/*
 * Stands for a single CAN identifier. CANbus's receive thread hands it matching frames, which are
 * copied into ReceiveEventArgs and raised through callback. Transmit sends data frames with this
 * identifier through the writer supplied by CANbus.
 */
using System;
using Ixxat.Vci4.Bal.Can;
using Ixxat.Vci4;

namespace Valrolor.IO.CAN
{
  class CANchannel : IChannel
  {
    private byte chnNo;
    public byte ChnID
    {
      get
      {
        return chnNo;
      }
    }
    /// <summary>
    /// The receive loop compares this exactly with incoming identifiers, and every frame this
    /// channel transmits carries it.
    /// </summary>
    public uint COBID;
    public uint mask;

    private ICanMessageWriter messageWriter;

    public CANchannel(byte chnNo, uint COBID, uint mask)
    {
      this.chnNo = chnNo;
      this.COBID = COBID;
      this.mask = mask;
    }

    public void SetMessageWriter(ICanMessageWriter messageWriter)
    {
      this.messageWriter = messageWriter;
    }

    public event EventHandler callback;

    /// <summary>
    /// Runs on CANbus's receive thread. With no subscribers, the frame is dropped.
    /// </summary>
    public void Receive(ICanMessage message)
    {
      if (callback != null)
      {
        ReceiveEventArgs e = new ReceiveEventArgs();
        e.dataLength = message.DataLength;
        for (int i = 0; i < message.DataLength; i++)
        {
          e.data[i] = message[i];
        }

        e.COBID = message.Identifier;
        callback(this, e);
      }
    }

    /// <summary>
    /// SetMessageWriter must first have supplied a live writer. Copies dataLength bytes, so data
    /// must be at least that long. Returns the result of SendMessage.
    /// </summary>
    public bool Transmit(byte[] data, byte dataLength)
    {
      var message = (ICanMessage)VciServer.Instance().MsgFactory.CreateMsg(typeof(ICanMessage));
      message.TimeStamp = 0;
      message.Identifier = COBID;
      message.FrameType = CanMsgFrameType.Data;
      message.DataLength = dataLength;
      message.SelfReceptionRequest = false;
      for (int i = 0; i < dataLength; i++)
      {
        message[i] = data[i];
      }
      
      return messageWriter.SendMessage(message);
    }
  }
}
