/*
 * uint-backed constants for device I/O control calls, together with device type and transfer
 * method enums; DiskBase and EFileDevice.Disk share the value 0x7.
 */
using System;

namespace Valrolor.DriveManager.Service
{
    public enum IoCtlCode : uint
    {
        SffdiskQueryDeviceProtocol = 0x71E80,
        SffdiskDeviceCommand = 0x79E84,
        VolumeGetVolumeDiskExtents = 0x560000,
        DiskBase = 0x7,
        DiskGetDriveGeometry = 0x70000
    }

    [Flags]
    public enum EFileDevice : uint
    {
        Disk = 0x7
    }

    [Flags]
    public enum EMethod : uint
    {
        Buffered = 0,
        InDirect = 1,
        OutDirect = 2,
        Neither = 3
    }
}
