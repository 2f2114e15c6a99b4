using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Shows the user configuration file: its path and its sections with their values.
/// </summary>
public class UserConfigForm : TelneVoFormBase
{
    private readonly TextBox m_TextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

    public UserConfigForm()
    {
        var path = AppData.UserConfigs.FilePath;

        this.Text = "User Configuration";
        this.ClientSize = new Size(560, 400);
        m_TextBox.Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular);
        // The text is read once, when the form is built. Lone LF become CRLF so the TextBox breaks
        // the lines. CRLF is turned into LF first so that it isn't doubled.
        m_TextBox.Text = "# " + path + "\r\n\r\n" + (File.Exists(path) ? File.ReadAllText(path).Replace("\r\n", "\n").Replace("\n", "\r\n") : "# (no values saved: all defaults)");
        this.Controls.Add(m_TextBox);
    }
}
