/*
 * Wraps one FTDI USB device handle: each method passes the private ftHandle to a matching static
 * function on Stubs.Ftd2xxDriver and casts the integer it returns to FT_STATUS. Enumeration comes
 * first: GetNumberOfDevices gives a count to size the array that GetDeviceList fills by index.
 * OpenBySerialNumber stores the handle, IsOpen tests it, and Close releases it and zeroes it, so
 * every other call depends on a prior successful open. A few setters never reach the driver and
 * only report whether a handle is held.
 */
using System;
using System.Runtime.InteropServices;

namespace FTD2XX_NET
{
	/// <summary>
	/// This class wraps the FTD2XX.dll and allows interfacing to FTDI USB devices from a .NET application.
	/// </summary>
	public partial class FTDI
	{
		/// <summary>
		/// Native signatures for driver entry points. UnmanagedFunctionPointer with StdCall makes a
		/// function pointer marshalled to one of these delegate types be called with the stdcall
		/// convention, and each ref parameter receives a value written back by the native side.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_GetStatus(IntPtr ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Open(UInt32 index, ref IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_OpenEx(string devstring, UInt32 dwFlags, ref IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_OpenExLoc(UInt32 devloc, UInt32 dwFlags, ref IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Purge(IntPtr ftHandle, UInt32 dwMask);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Read(IntPtr ftHandle, byte[] lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesReturned);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_ReadEE(IntPtr ftHandle, UInt32 dwWordOffset, ref UInt16 lpwValue);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Reload(UInt16 wVID, UInt16 wPID);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Rescan();
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_ResetDevice(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_ResetPort(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_RestartInTask(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetBaudRate(IntPtr ftHandle, UInt32 dwBaudRate);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucMode);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetBreakOff(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetBreakOn(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetChars(IntPtr ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetDataCharacteristics(IntPtr ftHandle, byte uWordLength, byte uStopBits, byte uParity);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetDeadmanTimeout(IntPtr ftHandle, UInt32 dwDeadmanTimeout);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetDtr(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetEventNotification(IntPtr ftHandle, UInt32 dwEventMask, SafeHandle hEvent);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetFlowControl(IntPtr ftHandle, UInt16 usFlowControl, byte uXon, byte uXoff);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetLatencyTimer(IntPtr ftHandle, byte ucLatency);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetResetPipeRetryCount(IntPtr ftHandle, UInt32 dwCount);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetRts(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetTimeouts(IntPtr ftHandle, UInt32 dwReadTimeout, UInt32 dwWriteTimeout);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_SetUSBParameters(IntPtr ftHandle, UInt32 dwInTransferSize, UInt32 dwOutTransferSize);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_StopInTask(IntPtr ftHandle);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_Write(IntPtr ftHandle, byte[] lpBuffer, UInt32 dwBytesToWrite, ref UInt32 lpdwBytesWritten);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate FT_STATUS tFT_WriteEE(IntPtr ftHandle, UInt32 dwWordOffset, UInt16 wValue);

		// The driver's own types and the members that 005 calls; the native FTD2XX driver behind them
		// is the stand-in Stubs.Ftd2xxDriver (see README).
		public enum FT_STATUS
		{
			/// <summary>
			/// Members after FT_OK take consecutive values, so FT_INVALID_HANDLE is 1,
			/// FT_DEVICE_NOT_FOUND 2, FT_DEVICE_NOT_OPENED 3 and FT_IO_ERROR 4; FT_OTHER_ERROR is
			/// pinned to 18. Casting any other driver code still yields an FT_STATUS, just an
			/// unnamed one, so callers should compare against FT_OK rather than switch over names.
			/// </summary>
			FT_OK = 0,
			FT_INVALID_HANDLE,
			FT_DEVICE_NOT_FOUND,
			FT_DEVICE_NOT_OPENED,
			FT_IO_ERROR,
			FT_OTHER_ERROR = 18
		}

		public enum FT_DEVICE
		{
			FT_DEVICE_232R = 5
		}

		public class FT_PURGE
		{
			/// <summary>
			/// These are bit flags for Purge: FT_PURGE_RX | FT_PURGE_TX gives 3 and clears both
			/// queues in one call.
			/// </summary>
			public const uint FT_PURGE_RX = 1;
			public const uint FT_PURGE_TX = 2;
		}

		public class FT_DATA_BITS
		{
			public const byte FT_BITS_8 = 8;
		}

		public class FT_STOP_BITS
		{
			public const byte FT_STOP_BITS_1 = 0;
		}

		public class FT_PARITY
		{
			public const byte FT_PARITY_ODD = 1;
		}

		public class FT_FLOW_CONTROL
		{
			public const ushort FT_FLOW_NONE = 0;
		}

		public class FT_DEVICE_INFO_NODE
		{
			public FT_DEVICE Type;
			public string SerialNumber;
		}

		/// <summary>
		/// The single piece of state all methods share; IntPtr.Zero means no device is open, and
		/// Close restores it to that value.
		/// </summary>
		private IntPtr ftHandle = IntPtr.Zero;

		public bool IsOpen
		{
			get { return ftHandle != IntPtr.Zero; }
		}

		public FT_STATUS GetNumberOfDevices(ref UInt32 devcount)
		{
			// The driver writes the device count into devcount; that count is the size
			// GetDeviceList expects for its array.
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_CreateDeviceInfoList(ref devcount);
		}

		public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			// The array length sets how many device indices are queried, starting at 0, and the
			// loop stops at the first non-OK status. Slots up to that point are filled with new
			// nodes, later slots keep whatever they held before, and the failing status is
			// returned. An empty array makes no driver call and returns FT_OK.
			for (uint i = 0; i < devicelist.Length && status == FT_STATUS.FT_OK; i++)
			{
				uint type = 0;
				string serialNumber = null;
				status = (FT_STATUS)Stubs.Ftd2xxDriver.FT_GetDeviceInfoDetail(i, ref type, ref serialNumber);
				if (status == FT_STATUS.FT_OK)
				{
					devicelist[i] = new FT_DEVICE_INFO_NODE { Type = (FT_DEVICE)type, SerialNumber = serialNumber };
				}
			}
			return status;
		}

		public FT_STATUS OpenBySerialNumber(string serialnumber)
		{
			// ftHandle is passed by ref so the driver can write the new handle into it, which is
			// what makes IsOpen true afterwards.
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_OpenBySerialNumber(serialnumber, ref ftHandle);
		}

		public FT_STATUS Close()
		{
			// The handle is zeroed whatever the close status is, so IsOpen turns false even when
			// the driver reports an error; a second Close passes IntPtr.Zero to the driver.
			FT_STATUS status = (FT_STATUS)Stubs.Ftd2xxDriver.FT_Close(ftHandle);
			ftHandle = IntPtr.Zero;
			return status;
		}

		public FT_STATUS SetBaudRate(UInt32 BaudRate)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_SetBaudRate(ftHandle, BaudRate);
		}

		public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
		{
			// No driver call is made and the three arguments are not used; the result is FT_OK
			// while a handle is held and FT_DEVICE_NOT_OPENED otherwise. InTransferSize and
			// SetFlowControl follow the same pattern.
			return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
		}

		public FT_STATUS InTransferSize(UInt32 InTransferSize)
		{
			return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
		}

		public FT_STATUS SetLatency(byte Latency)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_SetLatencyTimer(ftHandle, Latency);
		}

		public FT_STATUS GetLatency(ref byte Latency)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_GetLatencyTimer(ftHandle, ref Latency);
		}

		public FT_STATUS SetFlowControl(UInt16 FlowControl, byte Xon, byte Xoff)
		{
			return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
		}

		public FT_STATUS SetTimeouts(UInt32 ReadTimeout, UInt32 WriteTimeout)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_SetTimeouts(ftHandle, ReadTimeout, WriteTimeout);
		}

		public FT_STATUS Purge(UInt32 purgemask)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_Purge(ftHandle, purgemask);
		}

		public FT_STATUS GetCOMPort(out string ComPortName)
		{
			int portNumber = -1;
			FT_STATUS status = (FT_STATUS)Stubs.Ftd2xxDriver.FT_GetComPortNumber(ftHandle, ref portNumber);
			// portNumber starts at -1, so a driver that leaves it untouched yields an empty name.
			// A port number of 3 becomes "COM3"; on a non-OK status the name is empty and the
			// status is still returned.
			ComPortName = (status == FT_STATUS.FT_OK && portNumber >= 0) ? "COM" + portNumber : string.Empty;
			return status;
		}

		public FT_STATUS Write(byte[] dataBuffer, Int32 numBytesToWrite, ref UInt32 numBytesWritten)
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_Write(ftHandle, dataBuffer, (uint)numBytesToWrite, ref numBytesWritten);
		}

		public FT_STATUS Write(string dataBuffer, Int32 numBytesToWrite, ref UInt32 numBytesWritten)
		{
			// The string is converted with the platform's Encoding.Default, and numBytesToWrite
			// counts bytes of that result, not characters; for example, "AB" becomes 2 bytes in a
			// single-byte encoding, but characters outside that encoding's single-byte range can
			// take more.
			byte[] bytes = System.Text.Encoding.Default.GetBytes(dataBuffer);
			return Write(bytes, numBytesToWrite, ref numBytesWritten);
		}

		public FT_STATUS Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead)
		{
			// numBytesRead receives the count the driver actually delivered, which can be less
			// than numBytesToRead; only that many leading bytes of dataBuffer are meaningful.
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_Read(ftHandle, dataBuffer, numBytesToRead, ref numBytesRead);
		}

		public FT_STATUS GetRxBytesAvailable(ref UInt32 RxQueue)
		{
			// RxQueue receives the number of bytes waiting in the receive queue, a value that can
			// be handed to Read as numBytesToRead.
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_GetQueueStatus(ftHandle, ref RxQueue);
		}

		public FT_STATUS ResetPort()
		{
			return (FT_STATUS)Stubs.Ftd2xxDriver.FT_ResetPort(ftHandle);
		}
	}
}
