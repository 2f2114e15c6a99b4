/*
 * Keeps two numeric boxes in step with the gauge slave's EnvVars, which store RSENSE in ohms and
 * TASKPERIOD in seconds as invariant-culture strings. On HAL.Ready, onHALReady copies the stored
 * values into the boxes, or seeds each absent variable from its box's default, while m_Loading is
 * set so that the ValueChanged handlers neither write back nor announce. It then raises
 * RsenseChanged once. After that, each user edit writes the converted value to EnvVars and raises
 * the matching event. The two chart labels only display numbers that the owner sets.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The GUI Settings tab: the sense resistor (mΩ) and the gauge's task period (s) that the value
/// formulas use, kept in the gauge slave's EnvVars as RSENSE (Ω) and TASKPERIOD (s); a change
/// is stored there and announced by RsenseChanged or TaskPeriodChanged. It also shows the chart's
/// point settings.
/// </summary>
internal class GUISettingsPage : TelneVoUserControlBase
{
    /// <summary>
    /// The box shows milliohms and the variable holds ohms; for example, a box value of 10 is
    /// stored as "0.01".
    /// </summary>
    public const string RsenseEnvVar = "RSENSE";
    public const string TaskPeriodEnvVar = "TASKPERIOD";

    private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
    private NumericUpDown m_NumericRsense;
    private NumericUpDown m_NumericTaskPeriod;
    private Label m_LabelChartMaxPoint;
    private Label m_LabelChartPointPerMinute;
    /// <summary>
    /// Set only during onHALReady, so that loading values into the boxes is not treated as a user
    /// edit.
    /// </summary>
    private bool m_Loading;

    public event EventHandler RsenseChanged;
    public event EventHandler TaskPeriodChanged;

    public GUISettingsPage()
    {
        // These defaults, 10 mΩ and 0.175 s, are what a slave lacking the variables gets in
        // onHALReady.
        m_NumericRsense = new NumericUpDown { Name = "m_NumericRsense", DecimalPlaces = 3, Minimum = 0.001M, Maximum = 1000M, Increment = 0.5M, Value = 10M, Dock = DockStyle.Fill };
        m_NumericTaskPeriod = new NumericUpDown { Name = "m_NumericTaskPeriod", DecimalPlaces = 3, Minimum = 0.001M, Maximum = 100M, Increment = 0.1M, Value = 0.175M, Dock = DockStyle.Fill };
        m_LabelChartMaxPoint = new Label { AutoSize = true, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        m_LabelChartPointPerMinute = new Label { AutoSize = true, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        // Subscribed after the initial Values are assigned, so setting the defaults raises no
        // change.
        m_NumericRsense.ValueChanged += onRsenseValueChanged;
        m_NumericTaskPeriod.ValueChanged += onTaskPeriodValueChanged;

        m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel();
        m_TableLayoutPanelRoot.AutoSize = true;
        m_TableLayoutPanelRoot.Dock = DockStyle.Top;
        m_TableLayoutPanelRoot.ColumnCount = 2;
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
        addRow("Rsense (mΩ)", m_NumericRsense);
        addRow("Task period (s)", m_NumericTaskPeriod);
        addRow("Chart maximum points", m_LabelChartMaxPoint);
        addRow("Chart points per minute", m_LabelChartPointPerMinute);
        Controls.Add(m_TableLayoutPanelRoot);

        HAL.Ready += onHALReady;
    }

    /// <summary>
    /// Must be set before it is read, because the label starts empty and int.Parse throws a
    /// FormatException on empty text.
    /// </summary>
    public int ChartMaxPoint
    {
        get { return int.Parse(m_LabelChartMaxPoint.Text, CultureInfo.InvariantCulture); }
        set { m_LabelChartMaxPoint.Text = value.ToString(CultureInfo.InvariantCulture); }
    }

    public int ChartPointPerMinute
    {
        get { return int.Parse(m_LabelChartPointPerMinute.Text, CultureInfo.InvariantCulture); }
        set { m_LabelChartPointPerMinute.Text = value.ToString(CultureInfo.InvariantCulture); }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            HAL.Ready -= onHALReady;
        base.Dispose(disposing);
    }

    private void addRow(string caption, Control control)
    {
        // The post-increment yields the old count as this row's index; for example, the first call
        // uses row 0 and leaves RowCount at 1.
        var row = m_TableLayoutPanelRoot.RowCount++;
        m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        m_TableLayoutPanelRoot.Controls.Add(new Label { Text = caption, AutoSize = true, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, row);
        m_TableLayoutPanelRoot.Controls.Add(control, 1, row);
    }

    /// <summary>
    /// Shows the gauge slave's RSENSE and TASKPERIOD (an absent one gets the box's value) and
    /// announces them by RsenseChanged.
    /// </summary>
    private void onHALReady(object sender, EventArgs e)
    {
        m_Loading = true;
        try
        {
            var envVars = HAL.ModelGaugeSlave.EnvVars;
            // For example, a stored "0.01" gives 0.01 × 1000 = 10 mΩ. A value outside the box's
            // Minimum or Maximum makes NumericUpDown throw ArgumentOutOfRangeException.
            if (envVars[RsenseEnvVar] != null)
                m_NumericRsense.Value = (decimal)toDouble(envVars[RsenseEnvVar]) * 1000M;
            else
                envVars.SetValue(RsenseEnvVar, ((double)m_NumericRsense.Value / 1000).ToString(CultureInfo.InvariantCulture));

            if (envVars[TaskPeriodEnvVar] != null)
                m_NumericTaskPeriod.Value = (decimal)toDouble(envVars[TaskPeriodEnvVar]);
            else
                envVars.SetValue(TaskPeriodEnvVar, ((double)m_NumericTaskPeriod.Value).ToString(CultureInfo.InvariantCulture));
        }
        finally
        {
            // Cleared in finally so that a failed conversion does not leave later user edits
            // ignored.
            m_Loading = false;
        }

        // The value formulas take the shown values from the start, not only after a change.
        RsenseChanged.SafeInvoke(this);
    }

    private void onRsenseValueChanged(object sender, EventArgs e)
    {
        if (m_Loading) return;
        HAL.ModelGaugeSlave.EnvVars.SetValue(RsenseEnvVar, ((double)m_NumericRsense.Value / 1000).ToString(CultureInfo.InvariantCulture));
        RsenseChanged.SafeInvoke(this);
    }

    private void onTaskPeriodValueChanged(object sender, EventArgs e)
    {
        if (m_Loading) return;
        HAL.ModelGaugeSlave.EnvVars.SetValue(TaskPeriodEnvVar, ((double)m_NumericTaskPeriod.Value).ToString(CultureInfo.InvariantCulture));
        TaskPeriodChanged.SafeInvoke(this);
    }

    /// <summary>
    /// Parses with the invariant culture to match how the values are written; for example, "0.175"
    /// reads as 0.175 even where a comma is the decimal separator.
    /// </summary>
    private static double toDouble(object value)
    {
        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }
}
