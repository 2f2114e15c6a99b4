using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// The program's tool tip: shown a little longer than the default, designers create it with or
/// without a container.
/// </summary>
public class MaximToolTip : ToolTip
{
    public MaximToolTip()
    {
        this.AutoPopDelay = 10000;
    }

    public MaximToolTip(IContainer container)
        : base(container)
    {
        this.AutoPopDelay = 10000;
    }
}
