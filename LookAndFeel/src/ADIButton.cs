using System.Drawing;
using System.Windows.Forms;

namespace LookAndFeel;

/// <summary>
/// The program's push button: flat, in the palette's blue. RALDARENButton is the same button
/// under another name.
/// </summary>
public class ADIButton : Button
{
    public ADIButton()
    {
        this.FlatStyle = FlatStyle.Flat;
        this.FlatAppearance.BorderColor = TelneVo.Library.GUI.MaximColors.ADIBlue;
        this.BackColor = Color.White;
        this.ForeColor = TelneVo.Library.GUI.MaximColors.ADIBlue;
        this.Font = CommonFont.Context(9, FontStyle.Regular);
        this.UseVisualStyleBackColor = false;
    }
}

/// <summary>
/// Same button as ADIButton.
/// </summary>
public class RALDARENButton : ADIButton
{
}
