/*
 * Shows CmodComm's log lines in a read-only monospace text box, appending each reported batch on
 * the UI thread and trimming the oldest text once it grows too long. The form subscribes to
 * LogUpdated in its constructor and unsubscribes in Dispose, so it stays subscribed while hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TelneVo.Cmod;
using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Shows CmodComm's log: each transfer's text as CmodComm reports it through LogUpdated.
/// Closing the window only hides it.
/// </summary>
public class CmodCommLogForm : TelneVoFormBase
{
    /// <summary>
    /// Oldest lines are dropped beyond this many characters.
    /// </summary>
    private const int MaxLogLength = 1000000;

    private TextBox m_TextBoxLog;
    private FlowLayoutPanel m_PanelButtons;
    private LookAndFeel.ADIButton m_ButtonClear;
    private LookAndFeel.ADIButton m_ButtonClose;

    public CmodCommLogForm()
    {
        this.InitializeComponent();

        AppData.CmodComm.LogUpdated += CmodComm_LogUpdated;
    }

    /// <summary>
    /// The log text shown.
    /// </summary>
    public string LogText => m_TextBoxLog.Text;

    private void CmodComm_LogUpdated(object sender, LogUpdatedEventArgs e)
    {
        if (this.IsDisposed)
        {
            return;
        }

        // LogUpdated can arrive on another thread; BeginInvoke re-posts this same handler to the
        // UI thread without blocking the sender.
        if (this.InvokeRequired)
        {
            this.BeginInvoke((EventHandler<LogUpdatedEventArgs>)CmodComm_LogUpdated, sender, e);
            return;
        }

        foreach (var line in e.Log)
        {
            m_TextBoxLog.AppendText(line + Environment.NewLine);
        }

        if (m_TextBoxLog.TextLength > MaxLogLength)
        {
            // Keeps the newest half: at 1,000,050 characters the substring starts at 500,050,
            // leaving 500,000, so trimming does not recur on every append.
            m_TextBoxLog.Text = m_TextBoxLog.Text.Substring(m_TextBoxLog.TextLength - MaxLogLength / 2);
        }
    }

    private void CmodCommLogForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Only a user close is turned into a hide; other close reasons let the form close.
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            this.Hide();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Removing the handler stops the shared CmodComm from calling back into a disposed form.
        AppData.CmodComm.LogUpdated -= CmodComm_LogUpdated;

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.m_TextBoxLog = new TextBox();
        this.m_PanelButtons = new FlowLayoutPanel();
        this.m_ButtonClear = new LookAndFeel.ADIButton();
        this.m_ButtonClose = new LookAndFeel.ADIButton();
        this.SuspendLayout();
        this.m_TextBoxLog.Dock = DockStyle.Fill;
        this.m_TextBoxLog.Multiline = true;
        this.m_TextBoxLog.ReadOnly = true;
        this.m_TextBoxLog.ScrollBars = ScrollBars.Both;
        this.m_TextBoxLog.WordWrap = false;
        this.m_TextBoxLog.Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular);
        this.m_TextBoxLog.Name = "m_TextBoxLog";
        this.m_PanelButtons.Dock = DockStyle.Bottom;
        this.m_PanelButtons.Height = 40;
        this.m_PanelButtons.FlowDirection = FlowDirection.RightToLeft;
        this.m_PanelButtons.Controls.Add(this.m_ButtonClose);
        this.m_PanelButtons.Controls.Add(this.m_ButtonClear);
        this.m_ButtonClear.Text = "Clear";
        this.m_ButtonClear.Click += (_sender, _e) => this.m_TextBoxLog.Clear();
        this.m_ButtonClose.Text = "Close";
        this.m_ButtonClose.Click += (_sender, _e) => this.Hide();
        this.ClientSize = new Size(640, 400);
        this.Controls.Add(this.m_TextBoxLog);
        this.Controls.Add(this.m_PanelButtons);
        this.Name = "CmodCommLogForm";
        this.Text = "CModComm Log";
        this.FormClosing += new FormClosingEventHandler(this.CmodCommLogForm_FormClosing);
        this.ResumeLayout(false);
    }
}
