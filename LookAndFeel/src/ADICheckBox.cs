using System.Drawing;
using System.Windows.Forms;

namespace LookAndFeel;

/// <summary>
/// The program's check box: flat, common font.
/// </summary>
public class ADICheckBox : CheckBox
{
    public ADICheckBox()
    {
        this.FlatStyle = FlatStyle.Flat;
        this.Font = CommonFont.Context(9, FontStyle.Regular);
    }
}
