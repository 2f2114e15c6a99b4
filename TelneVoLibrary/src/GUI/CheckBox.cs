using System.Drawing;

namespace TelneVo.Library.GUI;

/// <summary>
/// The library's check box, in the common font.
/// </summary>
public class CheckBox : System.Windows.Forms.CheckBox
{
    public CheckBox()
    {
        this.Font = LookAndFeel.CommonFont.Context(9, FontStyle.Regular);
    }
}
