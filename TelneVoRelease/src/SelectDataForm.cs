using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo.Release;

/// <summary>
/// Picks one data file of a list, or none ("(No data file)").
/// </summary>
public class SelectDataForm : TelneVoFormBase
{
    private const string NoDataFile = "(No data file)";

    private readonly ListBox m_ListBox = new ListBox { Dock = DockStyle.Fill, Name = "m_ListBox" };

    public SelectDataForm()
    {
        var ok = new LookAndFeel.ADIButton { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        var cancel = new LookAndFeel.ADIButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };

        buttons.Controls.Add(ok);
        buttons.Controls.Add(cancel);

        this.Text = "Select Data";
        this.ClientSize = new Size(360, 240);
        this.AcceptButton = ok;
        this.CancelButton = cancel;
        this.Controls.Add(m_ListBox);
        this.Controls.Add(buttons);
    }

    /// <summary>
    /// The data files offered, as paths.
    /// </summary>
    public IEnumerable<string> DataFileList
    {
        set
        {
            m_ListBox.Items.Clear();
            m_ListBox.Items.Add(NoDataFile);
            m_ListBox.Items.AddRange(value.Cast<object>().ToArray());
            m_ListBox.SelectedIndex = 0;
        }
    }

    private string Selected => (m_ListBox.SelectedIndex > 0) ? (string)m_ListBox.SelectedItem : null;

    /// <summary>
    /// Full path of the chosen file, or null for none.
    /// </summary>
    public string SelectedDataFileFullPath => (Selected == null) ? null : Path.GetFullPath(Selected);

    /// <summary>
    /// File name of the chosen file, or null for none.
    /// </summary>
    public string SelectedDataFileName => (Selected == null) ? null : Path.GetFileName(Selected);
}
