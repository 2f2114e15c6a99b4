using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Base of the program's forms: the common font and DPI scaling.
/// </summary>
public class TelneVoFormBase : Form
{
    public TelneVoFormBase()
    {
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Font = LookAndFeel.CommonFont.Context(9, FontStyle.Regular);
    }
}
