using System;
using System.Drawing;
using System.Windows.Forms;

using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// The start-up splash: the program's name, version and copyright, and a message line that
/// follows the load progress. Without the message line it serves as the About box.
/// </summary>
public class SplashScreenForm : TelneVoFormBase
{
    private Library.GUI.TableLayoutPanel m_TableLayoutPanel;
    private Label m_LabelName;
    private Label m_LabelVersion;
    private Label m_LabelCopyright;
    private Label m_LabelMessage;

    public SplashScreenForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Whether the message line is shown.
    /// </summary>
    public bool ShowMessage
    {
        get { return m_LabelMessage.Visible; }
        set { m_LabelMessage.Visible = value; }
    }

    /// <summary>
    /// The text of the message line.
    /// </summary>
    public string Message => m_LabelMessage.Text;

    /// <summary>
    /// Shows message on the message line at once, from any thread.
    /// </summary>
    public void PutMessage(string message)
    {
        // A message posted after the splash has closed is dropped, so no update reaches a disposed
        // label.
        if (this.IsDisposed)
        {
            return;
        }

        if (this.InvokeRequired)
        {
            // Queues the call on the UI thread and returns at once, so a loading thread never
            // waits on the splash.
            this.BeginInvoke((Action<string>)PutMessage, message);
            return;
        }

        m_LabelMessage.Text = message;
        // Repaints now, because the UI thread may be busy loading and not handle the paint until
        // much later.
        m_LabelMessage.Refresh();
    }

    private void SplashScreenForm_Load(object sender, EventArgs e)
    {
        m_LabelName.Text = AppData.DisplayFullName;
        m_LabelVersion.Text = "Version " + AppData.DisplayVersion;
        m_LabelCopyright.Text = AppData.Copyright;

        // A long product name widens the fixed-size splash rather than being cut off.
        var wanted = m_TableLayoutPanel.GetPreferredSize(Size.Empty);

        // The width only ever grows, by the panel's preferred width, and the height stays as set.
        // An auto-sized form is left to size itself.
        if (!this.AutoSize && wanted.Width > this.ClientSize.Width)
        {
            this.ClientSize = new Size(wanted.Width, this.ClientSize.Height);
        }
    }

    private void InitializeComponent()
    {
        this.m_TableLayoutPanel = new Library.GUI.TableLayoutPanel();
        this.m_LabelName = new Label();
        this.m_LabelVersion = new Label();
        this.m_LabelCopyright = new Label();
        this.m_LabelMessage = new Label();
        this.m_TableLayoutPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // m_TableLayoutPanel
        //
        this.m_TableLayoutPanel.AutoSize = true;
        this.m_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.m_TableLayoutPanel.ColumnCount = 1;
        this.m_TableLayoutPanel.Dock = DockStyle.Fill;
        this.m_TableLayoutPanel.Padding = new Padding(24, 24, 24, 16);
        this.m_TableLayoutPanel.RowCount = 4;
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelName, 0, 0);
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelVersion, 0, 1);
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelCopyright, 0, 2);
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelMessage, 0, 3);
        //
        // m_LabelName
        //
        this.m_LabelName.AutoSize = true;
        this.m_LabelName.Font = LookAndFeel.CommonFont.Context(16, FontStyle.Bold);
        this.m_LabelName.ForeColor = MaximColors.ADIBlue;
        this.m_LabelName.Margin = new Padding(0, 0, 0, 12);
        //
        // m_LabelVersion
        //
        this.m_LabelVersion.AutoSize = true;
        this.m_LabelVersion.Margin = new Padding(0, 0, 0, 4);
        //
        // m_LabelCopyright
        //
        this.m_LabelCopyright.AutoSize = true;
        this.m_LabelCopyright.Margin = new Padding(0, 0, 0, 16);
        //
        // m_LabelMessage
        //
        this.m_LabelMessage.AutoSize = false;
        this.m_LabelMessage.Dock = DockStyle.Fill;
        this.m_LabelMessage.Height = 20;
        this.m_LabelMessage.ForeColor = Color.DimGray;
        //
        // SplashScreenForm
        //
        this.BackColor = Color.White;
        this.ClientSize = new Size(480, 200);
        this.Controls.Add(this.m_TableLayoutPanel);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SplashScreenForm";
        this.Load += new EventHandler(this.SplashScreenForm_Load);
        this.m_TableLayoutPanel.ResumeLayout(false);
        this.m_TableLayoutPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
