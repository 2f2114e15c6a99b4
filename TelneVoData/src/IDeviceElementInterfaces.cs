using System;
using System.Collections.Generic;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Something with a short and a full identifier.
/// </summary>
public interface IIdentifiable
{
    string ID { get; }
    string FullID { get; }
}

/// <summary>
/// Something with a tip text for the user interface.
/// </summary>
public interface ITipTextable
{
    string TipText { get; }
}

/// <summary>
/// Something that may be hidden from the user; Visible() keeps those that are not Secret.
/// </summary>
public interface IHideable
{
    bool Secret { get; }
}

/// <summary>
/// Something reached at an address of AddressBitWidth bits.
/// </summary>
public interface IAddressable
{
    int Address { get; }
    int AddressBitWidth { get; }
}

public interface IHasParent<T>
{
    T Parent { get; }
}

public interface IHasSiblings<T>
{
    IEnumerable<T> Siblings { get; }
}

public interface IHasChildren
{
    int NumberOfChildren { get; }
}

public interface IHasChildren<T> : IHasChildren
{
    IEnumerable<T> Children { get; }
}

/// <summary>
/// A value of BitLength bits that sits BitShift bits up in its register.
/// </summary>
public interface IBitwiseOperable
{
    int BitShift { get; }
    int BitLength { get; }
    bool HasSignBit { get; }
    int IntValue { get; set; }
}

/// <summary>
/// A value held in a buffer, the user's side of what the device holds.
/// </summary>
public interface IBufferrable
{
    int IntValue { get; set; }
    byte[] ByteValue { get; set; }
    bool BoolValue { get; set; }
}

public interface INotifyValueChanged
{
    event EventHandler ValueChanged;
    bool IsValueDirty { get; }
    void DiscardPendingValueChanged();
    void NotifyValueChanged();
}

public interface IAccessRightCapable
{
    AccessType AccessTypes { get; }
    bool Readable { get; }
    bool Writeable { get; }
    bool ReadBurstable { get; }
    bool WriteBurstable { get; }
    bool Clearable { get; }
}

public interface IResetable
{
    bool Resetable { get; }
    int? ResetValue { get; }
}

/// <summary>
/// A value whose bits under OvrMask are forced to OvrValue.
/// </summary>
public interface IValueOverridable
{
    bool IsValueOvr { get; set; }
    int OvrMask { get; set; }
    int OvrValue { get; set; }
}

/// <summary>
/// Reads and writes the device.
/// </summary>
public interface IDeviceAccessable
{
    void ReadDev();
    void WriteDev(int value);
    void WriteDev();
    void ResetDev();
}

public interface IAttributable
{
    AttrCollection Attrs { get; }
}

public interface IValueDescriptable
{
    ValueDescriptor ValueDescriptor { get; set; }
}

public interface IDeviceElement : IIdentifiable, INameable, ITipTextable, IHideable
{
    string Description { get; }
}

public interface IRegisterOrBit : IDeviceElement, IBitwiseOperable, IDeviceAccessable, IResetable
{
}

public interface IRegister : IRegisterOrBit
{
    Slave Slave { get; }
}

public interface IBit : IRegisterOrBit
{
    Register Register { get; }
}

public interface IHasRegister
{
    Register Register { get; }
}

public interface IHasRegisterOrBit<T>
{
    T RegisterOrBit { get; }
}

public interface IHasBitCollection
{
    IEnumerable<Bit> Bits { get; }
}
