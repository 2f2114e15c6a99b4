using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Base of the program's user controls: the common font and DPI scaling.
/// </summary>
[ToolboxItem(false)]
public class TelneVoUserControlBase : UserControl
{
    public TelneVoUserControlBase()
    {
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Font = LookAndFeel.CommonFont.Context(9, FontStyle.Regular);
    }
}
