/*
 * Declares the marshaled layouts for disk geometry and SD-card command data, with helpers that
 * compute a disk's byte size and a struct's marshaled size; the class itself has no members.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrolor.DriveManager.Service
  {
  class SDCardClasses
  {
  }

    #region Structures:
   public struct DISK_GEOMETRY
{
	public Int64 Cylinders;
	public Int32 MediaType;
	public Int32 TracksPerCylinder;
	public Int32 SectorsPerTrack;
	public Int32 BytesPerSector;

	/// <summary>
	/// Multiplies in 64-bit arithmetic; for example, 1000 cylinders × 255 × 63 × 512 gives
	/// 8,225,280,000 bytes.
	/// </summary>
	public Int64 DiskSize
	{
		get
		{
			return Cylinders * TracksPerCylinder * SectorsPerTrack * BytesPerSector;
		} 
	}
}
    struct SdCmdDescriptor
{
	public Byte			CommandCode;
	public SdCommandClass		CmdClass;
	public SdTransferDirection	TransferDirection;
	public SdTransferType		TransferType;
	public SdResponseType		ResponseType;

	public Int32 GetSize()
	{
		return Marshal.SizeOf(typeof(SdCmdDescriptor));
	}
}
struct SffdiskDeviceCommandData
{
	public UInt16			Size;
	public UInt16			Reserved;
	public SffdiskDcmd	Command;
	public UInt16			ProtocolArgumentSize;
	public UInt32	DeviceDataBufferSize;
	public UInt32	Information;	// Return Information

	/// <summary>
	/// Sets Size to this struct's marshaled byte length.
	/// </summary>
	public void Init() 
	{
		Size = (UInt16)Marshal.SizeOf(this);
	}
}
#endregion


#region EndOfNamespace
  }//end of namespace Valrolor.DriveManager.Service
#endregion
