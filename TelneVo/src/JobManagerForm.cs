using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo;

/// <summary>
/// Lists the program's running workers, refreshed twice a second while shown.
/// </summary>
public class JobManagerForm : TelneVoFormBase
{
    private readonly ListBox m_ListBoxJobs = new ListBox { Dock = DockStyle.Fill, Name = "m_ListBoxJobs" };
    private readonly Timer m_Timer = new Timer { Interval = 500 };

    public JobManagerForm()
    {
        this.Text = "Job Manager";
        this.ClientSize = new Size(360, 240);
        this.Controls.Add(m_ListBoxJobs);

        m_Timer.Tick += (_sender, _e) => RefreshJobs();
        this.VisibleChanged += (_sender, _e) => { m_Timer.Enabled = this.Visible; RefreshJobs(); };
    }

    /// <summary>
    /// Reads the running workers again; the list is rebuilt only when they changed.
    /// </summary>
    private void RefreshJobs()
    {
        var names = Worker.Running.Select(_worker => _worker.Name ?? "(unnamed)").ToArray();

        if (names.SequenceEqual(m_ListBoxJobs.Items.Cast<string>())) return;

        m_ListBoxJobs.Items.Clear();
        m_ListBoxJobs.Items.AddRange(names);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) m_Timer.Dispose();

        base.Dispose(disposing);
    }
}
