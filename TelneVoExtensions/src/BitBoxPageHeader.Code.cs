using System.ComponentModel;

namespace TelneVo.Extensions;

/// <summary>
/// The working half of the bit box page header: the buttons raise the header events, and the
/// page's settings enable them and feed the auto-read options.
/// </summary>
internal partial class BitBoxPageHeader
{
    private bool m_Readable = true;
    private bool m_Writeable = true;
    private bool m_Resetable = true;

    public BitBoxPageHeader()
    {
        this.InitializeComponent();

        this.m_ButtonRead.Click += this.OnReadClick;
        this.m_ButtonWrite.Click += this.OnWriteClick;
        this.m_ButtonReset.Click += this.OnResetClick;
        this.m_ButtonAutoRead.Click += this.OnAutoReadClick;

        this.UpdateHeader();
    }

    /// <summary>
    /// Whether the tab has something to read; Read and Auto-Read are enabled only then.
    /// </summary>
    [Browsable(false)]
    public bool Readable
    {
        get { return m_Readable; }
        set { m_Readable = value; UpdateHeader(); }
    }

    [Browsable(false)]
    public bool Writeable
    {
        get { return m_Writeable; }
        set { m_Writeable = value; UpdateHeader(); }
    }

    [Browsable(false)]
    public bool Resetable
    {
        get { return m_Resetable; }
        set { m_Resetable = value; UpdateHeader(); }
    }

    /// <summary>
    /// Whether the tab holds clear-on-read registers; only then the "Include R/C Registers"
    /// option is shown.
    /// </summary>
    [Browsable(false)]
    public bool IncludeRCRegisters
    {
        get { return this.m_CheckBoxIncludeRCRegisters.Visible; }
        set { this.m_CheckBoxIncludeRCRegisters.Visible = value; }
    }

    /// <summary>
    /// Whether auto-read also reads the clear-on-read registers.
    /// </summary>
    [Browsable(false)]
    public bool AutoReadIncludeRCRegisters
    {
        get { return this.m_CheckBoxIncludeRCRegisters.Visible && this.m_CheckBoxIncludeRCRegisters.Checked; }
    }

    /// <summary>
    /// The auto-read interval in milliseconds.
    /// </summary>
    [Browsable(false)]
    public int AutoReadFreq
    {
        get { return this.m_EveryTimeBox.TimeValue; }
        set { this.m_EveryTimeBox.TimeValue = value; }
    }

    /// <summary>
    /// While auto-reading, only the auto-read button (which stops it) and the interval stay
    /// enabled; the R/C option is fixed when auto-read starts.
    /// </summary>
    protected override void UpdateHeader()
    {
        if (this.m_ButtonRead == null)
        {
            return;
        }

        var idle = !this.DisableHeader && !this.AutoReading;

        this.m_ButtonRead.Enabled = idle && m_Readable;
        this.m_ButtonWrite.Enabled = idle && m_Writeable;
        this.m_ButtonReset.Enabled = idle && m_Resetable;

        this.m_TableLayoutPanelAutoRead.Visible = this.AutoReadUIVisible;
        this.m_ButtonAutoRead.Text = this.AutoReading ? "Stop Auto-Read" : "Auto-Read";
        this.m_ButtonAutoRead.Enabled = !this.DisableHeader && m_Readable;
        this.m_CheckBoxIncludeRCRegisters.Enabled = !this.AutoReading;
        this.m_ToolTip.SetToolTip(this.m_ButtonAutoRead, this.AutoReading ? "Stop reading the tab periodically" : "Read all readable in tab periodically");
    }
}
