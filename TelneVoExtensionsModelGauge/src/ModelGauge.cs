/*
 * Builds a tabbed control whose top row holds a dashboard, middle row a tab control of register
 * and settings pages, and bottom row a control that runs read workers. The constructor creates the
 * controls, and Initialize then loads ExtUIData into ModelData and HAL and routes grid hex edits
 * from several pages into one handler. That handler asks the user to confirm each edit, then
 * writes it to the device or reverts it. Tabs are removed during Initialize depending on grid
 * contents and a user config flag. Read-worker events toggle CmodComm.QoS and refresh the
 * dashboard and chart, while Rsense or task-period edits push the gauge slave's EnvVars into
 * register value descriptors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library;
using TelneVo.Data;

using ADITabControl = LookAndFeel.ADITabControl;
using MaximToolTip = TelneVo.Library.GUI.MaximToolTip;
using TabControl = TelneVo.Library.GUI.TabControl;
using TableLayoutPanel = TelneVo.Library.GUI.TableLayoutPanel;
using ErrMsgBox = TelneVo.Library.GUI.ErrMsgBox;
using YesNoMsgBox = TelneVo.Library.GUI.YesNoMsgBox;
using Worker = TelneVo.Library.GUI.Worker;
using StringExtension = TelneVo.Library.StringExtension;

using ProgramData = TelneVo.Data.ProgramData;
using IBitwiseOperableExtension = TelneVo.Data.IBitwiseOperableExtension;
using ProgramDataRegisterExtension = TelneVo.Data.ProgramDataRegisterExtension;
using InterfaceExtension = TelneVo.Data.InterfaceExtension;
using TelneVoFontType = TelneVo.Resources.TelneVoFontType;
using AppData = TelneVo.Setup.AppData;

namespace TelneVo.Extensions.ModelGauge
{

    /// <summary>
    /// Client primary object, which initializes all required implementations in
    /// the sequence, user interaction.
    /// </summary>
    [ToolboxItem(false)]
    public class ModelGauge : ExtClientExtUIDataBased
    {
        #region GUI Components

        /// <summary>
        /// Owns the root table panel and the tooltip, both created with this container, and is
        /// disposed in Dispose when disposing is true.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Single-column root layout: dashboard in row 0, the tab control in row 1, and the bottom
        /// control in row 2.
        /// </summary>
        private TableLayoutPanel m_TableLayoutPanelRoot;
        /// <summary>
        /// Handed to the base class through TabControlOfSubPages and to
        /// AddSelectedSubPageChangedListener; Initialize may remove tabs from it.
        /// </summary>
        private TabControl m_TabControlRoot;
        private TabPage m_TabPageCustomModel;
        private TabPage m_TabPageChart;
        private TabPage m_TabPageStatus;
        private TabPage m_TabPageConfiguration;
        private TabPage m_TabPageSmartCharging;
        private TabPage m_TabPageJEITA;
        private TabPage m_TabPageTimeTo;
        private TabPage m_TabPageAlerts;
        private TabPage m_TabPageAllRegisters;
        private TabPage m_TabPageAllNvmRegisters;
        private TabPage m_TabPageGUISet;
        private TabPage m_TabPageSystemCurrent;
        private MaximToolTip m_ToolTip;
        /// <summary>
        /// Refreshed on every read-worker progress tick unless the worker is aborting.
        /// </summary>
        private Dashboard m_Dashboard;
        /// <summary>
        /// Its three read-worker events are wired to this class's handlers inside
        /// InitializeComponent.
        /// </summary>
        private BottomControl m_BottomControl;
        /// <summary>
        /// Raises RsenseChanged and TaskPeriodChanged, and receives the chart's point settings in
        /// Initialize.
        /// </summary>
        private GUISettingsPage m_GUISettingsPage;
        private CustomModelPage m_CustomModelPage;
        private AllRegistersPage m_AllRegistersPage;
        private AllNvmRegistersPage m_AllNvmRegistersPage;
        private ChartPage m_ChartPage;
        private StatusPage m_StatusPage;
        private ConfigurationPage m_ConfigurationPage;
        private SystemCurrentPage m_SystemCurrentPage;
        private SmartChargingPage m_SmartChargingPage;
        private JEITAPage m_JEITAPage;
        private TimeToPage m_TimeToPage;
        private AlertsPage m_AlertsPage;
        #endregion // GUI Components

        #region Member Variables

        /// <summary>
        /// Lets the base class reach the sub-page tab control without knowing the field.
        /// </summary>
        protected override ADITabControl TabControlOfSubPages => m_TabControlRoot;

        public override String ButtonName => "ModelGauge";
        /// <summary>
        /// ButtonName and Version are joined with no separator, so a Version of "m5" gives
        /// "ModelGaugem5".
        /// </summary>
        public override String WindowsTitle => ButtonName + Version;

        #endregion // Member Variables

        #region Public Methods

        public ModelGauge()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates m_TabControlRoot.
            AddSelectedSubPageChangedListener(m_TabControlRoot);
        }

        /// <summary>
        /// Checks that UI data is available for the supported version.
        /// </summary>
        public override bool Prereq(String id)
        {
            // The base check runs first; if it fails, the version and UI-data checks are skipped.
            if (!base.Prereq(id))
                return false;

            var extUIData = ExtUIData;
            // Only version "m5" is accepted, compared without regard to case, and only when UI
            // data exists.
            if (extUIData == null || Version.InsensitivelyNotEquals("m5"))
                return false;

            return true;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Layout is suspended while tabs are removed, so it is recalculated once at the end.
            this.SuspendLayout();

            // Model data fields and HAL will load extension UI-data.
            ModelData.Initialize(ExtUIData);
            // ModelData and HAL both read the same ExtUIData here, before any page is wired up
            // below.
            HAL.Initialize(ExtUIData);

            // Subscription of remoted byte update notification
            // to all dependent pages for synchronized fields update
            m_CustomModelPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;
            // One handler serves every page; it reads only the event args, so the sender page does
            // not matter.
            m_StatusPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;
            m_ConfigurationPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;

            // An empty System Current grid removes its tab, and only a kept page is subscribed to
            // the write prompt.
            if (m_SystemCurrentPage.RegisterGridViewEmpty)
                m_TabControlRoot.TabPages.Remove(m_TabPageSystemCurrent);
            else
                m_SystemCurrentPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;

            m_AlertsPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;
            m_AllRegistersPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;

            // Page Interactions
            m_GUISettingsPage.ChartMaxPoint = m_ChartPage.ChartMaxPoint;
            // The chart values are copied once here; this method does not keep the two pages in
            // step afterwards.
            m_GUISettingsPage.ChartPointPerMinute = m_ChartPage.ChartPointPerMinute;
            // One setting removes both the Smart Charging and JEITA tabs; JEITA edits reach the
            // write prompt only when the tabs stay.
            if (AppData.UserConfigs.ProgramConsts.DisableSmartCharging)
            {
                m_TabControlRoot.TabPages.Remove(m_TabPageSmartCharging);
                m_TabControlRoot.TabPages.Remove(m_TabPageJEITA);
            }
            else
                m_JEITAPage.RegisterGridViewHexColumnChanged += onRegisterGridViewHexColumnChanged;

            // Layout is resumed without an immediate pass, and the explicit PerformLayout then
            // runs a single pass over the final tab set.
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Public Methods
        #region Messages

        protected override void HandleCmodCommConnected()
        {
			// The base handler runs before the POR bit is cleared.
			base.HandleCmodCommConnected();

            // Runs after the base handler on every connection.
            HAL.ClearPORBit(true);
        }

        /// <summary>
        /// Adds the current gauge slave EnvVars as substitutions to every bit that has a value
        /// descriptor, in both the gauge slave and the "FG-NV" slave. It runs whenever Rsense or
        /// the task period changes.
        /// </summary>
        void updateSlaveEnvVarsIntoBitValueDescriptors()
        {
            // The server-busy flag is held while both slaves are updated and their notifications
            // are sent.
            using (GetServerBusyOneTimeFlag())
            {
                using (HAL.ModelGaugeSlave.Registers.ValueChangedEventTap().GetOneTimeFlag())
                {
                    // Bits without a value description are left untouched; each remaining bit gets
                    // the gauge slave's EnvVars added as substitutions.
                    foreach (var bit in HAL.ModelGaugeSlave.Registers.Bits())
                        if (bit.ValueDescriptionAvailable())
                            bit.ValueDescriptor.AddSubstitutions(HAL.ModelGaugeSlave.EnvVars);

                    // Per-bit events raised while substituting are dropped, so the next line sends
                    // one notification for the whole register set.
                    HAL.ModelGaugeSlave.Registers.DiscardPendingValueChangedEvent();
                }
                // This runs after the tap's one-time flag is disposed, so this notification goes
                // out.
                HAL.ModelGaugeRegisters.NotifyValueChanged();

                // The FG-NV descriptors take the gauge slave's EnvVars, not their own.
                var fgNvSlave = ProgramData.Current.Device.Slaves.Where(x => x.Name == "FG-NV").FirstOrDefault();
                // The slave is looked up by the exact, case-sensitive name "FG-NV", and the first
                // match is used.
                using (fgNvSlave.Registers.ValueChangedEventTap().GetOneTimeFlag())
                {
                    foreach (var bit in fgNvSlave.Registers.Bits())
                        if (bit.ValueDescriptionAvailable())
                            bit.ValueDescriptor.AddSubstitutions(HAL.ModelGaugeSlave.EnvVars);

                    fgNvSlave.Registers.DiscardPendingValueChangedEvent();
                }
                // As with the gauge slave, one notification is sent for the whole FG-NV register
                // array after the tap flag is released.
                fgNvSlave.Registers.ToArray().NotifyValueChanged();
            }
        }

        /// <summary>
        /// Reacts to a hex-column edit in a register grid by asking for confirmation, then either
        /// writing the new value to the device or restoring the old one.
        /// </summary>
        void onRegisterGridViewHexColumnChanged(object sender, RegisterGridView.HexColumnChangedEventArgs e)
        {
            // Without a connection there is no prompt, no write and no revert.
            if (!IsCmodConnected)
                return;

            // Both caption and message use the target's ID, and the message shows the original and
            // new values as hex strings formatted for that target.
            var caption = "Write " + StringExtension.EncloseDoubleQutoes(e.Target.ID);
            var msg = "Are you sure want to change "
                + StringExtension.EncloseDoubleQutoes(e.Target.ID)
                + " from "
                + IBitwiseOperableExtension.GetBitValueHexString(e.Target, e.OriginalValue)
                + " to "
                + IBitwiseOperableExtension.GetBitValueHexString(e.Target, e.NewValue)
                + "?";
            // The target's one-time flag stays held across the prompt, the device write and the
            // revert, so every change made here happens inside it.
            using (e.Target.ValueChangedEventTap.GetOneTimeFlag())
            {
                // Override is cleared before asking, so it is off on both the accept and the
                // decline path.
                e.Target.IsValueOvr = false;
                // Accepting writes NewValue to the device; declining puts OriginalValue back into
                // the target.
                if (YesNoMsgBox.Show(FindForm(), msg, caption))
                {
                    try
                    {
                        // A failed write is reported in a dialog and not rethrown; no revert to
                        // OriginalValue is made on this path.
                        e.Target.WriteDev(e.NewValue);
                    }
                    catch (Exception err)
                    {
                        // The error dialog is owned by the form hosting this control and uses the
                        // error-message font.
                        ErrMsgBox.Show(FindForm(), err, caption, TelneVoFontType.ErrorMessage);
                    }
                }
                else
                    e.Target.IntValue = e.OriginalValue;
            }
        }

        /// <summary>
        /// Paired with BottomControl_ReadWorkerCompleted, which clears the status message and turns
        /// QoS back off.
        /// </summary>
        void BottomControl_ReadWorkerStarted(object sender, EventArgs e)
        {
            // QoS stays on for the whole read run and is turned off when the run completes.
            CmodComm.QoS = true;

            SetServerStatusMessage("Reading...");
        }

        void BottomControl_ReadWorkerCompleted(object sender, EventArgs e)
        {
            ClearServerStatusMessage();
			// The status message is cleared first, then QoS is turned off.
			CmodComm.QoS = false;
		}

        /// <summary>
        /// Called on each progress report from the bottom control's read worker; sender must be
        /// that worker, since it is cast to Worker.
        /// </summary>
        void BottomControl_ReadWorkerProgressChanged(object sender, Worker.ProgressChangedEventArgs e)
        {
            // Once the worker is aborting, the dashboard and chart are left as they are.
            if (((Worker)sender).Aborting)
                return;

            // The dashboard is synced before the chart on each tick.
            m_Dashboard.SyncUp();

            m_ChartPage.SyncUp();

            // Progress detail is appended to the status message only when EngMode is set.
            if (AppData.UserConfigs.ExecParams.EngMode)
                SetServerStatusMessage("Reading... (" + e.Message + ")");
        }

        /// <summary>
        /// Wired in InitializeComponent; shares the whole update with the Rsense handler, since
        /// both settings change the EnvVars.
        /// </summary>
        void GUISettingsPage_TaskPeriodChanged(object sender, EventArgs e)
        {
            updateSlaveEnvVarsIntoBitValueDescriptors();
        }

        /// <summary>
        /// Wired in InitializeComponent; runs the same full descriptor update as a task-period
        /// change.
        /// </summary>
        void GUISettingsPage_RsenseChanged(object sender, EventArgs e)
        {
            updateSlaveEnvVarsIntoBitValueDescriptors();
        }

        #endregion // Messages

        #region GUI Method
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose, never from a finalizer pass.
            if (disposing && (components != null))
                components.Dispose();

            // The base dispose runs in every case, whether or not components were disposed.
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_TableLayoutPanelRoot = new TableLayoutPanel(this.components);
            this.m_TabControlRoot = new TelneVo.Library.GUI.TabControl();
            this.m_TabPageCustomModel = new System.Windows.Forms.TabPage();
            this.m_CustomModelPage = new CustomModelPage();
            this.m_TabPageChart = new System.Windows.Forms.TabPage();
            this.m_ChartPage = new ChartPage();
            this.m_TabPageStatus = new System.Windows.Forms.TabPage();
            this.m_StatusPage = new StatusPage();
            this.m_TabPageConfiguration = new System.Windows.Forms.TabPage();
            this.m_ConfigurationPage = new ConfigurationPage();
            this.m_TabPageSystemCurrent = new System.Windows.Forms.TabPage();
            this.m_SystemCurrentPage = new SystemCurrentPage();
            this.m_TabPageSmartCharging = new System.Windows.Forms.TabPage();
            this.m_SmartChargingPage = new SmartChargingPage();
            this.m_TabPageJEITA = new System.Windows.Forms.TabPage();
            this.m_TabPageTimeTo = new System.Windows.Forms.TabPage();
            this.m_TabPageAlerts = new System.Windows.Forms.TabPage();
            this.m_TabPageAllRegisters = new System.Windows.Forms.TabPage();
            this.m_TabPageAllNvmRegisters = new System.Windows.Forms.TabPage();
            this.m_AllRegistersPage = new AllRegistersPage();
            this.m_AllNvmRegistersPage = new AllNvmRegistersPage();
            this.m_TabPageGUISet = new System.Windows.Forms.TabPage();
            this.m_GUISettingsPage = new GUISettingsPage();
            this.m_Dashboard = new Dashboard();
            this.m_BottomControl = new BottomControl();
            this.m_ToolTip = new TelneVo.Library.GUI.MaximToolTip(this.components);
            this.m_JEITAPage = new JEITAPage();
            this.m_TimeToPage = new TimeToPage();
            this.m_AlertsPage = new AlertsPage();
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.m_TabControlRoot.SuspendLayout();
            this.m_TabPageCustomModel.SuspendLayout();
            this.m_TabPageChart.SuspendLayout();
            this.m_TabPageStatus.SuspendLayout();
            this.m_TabPageConfiguration.SuspendLayout();
            this.m_TabPageSystemCurrent.SuspendLayout();
            this.m_TabPageSmartCharging.SuspendLayout();
            this.m_TabPageJEITA.SuspendLayout();
            this.m_TabPageTimeTo.SuspendLayout();
            this.m_TabPageAlerts.SuspendLayout();
            this.m_TabPageAllRegisters.SuspendLayout();
            this.m_TabPageAllNvmRegisters.SuspendLayout();
            this.m_TabPageGUISet.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 1;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TabControlRoot, 0, 1);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_Dashboard, 0, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_BottomControl, 0, 2);
            this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            this.m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 3;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(960, 600);
            this.m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_TabControlRoot
            // 
            this.m_TabControlRoot.Controls.Add(this.m_TabPageCustomModel);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageChart);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageStatus);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageConfiguration);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageSystemCurrent);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageSmartCharging);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageJEITA);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageTimeTo);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageAlerts);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageAllRegisters);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageAllNvmRegisters);
            this.m_TabControlRoot.Controls.Add(this.m_TabPageGUISet);
            this.m_TabControlRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TabControlRoot.Font = new System.Drawing.Font("Barlow Medium", 9F);
            this.m_TabControlRoot.Location = new System.Drawing.Point(0, 120);
            this.m_TabControlRoot.Margin = new System.Windows.Forms.Padding(0);
            this.m_TabControlRoot.Name = "m_TabControlRoot";
            this.m_TabControlRoot.SelectedIndex = 0;
            this.m_TabControlRoot.Size = new System.Drawing.Size(960, 415);
            this.m_TabControlRoot.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.m_TabControlRoot.TabIndex = 0;
            this.m_TabControlRoot.TabStop = false;
            // 
            // m_TabPageCustomModel
            // 
            this.m_TabPageCustomModel.BackColor = System.Drawing.Color.White;
            this.m_TabPageCustomModel.Controls.Add(this.m_CustomModelPage);
            this.m_TabPageCustomModel.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageCustomModel.Name = "m_TabPageCustomModel";
            this.m_TabPageCustomModel.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageCustomModel.TabIndex = 0;
            this.m_TabPageCustomModel.Text = "Custom Model";
            // 
            // m_CustomModelPage
            // 
            this.m_CustomModelPage.AutoSize = true;
            this.m_CustomModelPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_CustomModelPage.Location = new System.Drawing.Point(0, 0);
            this.m_CustomModelPage.Name = "m_CustomModelPage";
            this.m_CustomModelPage.Size = new System.Drawing.Size(952, 385);
            this.m_CustomModelPage.TabIndex = 0;
            // 
            // m_TabPageChart
            // 
            this.m_TabPageChart.BackColor = System.Drawing.Color.White;
            this.m_TabPageChart.Controls.Add(this.m_ChartPage);
            this.m_TabPageChart.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageChart.Name = "m_TabPageChart";
            this.m_TabPageChart.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageChart.TabIndex = 1;
            this.m_TabPageChart.Text = "Chart";
            // 
            // m_ChartPage
            // 
            this.m_ChartPage.AutoSize = true;
            this.m_ChartPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ChartPage.Location = new System.Drawing.Point(0, 0);
            this.m_ChartPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_ChartPage.Name = "m_ChartPage";
            this.m_ChartPage.Size = new System.Drawing.Size(952, 385);
            this.m_ChartPage.TabIndex = 0;
            // 
            // m_TabPageStatus
            // 
            this.m_TabPageStatus.BackColor = System.Drawing.Color.White;
            this.m_TabPageStatus.Controls.Add(this.m_StatusPage);
            this.m_TabPageStatus.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageStatus.Name = "m_TabPageStatus";
            this.m_TabPageStatus.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageStatus.TabIndex = 2;
            this.m_TabPageStatus.Text = "Status";
            // 
            // m_StatusPage
            // 
            this.m_StatusPage.AutoSize= true;
            this.m_StatusPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_StatusPage.Location = new System.Drawing.Point(0, 0);
            this.m_StatusPage.Name = "m_StatusPage";
            this.m_StatusPage.Size = new System.Drawing.Size(952, 385);
            this.m_StatusPage.TabIndex = 0;
            // 
            // m_TabPageConfiguration
            // 
            this.m_TabPageConfiguration.BackColor = System.Drawing.Color.White;
            this.m_TabPageConfiguration.Controls.Add(this.m_ConfigurationPage);
            this.m_TabPageConfiguration.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageConfiguration.Name = "m_TabPageConfiguration";
            this.m_TabPageConfiguration.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageConfiguration.TabIndex = 3;
            this.m_TabPageConfiguration.Text = "Configuration";
            // 
            // m_ConfigurationPage
            // 
            this.m_ConfigurationPage.AutoSize = true;
            this.m_ConfigurationPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ConfigurationPage.Location = new System.Drawing.Point(0, 0);
            this.m_ConfigurationPage.Name = "m_ConfigurationPage";
            this.m_ConfigurationPage.Size = new System.Drawing.Size(952, 385);
            this.m_ConfigurationPage.TabIndex = 0;
            // 
            // m_TabPageSystemCurrent
            // 
            this.m_TabPageSystemCurrent.Controls.Add(this.m_SystemCurrentPage);
            this.m_TabPageSystemCurrent.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageSystemCurrent.Name = "m_TabPageSystemCurrent";
            this.m_TabPageSystemCurrent.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageSystemCurrent.TabIndex = 11;
            this.m_TabPageSystemCurrent.Text = "System Current";
            this.m_TabPageSystemCurrent.UseVisualStyleBackColor = true;
            // 
            // m_SystemCurrentPage
            // 
            this.m_SystemCurrentPage.AutoSize = true;
            this.m_SystemCurrentPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SystemCurrentPage.Location = new System.Drawing.Point(0, 0);
            this.m_SystemCurrentPage.Name = "m_SystemCurrentPage";
            this.m_SystemCurrentPage.Size = new System.Drawing.Size(952, 385);
            this.m_SystemCurrentPage.TabIndex = 0;
            // 
            // m_TabPageSmartCharging
            // 
            this.m_TabPageSmartCharging.BackColor = System.Drawing.Color.White;
            this.m_TabPageSmartCharging.Controls.Add(this.m_SmartChargingPage);
            this.m_TabPageSmartCharging.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageSmartCharging.Name = "m_TabPageSmartCharging";
            this.m_TabPageSmartCharging.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageSmartCharging.TabIndex = 4;
            this.m_TabPageSmartCharging.Text = "Smart Charging";
            // 
            // m_SmartChargingPage
            // 
            this.m_SmartChargingPage.AutoSize = true;
            this.m_SmartChargingPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SmartChargingPage.Location = new System.Drawing.Point(0, 0);
            this.m_SmartChargingPage.Name = "m_SmartChargingPage";
            this.m_SmartChargingPage.Size = new System.Drawing.Size(952, 385);
            this.m_SmartChargingPage.TabIndex = 0;
            // 
            // m_TabPageJEITA
            // 
            this.m_TabPageJEITA.BackColor = System.Drawing.Color.White;
            this.m_TabPageJEITA.Controls.Add(this.m_JEITAPage);
            this.m_TabPageJEITA.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageJEITA.Name = "m_TabPageJEITA";
            this.m_TabPageJEITA.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageJEITA.TabIndex = 5;
            this.m_TabPageJEITA.Text = "JEITA";
            // 
            // m_JEITAPage
            // 
            this.m_JEITAPage.AutoSize = true;
            this.m_JEITAPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_JEITAPage.Location = new System.Drawing.Point(0, 0);
            this.m_JEITAPage.Name = "m_JEITAPage";
            this.m_JEITAPage.Size = new System.Drawing.Size(952, 385);
            this.m_JEITAPage.TabIndex = 0;
            // 
            // m_TabPageTimeTo
            // 
            this.m_TabPageTimeTo.BackColor = System.Drawing.Color.White;
            this.m_TabPageTimeTo.Controls.Add(this.m_TimeToPage);
            this.m_TabPageTimeTo.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageTimeTo.Name = "m_TabPageTimeTo";
            this.m_TabPageTimeTo.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageTimeTo.TabIndex = 6;
            this.m_TabPageTimeTo.Text = "Time To";
            // 
            // m_TimeToPage
            // 
            this.m_TimeToPage.AutoSize = true;
            this.m_TimeToPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TimeToPage.Location = new System.Drawing.Point(0, 0);
            this.m_TimeToPage.Name = "m_TimeToPage";
            this.m_TimeToPage.Size = new System.Drawing.Size(952, 385);
            this.m_TimeToPage.TabIndex = 0;
            // 
            // m_TabPageAlerts
            // 
            this.m_TabPageAlerts.BackColor = System.Drawing.Color.White;
            this.m_TabPageAlerts.Controls.Add(this.m_AlertsPage);
            this.m_TabPageAlerts.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageAlerts.Name = "m_TabPageAlerts";
            this.m_TabPageAlerts.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageAlerts.TabIndex = 7;
            this.m_TabPageAlerts.Text = "Alerts";
            // 
            // m_AlertsPage
            // 
            this.m_AlertsPage.AutoSize = true;
            this.m_AlertsPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AlertsPage.Location = new System.Drawing.Point(0, 0);
            this.m_AlertsPage.Name = "m_AlertsPage";
            this.m_AlertsPage.Size = new System.Drawing.Size(952, 385);
            this.m_AlertsPage.TabIndex = 0;
            // 
            // m_TabPageAllRegisters
            // 
            this.m_TabPageAllRegisters.BackColor = System.Drawing.Color.White;
            this.m_TabPageAllRegisters.Controls.Add(this.m_AllRegistersPage);
            this.m_TabPageAllRegisters.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageAllRegisters.Name = "m_TabPageAllRegisters";
            this.m_TabPageAllRegisters.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageAllRegisters.TabIndex = 8;
            this.m_TabPageAllRegisters.Text = "All Registers";
            // 
            // m_TabPageAllNvmRegisters
            // 
            this.m_TabPageAllNvmRegisters.BackColor = System.Drawing.Color.White;
            this.m_TabPageAllNvmRegisters.Controls.Add(this.m_AllNvmRegistersPage);
            this.m_TabPageAllNvmRegisters.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageAllNvmRegisters.Name = "m_TabPageAllNvmRegisters";
            this.m_TabPageAllNvmRegisters.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageAllNvmRegisters.TabIndex = 8;
            this.m_TabPageAllNvmRegisters.Text = "All NVM Registers";
            // 
            // m_AllRegistersPage
            // 
            this.m_AllRegistersPage.AutoSize = true;
            this.m_AllRegistersPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AllRegistersPage.Location = new System.Drawing.Point(0, 0);
            this.m_AllRegistersPage.Name = "m_AllRegistersPage";
            this.m_AllRegistersPage.Size = new System.Drawing.Size(952, 385);
            this.m_AllRegistersPage.TabIndex = 0;
            // 
            // m_AllNvmRegistersPage
            // 
            this.m_AllNvmRegistersPage.AutoSize = true;
            this.m_AllNvmRegistersPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AllNvmRegistersPage.Location = new System.Drawing.Point(0, 0);
            this.m_AllNvmRegistersPage.Name = "m_AllNvmRegistersPage";
            this.m_AllNvmRegistersPage.Size = new System.Drawing.Size(952, 385);
            this.m_AllNvmRegistersPage.TabIndex = 0;
            // 
            // m_TabPageGUISet
            // 
            this.m_TabPageGUISet.AutoScroll = true;
            this.m_TabPageGUISet.Controls.Add(this.m_GUISettingsPage);
            this.m_TabPageGUISet.Location = new System.Drawing.Point(4, 26);
            this.m_TabPageGUISet.Name = "m_TabPageGUISet";
            this.m_TabPageGUISet.Size = new System.Drawing.Size(952, 385);
            this.m_TabPageGUISet.TabIndex = 10;
            this.m_TabPageGUISet.Text = "GUI Settings";
            this.m_TabPageGUISet.UseVisualStyleBackColor = true;
            // 
            // m_GUISettingsPage
            // 
            this.m_GUISettingsPage.AutoSize = true;
            this.m_GUISettingsPage.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_GUISettingsPage.Location = new System.Drawing.Point(0, 0);
            this.m_GUISettingsPage.Name = "m_GUISettingsPage";
            this.m_GUISettingsPage.Size = new System.Drawing.Size(952, 233);
            this.m_GUISettingsPage.RsenseChanged += GUISettingsPage_RsenseChanged;
            this.m_GUISettingsPage.TaskPeriodChanged += GUISettingsPage_TaskPeriodChanged;
            this.m_GUISettingsPage.TabIndex = 0;
            // 
            // m_Dashboard
            // 
            this.m_Dashboard.AutoSize = true;
            this.m_Dashboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Dashboard.Location = new System.Drawing.Point(3, 3);
            this.m_Dashboard.Name = "m_Dashboard";
            this.m_Dashboard.Size = new System.Drawing.Size(954, 114);
            this.m_Dashboard.TabIndex = 7;
            // 
            // m_BottomControl
            // 
            this.m_BottomControl.AutoSize = true;
            this.m_BottomControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_BottomControl.Location = new System.Drawing.Point(0, 535);
            this.m_BottomControl.Margin = new System.Windows.Forms.Padding(0);
            this.m_BottomControl.Name = "m_BottomControl";
            this.m_BottomControl.Size = new System.Drawing.Size(960, 65);
            this.m_BottomControl.TabIndex = 8;
            this.m_BottomControl.ReadWorkerStarted += BottomControl_ReadWorkerStarted;
            this.m_BottomControl.ReadWorkerCompleted += BottomControl_ReadWorkerCompleted;
            this.m_BottomControl.ReadWorkerProgressChanged += BottomControl_ReadWorkerProgressChanged;
            // 
            // ModelGauge
            // 
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.DesignedMinSize = new System.Drawing.Size(960, 600);
            this.Name = "ModelGauge";
            this.Size = new System.Drawing.Size(960, 600);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.m_TabControlRoot.ResumeLayout(false);
            this.m_TabPageCustomModel.ResumeLayout(false);
            this.m_TabPageCustomModel.PerformLayout();
            this.m_TabPageChart.ResumeLayout(false);
            this.m_TabPageChart.PerformLayout();
            this.m_TabPageStatus.ResumeLayout(false);
            this.m_TabPageStatus.PerformLayout();
            this.m_TabPageConfiguration.ResumeLayout(false);
            this.m_TabPageConfiguration.PerformLayout();
            this.m_TabPageSystemCurrent.ResumeLayout(false);
            this.m_TabPageSystemCurrent.PerformLayout();
            this.m_TabPageSmartCharging.ResumeLayout(false);
            this.m_TabPageSmartCharging.PerformLayout();
            this.m_TabPageJEITA.ResumeLayout(false);
            this.m_TabPageJEITA.PerformLayout();
            this.m_TabPageTimeTo.ResumeLayout(false);
            this.m_TabPageTimeTo.PerformLayout();
            this.m_TabPageAlerts.ResumeLayout(false);
            this.m_TabPageAlerts.PerformLayout();
            this.m_TabPageAllRegisters.ResumeLayout(false);
            this.m_TabPageAllRegisters.PerformLayout();
            this.m_TabPageAllNvmRegisters.ResumeLayout(false);
            this.m_TabPageAllNvmRegisters.PerformLayout();
            this.m_TabPageGUISet.ResumeLayout(false);
            this.m_TabPageGUISet.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion // GUI Method
    }
}
