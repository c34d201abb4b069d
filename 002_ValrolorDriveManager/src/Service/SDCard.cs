/*
 * Finds SD cards among the system's disk drives and gives raw sector and register access to each
 * one found. GetSDCards lists disks through WMI and probes each one's geometry with a device I/O
 * control request. It pairs a matching disk with the removable drive that lives on it and stores
 * the probed geometry on the new instance. That geometry later sets the sector size for every read
 * and write. ReadSector and WriteSector each open a fresh handle on the physical drive, seek to
 * sector number times sector size and close the handle before returning. RefreshData fills CID and
 * CSD by sending register-read commands through the SFF device command interface. Read and write
 * failures appear as modal dialogs over the main window.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Management;
using System.IO;
using System.ComponentModel;
using System.Windows;
using Valrolor.DriveManager.Resources;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// Contained with this class are methods to work with the attached SD Card(s).
    /// Create instances of this class with SDCard.GetSDCards().
    /// </summary>
    public class SDCard
    {
        /// <summary>
        /// Returns the flag given to the constructor; RefreshData reads registers only when it is
        /// false.
        /// </summary>
        public bool isUsbDrive
        {
            get {
                return usbReader;
            }
        }

        /// <summary>
        /// Protocol GUID that IsSD compares against the driver's answer.
        /// </summary>
        private static readonly Guid GuidSffProtocolSd = new Guid("AD7536A8-D055-4C40-AA4D-96312DDB6B38");

        /// <summary>
        /// Gets or sets data about the SD Card's geometry.
        /// Does not require initialization (directly).
        /// </summary>
        public DISK_GEOMETRY DiskGeo
        {
            get
            {
                return diskGeo;
            }
            // GetSDCards assigns this right after construction. GetStream, ReadSector and
            // WriteSector take BytesPerSector from it, so it must be set before any sector access.
            set
            {
                diskGeo = value;
            }
        }

        /// <summary>
        /// Get data about the CID.
        /// Does not require initialization (directly).
        /// </summary>
        public CID CID
        {
            // Null until RefreshData has run on an instance whose usbReader flag is false.
            get
            {
                return cid;
            }
        }

        /// <summary>
        /// Get data about the CSD.
        /// Does not require initialization (directly).
        /// </summary>
        public CSD CSD
        {
            // Filled only by RefreshData, like CID.
            get
            {
                return csd;
            }
        }

        /// <summary>
        /// Get info about the system drive (Example: E: drive).
        /// </summary>
        public DriveInfo DriveInfo
        {
            get
            {
                return driveInfo;
            }
        }

        /// <summary>
        /// Get the physical drive path (Example: \\\\.\PhysicalDrive1)
        /// </summary>
        public String PhysicalDrivePath
        {
            get
            {
                return physicalDrivePath;
            }
        }

        /* Constructors and methods */

        /// <summary>
        /// Constructor used by the static GetSDCards method.
        /// </summary>
        /// <param name="physicalDrivePath"></param>
        /// <param name="driveInfo"></param>
        private SDCard(string physicalDrivePath, DriveInfo driveInfo, bool usbReader)
        {
            // Only stores the values; no device is opened here, and geometry and registers are
            // filled in later.
            this.physicalDrivePath = physicalDrivePath;
            this.driveInfo = driveInfo;

            this.usbReader = usbReader;
        }

        /// <summary>
        /// Obtain the FileStream required to read or write SD Card data.
        /// A Streamreader or BinaryReader will be needed for this to be useful.
        /// Ensure to call CloseStream() when finished reading!
        /// </summary>
        /// <param name="access"></param>
        /// <returns></returns>
        private FileStream GetStream(FileAccess access)
        {
            SafeFileHandle fileHandle;
            // The sector size doubles as the FileStream buffer size. If DiskGeo was never set it
            // is 0, and the FileStream constructor throws.
            int sectorSize = diskGeo.BytesPerSector;
            if (access == FileAccess.Read)
            {
                // Because only read access is shared, this open yields an invalid handle if
                // another handle already has the drive open for writing.
                fileHandle = NativeMethods.CreateFile(physicalDrivePath, 
                    AccessRights.GenericRead, 
                    ShareModes.FileShareRead, 
                    IntPtr.Zero, 
                    CreationDisposition.OpenExisting, 
                    0, 
                    IntPtr.Zero);
                
                if (!fileHandle.IsInvalid)
                {
                    // The last argument turns off asynchronous I/O. The caller must pass the
                    // stream to CloseStream, which closes both handle and stream.
                    return new FileStream(fileHandle, FileAccess.Read, sectorSize, false);
                }
            }
            else if (access == FileAccess.Write)
            {
                // The write path shares only write access, the mirror of the read path.
                fileHandle = NativeMethods.CreateFile(physicalDrivePath,
                    AccessRights.GenericWrite,
                    ShareModes.FileShareWrite,
                    IntPtr.Zero,
                    CreationDisposition.OpenExisting,
                    0,
                    IntPtr.Zero);
                
                if (!fileHandle.IsInvalid)
                {
                    return new FileStream(fileHandle, FileAccess.Write, sectorSize, false);
                }
            }
            // Reached for an invalid handle or for FileAccess.ReadWrite, which neither branch
            // handles; callers treat null as failure.
            return null;
        }

        /// <summary>
        /// Ensure to call this when finished with the fstream.
        /// </summary>
        /// <param name="fStream"></param>
        public void CloseStream(FileStream fStream)
        {
            // Accepts null, which ReadSector and WriteSector pass when GetStream fails.
            if (fStream != null)
            {
                // The handle is closed first, then the stream.
                if (fStream.SafeFileHandle != null && !fStream.SafeFileHandle.IsInvalid)
                    fStream.SafeFileHandle.Close();

                fStream.Close();
            }

            fStream = null;
        }

        /// <summary>
        /// Gets a list of all the connected SD Card volumes.
        /// </summary>
        /// <returns></returns>
        public static List<SDCard> GetSDCards()
        {
            //Check all the removable drives for possible SD Card IO functionality
            List<SDCard> listSDCards = new List<SDCard>();

            // For Win10, use the ManagementObject approach: https://msdn.microsoft.com/en-us/library/system.management.managementobject(v=vs.110).aspx
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            // Each Win32_DiskDrive object's DeviceID is a physical drive path that CreateFile can
            // open directly.
            ManagementObjectCollection collection = searcher.Get();
            if (collection.Count != 0)
            {
                foreach (ManagementObject mgtObj in collection)
                {
                    String physicalPath = (String)mgtObj["DeviceID"];
                    Console.WriteLine("The physical path is {0}", physicalPath);

                    DISK_GEOMETRY diskGeo;
                    // The probe both classifies the disk and returns its geometry, which is copied
                    // onto every card built from this disk.
                    if (IsIdeSD(physicalPath, out diskGeo))
                    {
                        //Check all drives and find the one that matches physicalPath, then save that to SDCard volume
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            // Only removable volumes are checked, and every physical drive string
                            // equal to the disk path (ignoring case) adds an entry. A disk
                            // carrying several removable volumes therefore yields several SDCard
                            // objects.
                            if (drive.DriveType == DriveType.Removable)
                            {
                                //Check driveletter to physicalpath when this is determined to be an SD card
                                foreach (string physDrive in VolumeInfo.GetPhysicalDriveStrings(drive))
                                {
                                    if (physDrive.Equals(physicalPath, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        //Found a match, save it
                                        SDCard sd = new SDCard(physicalPath, drive, false);
                                        sd.DiskGeo = diskGeo;
                                        listSDCards.Add(sd);
                                    }
                                }
                            }
                        }
                    }

                    // This probe reopens the disk and overwrites diskGeo, and its matches are
                    // added the same way as above.
                    else if (IsUsbSD(physicalPath, out diskGeo))
                    {
                        //Check all drives and find the one that matches physicalPath, then save that to SDCard volume
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            if (drive.DriveType == DriveType.Removable)
                            {
                                //Check driveletter to physicalpath when this is determined to be an SD card
                                foreach (string physDrive in VolumeInfo.GetPhysicalDriveStrings(drive))
                                {
                                    if (physDrive.Equals(physicalPath, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        //Found a match, save it
                                        SDCard sd = new SDCard(physicalPath, drive, true);
                                        sd.DiskGeo = diskGeo;
                                        listSDCards.Add(sd);
                                    }
                                }
                            }
                        }
                    }
                    mgtObj.Dispose();
                }
            }
            collection.Dispose();
            searcher.Dispose();

            // Empty when WMI reports no disks or none passes a probe.
            return listSDCards;
        }

        /// <summary>
        /// Determines if a drive path is also an USB SD Card.
        /// </summary>
        /// <param name="physicalPath"></param>
        /// <param name="diskGeo"></param>
        /// <returns></returns>
        private static bool IsUsbSD(string physicalPath, out DISK_GEOMETRY diskGeo)
        {
            SafeFileHandle fileHandle = null;
            try
            {
                // Opens read-only but shares read and write, so other open handles on the disk do
                // not block the probe.
                fileHandle = NativeMethods.CreateFile(physicalPath,
                   AccessRights.GenericRead,
                   ShareModes.FileShareRead | ShareModes.FileShareWrite,
                   IntPtr.Zero,
                   CreationDisposition.OpenExisting,
                   0,
                   IntPtr.Zero);

                uint bytesReturned = 0;
                // An unmanaged block sized to DISK_GEOMETRY receives the driver's output, is
                // marshalled into the struct, then freed.
                var tempPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DISK_GEOMETRY)));

                if (!NativeMethods.DeviceIoControl(fileHandle, IoCtlCode.DiskGetDriveGeometry, IntPtr.Zero, 0, tempPtr, Marshal.SizeOf(typeof(DISK_GEOMETRY)), out bytesReturned, IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(tempPtr);
                    diskGeo = default(DISK_GEOMETRY);
                    return false;
                }

                diskGeo = (DISK_GEOMETRY)Marshal.PtrToStructure(tempPtr, typeof(DISK_GEOMETRY));
                // A disk counts as a USB card only with media type 11 and a total size equal to
                // one of the four listed byte counts; any other size is rejected.
                Marshal.FreeHGlobal(tempPtr);

                //https://msdn.microsoft.com/en-us/library/windows/desktop/aa364939(v=vs.85).aspx
                return (diskGeo.MediaType == 11 && (diskGeo.DiskSize == 2031644160 || diskGeo.DiskSize == 2023418880 || diskGeo.DiskSize == 2039869440 || diskGeo.DiskSize == 1974067200));
            }
            finally
            {
                // The finally block closes the handle whether the probe returned or threw.
                if (fileHandle != null)
                {
                    if (!fileHandle.IsInvalid)
                        fileHandle.Close();
                    fileHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Determines if a given drive path is an IDE SD Card.
        /// </summary>
        /// <param name="physicalPath"></param>
        /// <param name="diskGeo"></param>
        /// <returns></returns>
        private static bool IsIdeSD(string physicalPath, out DISK_GEOMETRY diskGeo)
        {
            SafeFileHandle fileHandle = null;
            try
            {
                // Unlike IsUsbSD, this open shares only read access.
                fileHandle = NativeMethods.CreateFile(physicalPath,
                   AccessRights.GenericRead,
                   ShareModes.FileShareRead,
                   IntPtr.Zero,
                   CreationDisposition.OpenExisting,
                   0,
                   IntPtr.Zero);

                uint bytesReturned = 0;
                var tempPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DISK_GEOMETRY)));

                if (!NativeMethods.DeviceIoControl(fileHandle, IoCtlCode.DiskGetDriveGeometry, IntPtr.Zero, 0, tempPtr, Marshal.SizeOf(typeof(DISK_GEOMETRY)), out bytesReturned, IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(tempPtr);
                    diskGeo = default(DISK_GEOMETRY);
                    return false;
                }

                diskGeo = (DISK_GEOMETRY)Marshal.PtrToStructure(tempPtr, typeof(DISK_GEOMETRY));
                Marshal.FreeHGlobal(tempPtr);
                // Accepts any disk whose geometry reports media type 11, with no size check.
                return diskGeo.MediaType == 11; //https://msdn.microsoft.com/en-us/library/windows/desktop/aa364939(v=vs.85).aspx
            }
            finally
            {
                if (fileHandle != null)
                {
                    if (!fileHandle.IsInvalid)
                        fileHandle.Close();
                    fileHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Aims to determine if a given drive path is a proper SD Card.
        /// This is a more expensive method (used to matter more for win7 code).
        /// </summary>
        /// <param name="physicalPath"></param>
        /// <returns></returns>
        private static bool IsSD(String physicalPath)
        {
            SafeFileHandle fileHandle = null;
            try
            {
                // To open a device
                fileHandle = NativeMethods.CreateFile(physicalPath,
                   AccessRights.GenericRead,
                   ShareModes.FileShareRead,
                   IntPtr.Zero,
                   CreationDisposition.OpenExisting,
                   0,
                   IntPtr.Zero);

                // Error in creating handle
                if (fileHandle.IsInvalid)
                {
                    // An invalid handle raises an error dialog naming the path.
                    MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                    UIStrings.dlgCouldntCreateFileFor + " " + physicalPath,
                                    UIStrings.DlgError,
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Hand);
                }

                // Query the device
                SffdiskQueryDeviceProtocolData queryData = new SffdiskQueryDeviceProtocolData();
                // Init must come before the call because it sets Size, which is also passed as the
                // output buffer size.
                queryData.Init();
                Int32 bytesReturned;
                // Asks the storage driver which command protocol the device speaks; the answer
                // lands in queryData.ProtocolGuid.
                NativeMethods.DeviceIoControl(fileHandle, IoCtlCode.SffdiskQueryDeviceProtocol,
                   IntPtr.Zero, 0,
                   ref queryData, (Int32)queryData.Size,
                   out bytesReturned, IntPtr.Zero);

                // True only when the reported protocol GUID equals GuidSffProtocolSd.
                return queryData.ProtocolGuid.Equals(GuidSffProtocolSd);
            }
            finally
            {
                if (fileHandle != null)
                {
                    if (!fileHandle.IsInvalid)
                        fileHandle.Close();

                    fileHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Refresh all data cached into this instance of an SD Card.
        /// </summary>
        public void RefreshData()
        {
            //Reads in data for CID for SD Cards
            //CID, Register access
            // Supports: 
            //[FREESCALE ADAPTER]: SD, eMMC, and CFast
            //[IDE ADAPTER]: SD and eMMC
            if (!this.usbReader)
            {
                // CID is read before CSD. Each call opens its own handle and replaces the cached
                // register object.
                GetRegister(Register.CID);
                GetRegister(Register.CSD);
            }
        }

        /// <summary>
        /// Reads a binary file from the current SD Card
        /// </summary>
        public byte[] ReadSector(int sectorNum)
        {
            // A new handle is opened on every call and closed before returning.
            FileStream fStream = GetStream(FileAccess.Read);

            if (fStream == null || fStream.SafeFileHandle.IsInvalid)
            {
                CloseStream(fStream);
                return null;
            }

            int sectorSize = diskGeo.BytesPerSector;
            byte[] data = new byte[sectorSize];

            try
            {
                // The byte offset is sector number times sector size, so sector 3 on a 512-byte-sector
                // card starts at 1536.
                long position = (long)sectorNum * sectorSize;
                if (fStream.Seek(position, SeekOrigin.Begin) != position)
                {
                    MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                    UIStrings.dlgCouldntReachSector + " " + sectorNum.ToString() + " " + UIStrings.dlgCouldntReachSectorFor + " " + physicalDrivePath,
                                    UIStrings.DlgError,
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Hand);
                    return null;
                }

                // A short read raises a dialog and returns null.
                if (fStream.Read(data, 0, data.Length) != data.Length)
                {
                    MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                    UIStrings.dlgCouldntReadSector + " " + sectorNum.ToString() + " " + UIStrings.dlgCouldntReadSectorFor + " " + physicalDrivePath,
                                    UIStrings.DlgError,
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Hand);
                    return null;
                }
            }
            finally
            {
                CloseStream(fStream);
            }
            return data;
        }

        /// <summary>
        /// Writes the given data at the location of the sectorNum (Don't include sector header in data, only use raw data)
        /// </summary>
        public bool WriteSector(int sectorNum, byte[] data)
        {
            //We obviously cannot write anything with guarantee to correct binary formatting (FAT file system)
            FileStream fStream = GetStream(FileAccess.Write);

            // A failed open returns false without a dialog.
            if (fStream == null || fStream.SafeFileHandle.IsInvalid)
            {
                CloseStream(fStream);
                return false;
            }

            int sectorSize = diskGeo.BytesPerSector;
            // Writes must be exactly one sector. Any other length raises a dialog and returns
            // false before seeking.
            if (data.Length != sectorSize)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                UIStrings.dlgWrongDataSizeFor + " " + physicalDrivePath,
                                UIStrings.DlgError,
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
                CloseStream(fStream);
                return false;
            }

            // Same offset rule as ReadSector: sector number times BytesPerSector.
            int position = sectorNum * sectorSize;
            if (fStream.Seek(position, SeekOrigin.Begin) != sectorNum * sectorSize)
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                UIStrings.dlgCouldntReachSector + " " + sectorNum.ToString() + " " + UIStrings.dlgCouldntReachSectorFor + " " + physicalDrivePath,
                                UIStrings.DlgError,
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
            // Writes straight to the physical drive beneath any file system, so the wrong sector
            // number can overwrite partition or file-system structures.
            fStream.Write(data, 0, data.Length);

            CloseStream(fStream);
            return true;
        }

        /// <summary>
        /// Sends a raw SD command to the current SD Card.
        /// </summary>
        private void SendCommand(Byte[] command)
        {
            SafeFileHandle fileHandle = null;
            try
            {
                // Opens for read and write because the request both sends the command and receives
                // the response.
                fileHandle = NativeMethods.CreateFile(PhysicalDrivePath,
                   AccessRights.GenericWrite | AccessRights.GenericRead, ShareModes.FileShareRead | ShareModes.FileShareWrite,
                   IntPtr.Zero,
                   CreationDisposition.OpenExisting,
                   0,
                   IntPtr.Zero);

                Int32 bytesReturned;
                // The same array is input and output, so on success the driver's response
                // overwrites the command buffer in place; GetRegister reads the register from its
                // tail. On failure, Win32Exception takes the error code kept by the SetLastError
                // import.
                if (!NativeMethods.DeviceIoControl(fileHandle,
                   IoCtlCode.SffdiskDeviceCommand,
                   command, command.Length,
                   command, command.Length,
                   out bytesReturned, IntPtr.Zero))
                    throw new Win32Exception();
            }
            finally
            {
                // The finally block releases the handle even when the exception is thrown.
                if (fileHandle != null)
                {
                    if (!fileHandle.IsInvalid)
                        fileHandle.Close();
                    fileHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Query the register to be returned by the SD Card.
        /// Will attempt to set the CID and CSD fields after completing.
        /// </summary>
        /// <param name="register"></param>
        private void GetRegister(Register register)
        {
            Byte[] command = null;
            // The command buffer holds, in order, the command-data header, the SD command
            // descriptor and a 16-byte data area for the 128-bit register.
            SffdiskDeviceCommandData commandData = new SffdiskDeviceCommandData();
            SdCmdDescriptor descriptor = new SdCmdDescriptor();

            // Init runs first, because its Size field later gives both the buffer length and the
            // descriptor's offset.
            commandData.Init();
            commandData.Command = SffdiskDcmd.DeviceCommand;
            // The header records the descriptor size and the 16-byte data size so the driver can
            // find each part of the buffer.
            commandData.ProtocolArgumentSize = (UInt16)descriptor.GetSize();
            commandData.DeviceDataBufferSize = 16; //according to 4.7 of SD spec, this reg is 128 bits (16 bytes)

            // The Register value is used directly as the SD command code, so its enum values must
            // be the command numbers.
            descriptor.CommandCode = (Byte)register;
            descriptor.CmdClass = SdCommandClass.Standard;
            descriptor.TransferDirection = SdTransferDirection.Read; //inputTransfer
            descriptor.TransferType = SdTransferType.CmdOnly; //noTransfer from k.b. dln285354
            // R2 is the long response type, the one that carries a full 16-byte register.
            descriptor.ResponseType = SdResponseType.R2; /* 136 bits */

            // The total length is header size plus descriptor size plus 16.
            command = new Byte[commandData.Size + commandData.ProtocolArgumentSize + commandData.DeviceDataBufferSize];

            //Copy data into unmanaged memory to send command
            //Native byte wording - change byte array into unmanaged memory block, then byte array
            IntPtr unmanagedBlock = Marshal.AllocHGlobal(command.Length);
            // The header is written at the start of the block and the descriptor right after it,
            // both in native layout.
            Marshal.StructureToPtr(commandData, unmanagedBlock, true);
            //offset pointer for writing descriptor (unmanagedblock is not automatically advanced)
            IntPtr descElement = new IntPtr(unmanagedBlock.ToInt64() + commandData.Size);
            Marshal.StructureToPtr(descriptor, descElement, true);

            // The managed array now holds header and descriptor, so the unmanaged block can be
            // freed before the command is sent.
            Marshal.Copy(unmanagedBlock, command, 0, command.Length);
            Marshal.FreeHGlobal(unmanagedBlock);
            SendCommand(command);

            Byte[] outRawData = new Byte[16];
            // After SendCommand the register sits in the last 16 bytes of the buffer, which are
            // copied out and parsed as CID or CSD.
            Buffer.BlockCopy(command, command.Length - outRawData.Length, outRawData, 0, outRawData.Length);

            //Sets the appropriate fields in the SD Card. 
            if (register == Register.CID)
                this.cid = new CID(outRawData);
            else
                this.csd = new CSD(outRawData);
        }

        #region Members
        /// <summary>
        /// Set at construction and never changed.
        /// </summary>
        private bool usbReader;

        /// <summary>
        /// Set through DiskGeo by GetSDCards; it supplies the sector size for every stream, read
        /// and write.
        /// </summary>
        private DISK_GEOMETRY diskGeo;
        private CID cid;
        private CSD csd;
        private DriveInfo driveInfo;
        private String physicalDrivePath;
        #endregion
    }
}
