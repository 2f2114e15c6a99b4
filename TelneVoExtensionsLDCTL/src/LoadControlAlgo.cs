using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using TelneVo.Library.GUI;
using GroupBox = TelneVo.Library.GUI.GroupBox;
using TableLayoutPanel = TelneVo.Library.GUI.TableLayoutPanel;

namespace TelneVo.Extensions.LDCTL;

/// <summary>
/// One way of setting a channel's load current: a track bar between a lower and an upper limit
/// that the user keeps inside the range [MinCurrent_mA, MaxCurrent_mA]. The track bar moves in
/// steps of 1 / LoadCurrentCoeff mA, and currents show in the numeric format LoadCurrentFloating
/// ("F3" gives three decimals). An optional toggle button (SetToggleButton) sits beside the
/// Enable box; its changes are passed on as ToggleButtonChanged with this algorithm as sender.
/// </summary>
[ToolboxItem(false)]
public class LoadControlAlgo : TelneVoUserControlBase
{
    private double m_MinCurrent_mA;
    private double m_MaxCurrent_mA;
    private double m_LowerLimit_mA;
    private double m_UpperLimit_mA;
    private double m_LoadCurrent_mA;
    private double m_Coeff = 1;
    private string m_Floating = "F3";
    private ToggleButton m_ToggleButton;
    private bool m_Updating;

    private readonly GroupBox m_GroupBox = new GroupBox();
    private readonly TableLayoutPanel m_Table = new TableLayoutPanel();
    private readonly LookAndFeel.ADICheckBox m_CheckBoxEnable = new LookAndFeel.ADICheckBox();
    private readonly FlowLayoutPanel m_PanelToggle = new FlowLayoutPanel();
    private readonly Label m_LabelRange = new Label();
    private readonly NumericUpDown m_NumLowerLimit = new NumericUpDown();
    private readonly NumericUpDown m_NumUpperLimit = new NumericUpDown();
    private readonly TrackBar m_HTrackBar = new TrackBar();
    private readonly Label m_LabelLoadCurrent = new Label();

    /// <summary>
    /// Raised when the shared toggle button changes; the sender is this algorithm.
    /// </summary>
    public event EventHandler ToggleButtonChanged;

    /// <summary>
    /// Raised when the user checks Enable.
    /// </summary>
    internal event EventHandler EnableChecked;

    /// <summary>
    /// Raised when the user moves the track bar to a load current.
    /// </summary>
    internal event EventHandler LoadCurrentChanged;

    public LoadControlAlgo(string title)
    {
        m_GroupBox.Text = title;
        m_GroupBox.AutoSize = true;
        m_GroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;

        m_Table.AutoSize = true;
        m_Table.Location = new System.Drawing.Point(6, 20);
        m_Table.ColumnCount = 4;

        m_CheckBoxEnable.Text = "Enable";
        m_CheckBoxEnable.AutoSize = true;
        m_CheckBoxEnable.CheckedChanged += m_CheckBoxEnable_CheckedChanged;

        m_PanelToggle.AutoSize = true;

        m_LabelRange.AutoSize = true;
        m_LabelLoadCurrent.AutoSize = true;

        m_NumLowerLimit.ValueChanged += m_NumLimit_ValueChanged;
        m_NumUpperLimit.ValueChanged += m_NumLimit_ValueChanged;

        m_HTrackBar.Width = 400;
        m_HTrackBar.Enabled = false;
        m_HTrackBar.Scroll += m_HTrackBar_Scroll;

        m_Table.Controls.Add(m_CheckBoxEnable, 0, 0);
        m_Table.Controls.Add(m_PanelToggle, 1, 0);
        m_Table.SetColumnSpan(m_PanelToggle, 3);
        m_Table.Controls.Add(m_LabelRange, 0, 1);
        m_Table.SetColumnSpan(m_LabelRange, 4);
        m_Table.Controls.Add(new Label { Text = "Lower limit (mA)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
        m_Table.Controls.Add(m_NumLowerLimit, 1, 2);
        m_Table.Controls.Add(new Label { Text = "Upper limit (mA)", AutoSize = true, Anchor = AnchorStyles.Left }, 2, 2);
        m_Table.Controls.Add(m_NumUpperLimit, 3, 2);
        m_Table.Controls.Add(m_HTrackBar, 0, 3);
        m_Table.SetColumnSpan(m_HTrackBar, 4);
        m_Table.Controls.Add(m_LabelLoadCurrent, 0, 4);
        m_Table.SetColumnSpan(m_LabelLoadCurrent, 4);

        m_GroupBox.Controls.Add(m_Table);
        this.Controls.Add(m_GroupBox);
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

        refreshLimits();
    }

    /// <summary>
    /// Places the toggle button beside the Enable box and passes its changes on as
    /// ToggleButtonChanged.
    /// </summary>
    public ToggleButton SetToggleButton
    {
        set
        {
            if (m_ToggleButton != null)
                m_ToggleButton.CheckedChanged -= m_ToggleButton_CheckedChanged;

            m_ToggleButton = value;
            m_PanelToggle.Controls.Clear();

            if (m_ToggleButton == null)
                return;

            m_ToggleButton.AutoSize = true;
            m_PanelToggle.Controls.Add(m_ToggleButton);
            m_ToggleButton.CheckedChanged += m_ToggleButton_CheckedChanged;
        }
    }

    public bool ToggleButtonChecked
    {
        get { return m_ToggleButton != null && m_ToggleButton.Checked; }
    }

    public double MinCurrent_mA
    {
        get { return m_MinCurrent_mA; }
        set { m_MinCurrent_mA = value; refreshLimits(); }
    }

    public double MaxCurrent_mA
    {
        get { return m_MaxCurrent_mA; }
        set { m_MaxCurrent_mA = value; refreshLimits(); }
    }

    public double LoadCurrentLowerLimit_mA
    {
        get { return m_LowerLimit_mA; }
        set { m_LowerLimit_mA = value; refreshLimits(); }
    }

    public double LoadCurrentUpperLimit_mA
    {
        get { return m_UpperLimit_mA; }
        set { m_UpperLimit_mA = value; refreshLimits(); }
    }

    /// <summary>
    /// Track bar steps per mA.
    /// </summary>
    public double LoadCurrentCoeff
    {
        get { return m_Coeff; }
        set { m_Coeff = value; }
    }

    /// <summary>
    /// Numeric format of the currents shown, e.g. "F3".
    /// </summary>
    public string LoadCurrentFloating
    {
        get { return m_Floating; }
        set { m_Floating = value; refreshLimits(); }
    }

    /// <summary>
    /// The load current the track bar sets; UpdateHTrackBar keeps it between the limits.
    /// </summary>
    public double LoadCurrent_mA
    {
        get { return m_LoadCurrent_mA; }
        set { m_LoadCurrent_mA = value; UpdateHTrackBar(); }
    }

    /// <summary>
    /// Spans the track bar over the limits in steps of 1 / LoadCurrentCoeff mA and moves the load
    /// current into them.
    /// </summary>
    public void UpdateHTrackBar()
    {
        var lower = toSteps(m_LowerLimit_mA);
        var upper = Math.Max(lower, toSteps(m_UpperLimit_mA));

        m_HTrackBar.Maximum = upper;
        m_HTrackBar.Minimum = lower;
        m_HTrackBar.TickFrequency = Math.Max(1, (upper - lower) / 10);
        m_HTrackBar.Value = Math.Min(upper, Math.Max(lower, toSteps(m_LoadCurrent_mA)));

        m_LoadCurrent_mA = m_HTrackBar.Value / m_Coeff;
        m_LabelLoadCurrent.Text = "Load current: " + format(m_LoadCurrent_mA) + " mA";
    }

    private int toSteps(double current_mA)
    {
        return (int)Math.Round(current_mA * m_Coeff);
    }

    private string format(double current_mA)
    {
        return current_mA.ToString(m_Floating, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Shows the range and puts its bounds on the limit boxes, which show the limits held inside
    /// them.
    /// </summary>
    private void refreshLimits()
    {
        m_Updating = true;

        try
        {
            var min = (decimal)m_MinCurrent_mA;
            var max = (decimal)Math.Max(m_MinCurrent_mA, m_MaxCurrent_mA);
            int decimals;
            if (!int.TryParse(m_Floating.Substring(1), out decimals))
                decimals = 0;

            foreach (var num in new[] { m_NumLowerLimit, m_NumUpperLimit })
            {
                num.DecimalPlaces = decimals;
                num.Minimum = min;
                num.Maximum = max;
            }

            m_NumLowerLimit.Value = Math.Min(max, Math.Max(min, (decimal)m_LowerLimit_mA));
            m_NumUpperLimit.Value = Math.Min(max, Math.Max(min, (decimal)m_UpperLimit_mA));

            m_LabelRange.Text = "Range: " + format(m_MinCurrent_mA) + " ~ " + format(m_MaxCurrent_mA) + " mA";
        }
        finally
        {
            m_Updating = false;
        }
    }

    private void m_NumLimit_ValueChanged(object sender, EventArgs e)
    {
        if (m_Updating)
            return;

        m_LowerLimit_mA = (double)m_NumLowerLimit.Value;
        m_UpperLimit_mA = (double)m_NumUpperLimit.Value;
        UpdateHTrackBar();
    }

    private void m_HTrackBar_Scroll(object sender, EventArgs e)
    {
        m_LoadCurrent_mA = m_HTrackBar.Value / m_Coeff;
        m_LabelLoadCurrent.Text = "Load current: " + format(m_LoadCurrent_mA) + " mA";
        LoadCurrentChanged?.Invoke(this, EventArgs.Empty);
    }

    private void m_CheckBoxEnable_CheckedChanged(object sender, EventArgs e)
    {
        m_HTrackBar.Enabled = m_CheckBoxEnable.Checked;

        if (m_CheckBoxEnable.Checked)
            EnableChecked?.Invoke(this, EventArgs.Empty);
    }

    private void m_ToggleButton_CheckedChanged(object sender, EventArgs e)
    {
        ToggleButtonChanged?.Invoke(this, e);
    }
}
