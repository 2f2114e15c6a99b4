using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Library.GUI;

namespace TelneVo;

/// <summary>
/// Reads registers from the device one by one while showing the progress over its owner. A
/// failed read ends the run and is thrown to the caller; Cancel ends it with
/// OperationCanceledException.
/// </summary>
public class ReadProgressBox : TelneVoFormBase
{
    private readonly Form m_Owner;
    private Label m_LabelMessage;
    private Label m_LabelStatus;
    private ProgressBar m_ProgressBar;
    private LookAndFeel.ADIButton m_ButtonCancel;
    private bool m_CancelRequested;

    public ReadProgressBox(Form owner)
    {
        m_Owner = owner;
        this.InitializeComponent();
    }

    public string Caption
    {
        get { return this.Text; }
        set { this.Text = value; }
    }

    public string Message
    {
        get { return m_LabelMessage.Text; }
        set { m_LabelMessage.Text = value; }
    }

    /// <summary>
    /// Whether the Cancel button is offered.
    /// </summary>
    public bool Cancellable
    {
        get { return m_ButtonCancel.Visible; }
        set { m_ButtonCancel.Visible = value; }
    }

    /// <summary>
    /// Status text while registers are read, followed by the count done.
    /// </summary>
    public string InProgressMessage { get; set; }

    /// <summary>
    /// Status text once every register was read.
    /// </summary>
    public string CompletionMessage { get; set; }

    /// <summary>
    /// Registers read so far in the current or last run.
    /// </summary>
    public int ReadCount { get; private set; }

    /// <summary>
    /// Reads every register with ReadDev and returns when all are read. The box closes at the
    /// end, also when a read fails or the user cancels.
    /// </summary>
    public void Start(IEnumerable<ProgramData.Register> registers)
    {
        var list = registers.ToArray();

        ReadCount = 0;
        m_CancelRequested = false;
        m_ProgressBar.Maximum = Math.Max(1, list.Length);
        m_ProgressBar.Value = 0;

        var ownerWasEnabled = (m_Owner != null) && m_Owner.Enabled;

        try
        {
            if (m_Owner != null)
            {
                m_Owner.Enabled = false;
                this.Show(m_Owner);
            }
            else
            {
                this.Show();
            }

            foreach (var register in list)
            {
                Application.DoEvents();

                if (m_CancelRequested)
                {
                    throw new OperationCanceledException("Synchronization was cancelled.");
                }

                m_LabelStatus.Text = StatusText(ReadCount, list.Length);

                register.ReadDev();

                ReadCount++;
                m_ProgressBar.Value = ReadCount;
            }

            m_LabelStatus.Text = CompletionMessage;
            m_LabelStatus.Refresh();
        }
        finally
        {
            if (m_Owner != null)
            {
                m_Owner.Enabled = ownerWasEnabled;
            }

            this.Close();
        }
    }

    private string StatusText(int done, int total)
    {
        return (InProgressMessage ?? string.Empty) + " ... " + done + "/" + total;
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        m_CancelRequested = true;
    }

    private void InitializeComponent()
    {
        this.m_LabelMessage = new Label();
        this.m_LabelStatus = new Label();
        this.m_ProgressBar = new ProgressBar();
        this.m_ButtonCancel = new LookAndFeel.ADIButton();
        this.SuspendLayout();
        this.m_LabelMessage.Location = new Point(12, 12);
        this.m_LabelMessage.Size = new Size(356, 20);
        this.m_ProgressBar.Location = new Point(12, 40);
        this.m_ProgressBar.Size = new Size(356, 20);
        this.m_LabelStatus.Location = new Point(12, 68);
        this.m_LabelStatus.Size = new Size(260, 20);
        this.m_ButtonCancel.Location = new Point(288, 66);
        this.m_ButtonCancel.Size = new Size(80, 26);
        this.m_ButtonCancel.Text = "Cancel";
        this.m_ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
        this.ClientSize = new Size(380, 104);
        this.Controls.Add(this.m_LabelMessage);
        this.Controls.Add(this.m_ProgressBar);
        this.Controls.Add(this.m_LabelStatus);
        this.Controls.Add(this.m_ButtonCancel);
        this.ControlBox = false;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = "ReadProgressBox";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
    }
}
