using System.Collections.Generic;

using TelneVo.Data;

namespace TelneVo.Extensions;

/// <summary>
/// A box of bits the user sets: Read, Write and Reset as far as its bits allow them.
/// </summary>
public class ControlBitBox : GeneralTypeBitBox
{
    public ControlBitBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
        : base(null, null, null, property, extUIDataItems, false, false)
    {
    }
}

/// <summary>
/// Same construction as ControlBitBox, but for the register box.
/// </summary>
public class ControlRegBox : GeneralTypeRegBox
{
    public ControlRegBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
        : base(null, null, null, property, extUIDataItems, false, false)
    {
    }
}
