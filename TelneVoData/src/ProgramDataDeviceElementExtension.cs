using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Helpers over slaves, registers and bits, and over sets of them.
/// </summary>
public static class ProgramDataDeviceElementExtension
{
    /// <summary>
    /// The siblings from first to last in address order, both included, e.g. the registers of
    /// "A--B". Elements that are not siblings throw ArgumentException.
    /// </summary>
    public static IEnumerable<TSelf> Siblings<TParent, TSelf>(TSelf first, TSelf last)
        where TParent : DeviceElement<TParent>, IComparable where TSelf : DeviceElementAddressable<TParent, TSelf>
    {
        var siblings = first.Siblings.OrderBy(_sibling => _sibling.Address).ToList();
        var from = siblings.IndexOf(first);
        var to = siblings.IndexOf(last);
        if (from < 0 || to < 0)
            throw Exceptions.New<ArgumentException>("\"{0}\" and \"{1}\" are not siblings.", first.FullID, last.FullID);
        if (to < from)
            (from, to) = (to, from);
        return siblings.Skip(from).Take(to - from + 1);
    }
    /// <summary>
    /// count siblings in address order from first on, e.g. the registers of "A++3". Fewer than
    /// count left throws ArgumentOutOfRangeException.
    /// </summary>
    public static IEnumerable<TSelf> Siblings<TParent, TSelf>(TSelf first, int count)
        where TParent : DeviceElement<TParent>, IComparable where TSelf : DeviceElementAddressable<TParent, TSelf>
    {
        var siblings = first.Siblings.OrderBy(_sibling => _sibling.Address).ToList();
        var from = siblings.IndexOf(first);
        if (count < 1 || from + count > siblings.Count)
            throw new ArgumentOutOfRangeException("count", MyString.Format("\"{0}\" has no {1} siblings from it.", first.FullID, count));
        return siblings.Skip(from).Take(count);
    }

    public static void HandleCmodCommConnectionStatusChanged<T>(this IEnumerable<T> elements, CmodComm cmodcomm) where T : DeviceElement
    {
        elements.ForEach(_element => _element.HandleCmodCommConnectionStatusChanged(cmodcomm));
    }

    public static IEnumerable<Register> Registers(this IEnumerable<Slave> slaves)
    {
        return slaves.SelectMany(_slave => _slave.Registers);
    }
    /// <summary>The registers of the bits, each once, in the order first met.</summary>
    public static IEnumerable<Register> Registers(this IEnumerable<Bit> bits)
    {
        return bits.Select(_bit => _bit.Register).Distinct();
    }
    /// <summary>The bits of the registers, register by register.</summary>
    public static IEnumerable<Bit> Bits(this IEnumerable<Register> registers)
    {
        return registers.SelectMany(_register => _register.Bits);
    }
    public static IEnumerable<Bit> ChildrenOf(this IEnumerable<Bit> bits, Register register)
    {
        return bits.Where(_bit => _bit.Register == register);
    }
    public static IEnumerable<Bit> Readable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.Readable);
    }
    public static IEnumerable<Bit> Writeable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.Writeable);
    }
    public static IEnumerable<Bit> Resetable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.Resetable);
    }
    public static IEnumerable<Bit> ReadBurstable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.ReadBurstable);
    }
    public static IEnumerable<Bit> WriteBurstable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.WriteBurstable);
    }
    public static IEnumerable<Bit> Clearable(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.Clearable);
    }
    /// <summary>The bits a read clears: readable and clearable ("RC").</summary>
    public static IEnumerable<Bit> ClearOnRead(this IEnumerable<Bit> bits)
    {
        return bits.Where(_bit => _bit.Readable && _bit.Clearable);
    }
    /// <summary>Sets or drops the user override of every bit.</summary>
    public static void SetValueOvr(this IEnumerable<Bit> bits, bool ovr)
    {
        bits.ForEach(_bit => _bit.IsValueOvr = ovr);
    }
    /// <summary>Adds handler to the value-changed event of each register of the bits, once per register.</summary>
    public static void AddValueChangedListener(this IEnumerable<Bit> bits, EventHandler handler)
    {
        bits.Registers().ForEach(_register => _register.ValueChanged += handler);
    }
    /// <summary>The bits of all tuples, each once, in the order first met; missing (null) bits are left out.</summary>
    public static IEnumerable<Bit> CollectBits(this IEnumerable<BitTuple> bitTuples)
    {
        return bitTuples.SelectMany(_bitTuple => _bitTuple.Bits).Where(_bit => _bit != null).Distinct();
    }
    /// <summary>The bits of all holders, each once, in the order first met.</summary>
    public static IEnumerable<Bit> CollectBits<T>(this IEnumerable<T> holders) where T : IHasBitCollection
    {
        return holders.SelectMany(_holder => _holder.Bits).Distinct();
    }
    /// <summary>True when every register's buffer was read or written since the present connection.</summary>
    public static bool AllChangedAfterConnection(this IEnumerable<Register> registers)
    {
        return registers.All(_register => _register.IsBufferWrittenAfterConnection);
    }

    /// <summary>
    /// One tap over the registers' value-changed events: while it is suspended, so are they all.
    /// </summary>
    public static Tap ValueChangedEventTap(this IEnumerable<Register> registers)
    {
        return new Tap(null, null, registers.Distinct().Select(_register => _register.ValueChangedEventTap).ToArray());
    }
    public static Tap ValueChangedEventTap(this IEnumerable<Bit> bits)
    {
        return bits.Registers().ValueChangedEventTap();
    }
}
