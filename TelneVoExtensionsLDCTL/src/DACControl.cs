/*
 * Holds one channel's DAC calibration and turns each load current the user picks into a DAC code
 * written to the channel's device. The constructor runs in this order: it opens the device driver,
 * copies the settings, builds the calibration table, then creates one load control algorithm from
 * the I_* settings and wires its events. Ciout, gain and offset live in private fields. Each
 * setter of a code or bit width, and each accepted text edit, rewrites all six text boxes through
 * refreshGainOffset, so the boxes mirror the fields. Subclasses supply Load and Save and may
 * override the code/value mappings, which both the text boxes and the current-to-code formula use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using TelneVo.Devices;
using TelneVo.Library;
using TelneVo.Library.GUI;
using GroupBox = TelneVo.Library.GUI.GroupBox;
using TableLayoutPanel = TelneVo.Library.GUI.TableLayoutPanel;
using TelneVo.Resources;

namespace TelneVo.Extensions.LDCTL;

/// <summary>
/// The load-current DAC of one channel: its calibration (Ciout, gain and offset error codes, with
/// Load and Save buttons that a subclass fills) and its load control algorithms. The DAC code of a
/// current follows "Code = Ciout * I[A] / Gain - Offset"; a load current the user sets goes to the
/// channel's device as that code, a word at command address 0. Settings come from the channel's
/// and the global configs; I_MIN, I_MAX and I_DEFAULT are in amps, I_COEFF gives the track bar
/// steps per mA and I_FLOATING the numeric format of the currents.
/// </summary>
[ToolboxItem(false)]
public abstract class DACControl : ExtUserControlBase
{
    /// <summary>
    /// Keys compare without case, so a setting written as "i_min" answers
    /// Configs.ContainsKey("I_MIN") and TranslateConfig("I_MIN").
    /// </summary>
    private readonly Dictionary<string, object> m_Configs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// LoadControlAlgos exposes this list to subclasses; the constructor puts one algorithm in it.
    /// </summary>
    private readonly List<LoadControlAlgo> m_LoadControlAlgos = new List<LoadControlAlgo>();
    private readonly Driver m_DACDevDriver;

    /// <summary>
    /// Raw calibration codes. Only algo_LoadCurrentChanged reads them for the device, so a change
    /// reaches the device on the next track bar move, not at once.
    /// </summary>
    private int m_CioutDec;
    private int m_GainHex;
    private int m_OfstHex;
    /// <summary>
    /// Bit widths used to mask and format the gain and offset hex boxes; the Ciout hex box uses a
    /// fixed width instead.
    /// </summary>
    private int m_GainHexBits = 16;
    private int m_OfstHexBits = 16;
    /// <summary>
    /// Visibility flags are kept apart from the controls because refreshVisibility combines them.
    /// For example, the Ciout hex box needs both m_CioutVisible and m_CioutHexVisible.
    /// </summary>
    private bool m_GainOffsetUIVisible = true;
    private bool m_ButtonsVisible = true;
    private bool m_CioutVisible = true;
    private bool m_CioutHexVisible = true;
    private bool m_GainVisible = true;
    private bool m_OfstVisible = true;

    private readonly FlowLayoutPanel m_PanelMain = new FlowLayoutPanel();
    private readonly GroupBox m_GroupGainOffset = new GroupBox();
    private readonly TableLayoutPanel m_TableGainOffset = new TableLayoutPanel();
    private readonly Label m_LabelCiout = new Label();
    private readonly TextBox m_TextCioutDec = new TextBox();
    private readonly TextBox m_TextCioutHex = new TextBox();
    private readonly Label m_LabelGain = new Label();
    private readonly TextBox m_TextGain = new TextBox();
    private readonly TextBox m_TextGainHex = new TextBox();
    private readonly Label m_LabelOfst = new Label();
    private readonly TextBox m_TextOfst = new TextBox();
    private readonly TextBox m_TextOfstHex = new TextBox();
    private readonly FlowLayoutPanel m_PanelButtons = new FlowLayoutPanel();
    private readonly LookAndFeel.ADIButton m_ButtonLoad = new LookAndFeel.ADIButton();
    private readonly LookAndFeel.ADIButton m_ButtonSave = new LookAndFeel.ADIButton();
    private readonly ToolTip m_ToolTip = new ToolTip();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Name of the channel's device.</param>
    /// <param name="configs">Settings; of two with the same key the first counts.</param>
    protected DACControl(string name, IEnumerable<KeyValuePair<string, object>> configs)
    {
        this.Name = name;
        // Opened once under the channel's device name; every load-current write in
        // algo_LoadCurrentChanged goes through this driver.
        m_DACDevDriver = Device.Open(CmodComm, name);

        foreach (var config in configs)
        {
            if (!m_Configs.ContainsKey(config.Key))
                m_Configs.Add(config.Key, config.Value);
        }

        buildGainOffsetUI();

        m_PanelMain.FlowDirection = FlowDirection.TopDown;
        m_PanelMain.WrapContents = false;
        m_PanelMain.AutoScroll = true;
        m_PanelMain.Dock = DockStyle.Fill;
        // Added first, so the calibration group sits above the algorithm in the top-down panel.
        m_PanelMain.Controls.Add(m_GroupGainOffset);

        var algo = new LoadControlAlgo("Load current");
        // Order matters: the format is set before the limits so refreshLimits uses its decimal
        // places, and I_DEFAULT comes last so UpdateHTrackBar clamps it into limits already set.
        // Example: I_COEFF 10, I_MIN 0, I_MAX 0.5 and I_DEFAULT 0.1234 give track bar steps 0 to
        // 5000 and a current of 123.4 mA.
        if (Configs.ContainsKey("I_COEFF")) algo.LoadCurrentCoeff = TranslateConfig("I_COEFF").ConvertSignedOrDouble();
        if (Configs.ContainsKey("I_FLOATING")) algo.LoadCurrentFloating = TranslateConfig("I_FLOATING");
        // Amps times 1000 give mA; the chained assignment makes the starting limits the whole
        // allowed range.
        if (Configs.ContainsKey("I_MIN")) algo.MinCurrent_mA = algo.LoadCurrentLowerLimit_mA = TranslateConfig("I_MIN").ConvertSignedOrDouble() * 1000;
        if (Configs.ContainsKey("I_MAX")) algo.MaxCurrent_mA = algo.LoadCurrentUpperLimit_mA = TranslateConfig("I_MAX").ConvertSignedOrDouble() * 1000;
        if (Configs.ContainsKey("I_DEFAULT")) algo.LoadCurrent_mA = TranslateConfig("I_DEFAULT").ConvertSignedOrDouble() * 1000;
        // Called even without I_DEFAULT, since otherwise only the LoadCurrent_mA setter spans the
        // track bar over the limits; the current then starts at 0 mA clamped into the limits.
        algo.UpdateHTrackBar();
        algo.EnableChecked += algo_EnableChecked;
        algo.LoadCurrentChanged += algo_LoadCurrentChanged;

        m_LoadControlAlgos.Add(algo);
        m_PanelMain.Controls.Add(algo);

        this.Controls.Add(m_PanelMain);

        // Shows the initial zero codes in all six boxes.
        refreshGainOffset();
    }

    protected IDictionary<string, object> Configs
    {
        get { return m_Configs; }
    }

    protected IEnumerable<LoadControlAlgo> LoadControlAlgos
    {
        get { return m_LoadControlAlgos; }
    }

    /// <summary>
    /// The config under key with the other configs substituted into it and evaluated, e.g.
    /// "0x0700" gives "1792"; text that is no expression, such as "F3", comes back as written.
    /// </summary>
    protected string TranslateConfig(string key)
    {
        // A missing key throws KeyNotFoundException, so callers check ContainsKey first. The
        // result is formatted with the invariant culture, so a fractional value comes back with a
        // period whatever the user's locale.
        string expr = m_Configs[key].ToString();
        InlineFunction.Substitute(ref expr, m_Configs);
        return Convert.ToString(InlineFunction.Translate(expr), CultureInfo.InvariantCulture);
    }

    #region Browsables
    [Browsable(false)]
    public bool GainOffsetUIVisible
    {
        get { return m_GainOffsetUIVisible; }
        // Hides the whole calibration group, the Load and Save buttons included.
        set { m_GainOffsetUIVisible = value; m_GroupGainOffset.Visible = value; }
    }

    [Browsable(false)]
    public bool ButtonsVisible
    {
        get { return m_ButtonsVisible; }
        set { m_ButtonsVisible = value; m_PanelButtons.Visible = value; }
    }

    [Browsable(false)]
    public string ToolTipOnLoadButton
    {
        get { return m_ToolTip.GetToolTip(m_ButtonLoad); }
        set { m_ToolTip.SetToolTip(m_ButtonLoad, value); }
    }

    [Browsable(false)]
    public string ToolTipOnSaveButton
    {
        get { return m_ToolTip.GetToolTip(m_ButtonSave); }
        set { m_ToolTip.SetToolTip(m_ButtonSave, value); }
    }

    [Browsable(false)]
    public string ToolTipOnCioutLabel
    {
        get { return m_ToolTip.GetToolTip(m_LabelCiout); }
        set { m_ToolTip.SetToolTip(m_LabelCiout, value); }
    }

    [Browsable(false)]
    public string ToolTipOnGainLabel
    {
        get { return m_ToolTip.GetToolTip(m_LabelGain); }
        set { m_ToolTip.SetToolTip(m_LabelGain, value); }
    }

    [Browsable(false)]
    public string ToolTipOnOffsetLabel
    {
        get { return m_ToolTip.GetToolTip(m_LabelOfst); }
        set { m_ToolTip.SetToolTip(m_LabelOfst, value); }
    }

    [Browsable(false)]
    public bool CioutVisible
    {
        get { return m_CioutVisible; }
        set { m_CioutVisible = value; refreshVisibility(); }
    }

    [Browsable(false)]
    public bool CioutReadOnly
    {
        get { return m_TextCioutDec.ReadOnly; }
        // The decimal and hex boxes are locked together; applyText then ignores edits in either.
        set { m_TextCioutDec.ReadOnly = m_TextCioutHex.ReadOnly = value; }
    }

    [Browsable(false)]
    public bool CioutHexVisible
    {
        get { return m_CioutHexVisible; }
        set { m_CioutHexVisible = value; refreshVisibility(); }
    }

    [Browsable(false)]
    public bool GainVisible
    {
        get { return m_GainVisible; }
        set { m_GainVisible = value; refreshVisibility(); }
    }

    [Browsable(false)]
    public bool GainReadOnly
    {
        get { return m_TextGain.ReadOnly; }
        set { m_TextGain.ReadOnly = m_TextGainHex.ReadOnly = value; }
    }

    [Browsable(false)]
    public int GainHexBits
    {
        get { return m_GainHexBits; }
        // Changing a bit width only reformats the hex box; the stored code stays the same.
        set { m_GainHexBits = value; refreshGainOffset(); }
    }

    [Browsable(false)]
    public bool OfstVisible
    {
        get { return m_OfstVisible; }
        set { m_OfstVisible = value; refreshVisibility(); }
    }

    [Browsable(false)]
    public bool OfstReadOnly
    {
        get { return m_TextOfst.ReadOnly; }
        set { m_TextOfst.ReadOnly = m_TextOfstHex.ReadOnly = value; }
    }

    [Browsable(false)]
    public int OfstHexBits
    {
        get { return m_OfstHexBits; }
        set { m_OfstHexBits = value; refreshGainOffset(); }
    }

    /// <summary>
    /// Ciout = Rsns * (Rf / Ri) / LSB, in codes per amp.
    /// </summary>
    [Browsable(false)]
    public int CioutDec
    {
        get { return m_CioutDec; }
        set { m_CioutDec = value; refreshGainOffset(); }
    }

    /// <summary>
    /// The gain error code; GainCodeToValue gives the gain.
    /// </summary>
    [Browsable(false)]
    public int GainHex
    {
        get { return m_GainHex; }
        set { m_GainHex = value; refreshGainOffset(); }
    }

    /// <summary>
    /// The offset error code; OfstCodeToValue gives the offset.
    /// </summary>
    [Browsable(false)]
    public int OfstHex
    {
        get { return m_OfstHex; }
        set { m_OfstHex = value; refreshGainOffset(); }
    }
    #endregion

    /// <summary>
    /// Identity by default, so the gain box shows the raw code. The same value divides the current
    /// in algo_LoadCurrentChanged, so an override changes both the display and the code written.
    /// </summary>
    protected virtual double GainCodeToValue(int code)
    {
        return code;
    }

    protected virtual int GainValueToCode(double value)
    {
        // Math.Round uses banker's rounding: 2.5 gives 2 and 3.5 gives 4.
        return (int)Math.Round(value);
    }

    protected virtual double OfstCodeToValue(int code)
    {
        // Like the gain mapping, this offset value is both shown and subtracted in the
        // current-to-code formula.
        return code;
    }

    protected virtual int OfstValueToCode(double value)
    {
        return (int)Math.Round(value);
    }

    /// <summary>
    /// Load: reads the gain and offset error codes from the device.
    /// </summary>
    protected abstract void LoadErrorGainOffset();

    /// <summary>
    /// Save: writes the gain and offset error codes to the device.
    /// </summary>
    protected abstract void SaveErrorGainOffset();

    /// <summary>
    /// Called when the user enables algo.
    /// </summary>
    protected virtual void NotifyEnableChecked(LoadControlAlgo algo)
    {
    }

    private void buildGainOffsetUI()
    {
        m_GroupGainOffset.Text = "Calibration";
        m_GroupGainOffset.AutoSize = true;
        m_GroupGainOffset.AutoSizeMode = AutoSizeMode.GrowAndShrink;

        m_TableGainOffset.AutoSize = true;
        m_TableGainOffset.Location = new System.Drawing.Point(6, 20);
        m_TableGainOffset.ColumnCount = 3;

        m_LabelCiout.Text = "Ciout";
        m_LabelGain.Text = "Gain";
        m_LabelOfst.Text = "Offset";

        var rows = new[]
        {
            new Control[] { m_LabelCiout, m_TextCioutDec, m_TextCioutHex },
            new Control[] { m_LabelGain, m_TextGain, m_TextGainHex },
            new Control[] { m_LabelOfst, m_TextOfst, m_TextOfstHex },
        };

        for (int row = 0; row < rows.Length; row++)
        {
            // Only the label column autosizes and anchors left; the text boxes keep their default
            // size.
            rows[row][0].AutoSize = true;
            rows[row][0].Anchor = AnchorStyles.Left;

            for (int column = 0; column < rows[row].Length; column++)
                m_TableGainOffset.Controls.Add(rows[row][column], column, row);
        }

        // Validated fires when focus leaves an edited box. Each handler writes through a property
        // setter, whose refresh rewrites both boxes of the row. Both Ciout boxes parse with
        // ConvertSigned, so either accepts the same forms.
        m_TextCioutDec.Validated += (_s, _e) => applyText(m_TextCioutDec, _text => CioutDec = _text.ConvertSigned());
        m_TextCioutHex.Validated += (_s, _e) => applyText(m_TextCioutHex, _text => CioutDec = _text.ConvertSigned());
        // The value box goes through GainValueToCode, while the hex box sets the code directly.
        // With the default mapping, typing 2.4 stores code 2, and the box then shows 2.
        m_TextGain.Validated += (_s, _e) => applyText(m_TextGain, _text => GainHex = GainValueToCode(_text.ConvertSignedOrDouble()));
        m_TextGainHex.Validated += (_s, _e) => applyText(m_TextGainHex, _text => GainHex = _text.ConvertSigned());
        m_TextOfst.Validated += (_s, _e) => applyText(m_TextOfst, _text => OfstHex = OfstValueToCode(_text.ConvertSignedOrDouble()));
        m_TextOfstHex.Validated += (_s, _e) => applyText(m_TextOfstHex, _text => OfstHex = _text.ConvertSigned());

        m_ButtonLoad.Text = "Load";
        m_ButtonSave.Text = "Save";
        m_ButtonLoad.Click += m_ButtonLoad_Click;
        m_ButtonSave.Click += m_ButtonSave_Click;

        m_PanelButtons.AutoSize = true;
        m_PanelButtons.Controls.Add(m_ButtonLoad);
        m_PanelButtons.Controls.Add(m_ButtonSave);
        // Row index rows.Length puts the buttons on a fourth row under the three data rows,
        // spanning all three columns.
        m_TableGainOffset.Controls.Add(m_PanelButtons, 0, rows.Length);
        m_TableGainOffset.SetColumnSpan(m_PanelButtons, 3);

        m_GroupGainOffset.Controls.Add(m_TableGainOffset);
    }

    /// <summary>
    /// Takes the user's text into the value set applies; text that is no number puts the shown
    /// value back.
    /// </summary>
    private void applyText(TextBox textBox, Action<string> apply)
    {
        // Read-only boxes are skipped, so their shown text never changes a field.
        if (textBox.ReadOnly)
            return;

        try
        {
            apply(textBox.Text);
        }
        catch (FormatException)
        {
            // Only FormatException is caught here. The typed text is replaced by the field values,
            // which stay unchanged.
            refreshGainOffset();
        }
    }

    private void refreshVisibility()
    {
        m_LabelCiout.Visible = m_TextCioutDec.Visible = m_CioutVisible;
        // The Ciout hex box shows only when Ciout itself is visible; the gain and offset rows show
        // or hide as a whole.
        m_TextCioutHex.Visible = m_CioutVisible && m_CioutHexVisible;
        m_LabelGain.Visible = m_TextGain.Visible = m_TextGainHex.Visible = m_GainVisible;
        m_LabelOfst.Visible = m_TextOfst.Visible = m_TextOfstHex.Visible = m_OfstVisible;
    }

    private void refreshGainOffset()
    {
        m_TextCioutDec.Text = m_CioutDec.ToString(CultureInfo.InvariantCulture);
        // Ciout's hex form is always 32 bits wide, while gain and offset use their configurable
        // widths.
        m_TextCioutHex.Text = m_CioutDec.HexStringPrefixed0x(32);
        // G6 keeps six significant digits; for example, a gain of 1.23456789 shows as 1.23457.
        m_TextGain.Text = GainCodeToValue(m_GainHex).ToString("G6", CultureInfo.InvariantCulture);
        // The masking is for display only; m_GainHex keeps its full value for the formula.
        m_TextGainHex.Text = m_GainHex.GetMasked(m_GainHexBits).HexStringPrefixed0x(m_GainHexBits);
        m_TextOfst.Text = OfstCodeToValue(m_OfstHex).ToString("G6", CultureInfo.InvariantCulture);
        m_TextOfstHex.Text = m_OfstHex.GetMasked(m_OfstHexBits).HexStringPrefixed0x(m_OfstHexBits);
    }

    private void m_ButtonLoad_Click(object sender, EventArgs e)
    {
        try
        {
            // Exceptions from the subclass's Load are shown in an error box titled Load rather
            // than escaping the click handler.
            LoadErrorGainOffset();
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this.FindForm(), ex, "Load", TelneVoFontType.ResultsSmall);
        }
    }

    private void m_ButtonSave_Click(object sender, EventArgs e)
    {
        try
        {
            SaveErrorGainOffset();
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this.FindForm(), ex, "Save", TelneVoFontType.ResultsSmall);
        }
    }

    private void algo_EnableChecked(object sender, EventArgs e)
    {
        try
        {
            // The algorithm raises this only when Enable becomes checked; unchecking disables its
            // track bar without reaching this handler.
            NotifyEnableChecked((LoadControlAlgo)sender);
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this.FindForm(), ex, "Enable", TelneVoFontType.ResultsSmall);
        }
    }

    private void algo_LoadCurrentChanged(object sender, EventArgs e)
    {
        try
        {
            // The algorithm updates LoadCurrent_mA before raising the event, so a failed write
            // below leaves the track bar at the new value.
            var current_A = ((LoadControlAlgo)sender).LoadCurrent_mA / 1000;
            // Example: Ciout 1000, gain value 1 and offset 0 at 123.4 mA give 1000 × 0.1234 / 1 −
            // 0 = 123.4, rounded to code 123.
            var code = (int)Math.Round(m_CioutDec * current_A / GainCodeToValue(m_GainHex) - OfstCodeToValue(m_OfstHex));

            // Any exception from the connection check or the write is shown in an error box titled
            // Load current.
            Driver.AssertConnected(m_DACDevDriver, this.Name, null);
            m_DACDevDriver.WriteWord((ushort)code);
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this.FindForm(), ex, "Load current", TelneVoFontType.ResultsSmall);
        }
    }
}
