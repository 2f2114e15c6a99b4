using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Library;

/// <summary>
/// Turns device bytes into values and back in one byte order: little endian puts the least
/// significant byte first.
/// </summary>
public class DeviceBitConverter
{
    public bool IsLittleEndian { get; private set; }

    private DeviceBitConverter(bool isLittleEndian)
    {
        IsLittleEndian = isLittleEndian;
    }

    public static DeviceBitConverter Create(bool isLittleEndian) => new DeviceBitConverter(isLittleEndian);

    /// <summary>
    /// bytes made length long at their most significant end: cut there, or padded with zeros.
    /// </summary>
    public IEnumerable<byte> Resize(IEnumerable<byte> bytes, int length) => bytes.Resize(length, IsLittleEndian);

    /// <summary>The value of up to four bytes.</summary>
    public int ToInt32(IEnumerable<byte> bytes)
    {
        var ordered = IsLittleEndian ? bytes.Reverse() : bytes;
        return ordered.Aggregate(0, (_value, _byte) => (_value << 8) | _byte);
    }

    /// <summary>value as length bytes.</summary>
    public byte[] GetBytes(int value, int length)
    {
        var bytes = Enumerable.Range(0, length).Select(_index => (byte)(length - 1 - _index < 4 ? value >> (8 * (length - 1 - _index)) : 0));
        return (IsLittleEndian ? bytes.Reverse() : bytes).ToArray();
    }
}
