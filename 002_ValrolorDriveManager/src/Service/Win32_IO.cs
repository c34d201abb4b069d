/*
 * Win32 file-open arguments as uint enums: share modes and access rights are [Flags] and combine
 * by OR, e.g. GenericRead | GenericWrite gives 0xC0000000, while CreationDisposition picks one
 * value from 1 to 5.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Valrolor.DriveManager.Service
{
    #region Enumerations

    [Flags]
    public enum ShareModes : uint
    {
        FileShareRead = 0x00000001,
        FileShareWrite = 0x00000002,
        FileShareDelete = 0x00000004
    }

    [Flags]
    public enum AccessRights : uint
    {
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000
    }

    public enum CreationDisposition : uint
    {
        CreateNew = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    #endregion Enumerations
}
