/*
 * Mirrors a 50-byte drive EEPROM over CANopen SDO transfers, one byte at a time. Each access first
 * downloads a byte offset to the address OD entry, then uploads or downloads that byte through the
 * value OD entry. ReadContent fills a local image and decodes every field from it, while Read
 * fetches and decodes a single named field. Property setters update the cached field and then push
 * its bytes with Write. Multi-byte values are split and joined with BitConverter, so their byte
 * order is that of the host machine.
 */
namespace Valrolor.DriveManager.Service
{
  using Valrolor.IO.CANopen;
  using System;

  /// <summary>Load the inverter EEPRom with SDO and the corresponding OD entries</summary>
  public class Eeprom
  {
    /// <summary>
    /// Performs every SDO transfer; a return of 0 means success, and any other value stops work on
    /// the current byte.
    /// </summary>
    private SDOhandler handler;

    /// <summary>
    /// Receives the byte offset (0 to 49) that the next value transfer refers to.
    /// </summary>
    private ODEntry eeprom_address;

    /// <summary>
    /// Carries the single byte at the offset last written to eeprom_address, in either direction.
    /// </summary>
    private ODEntry eeprom_value;

    /// <summary>
    /// Cached decoded fields; they keep their defaults until ReadContent or Read fills them, and
    /// setters overwrite them before the device write is attempted.
    /// </summary>
    private IgbtModelEnum igbtType;

    private HallSensorTypeEnum hallSensorType;

    private uint operationgMinutesCounter1;

    private uint operationgMinutesCounter2;

    private string driveCode;

    private string defaultBrake;

    private byte hardwareRelease;

    private short vBusOffset;

    private float vBusGain;

    private float analogOut2Gain;

    /// <summary>
    /// The setter stores the value, then writes it to offset 1; the enum is converted to byte here
    /// because Write unboxes the object back to byte.
    /// </summary>
    public IgbtModelEnum IgbtType
    {
      get
      {
        return igbtType;
      }

      set
      {
        igbtType = value;
        Write("IgbtType", (byte)igbtType);
      }
    }

    public HallSensorTypeEnum HallSensorType
    {
      get
      {
        return hallSensorType;
      }

      set
      {
        hallSensorType = value;
        Write("HallSensorType", (byte)hallSensorType);
      }
    }

    /// <summary>
    /// Written to offsets 2 to 5; on a little-endian host, 1000 becomes the bytes E8 03 00 00.
    /// </summary>
    public uint OperationgMinutesCounter1
    {
      get
      {
        return operationgMinutesCounter1;
      }

      set
      {
        operationgMinutesCounter1 = value;
        Write("OperationgMinutesCounter1", operationgMinutesCounter1);
      }
    }

    public uint OperationgMinutesCounter2
    {
      get
      {
        return operationgMinutesCounter2;
      }

      set
      {
        operationgMinutesCounter2 = value;
        Write("OperationgMinutesCounter2", operationgMinutesCounter2);
      }
    }

    /// <summary>
    /// Written to offsets 10 to 24, so setting it also overwrites the two DefaultBrake bytes at
    /// offsets 23 and 24.
    /// </summary>
    public string DriveCode
    {
      get
      {
        return driveCode;
      }

      set
      {
        driveCode = value;
        Write("DriveCode", driveCode);
      }
    }

    /// <summary>
    /// Occupies offsets 23 and 24, the last two characters of the drive code area.
    /// </summary>
    public string DefaultBrake
    {
      get
      {
        return defaultBrake;
      }

      set
      {
        defaultBrake = value;
        Write("DefaultBrake", defaultBrake);
      }
    }

    public byte HardwareRelease
    {
      get
      {
        return hardwareRelease;
      }

      set
      {
        hardwareRelease = value;
        Write("HardwareRelease", hardwareRelease);
      }
    }

    /// <summary>
    /// Occupies offsets 44 and 45 as a 16-bit signed value.
    /// </summary>
    public short VBusOffset
    {
      get
      {
        return vBusOffset;
      }

      set
      {
        vBusOffset = value;
        Write("VBusOffset", vBusOffset);
      }
    }

    /// <summary>
    /// Occupies offsets 46 to 49 as a 4-byte single-precision float.
    /// </summary>
    public float VBusGain
    {
      get
      {
        return vBusGain;
      }

      set
      {
        vBusGain = value;
        Write("VBusGain", vBusGain);
      }
    }

    public float AnalogOut2Gain
    {
      get
      {
        return analogOut2Gain;
      }

      set
      {
        analogOut2Gain = value;
        Write("AnalogOut2Gain", analogOut2Gain);
      }
    }

    /// <summary>
    /// Local image of the whole EEPROM, indexed by offset: 0 hall sensor, 1 IGBT model, 2-5 and 6-9
    /// minute counters, 10-24 drive code (with 23-24 as default brake), 25 hardware release, 44-45
    /// VBusOffset, 46-49 VBusGain; offsets 26 to 43 are read but not decoded.
    /// </summary>
    private byte[] EEPRom_Content = new byte[50];
    /// <summary>Initializes a new instance of the <see cref="Eeprom"/> class.</summary>
    /// <param name="handler">The SDO handler.</param>
    /// <param name="eeprom_address">The eeprom address object of OD.</param>
    /// <param name="eeprom_value">The eeprom value object of the OD.</param>
    public Eeprom(SDOhandler handler, ODEntry eeprom_address, ODEntry eeprom_value)
    {
      // Only stores the references; no transfer happens until a read or write method is called.
      this.handler = handler;
      this.eeprom_address = eeprom_address;
      this.eeprom_value = eeprom_value;
    }

    /// <summary>Read the complete EEProm Content</summary>
    public void ReadContent()
    {
      // Reads offsets 0 to 49; a byte whose address or value transfer fails keeps its previous
      // content, which is zero before the first read.
      for (ushort i = 0; i <= 49; i++)
      {
        int err = this.handler.SDODownload(this.eeprom_address, i);
        if (err == 0)
        { err = this.handler.SDOUpload(this.eeprom_value); }
        if (err == 0)
        { this.EEPRom_Content[i] = (byte)this.eeprom_value.getValue(); }
      }
      // Decodes from the image rather than re-reading, so every field reflects this same pass.
      this.hallSensorType = (HallSensorTypeEnum)this.EEPRom_Content[0];
      this.igbtType = (IgbtModelEnum)this.EEPRom_Content[1];
      this.operationgMinutesCounter1 = (UInt32)BitConverter.ToInt32(this.EEPRom_Content, 2);
      this.operationgMinutesCounter2 = (UInt32)BitConverter.ToInt32(this.EEPRom_Content, 6);
      // Takes 15 bytes from offset 10 as ASCII without trimming, so trailing zero bytes stay in
      // the string as '\0' characters, unlike Read("DriveCode").
      this.driveCode = System.Text.Encoding.ASCII.GetString(EEPRom_Content, 10, 15);
      // Characters 13 and 14 of the drive code are image offsets 23 and 24; the string always has
      // 15 characters, so this Substring stays in range.
      this.defaultBrake = driveCode.Substring(13, 2);
      this.hardwareRelease = this.EEPRom_Content[25];
      this.vBusOffset = BitConverter.ToInt16(EEPRom_Content, 44);
      this.vBusGain = BitConverter.ToSingle(EEPRom_Content, 46);
    }

    /// <summary>Gets the complete EEProm Content</summary>
    /// <returns></returns>
    public byte[] GetContent()
    {
      // Refreshes the image first; the returned array is the object's own buffer, so a later
      // ReadContent changes what the caller holds.
      ReadContent();
      return this.EEPRom_Content;
    }

    /// <summary>Reads the specified command name.</summary>
    /// <param name="CmdName">Name of the command.</param>
    /// <returns></returns>
    public object Read(string CmdName)
    {
      int err;
      byte[] Bytevalue = new byte[4];
      object retVal = null;

      // Unknown names match no case and return null.
      switch (CmdName)
      {
        case "HallSensorType":
          // A failed transfer here leaves retVal null and the cached field unchanged.
          err = this.handler.SDODownload(this.eeprom_address, (ushort)0);
          if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
          if (err == 0)
          {
            Bytevalue[0] = (byte)this.eeprom_value.getValue();
            retVal = hallSensorType = (HallSensorTypeEnum)Bytevalue[0];
          }
          break;

        case "IgbtType":
          err = this.handler.SDODownload(this.eeprom_address, (ushort)1);
          if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
          if (err == 0)
          {
            Bytevalue[0] = (byte)this.eeprom_value.getValue();
            retVal = igbtType = (IgbtModelEnum)Bytevalue[0];
          }
          break;

        case "OperationgMinutesCounter1":
          Bytevalue = new byte[4];
          // Any failing byte returns null before the field is updated, so a partial value is never
          // stored.
          for (ushort i = 2; i <= 5; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            if (err == 0)
            {
              Bytevalue[i - 2] = (byte)this.eeprom_value.getValue();
            }
            else
            {
              return null;
            }
          }
          retVal = operationgMinutesCounter1 = (uint)BitConverter.ToInt32(Bytevalue, 0);
          break;

        case "OperationgMinutesCounter2":
          Bytevalue = new byte[4];
          for (ushort i = 6; i <= 9; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            if (err == 0)
            {
              Bytevalue[i - 6] = (byte)this.eeprom_value.getValue();
            }
            else
            {
              return null;
            }
          }
          retVal = operationgMinutesCounter2 = (uint)BitConverter.ToInt32(Bytevalue, 0);
          break;

        case "DriveCode":
          Bytevalue = new byte[15];
          for (ushort i = 10; i <= 24; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            // Bytes that fail or read as zero stay zero, and Trim('\0') then drops zeros only at
            // the ends; for example, 'A','B' followed by 13 zeros yields "AB".
            if (err == 0 && (byte)this.eeprom_value.getValue() != 0)
            {
              Bytevalue[i - 10] = (byte)this.eeprom_value.getValue();
            }
          }

          retVal = driveCode = System.Text.Encoding.ASCII.GetString(Bytevalue).Trim('\0');
          break;

        case "DefaultBrake":
          // A 15-byte buffer keeps the same positions as the drive code: offset 23 goes to index
          // 13 and offset 24 to index 14, which GetString then decodes as UTF-8; failed bytes stay
          // zero, so this case never returns null.
          Bytevalue = new byte[15];
          for (ushort i = 23; i <= 24; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            if (err == 0)
            {
              Bytevalue[i - 10] = (byte)this.eeprom_value.getValue();
            }
          }

          retVal = defaultBrake = System.Text.Encoding.UTF8.GetString(Bytevalue, 13, 2);
          break;

        case "HardwareRelease":
          // A single byte at offset 25; a failed transfer returns null.
          err = this.handler.SDODownload(this.eeprom_address, (ushort)25);
          if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
          if (err == 0)
          {
            retVal = hardwareRelease = (byte)this.eeprom_value.getValue();
          }
          break;

        case "VBusOffset":
          Bytevalue = new byte[2];
          for (ushort i = 44; i <= 45; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            if (err == 0)
            {
              Bytevalue[i - 44] = (byte)this.eeprom_value.getValue();
            }
            else
            {
              return null;
            }
          }
          retVal = vBusOffset = BitConverter.ToInt16(Bytevalue, 0);

          break;

        case "VBusGain":
          Bytevalue = new byte[4];
          for (ushort i = 46; i <= 49; i++)
          {
            err = this.handler.SDODownload(this.eeprom_address, i);
            if (err == 0) err = this.handler.SDOUpload(this.eeprom_value);
            if (err == 0)
            {
              Bytevalue[i - 46] = (byte)this.eeprom_value.getValue();
            }
            else
            {
              return null;
            }
          }

          retVal = vBusGain = BitConverter.ToSingle(Bytevalue, 0);
          break;
      }

      return retVal;
    }

    /// <summary>Writes the specified command name.</summary>
    /// <param name="CmdName">Name of the command.</param>
    /// <param name="Value">The value.</param>
    public void Write(string CmdName, object Value)
    {
      byte[] valueBytes;

      // Value must box exactly the type each case unboxes (byte, UInt32, Int16, float or string);
      // a boxed int passed for a counter, for example, throws InvalidCastException. Unknown names
      // do nothing.
      switch (CmdName)
      {
        case "HallSensorType":
          // The value is downloaded only when selecting the offset succeeded; the outcome of the
          // value transfer is not reported to the caller.
          if (this.handler.SDODownload(this.eeprom_address, (ushort)0) == 0)
          {
            this.handler.SDODownload(this.eeprom_value, ((byte)Value));
          }

          break;

        case "IgbtType":
          if (this.handler.SDODownload(this.eeprom_address, (ushort)1) == 0)
          {
            this.handler.SDODownload(this.eeprom_value, ((byte)Value));
          }

          break;

        case "OperationgMinutesCounter1":
          // BitConverter splits the value in host byte order, and bytes 0 to 3 go to offsets 2 to
          // 5.
          valueBytes = BitConverter.GetBytes((UInt32)Value);

          for (ushort i = 2; i <= 5; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 2]));
            }
          }

          break;

        case "OperationgMinutesCounter2":
          valueBytes = BitConverter.GetBytes((UInt32)Value);

          for (ushort i = 6; i <= 9; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 6]));
            }
          }

          break;

        case "DriveCode":
          // Encodes as UTF-8 and fills all 15 offsets: positions past the end of the string are
          // written as zero and bytes beyond 15 are dropped, so "AB" writes 'A', 'B' and 13 zeros.
          valueBytes = new System.Text.UTF8Encoding().GetBytes((string)Value);

          for (ushort i = 10; i <= 24; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              if (valueBytes.Length > (i - 10))
              {
                this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 10]));
              }
              else
              {
                this.handler.SDODownload(this.eeprom_value, (byte)0);
              }
            }
          }

          break;

        case "DefaultBrake":
          // Writes only offsets 23 and 24, padding with zero when the string is shorter than two
          // bytes.
          valueBytes = new System.Text.UTF8Encoding().GetBytes((string)Value);

          for (ushort i = 23; i <= 24; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              if (valueBytes.Length > (i - 23))
              {
                this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 23]));
              }
              else
              {
                this.handler.SDODownload(this.eeprom_value, (byte)0);
              }
            }
          }

          break;

        case "HardwareRelease":
          if (this.handler.SDODownload(this.eeprom_address, (ushort)25) == 0)
          {
            this.handler.SDODownload(this.eeprom_value, ((byte)Value));
          }

          break;

        case "VBusOffset":
          valueBytes = BitConverter.GetBytes((Int16)Value);

          for (ushort i = 44; i <= 45; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 44]));
            }
          }

          break;

        case "VBusGain":
          valueBytes = BitConverter.GetBytes((float)Value);

          for (ushort i = 46; i <= 49; i++)
          {
            if (this.handler.SDODownload(this.eeprom_address, i) == 0)
            {
              this.handler.SDODownload(this.eeprom_value, (valueBytes[i - 46]));
            }
          }

          break;
      }
    }

    /// <summary>Writes the specified address.</summary>
    /// <param name="address">The address.</param>
    /// <param name="Value">The value.</param>
    /// <returns></returns>
    public bool Write(ushort address, byte Value)
    {
      // Unlike the named Write, this reports the outcome: true only when both the offset and the
      // value transfer return 0.
      int err = this.handler.SDODownload(this.eeprom_address, address);
      if (err == 0)
      {
        err = this.handler.SDODownload(this.eeprom_value, Value);
      }

      if (err == 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
