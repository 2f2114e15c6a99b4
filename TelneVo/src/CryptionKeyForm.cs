using System.Drawing;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo;

/// <summary>
/// Asks for the key of an encryption.
/// </summary>
public class CryptionKeyForm : TelneVoFormBase
{
    /// <summary>
    /// The key is returned exactly as typed, without trimming or checking.
    /// </summary>
    private readonly TextBox m_TextBoxKey = new TextBox { Dock = DockStyle.Top, Name = "m_TextBoxKey" };

    public CryptionKeyForm()
    {
        // Each button's DialogResult closes the dialog, so no click handlers are needed. Enter
        // maps to OK and Esc to Cancel.
        var ok = new LookAndFeel.ADIButton { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        var cancel = new LookAndFeel.ADIButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };

        buttons.Controls.Add(ok);
        buttons.Controls.Add(cancel);

        this.Text = "Encryption Key";
        this.ClientSize = new Size(320, 80);
        this.Padding = new Padding(8);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.StartPosition = FormStartPosition.CenterParent;
        this.AcceptButton = ok;
        this.CancelButton = cancel;
        this.Controls.Add(buttons);
        this.Controls.Add(m_TextBoxKey);
    }

    public string Key => m_TextBoxKey.Text;
}
