using System;
using System.ComponentModel;

using TelneVo.Library.GUI;

namespace TelneVo.Extensions;

/// <summary>
/// The header above a page of UI boxes: it raises ReadClick, WriteClick, ResetClick and
/// AutoReadClick for the page, which does the work. Subclasses hold the buttons and show the
/// state set here.
/// </summary>
[ToolboxItem(false)]
internal class UIBoxPageHeader : TelneVoUserControlBase
{
    private bool m_AutoReadUIVisible = true;
    private bool m_DisableHeader;
    private bool m_AutoReading;

    public event EventHandler ReadClick;
    public event EventHandler WriteClick;
    public event EventHandler ResetClick;
    public event EventHandler AutoReadClick;

    /// <summary>
    /// Whether the auto-read controls are shown.
    /// </summary>
    [Browsable(false)]
    public bool AutoReadUIVisible
    {
        get { return m_AutoReadUIVisible; }
        set { m_AutoReadUIVisible = value; UpdateHeader(); }
    }

    /// <summary>
    /// When set, the header's buttons stay disabled.
    /// </summary>
    [Browsable(false)]
    public bool DisableHeader
    {
        get { return m_DisableHeader; }
        set { m_DisableHeader = value; UpdateHeader(); }
    }

    /// <summary>
    /// Whether the page is auto-reading now; set by the page when its worker starts and ends.
    /// </summary>
    [Browsable(false)]
    public bool AutoReading
    {
        get { return m_AutoReading; }
        set { m_AutoReading = value; UpdateHeader(); }
    }

    /// <summary>
    /// Shows the state above on the subclass's controls.
    /// </summary>
    protected virtual void UpdateHeader()
    {
    }

    protected void OnReadClick(object sender, EventArgs e) => ReadClick?.Invoke(this, e);

    protected void OnWriteClick(object sender, EventArgs e) => WriteClick?.Invoke(this, e);

    protected void OnResetClick(object sender, EventArgs e) => ResetClick?.Invoke(this, e);

    protected void OnAutoReadClick(object sender, EventArgs e) => AutoReadClick?.Invoke(this, e);
}
