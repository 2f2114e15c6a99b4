using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Bits shown and set together as one value under a display name. Here the bits are connected:
/// the value reads from the first bit and a value set goes to every bit. Subclasses give the bits
/// other meanings.
/// </summary>
public class BitTuple
{
    private readonly Bit[] m_Bits;

    public string DisplayName { get; private set; }
    public IEnumerable<ValueDescriptor> ValueDescriptors { get; private set; }

    public virtual IEnumerable<Bit> Bits { get { return m_Bits; } }

    public virtual int IntValue
    {
        get { return m_Bits.First().IntValue; }
        set { m_Bits.ForEach(_bit => _bit.IntValue = value); }
    }
    public virtual bool HasSignBit { get { return m_Bits.First().HasSignBit; } }
    public virtual int BitShift { get { return m_Bits.First().BitShift; } }
    public virtual int OvrMask
    {
        get { return m_Bits.First().OvrMask; }
        set { m_Bits.ForEach(_bit => _bit.OvrMask = value); }
    }
    public virtual int OvrValue
    {
        get { return m_Bits.First().OvrValue; }
        set { m_Bits.ForEach(_bit => _bit.OvrValue = value); }
    }
    public virtual int? ResetValue { get { return m_Bits.First().ResetValue; } }
    public virtual AttrCollection Attrs { get { return m_Bits.First().Attrs; } }

    /// <summary>Whether a box reads the bits last to first.</summary>
    public bool ReverseReading { get; set; }
    /// <summary>Whether a box writes the bits last to first.</summary>
    public bool ReverseWriting { get; set; }
    /// <summary>Whether a box resets the bits last to first.</summary>
    public bool ReverseResetting { get; set; }

    public BitTuple(string displayName, IEnumerable<ValueDescriptor> valueDescriptors, params Bit[] bits)
    {
        DisplayName = displayName;
        ValueDescriptors = valueDescriptors ?? new ValueDescriptor[0];
        m_Bits = bits;
    }
}
