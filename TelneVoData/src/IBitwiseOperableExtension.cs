using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Bit arithmetic of a value that is BitLength bits long and sits BitShift bits up in its register.
/// </summary>
public static class IBitwiseOperableExtension
{
    /// <summary>The unshifted mask of BitLength bits, e.g. 3 bits give 0x7.</summary>
    public static int BitMask(this IBitwiseOperable operable)
    {
        return (int)BitTool.UIntMaskOf(operable.BitLength);
    }
    /// <summary>value cut to BitLength bits.</summary>
    public static int BitMask(this IBitwiseOperable operable, int value)
    {
        return value & operable.BitMask();
    }
    /// <summary>The mask in register position, e.g. 3 bits at shift 4 give 0x70.</summary>
    public static int ShiftedBitMask(this IBitwiseOperable operable)
    {
        return operable.BitMask() << operable.BitShift;
    }
    public static int Shift(this IBitwiseOperable operable, int value)
    {
        return value << operable.BitShift;
    }
    public static int DeShift(this IBitwiseOperable operable, int value)
    {
        return (int)((uint)value >> operable.BitShift);
    }
    /// <summary>This value's share of registerValue, moved down to bit 0.</summary>
    public static int ExtractBitValue(this IBitwiseOperable operable, int registerValue)
    {
        return operable.BitMask(operable.DeShift(registerValue));
    }
    /// <summary>registerValue with this value's positions replaced by value.</summary>
    public static int InsertBitValue(this IBitwiseOperable operable, int value, int registerValue)
    {
        return registerValue.UpdateBits(operable, value);
    }
    /// <summary>target with the operable's positions taken from value, given unshifted.</summary>
    public static int UpdateBits(this int target, IBitwiseOperable operable, int value)
    {
        return target.UpdateBits(operable.ShiftedBitMask(), operable.Shift(operable.BitMask(value)));
    }
    public static int StartBitIndex(this IBitwiseOperable operable)
    {
        return operable.BitShift;
    }
    public static int EndBitIndex(this IBitwiseOperable operable)
    {
        return operable.BitShift + operable.BitLength - 1;
    }
    /// <summary>"3" for one bit, "7:4" (highest first) for several.</summary>
    public static string GetBitIndexString(this IBitwiseOperable operable)
    {
        return (operable.BitLength == 1) ? operable.StartBitIndex().ToString() : (operable.EndBitIndex() + ":" + operable.StartBitIndex());
    }
    /// <summary>value as hex with one digit per started 4 bits of BitLength, e.g. "0x0A".</summary>
    public static string GetBitValueHexString(IBitwiseOperable operable, int value)
    {
        return "0x" + operable.BitMask(value).HexString(operable.BitLength);
    }
    /// <summary>The positions of all bits, in register position.</summary>
    public static int BitMask(this IEnumerable<Bit> bits)
    {
        return bits.Aggregate(0, (_mask, _bit) => _mask | _bit.ShiftedBitMask());
    }
}
