using System.Collections.Generic;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Byte forms of a slave's register addresses and data, in the slave's byte order.
/// </summary>
public static class ProgramDataSlaveExtension
{
    public static int DevToInt32(this Slave slave, IEnumerable<byte> bytes)
    {
        return slave.BitConverter.ToInt32(bytes);
    }
    public static byte[] GetRegisterDataBytes(this Slave slave, int value)
    {
        return slave.BitConverter.GetBytes(value, slave.RegisterDataByteLength);
    }
    public static byte[] GetRegisterAddressBytes(this Slave slave, int address)
    {
        return slave.BitConverter.GetBytes(address, slave.RegisterAddressByteWidth);
    }
}
