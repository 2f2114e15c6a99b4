using System.Drawing;
using System.Windows.Forms;

namespace LookAndFeel;

/// <summary>
/// The program's tab control, in the common font.
/// </summary>
public class ADITabControl : TabControl
{
    public ADITabControl()
    {
        this.Font = CommonFont.Context(9, FontStyle.Regular);
    }
}
