/*
 * Builds and shows a modal message dialog with three parts. A bold, coloured headline is docked at
 * the top. A read-only, scrolling detail box fills the middle and is shown only when a detail is
 * given. A bottom row of buttons each return their paired DialogResult. The static ShowBox
 * overloads create the form, can switch the detail to a monospace font, show it modally and
 * dispose it, returning the chosen result. OK, Yes and No are ready-made button pairs to pass as
 * the buttons array.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// The dialog behind ErrMsgBox, YesNoMsgBox, ConfirmMsgBox and InfoMsgBox: a headline, an
/// optional detail text and one or two buttons.
/// </summary>
public class MsgBoxForm : TelneVoFormBase
{
    private Label m_LabelHeadline;
    private TextBox m_TextBoxDetail;
    private FlowLayoutPanel m_PanelButtons;

    public string Headline => m_LabelHeadline.Text;

    public string Detail => m_TextBoxDetail.Text;

    public MsgBoxForm(string title, string headline, string detail, Color headlineColor, params Tuple<string, DialogResult>[] buttons)
    {
        this.Text = title ?? string.Empty;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        // The taller client size is chosen on the same detail.IsMeaningful() test that sets the
        // detail box's Visible below, so a box without detail stays compact.
        this.ClientSize = new Size(440, detail.IsMeaningful() ? 220 : 120);

        // The 48-pixel height is only a minimum. It is then raised to the word-wrapped height
        // measured at width 424 (the 440 client width less 8 pixels of padding on each side), plus
        // 20.
        m_LabelHeadline = new Label
        {
            Text = headline ?? string.Empty,
            ForeColor = headlineColor,
            Dock = DockStyle.Top,
            Height = 48,
            Padding = new Padding(8),
            Font = LookAndFeel.CommonFont.Context(10, FontStyle.Bold),
        };

        // A headline of several lines (e.g. a statement and its question) gets room for all.
        m_LabelHeadline.Height = Math.Max(48, TextRenderer.MeasureText(m_LabelHeadline.Text, m_LabelHeadline.Font, new Size(424, 0), TextFormatFlags.WordBreak).Height + 20);

        // Line ends are first unified to "\n" and then turned into Environment.NewLine, so the
        // multiline box breaks lines for both styles; for example "a\nb\r\nc" becomes three lines.
        m_TextBoxDetail = new TextBox
        {
            Text = (detail ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine),
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
            Visible = detail.IsMeaningful(),
        };

        m_PanelButtons = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            FlowDirection = FlowDirection.RightToLeft,
            Height = 40,
            Padding = new Padding(4),
        };

        // The panel flows right to left, so each added button goes left of the earlier ones.
        // Adding the last button first therefore shows the buttons left to right in the given
        // order; for example Yes, No puts Yes on the left.
        for (var i = buttons.Length - 1; i >= 0; i--)
        {
            var button = new LookAndFeel.ADIButton { Text = buttons[i].Item1, DialogResult = buttons[i].Item2, Width = 90 };

            m_PanelButtons.Controls.Add(button);

            // The first button answers Enter and the last answers Escape. With a single button,
            // that one button does both.
            if (i == 0) this.AcceptButton = button;
            if (i == buttons.Length - 1) this.CancelButton = button;
        }

        // The Fill text box is added before the two docked panels. Docking then gives it only the
        // space the top label and bottom panel leave.
        this.Controls.Add(m_TextBoxDetail);
        this.Controls.Add(m_PanelButtons);
        this.Controls.Add(m_LabelHeadline);
    }

    /// <summary>
    /// Shows the box modally over owner (or the active form) and returns the chosen button.
    /// </summary>
    public static DialogResult ShowBox(IWin32Window owner, string title, string headline, string detail, Color headlineColor, params Tuple<string, DialogResult>[] buttons)
    {
        return ShowBox(owner, title, headline, detail, null, headlineColor, buttons);
    }

    /// <summary>
    /// As ShowBox, with the detail text in the font fontType names (a monospace type gives the
    /// monospace font).
    /// </summary>
    public static DialogResult ShowBox(IWin32Window owner, string title, string headline, string detail, Resources.TelneVoFontType? fontType, Color headlineColor, params Tuple<string, DialogResult>[] buttons)
    {
        using (var form = new MsgBoxForm(title, headline, detail, headlineColor, buttons))
        {
            if (fontType.HasValue && fontType.Value.ToString().InsensitivelyContains("Monospace"))
            {
                form.m_TextBoxDetail.Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular);
            }

            // A null owner uses the parameterless ShowDialog. The using block disposes the form
            // once the result is returned.
            return (owner == null) ? form.ShowDialog() : form.ShowDialog(owner);
        }
    }

    internal static readonly Tuple<string, DialogResult> OK = Tuple.Create("OK", DialogResult.OK);
    internal static readonly Tuple<string, DialogResult> Yes = Tuple.Create("Yes", DialogResult.Yes);
    internal static readonly Tuple<string, DialogResult> No = Tuple.Create("No", DialogResult.No);
}
