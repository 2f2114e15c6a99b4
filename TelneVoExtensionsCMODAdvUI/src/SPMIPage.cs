/*
 * Hosts a device-target box above a tab control whose single tab runs general commands and logs
 * their results. Changing the selected command sets the target box's command width, and that width
 * is pushed into the command box's byte length. While a probe runs, the tab control is disabled,
 * and hiding the page cancels any probe. Executing copies the target box's endianness, byte length
 * and address plus the command box's buffers into the selected command, runs it, then shows and
 * logs its output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.CMODAdvUI {
    public class SPMIPage : ExtUserControlBase, IPage {
        public event EventHandler SelectedSubPageChanged;

        /// <summary>
        /// Built with all-null arguments; SelectSubPage holds its one-time flag only while it
        /// changes the selected tab.
        /// </summary>
        private Tap m_SuspendResumeControl = new Tap(null, null, null);

        #region IPage properties
        public string PageTitle {
            get { return "SPMI"; }
        }

        public Control PageControl {
            get { return this; }
        }

        /// <summary>
        /// Sub-pages are keyed by tab caption, so renaming a tab changes its key.
        /// </summary>
        public IEnumerable<string> SubPageKeys {
            get { return m_TabControlSPMI.TabPages.Cast<TabPage>().Select(_tabPage => _tabPage.Text); }
        }

        /// <summary>
        /// Null when the tab control has no selected tab.
        /// </summary>
        public string SelectedSubPageKey {
            get { return m_TabControlSPMI.SelectedTab == null ? null : m_TabControlSPMI.SelectedTab.Text; }
        }
        #endregion

        public SPMIPage() {
            InitializeComponent();
        }

        /// <summary>
        /// An unknown key leaves the selection unchanged; if captions repeat, the first matching
        /// tab in collection order wins.
        /// </summary>
        public void SelectSubPage(string key) {
            using (m_SuspendResumeControl.GetOneTimeFlag(null)) {
                foreach (TabPage tabPage in m_TabControlSPMI.TabPages) {
                    if (tabPage.Text == key) {
                        m_TabControlSPMI.SelectedTab = tabPage;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Cancelling on hide keeps a probe from running behind an invisible page.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);

            // When the page becomes invisible, always cancel probing
            if (!Visible) {
                m_SPMITargetDevBox.CancelProbing();
            }
        }

        #region Event handlers for user actions
        /// <summary>
        /// Disabling the tabs during a probe stops a command from being executed while the probe
        /// runs.
        /// </summary>
        private void SPMITargetDevBox_ProbeStarted(object sender, EventArgs e) {
            m_TabControlSPMI.Enabled = false;
        }

        private void SPMITargetDevBox_ProbeCompleted(object sender, EventArgs e) {
            m_TabControlSPMI.Enabled = true;
        }

        /// <summary>
        /// Keeps the command box's byte length equal to the target box's CommandBytes.
        /// </summary>
        private void SPMITargetDevBox_CommandBitsChanged(object sender, EventArgs e) {
            m_SPMIGeneralCmdBox.CmdByteLength = m_SPMITargetDevBox.CommandBytes;
        }

        /// <summary>
        /// Any command whose Name contains "Long" gets 16 command bits; every other command gets 8.
        /// </summary>
        private void SPMICommand_SelectedIndexChanged(object sender, EventArgs e) {
            // For general command
            if (m_SPMIGeneralCmdBox.SelectedSPMICmd.Name.Contains("Long")) {
                m_SPMITargetDevBox.CommandBits = 16;
            } else {
                m_SPMITargetDevBox.CommandBits = 8;
            }

            // Called directly so the byte length is synced right away, without relying on the
            // setter raising CommandBitsChanged.
            SPMITargetDevBox_CommandBitsChanged(null, null);
        }

        /// <summary>
        /// An invalid address returns silently, while a missing connection shows an error box; both
        /// checks run after the old status is cleared.
        /// </summary>
        private void SPMIGeneralCmdBox_ExecuteButtonClick(object sender, EventArgs e) {
            // Clear previous status
            ClearServerStatusMessage();

            // Check address validity
            if (!m_SPMITargetDevBox.IsValidAddress) {
                return;
            }

            // Check connection
            if (!IsCmodConnected) {
                ErrMsgBox.NotConnException.Show(FindForm(), "Execute General Command");
                return;
            }

            // General commands
            SPMIGeneralCommand spmiCmd = m_SPMIGeneralCmdBox.SelectedSPMICmd;

            m_SPMIGeneralCmdTextLogBox.AppendLog("Executing {0}\r\n", spmiCmd.Text);
            // Both buffers are built with the same endianness flag that the command itself
            // receives.
            spmiCmd.ExeArgLittleEndian = m_SPMITargetDevBox.IsLittleEndian;
            spmiCmd.ExeArgCmdByteLen = m_SPMITargetDevBox.CommandBytes;
            spmiCmd.ExeArgAddress = m_SPMITargetDevBox.Address;
            spmiCmd.ExeArgCmdBuf = m_SPMIGeneralCmdBox.GetCmdBuf(m_SPMITargetDevBox.IsLittleEndian);
            spmiCmd.ExeArgWrBuf = m_SPMIGeneralCmdBox.GetTxData(m_SPMITargetDevBox.IsLittleEndian);
            spmiCmd.ExeArgRdLen = m_SPMIGeneralCmdBox.RdLen;
            spmiCmd.UserInput = m_SPMIGeneralCmdBox.TextBoxTxDataText;

            bool succeeded;
            // Any exception from Execute counts as a failure, so it still reaches the log.
            try {
                succeeded = spmiCmd.Execute();
            } catch {
                succeeded = false;
            }

            m_SPMIGeneralCmdBox.ExecutionSucceeded = succeeded;
            m_SPMIGeneralCmdBox.TextBoxRxDataText = spmiCmd.UserOutput;

            // The executed string and its output share one log line; failed output is drawn in
            // red.
            m_SPMIGeneralCmdTextLogBox.AppendLog(spmiCmd.ExecutedString + " -> ");
            if (succeeded) {
                m_SPMIGeneralCmdTextLogBox.AppendLog(spmiCmd.UserOutput);
            } else {
                m_SPMIGeneralCmdTextLogBox.AppendLog(Color.Red, spmiCmd.UserOutput);
            }
            m_SPMIGeneralCmdTextLogBox.AppendLog(Environment.NewLine);

            // Set whether or not the command succeeded.
            SetServerStatusMessage("SPMI general command executed");
        }
        #endregion

        #region Component designer code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_SPMITargetDevBox = new SPMITargetDevBox();
            this.m_TabControlSPMI = new TelneVo.Library.GUI.TabControl();
            this.m_TabPageSPMIGeneralCmd = new System.Windows.Forms.TabPage();
            this.m_TableLayoutPanelSPMIGeneralCmd = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_SPMIGeneralCmdTextLogBox = new TelneVo.Library.GUI.TextLogBox();
            this.m_SPMIGeneralCmdBox = new SPMIGeneralCmdBox();

            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 1;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_SPMITargetDevBox, 0, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TabControlSPMI, 0, 1);
            this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            this.m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 2;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(640, 480);
            this.m_TableLayoutPanelRoot.TabIndex = 1;
            // 
            // m_SPMITargetDevBox
            // 
            this.m_SPMITargetDevBox.AutoSize = true;
            this.m_SPMITargetDevBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SPMITargetDevBox.Location = new System.Drawing.Point(3, 3);
            this.m_SPMITargetDevBox.Name = "m_SPMITargetDevBox";
            this.m_SPMITargetDevBox.Size = new System.Drawing.Size(634, 105);
            this.m_SPMITargetDevBox.TabIndex = 0;
            this.m_SPMITargetDevBox.ProbeStarted += new EventHandler(this.SPMITargetDevBox_ProbeStarted);
            this.m_SPMITargetDevBox.ProbeCompleted += new EventHandler(this.SPMITargetDevBox_ProbeCompleted);
            this.m_SPMITargetDevBox.CommandBitsChanged += new EventHandler(this.SPMITargetDevBox_CommandBitsChanged);
            // 
            // m_TabControlSPMI
            // 
            this.m_TabControlSPMI.Controls.Add(this.m_TabPageSPMIGeneralCmd);
            this.m_TabControlSPMI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TabControlSPMI.Font = new System.Drawing.Font("Arial", 9F);
            this.m_TabControlSPMI.Location = new System.Drawing.Point(0, 111);
            this.m_TabControlSPMI.Margin = new System.Windows.Forms.Padding(0);
            this.m_TabControlSPMI.Name = "m_TabControlSPMI";
            this.m_TabControlSPMI.SelectedIndex = 0;
            this.m_TabControlSPMI.Size = new System.Drawing.Size(640, 369);
            this.m_TabControlSPMI.TabIndex = 4;
            // 
            // m_TabPageSPMIGeneralCmd
            // 
            this.m_TabPageSPMIGeneralCmd.BackColor = System.Drawing.Color.White;
            this.m_TabPageSPMIGeneralCmd.Controls.Add(this.m_TableLayoutPanelSPMIGeneralCmd);
            this.m_TabPageSPMIGeneralCmd.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageSPMIGeneralCmd.Name = "m_TabPageSPMIGeneralCmd";
            this.m_TabPageSPMIGeneralCmd.Padding = new System.Windows.Forms.Padding(3);
            this.m_TabPageSPMIGeneralCmd.Size = new System.Drawing.Size(632, 339);
            this.m_TabPageSPMIGeneralCmd.TabIndex = 0;
            this.m_TabPageSPMIGeneralCmd.Text = "General Commands";
            // 
            // m_TableLayoutPanelSPMIGeneralCmd
            // 
            this.m_TableLayoutPanelSPMIGeneralCmd.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelSPMIGeneralCmd.ColumnCount = 1;
            this.m_TableLayoutPanelSPMIGeneralCmd.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelSPMIGeneralCmd.Controls.Add(this.m_SPMIGeneralCmdTextLogBox, 0, 1);
            this.m_TableLayoutPanelSPMIGeneralCmd.Controls.Add(this.m_SPMIGeneralCmdBox, 0, 0);
            this.m_TableLayoutPanelSPMIGeneralCmd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelSPMIGeneralCmd.Location = new System.Drawing.Point(3, 3);
            this.m_TableLayoutPanelSPMIGeneralCmd.Name = "m_TableLayoutPanelSPMIGeneralCmd";
            this.m_TableLayoutPanelSPMIGeneralCmd.RowCount = 2;
            this.m_TableLayoutPanelSPMIGeneralCmd.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelSPMIGeneralCmd.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelSPMIGeneralCmd.Size = new System.Drawing.Size(626, 333);
            this.m_TableLayoutPanelSPMIGeneralCmd.TabIndex = 1;
            // 
            // m_SPMIGeneralCmdTextLogBox
            // 
            this.m_SPMIGeneralCmdTextLogBox.AutoScrollCheckBoxChecked = true;
            this.m_SPMIGeneralCmdTextLogBox.AutoSize = true;
            this.m_SPMIGeneralCmdTextLogBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SPMIGeneralCmdTextLogBox.EnableCheckBoxChecked = true;
            this.m_SPMIGeneralCmdTextLogBox.EnableCheckBoxVisible = false;
            this.m_SPMIGeneralCmdTextLogBox.Location = new System.Drawing.Point(3, 102);
            this.m_SPMIGeneralCmdTextLogBox.Name = "m_SPMIGeneralCmdTextLogBox";
            this.m_SPMIGeneralCmdTextLogBox.Size = new System.Drawing.Size(620, 228);
            this.m_SPMIGeneralCmdTextLogBox.TabIndex = 4;
            this.m_SPMIGeneralCmdTextLogBox.TimestampColor = System.Drawing.Color.Empty;
            // 
            // m_SPMIGeneralCmdBox
            // 
            this.m_SPMIGeneralCmdBox.AutoSize = true;
            this.m_SPMIGeneralCmdBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SPMIGeneralCmdBox.Location = new System.Drawing.Point(0, 0);
            this.m_SPMIGeneralCmdBox.Margin = new System.Windows.Forms.Padding(0);
            this.m_SPMIGeneralCmdBox.Name = "m_SPMIGeneralCmdBox";
            this.m_SPMIGeneralCmdBox.Size = new System.Drawing.Size(626, 99);
            this.m_SPMIGeneralCmdBox.TabIndex = 3;
            this.m_SPMIGeneralCmdBox.ExecuteButtonClick += new EventHandler(this.SPMIGeneralCmdBox_ExecuteButtonClick);
            this.m_SPMIGeneralCmdBox.CommandComboBoxChanged += new EventHandler(this.SPMICommand_SelectedIndexChanged);
            // 
            // SPMIPage
            // 
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.Name = "SPMIPage";
            this.Size = new System.Drawing.Size(640, 480);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.m_TabControlSPMI.ResumeLayout(false);
            this.m_TabPageSPMIGeneralCmd.ResumeLayout(false);
            this.m_TableLayoutPanelSPMIGeneralCmd.ResumeLayout(false);
            this.m_TableLayoutPanelSPMIGeneralCmd.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        /// <summary>
        /// Wired in InitializeComponent to the probe and command-width handlers above.
        /// </summary>
        private SPMITargetDevBox m_SPMITargetDevBox;
        private TelneVo.Library.GUI.TabControl m_TabControlSPMI;
        private TabPage m_TabPageSPMIGeneralCmd;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelSPMIGeneralCmd;
        private TextLogBox m_SPMIGeneralCmdTextLogBox;
        private SPMIGeneralCmdBox m_SPMIGeneralCmdBox;
        #endregion
    }
}
