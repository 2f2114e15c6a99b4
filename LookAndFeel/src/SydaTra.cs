using System.ComponentModel;

namespace LookAndFeel;

/// <summary>
/// Same tool tip as TelneVo.Library.GUI.MaximToolTip.
/// </summary>
public class SydaTra : TelneVo.Library.GUI.MaximToolTip
{
    public SydaTra()
    {
    }

    public SydaTra(IContainer container)
        : base(container)
    {
    }
}
