namespace Valrolor.IO.CANopen
{
    /// <summary>
    /// Data types of object-dictionary entries, as getDataType() returns them (strings are DATA_TYPE_CHR)
    /// </summary>
    public enum OD_DataType : ushort
    {
        INTEGER8 = ODEntry.DATA_TYPE_S08,
        INTEGER16 = ODEntry.DATA_TYPE_S16,
        INTEGER32 = ODEntry.DATA_TYPE_S32,
        UNSIGNED8 = ODEntry.DATA_TYPE_U08,
        UNSIGNED16 = ODEntry.DATA_TYPE_U16,
        UNSIGNED32 = ODEntry.DATA_TYPE_U32,
        REAL32 = ODEntry.DATA_TYPE_F32,
        OCTET_STRING = ODEntry.DATA_TYPE_CHR
    }
}
