using System;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A check box drawn as a push button whose text shows its state: TextOnChecked while checked,
/// TextOnUnchecked otherwise.
/// </summary>
public class ToggleButton : CheckBox
{
    private string m_TextOnChecked = "";
    private string m_TextOnUnchecked = "";

    public ToggleButton()
    {
        this.Appearance = Appearance.Button;
        this.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
    }

    public string TextOnChecked
    {
        get { return m_TextOnChecked; }
        set { m_TextOnChecked = value; updateText(); }
    }

    public string TextOnUnchecked
    {
        get { return m_TextOnUnchecked; }
        set { m_TextOnUnchecked = value; updateText(); }
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
        updateText();
        base.OnCheckedChanged(e);
    }

    private void updateText()
    {
        this.Text = this.Checked ? m_TextOnChecked : m_TextOnUnchecked;
    }
}
