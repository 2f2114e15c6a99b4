using System.Collections.Generic;

using TelneVo.Data;

namespace TelneVo.Extensions;

/// <summary>
/// A box without bits: its titled frame holds a place in the layout, and it offers no buttons.
/// </summary>
public class EmptyBitBox : BitBox
{
    public EmptyBitBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
        : base(false, false, false, property, extUIDataItems, false, false)
    {
    }

    protected override void Initialize(IEnumerable<ExtUIDataItem> extUIDataItems)
    {
        InstallBitsPanel(null);
    }

    protected override void UpdateBitsPanel()
    {
    }
}
