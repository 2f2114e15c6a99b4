using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A Worker that shows its progress in a small box while it runs: Caption as the box's title,
/// Message above a progress bar, and the step text of UpdateProgress below it. The box is shown
/// (not modal) over the owner form for the time of RunWorkerSync and closed when DoWork returns.
/// </summary>
public class ProgressBoxWorker : Worker
{
    private readonly Form m_Owner;
    private Form m_Box;
    private Label m_LabelMessage;
    private Label m_LabelDetails;
    private ProgressBar m_ProgressBar;
    private int m_Minimum;
    private int m_Maximum = 100;
    private int m_Step = 1;

    public ProgressBoxWorker(Form owner)
        : base("ProgressBox")
    {
        m_Owner = owner;
    }

    public string Caption { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// The text below the bar; UpdateProgress replaces it.
    /// </summary>
    public string ProgressDetails { get; set; }

    /// <summary>
    /// Whether closing the box asks DoWork to stop (CancellationPending).
    /// </summary>
    public bool Cancellable { get; set; }

    public object UserData { get; set; }

    /// <summary>
    /// The exception that ended DoWork, or null.
    /// </summary>
    public Exception Error => Exception;

    /// <summary>
    /// A bar of blocks from minimum to maximum, step apart.
    /// </summary>
    public void SetProgressBarBlockStyle(int minimum, int maximum, int step)
    {
        m_Minimum = minimum;
        m_Maximum = maximum;
        m_Step = step;
    }

    /// <summary>
    /// Shows percentage on the bar and message below it; callable from DoWork's thread.
    /// </summary>
    public void UpdateProgress(int percentage, string message)
    {
        ProgressDetails = message;
        showProgress(percentage, message);
    }

    /// <summary>
    /// Fills the bar and shows message.
    /// </summary>
    public void CompleteProgress(string message)
    {
        UpdateProgress(m_Maximum, message);
    }

    /// <summary>
    /// Shows the box, runs DoWork and closes the box when it returns.
    /// </summary>
    public new void RunWorkerSync()
    {
        createBox();
        try
        {
            base.RunWorkerSync();
        }
        finally
        {
            m_Box.Close();
            m_Box.Dispose();
        }
    }

    private void createBox()
    {
        m_Box = new Form
        {
            Text = Caption ?? "",
            FormBorderStyle = FormBorderStyle.FixedDialog,
            ControlBox = Cancellable,
            MinimizeBox = false,
            MaximizeBox = false,
            ShowInTaskbar = false,
            StartPosition = m_Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
            ClientSize = new Size(420, 96),
        };
        m_LabelMessage = new Label { Text = Message ?? "", Location = new Point(10, 8), Size = new Size(400, 20) };
        m_ProgressBar = new ProgressBar { Location = new Point(10, 34), Size = new Size(400, 20), Style = ProgressBarStyle.Blocks, Minimum = m_Minimum, Maximum = m_Maximum, Step = m_Step };
        m_LabelDetails = new Label { Text = ProgressDetails ?? "", Location = new Point(10, 62), Size = new Size(400, 20) };
        m_Box.Controls.AddRange(new Control[] { m_LabelMessage, m_ProgressBar, m_LabelDetails });
        if (Cancellable)
            m_Box.FormClosing += (_sender, _e) => { if (IsBusy) { _e.Cancel = true; CancelWorkerSync(); } };
        m_Box.Show(m_Owner);
    }

    private void showProgress(int percentage, string message)
    {
        var box = m_Box;
        if (box == null) return;

        GUIThreading.BestInvokeAsync(box, () =>
        {
            m_ProgressBar.Value = Math.Min(Math.Max(percentage, m_ProgressBar.Minimum), m_ProgressBar.Maximum);
            m_LabelDetails.Text = message ?? "";
        });
    }
}
