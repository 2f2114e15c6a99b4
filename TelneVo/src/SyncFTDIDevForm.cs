using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Picks the FTDI board to connect, among the boards the last FTDI scan listed
/// (CmodComm.ConnectedFTDIList: Index, Serial, ID, Desc).
/// </summary>
public class SyncFTDIDevForm : TelneVoFormBase
{
    private Label m_LabelMessage;
    private ListBox m_ListBoxPorts;
    private FlowLayoutPanel m_PanelButtons;
    private LookAndFeel.ADIButton m_ButtonOK;
    private LookAndFeel.ADIButton m_ButtonCancel;
    private string m_PortName;
    private uint m_DevId;

    public SyncFTDIDevForm()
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

    /// <summary>
    /// The port index of the chosen board (valid after OK).
    /// </summary>
    public uint FTDIPort { get; private set; }

    /// <summary>
    /// Number of boards in the scan list with device ID devId whose description ends in
    /// portName. A board the scan listed more than once counts once. The dialog lists the same boards.
    /// </summary>
    public int SyncFTDIDevForm_check_MAXUSB_count(string portName, uint devId)
    {
        // Kept for Load, so the dialog lists the same boards as this count. Call this before
        // showing the dialog. Otherwise Load matches an empty port name, which any description
        // ends in, and device ID 0.
        m_PortName = portName;
        m_DevId = devId;
        return matchingRows(portName, devId).Length;
    }

    /// <summary>
    /// Port index of the first board that matches as in SyncFTDIDevForm_check_MAXUSB_count.
    /// Throws IOException when none does.
    /// </summary>
    public uint SyncFTDIDevForm_Get_Port(string portName, uint devId)
    {
        var row = matchingRows(portName, devId).FirstOrDefault();

        if (row == null)
        {
            throw new IOException("No command module was found. Check the USB connection of the EV kit.");
        }

        // Throws when Index isn't an unsigned number.
        return uint.Parse((row["Index"] as string));
    }

    private static DataRow[] matchingRows(string portName, uint devId)
    {
        var table = AppData.CmodComm.ConnectedFTDIList;

        // Before any scan there is no table, so the count is 0 and SyncFTDIDevForm_Get_Port
        // throws.
        if (table == null)
        {
            return new DataRow[0];
        }

        // A row whose ID is not a number is skipped, and a null description counts as empty. The
        // EndsWith match is case-sensitive. Rows with the same Index and Serial collapse to the
        // first of them, and groups keep the order of their first row. For example, index "0" with
        // serial "A" listed twice gives one entry.
        return table.Rows.Cast<DataRow>()
            .Where(_row => uint.TryParse((_row["ID"] as string), out var id) && id == devId)
            .Where(_row => ((_row["Desc"] as string) ?? string.Empty).EndsWith(portName))
            .GroupBy(_row => (_row["Index"] as string) + "|" + (_row["Serial"] as string))
            .Select(_group => _group.First())
            .ToArray();
    }

    private void SyncFTDIDevForm_Load(object sender, EventArgs e)
    {
        m_ListBoxPorts.Items.Clear();

        foreach (var row in matchingRows(m_PortName ?? string.Empty, m_DevId))
        {
            m_ListBoxPorts.Items.Add(new PortItem(row));
        }

        // Selecting the first board lets Enter or OK accept at once.
        if (m_ListBoxPorts.Items.Count > 0)
        {
            m_ListBoxPorts.SelectedIndex = 0;
        }

        // With no matching board only Cancel can close the dialog.
        m_ButtonOK.Enabled = m_ListBoxPorts.Items.Count > 0;
    }

    private void ButtonOK_Click(object sender, EventArgs e)
    {
        var item = m_ListBoxPorts.SelectedItem as PortItem;

        // A double-click with nothing selected does nothing.
        if (item == null)
        {
            return;
        }

        // FTDIPort is set only here, so after Cancel it keeps its old value.
        FTDIPort = item.Index;
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    private class PortItem
    {
        public uint Index { get; }

        private readonly string m_Text;

        public PortItem(DataRow row)
        {
            Index = uint.Parse((row["Index"] as string));
            // Shown as "Index: Desc (Serial)".
            m_Text = MyString.Format("{0}: {1} ({2})", (row["Index"] as string), (row["Desc"] as string), (row["Serial"] as string));
        }

        public override string ToString() => m_Text;
    }

    private void InitializeComponent()
    {
        this.m_LabelMessage = new Label();
        this.m_ListBoxPorts = new ListBox();
        this.m_PanelButtons = new FlowLayoutPanel();
        this.m_ButtonOK = new LookAndFeel.ADIButton();
        this.m_ButtonCancel = new LookAndFeel.ADIButton();
        this.SuspendLayout();
        this.m_LabelMessage.Dock = DockStyle.Top;
        this.m_LabelMessage.Height = 40;
        this.m_LabelMessage.Padding = new Padding(6);
        this.m_ListBoxPorts.Dock = DockStyle.Fill;
        this.m_ListBoxPorts.Name = "m_ListBoxPorts";
        this.m_ListBoxPorts.DoubleClick += new EventHandler(this.ButtonOK_Click);
        this.m_PanelButtons.Dock = DockStyle.Bottom;
        this.m_PanelButtons.Height = 40;
        this.m_PanelButtons.FlowDirection = FlowDirection.RightToLeft;
        this.m_PanelButtons.Controls.Add(this.m_ButtonCancel);
        this.m_PanelButtons.Controls.Add(this.m_ButtonOK);
        this.m_ButtonOK.Name = "m_ButtonOK";
        this.m_ButtonOK.Text = "OK";
        this.m_ButtonOK.Click += new EventHandler(this.ButtonOK_Click);
        this.m_ButtonCancel.Name = "m_ButtonCancel";
        this.m_ButtonCancel.Text = "Cancel";
        this.m_ButtonCancel.DialogResult = DialogResult.Cancel;
        this.AcceptButton = this.m_ButtonOK;
        this.CancelButton = this.m_ButtonCancel;
        this.ClientSize = new Size(400, 220);
        this.Controls.Add(this.m_ListBoxPorts);
        this.Controls.Add(this.m_PanelButtons);
        this.Controls.Add(this.m_LabelMessage);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SyncFTDIDevForm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Load += new EventHandler(this.SyncFTDIDevForm_Load);
        this.ResumeLayout(false);
    }
}
