using System;
using System.Collections.Generic;

namespace TelneVo.Extensions;

/// <summary>
/// An entry a client offers to its host's tool bar: text, enabled state, a tag and a click.
/// </summary>
public class ExtClientMenuItem
{
    private string m_Text;
    private bool m_Enabled = true;

    /// <summary>
    /// Raised when Text, Enabled or Checked change, so the host can redraw the entry.
    /// </summary>
    public event EventHandler Changed;

    public event EventHandler Click;

    public object Tag { get; set; }

    public string Text
    {
        get { return m_Text; }
        set { m_Text = value; OnChanged(); }
    }

    public bool Enabled
    {
        get { return m_Enabled; }
        set { m_Enabled = value; OnChanged(); }
    }

    public void PerformClick()
    {
        if (Enabled)
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    protected void OnChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// A tool bar button; with MenuItems it also drops down a menu.
/// </summary>
public class ExtClientButton : ExtClientMenuItem
{
    public List<ExtClientMenu> MenuItems { get; } = new List<ExtClientMenu>();
}

/// <summary>
/// A line between tool bar buttons.
/// </summary>
public class ExtClientButtonSeparator : ExtClientButton
{
}

/// <summary>
/// An entry of a button's drop-down menu; with CheckBox it shows Checked.
/// </summary>
public class ExtClientMenu : ExtClientMenuItem
{
    private bool m_Checked;

    /// <summary>
    /// Raised just before the drop-down menu holding this entry opens.
    /// </summary>
    public event EventHandler Opening;

    public bool CheckBox { get; set; }

    public bool Checked
    {
        get { return m_Checked; }
        set { m_Checked = value; OnChanged(); }
    }

    internal void RaiseOpening()
    {
        Opening?.Invoke(this, EventArgs.Empty);
    }
}
