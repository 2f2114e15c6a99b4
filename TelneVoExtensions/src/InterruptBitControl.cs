using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LookAndFeel;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions;

/// <summary>
/// One interrupt flag on a line: bit index, name, value, a detected mark, and the Mask and Clear
/// buttons, which raise MaskButtonClick and ClearButtonClick for the box to act on.
/// </summary>
[ToolboxItem(false)]
public class InterruptBitControl : TelneVoUserControlBase, IBusyFlagContainer
{
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
    private Label m_LabelIndex = new Label();
    private Label m_LabelName = new Label();
    private Label m_LabelValue = new Label();
    private Label m_LabelDetected = new Label();
    private ADIButton m_ButtonMask = new ADIButton();
    private ADIButton m_ButtonClear = new ADIButton();

    private bool m_Detected;
    private bool m_Masked;
    private bool m_Ovr;
    private bool m_Dirty;
    private bool m_Busy;

    public event EventHandler ClearButtonClick;
    public event EventHandler MaskButtonClick;

    public InterruptBitControl(InterruptBitTuple bitTuple)
    {
        Bit = bitTuple;

        this.SuspendLayout();
        m_TableLayoutPanel.SuspendLayout();

        m_LabelIndex.AutoSize = true;
        m_LabelIndex.Anchor = AnchorStyles.Left;
        m_LabelIndex.Text = bitTuple.IntBit == null ? "" : "[" + bitTuple.IntBit.GetBitIndexString() + "]";

        m_LabelName.AutoSize = true;
        m_LabelName.Anchor = AnchorStyles.Left;

        m_LabelValue.AutoSize = true;
        m_LabelValue.Anchor = AnchorStyles.Left;
        m_LabelValue.Font = CommonFont.Monospace(9, FontStyle.Regular);

        m_LabelDetected.AutoSize = true;
        m_LabelDetected.Anchor = AnchorStyles.Left;
        m_LabelDetected.Font = CommonFont.Context(9, FontStyle.Bold);

        m_ButtonMask.AutoSize = true;
        m_ButtonMask.Anchor = AnchorStyles.Left;
        m_ButtonMask.Click += (_sender, _e) => MaskButtonClick?.Invoke(this, EventArgs.Empty);

        m_ButtonClear.AutoSize = true;
        m_ButtonClear.Anchor = AnchorStyles.Left;
        m_ButtonClear.Text = "Clear";
        m_ButtonClear.Click += (_sender, _e) => ClearButtonClick?.Invoke(this, EventArgs.Empty);

        m_TableLayoutPanel.AutoSize = true;
        m_TableLayoutPanel.Dock = DockStyle.Fill;
        m_TableLayoutPanel.Margin = Padding.Empty;
        m_TableLayoutPanel.ColumnCount = 6;
        m_TableLayoutPanel.RowCount = 1;
        for (int i = 0; i < 6; i++)
            m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        m_TableLayoutPanel.Controls.Add(m_LabelIndex, 0, 0);
        m_TableLayoutPanel.Controls.Add(m_LabelName, 1, 0);
        m_TableLayoutPanel.Controls.Add(m_LabelDetected, 2, 0);
        m_TableLayoutPanel.Controls.Add(m_LabelValue, 3, 0);
        m_TableLayoutPanel.Controls.Add(m_ButtonMask, 4, 0);
        m_TableLayoutPanel.Controls.Add(m_ButtonClear, 5, 0);
        this.Controls.Add(m_TableLayoutPanel);

        this.Name = bitTuple.DisplayName;
        updateState();

        m_TableLayoutPanel.ResumeLayout(false);
        m_TableLayoutPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// The flag's interrupt, mask and clear bits.
    /// </summary>
    [Browsable(false)]
    public BitTuple Bit { get; private set; }

    /// <summary>
    /// The name shown for the flag: "$BITDESC" shows the interrupt bit's description, no name its
    /// bit name.
    /// </summary>
    [Browsable(false)]
    public new string Name
    {
        get { return m_LabelName.Text; }
        set
        {
            var intBit = ((InterruptBitTuple)Bit).IntBit;
            var text = value;
            if (text == "$BITDESC" && intBit != null)
                text = intBit.Description.IsMeaningful() ? intBit.Description : intBit.Name;
            else if (text.IsNotMeaningful() && intBit != null)
                text = intBit.Name;

            base.Name = text;
            m_LabelName.Text = text;
        }
    }

    internal Label NameLabel => m_LabelName;

    public bool IndexVisible { get { return m_LabelIndex.Visible; } set { m_LabelIndex.Visible = value; } }

    public bool NameVisible { get { return m_LabelName.Visible; } set { m_LabelName.Visible = value; } }

    /// <summary>
    /// Whether the flag is cleared by writing its clear bit; only then Clear is shown.
    /// </summary>
    public bool ClearOnWrite { get { return m_ButtonClear.Visible; } set { m_ButtonClear.Visible = value; } }

    /// <summary>
    /// Whether the flag has a mask bit; only then Mask is shown.
    /// </summary>
    public bool Maskable { get { return m_ButtonMask.Visible; } set { m_ButtonMask.Visible = value; } }

    public string ValueText { get { return m_LabelValue.Text; } set { m_LabelValue.Text = value; } }

    public bool Detected { get { return m_Detected; } set { m_Detected = value; updateState(); } }

    public bool Masked { get { return m_Masked; } set { m_Masked = value; updateState(); } }

    /// <summary>
    /// The value is a user override not yet written; shown in italics.
    /// </summary>
    public bool Ovr { get { return m_Ovr; } set { m_Ovr = value; updateState(); } }

    /// <summary>
    /// The value differs from the device; shown in bold.
    /// </summary>
    public bool Dirty { get { return m_Dirty; } set { m_Dirty = value; updateState(); } }

    /// <summary>
    /// While busy the buttons are disabled.
    /// </summary>
    [Browsable(false)]
    public bool Busy { get { return m_Busy; } set { m_Busy = value; updateState(); } }

    private void updateState()
    {
        m_LabelDetected.Text = m_Detected ? "\u25CF" : "\u25CB";
        m_LabelDetected.ForeColor = m_Detected ? MaximColors.Error : MaximColors.Outline;

        m_ButtonMask.Text = m_Masked ? "Unmask" : "Mask";

        var style = (m_Dirty ? FontStyle.Bold : FontStyle.Regular) | (m_Ovr ? FontStyle.Italic : FontStyle.Regular);
        m_LabelName.Font = CommonFont.Context(9, style);
        m_LabelName.ForeColor = m_Masked ? SystemColors.GrayText : MaximColors.MainText;

        m_ButtonMask.Enabled = !m_Busy;
        m_ButtonClear.Enabled = !m_Busy;
    }
}

public static class InterruptBitControlExtension
{
    /// <summary>
    /// Gives every control's name column the width of the widest name, so the columns line up.
    /// </summary>
    public static void DistributeNameColumns(this IEnumerable<InterruptBitControl> bitControls)
    {
        var controls = bitControls.ToArray();
        if (controls.Length == 0) return;

        // Measured in the widest style a name takes (dirty and override), so no name wraps.
        var font = CommonFont.Context(9, FontStyle.Bold | FontStyle.Italic);
        var width = controls.Max(_control => TextRenderer.MeasureText(_control.NameLabel.Text, font).Width);
        foreach (var control in controls)
            control.NameLabel.MinimumSize = new Size(width, 0);
    }
}
