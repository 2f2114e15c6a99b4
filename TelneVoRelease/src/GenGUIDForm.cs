/*
 * Shows a product name box and a read-only GUID box; a fresh GUID is made when the form opens and
 * on each Generate click, and Copy puts it on the clipboard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo.Release;

/// <summary>
/// Makes a new GUID for a product and lets the user copy it.
/// </summary>
public class GenGUIDForm : TelneVoFormBase
{
    private readonly TextBox m_TextBoxProduct = new TextBox { Dock = DockStyle.Top };
    private readonly TextBox m_TextBoxGuid = new TextBox { Dock = DockStyle.Top, ReadOnly = true };

    public GenGUIDForm()
    {
        var generate = new LookAndFeel.ADIButton { Text = "Generate", Dock = DockStyle.Bottom };
        var copy = new LookAndFeel.ADIButton { Text = "Copy", Dock = DockStyle.Bottom };

        generate.Click += (_sender, _e) => Generate();
        copy.Click += (_sender, _e) => Clipboard.SetText(m_TextBoxGuid.Text);

        this.Text = "Generate GUID";
        this.ClientSize = new Size(380, 120);
        this.Padding = new Padding(8);
        // Added in reverse screen order, since WinForms docks later-added controls first, so the
        // product box ends up topmost.
        this.Controls.Add(copy);
        this.Controls.Add(generate);
        this.Controls.Add(m_TextBoxGuid);
        this.Controls.Add(m_TextBoxProduct);

        // Fills the GUID box before any click.
        Generate();
    }

    public string Product
    {
        get { return m_TextBoxProduct.Text; }
        set { m_TextBoxProduct.Text = value; }
    }

    private void Generate()
    {
        // Format "B" wraps the hyphenated hex digits in braces; the letters become capitals.
        m_TextBoxGuid.Text = System.Guid.NewGuid().ToString("B").ToUpperInvariant();
    }
}
