namespace MELSALIO.FXM.Interfaces.DataTypes
{
    /// <summary>
    /// Data type of an I/O variable
    /// </summary>
    public enum VarTypes
    {
        Byte,
        Short,
        UnsignedShort,
        Integer,
        UnsignedInt,
        Long,
        UnsignedLong,
        Float,
        Bit
    }
}
