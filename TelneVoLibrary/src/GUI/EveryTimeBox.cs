using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// "Every [time] ms": a period in milliseconds between MinTime and MaxTime (0 means no upper
/// limit), optionally switched on and off by a check box in front of it.
/// </summary>
[ToolboxItem(true)]
public class EveryTimeBox : TelneVoUserControlBase
{
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
    private CheckBox m_CheckBox = new CheckBox();
    private Label m_LabelEvery = new Label();
    private IntegerUpDown m_IntegerUpDown = new IntegerUpDown();
    private Label m_LabelUnit = new Label();
    private int m_MinTime = 100;
    /// <summary>
    /// 0 means no upper limit.
    /// </summary>
    private int m_MaxTime = 0;

    public event EventHandler CheckedChanged;
    public event EventHandler TimeValueChanged;

    public EveryTimeBox()
    {
        this.SuspendLayout();
        m_TableLayoutPanel.SuspendLayout();

        m_CheckBox.Text = "Every";
        m_CheckBox.AutoSize = true;
        m_CheckBox.Anchor = AnchorStyles.Left;
        // Hidden by default; the "every" label shows instead and Checked stays true.
        m_CheckBox.Visible = false;
        m_CheckBox.CheckedChanged += (_sender, _e) => CheckedChanged?.Invoke(this, EventArgs.Empty);

        m_LabelEvery.Text = "every";
        m_LabelEvery.AutoSize = true;
        m_LabelEvery.Anchor = AnchorStyles.Left;

        m_IntegerUpDown.Increment = 100;
        m_IntegerUpDown.Width = 64;
        m_IntegerUpDown.Anchor = AnchorStyles.Left;
        m_IntegerUpDown.TextAlign = HorizontalAlignment.Right;
        m_IntegerUpDown.ValueChanged += (_sender, _e) => TimeValueChanged?.Invoke(this, EventArgs.Empty);

        m_LabelUnit.Text = "ms";
        m_LabelUnit.AutoSize = true;
        m_LabelUnit.Anchor = AnchorStyles.Left;

        m_TableLayoutPanel.AutoSize = true;
        m_TableLayoutPanel.Dock = DockStyle.Fill;
        m_TableLayoutPanel.Margin = Padding.Empty;
        m_TableLayoutPanel.ColumnCount = 4;
        m_TableLayoutPanel.RowCount = 1;
        for (int i = 0; i < 4; i++) m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        m_TableLayoutPanel.Controls.Add(m_CheckBox, 0, 0);
        m_TableLayoutPanel.Controls.Add(m_LabelEvery, 1, 0);
        m_TableLayoutPanel.Controls.Add(m_IntegerUpDown, 2, 0);
        m_TableLayoutPanel.Controls.Add(m_LabelUnit, 3, 0);
        this.Controls.Add(m_TableLayoutPanel);

        // Limits go in before the start value, so 1000 lands inside 100 and no upper limit.
        applyLimits();
        m_IntegerUpDown.Value = 1000;

        m_TableLayoutPanel.ResumeLayout(false);
        m_TableLayoutPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// The period in milliseconds, kept between MinTime and MaxTime.
    /// </summary>
    [DefaultValue(1000)]
    public int TimeValue
    {
        get { return m_IntegerUpDown.Value; }
        // Clamped before assigning; with MinTime 100, setting 50 gives 100.
        set { m_IntegerUpDown.Value = clamp(value); }
    }

    [DefaultValue(100)]
    public int MinTime
    {
        get { return m_MinTime; }
        set { m_MinTime = value; applyLimits(); }
    }

    /// <summary>
    /// The longest period; 0 means no limit.
    /// </summary>
    [DefaultValue(0)]
    public int MaxTime
    {
        get { return m_MaxTime; }
        set { m_MaxTime = value; applyLimits(); }
    }

    /// <summary>
    /// Whether the period is switched on; always true while the check box is hidden.
    /// </summary>
    [DefaultValue(false)]
    public bool Checked
    {
        get { return !m_CheckBox.Visible || m_CheckBox.Checked; }
        set { m_CheckBox.Checked = value; }
    }

    [DefaultValue(false)]
    public bool CheckBoxVisible
    {
        get { return m_CheckBox.Visible; }
        // The check box and the "every" label take turns; exactly one shows.
        set { m_CheckBox.Visible = value; m_LabelEvery.Visible = !value; }
    }

    [DefaultValue("Every")]
    public string CheckBoxText
    {
        get { return m_CheckBox.Text; }
        set { m_CheckBox.Text = value; }
    }

    private void applyLimits()
    {
        // Clamp to the new limits first, then set the value while the range is wide open. The
        // narrowing that follows never has to move it, whatever the old limits were.
        var value = clamp(m_IntegerUpDown.Value);
        m_IntegerUpDown.Minimum = 0;
        m_IntegerUpDown.Maximum = int.MaxValue;
        m_IntegerUpDown.Value = value;
        m_IntegerUpDown.Minimum = m_MinTime;
        m_IntegerUpDown.Maximum = m_MaxTime > 0 ? m_MaxTime : int.MaxValue;
    }

    private int clamp(int value)
    {
        if (value < m_MinTime) value = m_MinTime;
        // The upper bound applies only when MaxTime > 0; with 100..5000, 7000 becomes 5000.
        if (m_MaxTime > 0 && value > m_MaxTime) value = m_MaxTime;
        return value;
    }
}
