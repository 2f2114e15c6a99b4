using System.Drawing;
using System.Windows.Forms;

using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Shows the data load log: every line, with the error and warning counts in the title.
/// </summary>
public class DataLoadResultForm : TelneVoFormBase
{
    private readonly TextBox m_TextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

    public DataLoadResultForm()
    {
        var log = AppData.DataLoadLog;

        this.Text = string.Format("Data Load Log - {0} error(s), {1} warning(s)", log.ErrorCount, log.WarningCount);
        this.ClientSize = new Size(720, 420);
        m_TextBox.Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular);
        m_TextBox.Lines = log.Lines(DataLoadLogType.ERROR, DataLoadLogType.WARN, DataLoadLogType.INFO, DataLoadLogType.DEBUG);
        this.Controls.Add(m_TextBox);
    }
}
