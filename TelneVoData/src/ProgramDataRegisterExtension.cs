using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Register sizes and device access. A mask limits an access to some bits: a masked read takes
/// only those bits into the user value, a masked write changes only those bits on the device
/// (read-modify-write). A null mask means the whole register.
/// </summary>
public static class ProgramDataRegisterExtension
{
    public static int ByteLength(this Register register)
    {
        return register.Slave.RegisterDataByteLength;
    }
    /// <summary>Bytes from register to other in the slave's memory; negative when other lies below.</summary>
    public static int ByteDistanceTo(this Register register, Register other)
    {
        return (other.Address - register.Address) * register.Slave.WordByteWidth;
    }
    /// <summary>Bytes from the lowest register's start to the highest register's end.</summary>
    public static int SequentialMemorySize(this IEnumerable<Register> registers)
    {
        var ordered = registers.OrderByAddress().ToArray();
        return ordered.First().ByteDistanceTo(ordered.Last()) + ordered.Last().ByteLength();
    }
    public static IOrderedEnumerable<Register> OrderByAddress(this IEnumerable<Register> registers)
    {
        return registers.OrderBy(_register => _register.Address);
    }

    /// <summary>The registers' block names, each once, in the order first met.</summary>
    public static IEnumerable<string> Blocks(this IEnumerable<Register> registers)
    {
        return registers.Select(_register => _register.Block).Distinct();
    }
    public static IEnumerable<Register> BlockMember(this IEnumerable<Register> registers, string block)
    {
        return registers.Where(_register => _register.Block == block);
    }

    /// <summary>Marks every bit dirty (to be read or written), or none.</summary>
    public static void SetValueDirty(this IEnumerable<Register> registers, bool dirty)
    {
        registers.ForEach(_register => _register.BufferXOR = dirty ? -1 : 0);
    }
    public static void SetValueOvr(this IEnumerable<Register> registers, bool ovr)
    {
        registers.ForEach(_register => _register.IsValueOvr = ovr);
    }

    public static void MaskedReadDev(this Register register, int? mask)
    {
        var value = CmodTransfer.ReadRegister(CmodComm.Current, register);
        register.ApplyDevValue(value, mask);
    }
    /// <summary>
    /// Writes value's bits under mask; with a mask short of the whole register the other bits
    /// are read from the device first and written back unchanged.
    /// </summary>
    public static void MaskedWriteDev(this Register register, int value, int? mask)
    {
        var cmodcomm = CmodComm.Current;
        var devValue = register.MergeForWrite(value, mask, () => CmodTransfer.ReadRegister(cmodcomm, register), true);
        CmodTransfer.WriteRegister(cmodcomm, register, devValue);
        register.ApplyDevValue(devValue, mask);
    }

    public static void NonBurstMaskedReadDev(this IEnumerable<Register> registers, IEnumerable<int> masks, IOProgressCallbackType progressCallback = null)
    {
        eachWithProgress(registers.Zip(masks, (_register, _mask) => new RegisterValuePair<int>(_register, _mask)),
                         _pair => _pair.Register.MaskedReadDev(_pair.Value), progressCallback);
    }
    public static void NonBurstMaskedWriteDev(this IEnumerable<Register> registers, IEnumerable<int> masks, IOProgressCallbackType progressCallback = null)
    {
        eachWithProgress(registers.Zip(masks, (_register, _mask) => new RegisterValuePair<int>(_register, _mask)),
                         _pair => _pair.Register.MaskedWriteDev(_pair.Register.IntValue, _pair.Value), progressCallback);
    }
    /// <summary>Reads each slave's registers in bursts where the bus and slave allow it, else one by one.</summary>
    public static void BurstMaskedReadDev(this IEnumerable<Register> registers, IEnumerable<int> masks, IOProgressCallbackType progressCallback = null)
    {
        CmodTransfer.BurstRead(CmodComm.Current, registers.Zip(masks, (_register, _mask) => new RegisterValuePair<int>(_register, _mask)), progressCallback);
    }
    /// <summary>Writes the user values of the bits under the masks, in bursts where allowed.</summary>
    public static void BurstMaskedWriteDev(this IEnumerable<Register> registers, IEnumerable<int> masks, IOProgressCallbackType progressCallback = null)
    {
        CmodTransfer.BurstWrite(CmodComm.Current, registers.Zip(masks, (_register, _mask) => new RegisterValuePair<int>(_register, _mask)), progressCallback);
    }
    /// <summary>Writes the whole user values, in bursts where allowed.</summary>
    public static void BurstWithoutMaskWriteDev(this IEnumerable<Register> registers, IOProgressCallbackType progressCallback = null)
    {
        CmodTransfer.BurstWrite(CmodComm.Current, registers.Select(_register => new RegisterValuePair<int>(_register, -1)), progressCallback);
    }

    /// <summary>
    /// Takes a value just read from or written to the device: the user value takes its bits under
    /// mask, and the bits left differing from it are marked dirty.
    /// </summary>
    internal static void ApplyDevValue(this Register register, int devValue, int? mask)
    {
        var bits = (mask ?? -1) & register.BitMask();
        devValue &= register.BitMask();
        register.UsrBufferIntValue = register.UsrBufferIntValue.UpdateBits(bits, devValue);
        register.BufferXOR = register.UsrBufferIntValue ^ devValue;
    }
    /// <summary>
    /// The value to write for value's bits under mask: a whole-register mask writes value; else
    /// the other bits come from readDev, or, unless mustRead, from the last known device value.
    /// </summary>
    internal static int MergeForWrite(this Register register, int value, int? mask, Func<int> readDev, bool mustRead = false)
    {
        var full = register.BitMask();
        var bits = (mask ?? -1) & full;
        if (bits == full)
            return value & full;
        var known = register.BufferXOR != full;
        var devValue = (known && !mustRead) ? (register.UsrBufferIntValue ^ register.BufferXOR) : readDev();
        return devValue.UpdateBits(bits, value) & full;
    }

    private static void eachWithProgress(IEnumerable<RegisterValuePair<int>> pairs, Action<RegisterValuePair<int>> action, IOProgressCallbackType progressCallback)
    {
        var array = pairs.ToArray();
        try
        {
            for (var index = 0; index < array.Length; index++)
            {
                action(array[index]);
                if (!CallbackIOProgress(progressCallback, (index + 1) * 100 / array.Length)) break;
            }
        }
        finally
        {
            CallbackIOProgress(progressCallback, 100);
        }
    }

    /// <summary>Reads the registers from the device, in bursts of sequential registers.</summary>
    public static void BurstReadDev(this IEnumerable<Register> registers, IOProgressCallbackType progressCallback = null)
    {
        registers.Bits().BurstReadDev(progressCallback);
    }

    /// <summary>Writes the registers to the device, in bursts of sequential registers.</summary>
    public static void BurstWriteDev(this IEnumerable<Register> registers, IOProgressCallbackType progressCallback = null)
    {
        registers.Bits().BurstWriteDev(progressCallback);
    }

    /// <summary>The register's value in hex, e.g. "0x1F40".</summary>
    public static string GetBitValueHexString(this Register register)
        => InterfaceExtension.GetBitValueHexString(register);

    public static void DiscardPendingValueChangedEvent(this IEnumerable<Register> registers)
    {
        registers.ForEach(_register => _register.DiscardPendingValueChanged());
    }

    public static void NotifyValueChanged(this IEnumerable<Register> registers)
    {
        registers.ForEach(_register => _register.NotifyValueChanged());
    }
}
