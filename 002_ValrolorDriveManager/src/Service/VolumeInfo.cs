/*
 * Names the physical drives a volume lives on, in the form WMI's Win32_DiskDrive gives as DeviceID
 * (\\.\PHYSICALDRIVEn), so SDCard can pair a removable drive letter with the disk it probed. Asks
 * the volume for its disk extents; DiskExtents has room for the first extent only, so a volume
 * spanning several disks names the first of them. A volume that cannot be opened or asked names none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace Valrolor.DriveManager.Service
{
    internal static class VolumeInfo
    {
        public static List<string> GetPhysicalDriveStrings(DriveInfo drive)
        {
            List<string> drives = new List<string>();
            string volume = @"\\.\" + drive.Name.TrimEnd('\\');
            using (SafeFileHandle handle = NativeMethods.CreateFile(volume, (AccessRights)0,
                ShareModes.FileShareRead | ShareModes.FileShareWrite, IntPtr.Zero, CreationDisposition.OpenExisting, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    return drives;
                DiskExtents extents;
                int bytesReturned;
                if (NativeMethods.DeviceIoControl(handle, IoCtlCode.VolumeGetVolumeDiskExtents, IntPtr.Zero, 0,
                        out extents, DiskExtents.GetSize(), out bytesReturned, IntPtr.Zero) && extents.numberOfExtents > 0)
                {
                    drives.Add(@"\\.\PHYSICALDRIVE" + extents.first.DiskNumber);
                }
            }
            return drives;
        }
    }
}
