/*
 * Provides a read-only, monospace log view with Enable and Auto Scroll check boxes under it.
 * Either AppendLog overload formats its text on the calling thread. The text then reaches append
 * on the UI thread, through BeginInvoke when the caller is on another thread. append splits the
 * text into lines and writes each piece through write in its own colour, adding a timestamp when
 * one is set. m_AtLineStart remembers across calls whether the next text begins a new line.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A read-only log text box: AppendLog adds coloured text while "Enable" is checked, and the box
/// follows the end while "Auto Scroll" is checked. With a TimestampColor set, each new line starts
/// with the time in that colour.
/// </summary>
[ToolboxItem(true)]
public class TextLogBox : TelneVoUserControlBase
{
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
    private RichTextBox m_RichTextBox = new RichTextBox();
    private FlowLayoutPanel m_FlowLayoutPanelOptions = new FlowLayoutPanel();
    private CheckBox m_CheckBoxEnable = new CheckBox();
    private CheckBox m_CheckBoxAutoScroll = new CheckBox();
    /// <summary>
    /// Starts true so the first logged text gets a timestamp. Across calls it lets a line built by
    /// several AppendLog calls get only one timestamp; for example "abc" then "def\n" gives one
    /// stamped line "abcdef".
    /// </summary>
    private bool m_AtLineStart = true;

    public TextLogBox()
    {
        this.SuspendLayout();

        m_RichTextBox.ReadOnly = true;
        m_RichTextBox.BackColor = Color.White;
        m_RichTextBox.Dock = DockStyle.Fill;
        m_RichTextBox.Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular);
        m_RichTextBox.WordWrap = false;

        m_CheckBoxEnable.Text = "Enable";
        m_CheckBoxEnable.AutoSize = true;
        m_CheckBoxEnable.Checked = true;
        m_CheckBoxAutoScroll.Text = "Auto Scroll";
        m_CheckBoxAutoScroll.AutoSize = true;
        m_CheckBoxAutoScroll.Checked = true;

        m_FlowLayoutPanelOptions.AutoSize = true;
        m_FlowLayoutPanelOptions.Dock = DockStyle.Fill;
        m_FlowLayoutPanelOptions.Margin = Padding.Empty;
        m_FlowLayoutPanelOptions.Controls.Add(m_CheckBoxEnable);
        m_FlowLayoutPanelOptions.Controls.Add(m_CheckBoxAutoScroll);

        m_TableLayoutPanel.Dock = DockStyle.Fill;
        m_TableLayoutPanel.ColumnCount = 1;
        m_TableLayoutPanel.RowCount = 2;
        m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        // The auto-size options row takes only the height its check boxes need, and the percent
        // row gives the rest to the text box.
        m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        m_TableLayoutPanel.Controls.Add(m_RichTextBox, 0, 0);
        m_TableLayoutPanel.Controls.Add(m_FlowLayoutPanelOptions, 0, 1);
        this.Controls.Add(m_TableLayoutPanel);

        this.ResumeLayout(false);
    }

    [DefaultValue(true)]
    public bool EnableCheckBoxChecked
    {
        get { return m_CheckBoxEnable.Checked; }
        set { m_CheckBoxEnable.Checked = value; }
    }

    [DefaultValue(true)]
    public bool EnableCheckBoxVisible
    {
        get { return m_CheckBoxEnable.Visible; }
        set { m_CheckBoxEnable.Visible = value; }
    }

    [DefaultValue(true)]
    public bool AutoScrollCheckBoxChecked
    {
        get { return m_CheckBoxAutoScroll.Checked; }
        set { m_CheckBoxAutoScroll.Checked = value; }
    }

    /// <summary>
    /// The colour of the time at the start of each line; Color.Empty writes no time.
    /// </summary>
    public Color TimestampColor { get; set; } = Color.Empty;

    public void AppendLog(string format, params object[] args)
    {
        // Without a colour, text uses the text box's own ForeColor.
        AppendLog(m_RichTextBox.ForeColor, format, args);
    }

    /// <summary>
    /// Appends the formatted text in color; callable from any thread.
    /// </summary>
    public void AppendLog(Color color, string format, params object[] args)
    {
        // With no args the format is written verbatim, so braces need no escaping; "{x}" is logged
        // as is, where string.Format would throw.
        var text = (args == null || args.Length == 0) ? format : string.Format(format, args);

        // BeginInvoke queues the append without waiting, and queued appends run on the UI thread
        // in the order they were posted.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new Action(() => append(color, text)));
        }
        else
        {
            append(color, text);
        }
    }

    private void append(Color color, string text)
    {
        // A disabled or empty append writes nothing and leaves m_AtLineStart as it was. Enable is
        // checked when the append runs on the UI thread.
        if (!m_CheckBoxEnable.Checked || string.IsNullOrEmpty(text)) return;

        // For example "a\r\nb\n" splits into "a", "b" and "". It writes "a", a newline, "b" and a
        // newline, and the trailing empty piece leaves m_AtLineStart true so the next text gets a
        // timestamp.
        var lines = text.Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
            {
                // Line breaks are written in the default colour, not the caller's.
                write(m_RichTextBox.ForeColor, Environment.NewLine);
                m_AtLineStart = true;
            }
            // Empty pieces get no timestamp, so blank lines stay blank.
            if (lines[i].Length == 0) continue;

            if (m_AtLineStart && !TimestampColor.IsEmpty)
                write(TimestampColor, DateTime.Now.ToString("[HH:mm:ss.fff] "));

            write(color, lines[i]);
            m_AtLineStart = false;
        }

        if (m_CheckBoxAutoScroll.Checked)
        {
            // Moves the caret to the end so ScrollToCaret brings the newest text into view.
            m_RichTextBox.SelectionStart = m_RichTextBox.TextLength;
            m_RichTextBox.ScrollToCaret();
        }
    }

    private void write(Color color, string text)
    {
        // An empty selection at the end makes the colour set next apply at the point where
        // AppendText adds the text, so earlier text keeps its colour.
        m_RichTextBox.SelectionStart = m_RichTextBox.TextLength;
        m_RichTextBox.SelectionLength = 0;
        m_RichTextBox.SelectionColor = color;
        m_RichTextBox.AppendText(text);
    }
}
