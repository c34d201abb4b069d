/*
 * Maps a volume (drive letter) to the physical drives it lies on, as SDCard.GetSDCards compares
 * them with Win32_DiskDrive's DeviceID: the volume is opened and asked for its disk extents
 * (IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS); each extent's disk number gives "\\.\PHYSICALDRIVEn".
 * A volume that can't be opened or asked (no rights, not Windows) lies on no drive.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace Valrolor.DriveManager.Service
{
    internal static class VolumeInfo
    {
        public static IEnumerable<string> GetPhysicalDriveStrings(DriveInfo drive)
        {
            List<string> physicalDrives = new List<string>();
            string volume = @"\\.\" + drive.Name.TrimEnd('\\');
            try
            {
                using (SafeFileHandle handle = NativeMethods.CreateFile(volume, 0, ShareModes.FileShareRead | ShareModes.FileShareWrite,
                    System.IntPtr.Zero, CreationDisposition.OpenExisting, 0, System.IntPtr.Zero))
                {
                    DiskExtents extents;
                    int bytesReturned;
                    if (!handle.IsInvalid && NativeMethods.DeviceIoControl(handle, IoCtlCode.VolumeGetVolumeDiskExtents, System.IntPtr.Zero, 0,
                        out extents, DiskExtents.GetSize(), out bytesReturned, System.IntPtr.Zero) && extents.numberOfExtents > 0)
                    {
                        physicalDrives.Add(@"\\.\PHYSICALDRIVE" + extents.first.DiskNumber);
                    }
                }
            }
            catch (System.DllNotFoundException)
            {
            }
            catch (System.EntryPointNotFoundException)
            {
            }
            return physicalDrives;
        }
    }
}
