using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Picks the slaves whose registers are read from the device. All public slaves are offered and
/// checked at first.
/// </summary>
public class SyncDevForm : TelneVoFormBase
{
    private Label m_LabelMessage;
    private CheckedListBox m_CheckedListBoxSlaves;
    private FlowLayoutPanel m_PanelButtons;
    private LookAndFeel.ADIButton m_ButtonOK;
    private LookAndFeel.ADIButton m_ButtonCancel;

    public SyncDevForm()
    {
        this.InitializeComponent();

        // Only public slaves are offered, each one checked at first.
        foreach (var slave in AppData.ProgramData.Device.Slaves.Public())
        {
            m_CheckedListBoxSlaves.Items.Add(new SlaveItem(slave), true);
        }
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
    /// The checked slaves, in list order.
    /// </summary>
    public IEnumerable<ProgramData.Slave> Slaves => m_CheckedListBoxSlaves.CheckedItems.Cast<SlaveItem>().Select(_item => _item.Slave).ToArray();

    /// <summary>
    /// Pairs a slave with the text the list shows, so the checked items lead back to their slaves.
    /// </summary>
    private class SlaveItem
    {
        public ProgramData.Slave Slave { get; }

        public SlaveItem(ProgramData.Slave slave)
        {
            Slave = slave;
        }

        /// <summary>
        /// This text is what the list displays.
        /// </summary>
        public override string ToString() => Slave.Name;
    }

    /// <summary>
    /// The OK and Cancel buttons carry their DialogResult, so either one closes the dialog with
    /// that result and no click handler.
    /// </summary>
    private void InitializeComponent()
    {
        this.m_LabelMessage = new Label();
        this.m_CheckedListBoxSlaves = new CheckedListBox();
        this.m_PanelButtons = new FlowLayoutPanel();
        this.m_ButtonOK = new LookAndFeel.ADIButton();
        this.m_ButtonCancel = new LookAndFeel.ADIButton();
        this.SuspendLayout();
        this.m_LabelMessage.Dock = DockStyle.Top;
        this.m_LabelMessage.Height = 48;
        this.m_LabelMessage.Padding = new Padding(6);
        this.m_CheckedListBoxSlaves.CheckOnClick = true;
        this.m_CheckedListBoxSlaves.Dock = DockStyle.Fill;
        this.m_CheckedListBoxSlaves.Name = "m_CheckedListBoxSlaves";
        this.m_PanelButtons.Dock = DockStyle.Bottom;
        this.m_PanelButtons.Height = 40;
        this.m_PanelButtons.FlowDirection = FlowDirection.RightToLeft;
        this.m_PanelButtons.Controls.Add(this.m_ButtonCancel);
        this.m_PanelButtons.Controls.Add(this.m_ButtonOK);
        this.m_ButtonOK.Name = "m_ButtonOK";
        this.m_ButtonOK.Text = "Synchronize";
        this.m_ButtonOK.AutoSize = true;
        this.m_ButtonOK.DialogResult = DialogResult.OK;
        this.m_ButtonCancel.Name = "m_ButtonCancel";
        this.m_ButtonCancel.Text = "Cancel";
        this.m_ButtonCancel.DialogResult = DialogResult.Cancel;
        this.AcceptButton = this.m_ButtonOK;
        this.CancelButton = this.m_ButtonCancel;
        this.ClientSize = new Size(360, 260);
        this.Controls.Add(this.m_CheckedListBoxSlaves);
        this.Controls.Add(this.m_PanelButtons);
        this.Controls.Add(this.m_LabelMessage);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SyncDevForm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
    }
}
