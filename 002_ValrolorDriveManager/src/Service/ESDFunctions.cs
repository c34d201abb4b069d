/*
 * Enums describing an SD card command: its transfer direction, transfer type, expected response
 * format and command class. Each is uint-backed, with Unspecified or Standard as zero.
 */
namespace Valrolor.DriveManager.Service
{
    public enum SdTransferDirection : uint
    {
        Unspecified,
        Read,
        Write
    }

    public enum SdTransferType : uint
    {
        Unspecified,
        CmdOnly,
        SingleBlock,
        MultiBlock,
        MultiBlockNoCmd12,
    }

    /// <summary>
    /// Values come from declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum SdResponseType : uint
    {
        Unspecified,
        None,
        R1,       // R1, R5, R6, R7
        R1b,      // R1b
        R2,
        R3,       // R3, R4
        R4,
        R5,
        R5b,
        R6,
    }

    public enum SdCommandClass : uint
    {
        Standard,
        AppCmd
    }
}
