using System;
using System.Globalization;

namespace TelneVo.Library;

/// <summary>
/// Integer arithmetic, byte and hex helpers.
/// </summary>
public static class IntegerExtension
{
    /// <summary>value / divisor rounded up, e.g. 5 / 2 gives 3.</summary>
    public static int DivRoundUp(this int value, int divisor) => (value + divisor - 1) / divisor;

    /// <summary>value / divisor rounded down, also for negative values.</summary>
    public static int DivRoundDown(this int value, int divisor) => (int)Math.Floor((double)value / divisor);

    public static bool IsMultipleOf(this int value, int divisor) => value % divisor == 0;

    /// <summary>value, but no more than max.</summary>
    public static int LimitMax(this int value, int max) => Math.Min(value, max);

    public static double LimitMax(this double value, double max) => Math.Min(value, max);

    /// <summary>The two bytes swapped: 0x3412 gives 0x1234.</summary>
    public static ushort SwapEndian(this ushort value) => (ushort)((value << 8) | (value >> 8));

    public static byte LowerByte(this ushort value) => (byte)value;

    public static byte UpperByte(this ushort value) => (byte)(value >> 8);

    /// <summary>Upper-case hex of value with one digit per started 4 bits, e.g. 0xA0 with 8 bits gives "A0".</summary>
    public static string HexString(this int value, int bits)
        => value.ToString("X" + bits.DivRoundUp(4), CultureInfo.InvariantCulture);

    /// <summary>value rounded up to a multiple of alignment, e.g. 5 with 4 gives 8.</summary>
    public static int AlignMaskable(this int value, int alignment) => value.DivRoundUp(alignment) * alignment;

    /// <summary>value, but no less than min.</summary>
    public static int LimitMin(this int value, int min) => Math.Max(value, min);

    /// <summary>True when value lies from first to last, both included.</summary>
    public static bool InRange(this int value, int first, int last) => value >= first && value <= last;

    /// <summary>The number of bits that value needs, e.g. 16 needs 5; 0 needs 0.</summary>
    public static int MinimumBitsToRepresent(this int value)
    {
        var bits = 0;
        for (var rest = unchecked((uint)value); rest != 0; rest >>= 1)
            bits++;
        return bits;
    }

    /// <summary>value with the bits under mask taken from bits, e.g. 0xF0 with mask 0x0F and 0x05 gives 0xF5.</summary>
    public static int UpdateBits(this int value, int mask, int bits) => (value & ~mask) | (bits & mask);

    /// <summary>The low bits bits of value.</summary>
    public static byte GetMasked(this byte value, int bits) => (byte)(value & BitTool.UIntMaskOf(bits));

    /// <summary>The low bits bits of value.</summary>
    public static int GetMasked(this int value, int bits) => unchecked((int)((uint)value & BitTool.UIntMaskOf(bits)));

    /// <summary>HexString with "0x" before it, e.g. 0xA0 with 16 bits gives "0x00A0".</summary>
    public static string HexStringPrefixed0x(this int value, int bits) => "0x" + value.HexString(bits);

    /// <summary>value as its four bytes, in the byte order asked.</summary>
    public static byte[] ToBytes(this int value, bool littleEndian) => DeviceBitConverter.Create(littleEndian).GetBytes(value, 4);

    /// <summary>value in as few bytes as hold it (at least one), in the byte order asked.</summary>
    public static byte[] ToShortestBytes(this int value, bool littleEndian)
    {
        var length = Math.Max(1, value.MinimumBitsToRepresent().DivRoundUp(8));
        return DeviceBitConverter.Create(littleEndian).GetBytes(value, length);
    }
}
