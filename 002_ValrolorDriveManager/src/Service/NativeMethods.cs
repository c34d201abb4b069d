/*
 * Declares the Win32 interop used to open a physical drive and send it device I/O control
 * requests. CreateFile returns a SafeFileHandle, and every DeviceIoControl overload takes that
 * handle. The overloads differ only in how their input and output buffers are marshalled, so a
 * caller picks the one whose output shape fits the control code. The structs are laid out
 * sequentially so their fields map byte for byte onto the buffers the driver fills.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// Output buffer for the SFF protocol query. Init must run before the call so the driver sees
    /// the buffer's size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SffdiskQueryDeviceProtocolData
    {
       //Size, in bytes, of the data structure.
       public UInt16 Size;

       //This member is reserved.
       public UInt16 Reserved;

       //A GUID that defines the command set to which the device attempts to transition.
       //The device cannot autonomously transition to a command set defined by the SFF specifications.
       public Guid ProtocolGuid;

       //void init of fields
       public void Init()
       {
          // Marshal.SizeOf gives the unmanaged size: two 2-byte fields plus a 16-byte Guid, 20
          // bytes in all.
          this.Size = (UInt16)Marshal.SizeOf(this);
       }
    }

    /// <summary>
    /// With Pack = 8 the Int64 fields are 8-byte aligned, so 4 bytes of padding follow DiskNumber
    /// and the struct marshals to 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct DiskExtent
    {
       public Int32 DiskNumber;
       public Int64 StartingOffset;
       public Int64 ExtentLength;

       //Gets the size of this struct
       public static int GetSize()
       {
          return Marshal.SizeOf(typeof(DiskExtent));
       }
    }

    /// <summary>
    /// Holds the extent count and room for only the first extent. GetSize is 32 bytes: the 4-byte
    /// count, 4 bytes of padding and one 24-byte extent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct DiskExtents
    {
       public int numberOfExtents;
       public DiskExtent first;

       //Gets the size of this struct
       public static int GetSize()
       {
          return Marshal.SizeOf(typeof(DiskExtents));
       }
    }

    /// <summary>
    /// Contains functions that are native to Windows OS
    /// </summary>
    internal class NativeMethods
    {
       /// <summary>
       /// Win32 value that SetFilePointer returns on failure.
       /// </summary>
       public const int INVALID_SET_FILE_POINTER = -1;

       /// <summary>
       /// The Unicode charset binds the wide-character entry point. On failure the returned handle
       /// reports IsInvalid, and SetLastError keeps the error code for Marshal.GetLastWin32Error or
       /// Win32Exception.
       /// </summary>
       [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
       public static extern SafeFileHandle CreateFile(
          string fileName,
          [MarshalAs(UnmanagedType.U4)] AccessRights desiredAccess,
          [MarshalAs(UnmanagedType.U4)] ShareModes shareMode,
          IntPtr securityAttributes,
          [MarshalAs(UnmanagedType.U4)] CreationDisposition creationDisposition,
          int flagsAndAttributes,
          IntPtr hTemplateFile);


       /// <summary>
       /// The output struct is passed by reference, so the driver fills the caller's own instance
       /// in place.
       /// </summary>
       [DllImport("kernel32", SetLastError = true)]
       public static extern bool DeviceIoControl(
          SafeFileHandle hVol,
          IoCtlCode controlCode,
          IntPtr inBuffer,
          int inBufferSize,
          ref SffdiskQueryDeviceProtocolData outBuffer,
          int outBufferSize,
          out Int32 bytesReturned,
          IntPtr overlapped);


       [DllImport("kernel32", SetLastError = true)]
       public static extern bool DeviceIoControl(
          SafeFileHandle hVol,
          IoCtlCode controlCode,
          IntPtr inBuffer,
          int inBufferSize,
          out DiskExtents outBuffer,
          int outBufferSize,
          out Int32 bytesReturned,
          IntPtr overlapped);


       /// <summary>
       /// For callers that allocate an unmanaged output block themselves and marshal it into a
       /// struct afterwards.
       /// </summary>
       [DllImport("kernel32", SetLastError = true)]
       public static extern bool DeviceIoControl(
          SafeFileHandle hVol,
          IoCtlCode controlCode,
          IntPtr inBuffer,
          int inBufferSize,
          IntPtr outBuffer,
          int outBufferSize,
          out int bytesReturned,
          IntPtr overlapped);


       /// <summary>
       /// Passing the same array as input and output lets a command buffer receive its response in
       /// place.
       /// </summary>
       [DllImport("kernel32", SetLastError = true)]
       public static extern bool DeviceIoControl(
          SafeFileHandle hVol,
          IoCtlCode controlCode,
          Byte[] inBuffer,
          int inBufferSize,
          Byte[] outBuffer,
          int outBufferSize,
          out int bytesReturned,
          IntPtr ovelapped);


       /// <summary>
       /// Same shape as the IntPtr overload but reports the byte count as uint. The geometry probes
       /// in SDCard bind to this one.
       /// </summary>
       [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
       public static extern bool DeviceIoControl(
          [In]     SafeFileHandle hDevice,
          [In]     IoCtlCode controlCode,
          [In]     IntPtr lpInBuffer,
          [In]     int nInBufferSize,
          [Out]    IntPtr lpOutBuffer,
          [In]     int nOutBufferSize,
          out uint lpBytesReturned,
          [In]     IntPtr lpOverlapped);
   }
}
