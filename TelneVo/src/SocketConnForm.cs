using System;
using System.Drawing;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo;

/// <summary>
/// Asks for the address and port of the socket command module. OK is accepted only with an
/// address and a port number; Cancel leaves both unused.
/// </summary>
public class SocketConnForm : TelneVoFormBase
{
    private Library.GUI.TableLayoutPanel m_TableLayoutPanel;
    private Label m_LabelMessage;
    private Label m_LabelAddress;
    private Label m_LabelPort;
    private TextBox m_TextBoxAddress;
    private TextBox m_TextBoxPort;
    private FlowLayoutPanel m_PanelButtons;
    private LookAndFeel.ADIButton m_ButtonOK;
    private LookAndFeel.ADIButton m_ButtonCancel;

    public SocketConnForm()
    {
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

    public string Address
    {
        // Surrounding spaces are trimmed, so input made only of spaces counts as empty.
        get { return m_TextBoxAddress.Text.Trim(); }
        set { m_TextBoxAddress.Text = value; }
    }

    public string Port
    {
        get { return m_TextBoxPort.Text.Trim(); }
        set { m_TextBoxPort.Text = value; }
    }

    private void ButtonOK_Click(object sender, EventArgs e)
    {
        // ushort.TryParse rejects text that is not a number, negative values and anything above
        // 65535, such as "70000". A port of 0 is rejected separately.
        if (Address.Length == 0 || !ushort.TryParse(Port, out var port) || port == 0)
        {
            ConfirmMsgBox.Show(this, "Enter the server address and a port number (1 to 65535).", this.Text);
            return;
        }

        // OK has no DialogResult of its own, so the dialog closes only after the checks above
        // pass.
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    private void InitializeComponent()
    {
        this.m_TableLayoutPanel = new Library.GUI.TableLayoutPanel();
        this.m_LabelMessage = new Label();
        this.m_LabelAddress = new Label();
        this.m_LabelPort = new Label();
        this.m_TextBoxAddress = new TextBox();
        this.m_TextBoxPort = new TextBox();
        this.m_PanelButtons = new FlowLayoutPanel();
        this.m_ButtonOK = new LookAndFeel.ADIButton();
        this.m_ButtonCancel = new LookAndFeel.ADIButton();
        this.SuspendLayout();
        //
        // m_TableLayoutPanel
        //
        this.m_TableLayoutPanel.ColumnCount = 2;
        this.m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        this.m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.m_TableLayoutPanel.Dock = DockStyle.Fill;
        this.m_TableLayoutPanel.Padding = new Padding(8);
        this.m_TableLayoutPanel.RowCount = 4;
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelMessage, 0, 0);
        this.m_TableLayoutPanel.SetColumnSpan(this.m_LabelMessage, 2);
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelAddress, 0, 1);
        this.m_TableLayoutPanel.Controls.Add(this.m_TextBoxAddress, 1, 1);
        this.m_TableLayoutPanel.Controls.Add(this.m_LabelPort, 0, 2);
        this.m_TableLayoutPanel.Controls.Add(this.m_TextBoxPort, 1, 2);
        this.m_TableLayoutPanel.Controls.Add(this.m_PanelButtons, 0, 3);
        this.m_TableLayoutPanel.SetColumnSpan(this.m_PanelButtons, 2);
        //
        // labels and boxes
        //
        this.m_LabelMessage.AutoSize = true;
        this.m_LabelMessage.Margin = new Padding(3, 3, 3, 12);
        this.m_LabelAddress.AutoSize = true;
        this.m_LabelAddress.Anchor = AnchorStyles.Left;
        this.m_LabelAddress.Text = "Server Address:";
        this.m_LabelPort.AutoSize = true;
        this.m_LabelPort.Anchor = AnchorStyles.Left;
        this.m_LabelPort.Text = "Port:";
        this.m_TextBoxAddress.Dock = DockStyle.Fill;
        this.m_TextBoxAddress.Name = "m_TextBoxAddress";
        this.m_TextBoxAddress.Text = "127.0.0.1";
        this.m_TextBoxPort.Dock = DockStyle.Fill;
        this.m_TextBoxPort.Name = "m_TextBoxPort";
        this.m_TextBoxPort.Text = "50505";
        //
        // buttons
        //
        this.m_PanelButtons.Dock = DockStyle.Fill;
        this.m_PanelButtons.FlowDirection = FlowDirection.RightToLeft;
        this.m_PanelButtons.Controls.Add(this.m_ButtonCancel);
        this.m_PanelButtons.Controls.Add(this.m_ButtonOK);
        this.m_ButtonOK.Name = "m_ButtonOK";
        this.m_ButtonOK.Text = "Connect";
        this.m_ButtonOK.Click += new EventHandler(this.ButtonOK_Click);
        this.m_ButtonCancel.Name = "m_ButtonCancel";
        this.m_ButtonCancel.Text = "Cancel";
        this.m_ButtonCancel.DialogResult = DialogResult.Cancel;
        //
        // SocketConnForm
        //
        this.AcceptButton = this.m_ButtonOK;
        this.CancelButton = this.m_ButtonCancel;
        this.ClientSize = new Size(380, 170);
        this.Controls.Add(this.m_TableLayoutPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SocketConnForm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
    }
}
