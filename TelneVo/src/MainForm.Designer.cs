namespace TelneVo
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.m_MenuStrip = new System.Windows.Forms.MenuStrip();
            this.m_FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ShowMenuShortcutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_JobManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ConnectSocketToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ConnectSPMIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DisconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_SynchronizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_OptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CmodTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_UseCmodLegacyLibToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_EnableCmodLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ShowCmodLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AdminToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_UserConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ViewCurrentUsrCfgsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ProgramDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ViewLoadLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ConvertDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ReleasePublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_GenerateGUIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.m_PublishCMODToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PublishAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_SWDevToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PEKindToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CPPCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.m_CompressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DecompressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.m_EncryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DecryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.m_firmwareUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuShortcut = new TelneVo.Library.GUI.MenuShortcut();
            this.m_MainPanel = new System.Windows.Forms.Panel();
            this.m_MenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_MenuStrip
            // 
            this.m_MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FileToolStripMenuItem,
            this.m_DeviceToolStripMenuItem,
            this.m_OptionsToolStripMenuItem,
            this.m_ToolsToolStripMenuItem,
            this.m_AdminToolStripMenuItem,
            this.m_HelpToolStripMenuItem});
            this.m_MenuStrip.Location = new System.Drawing.Point(0, 0);
            this.m_MenuStrip.Name = "m_MenuStrip";
            this.m_MenuStrip.Size = new System.Drawing.Size(1408, 24);
            this.m_MenuStrip.TabIndex = 5;
            this.m_MenuStrip.Text = "menuStrip1";
            // 
            // m_FileToolStripMenuItem
            // 
            this.m_FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ShowMenuShortcutsToolStripMenuItem,
            this.toolStripSeparator4,
            this.m_JobManagerToolStripMenuItem,
            this.toolStripSeparator5,
            this.m_ExitToolStripMenuItem});
            this.m_FileToolStripMenuItem.Name = "m_FileToolStripMenuItem";
            this.m_FileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.m_FileToolStripMenuItem.Text = "&File";
            // 
            // m_ShowMenuShortcutsToolStripMenuItem
            // 
            this.m_ShowMenuShortcutsToolStripMenuItem.Name = "m_ShowMenuShortcutsToolStripMenuItem";
            this.m_ShowMenuShortcutsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.m_ShowMenuShortcutsToolStripMenuItem.Text = "Show Menu Shortcuts";
            this.m_ShowMenuShortcutsToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ShowMenuShortcutsMenuItemClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(187, 6);
            // 
            // m_JobManagerToolStripMenuItem
            // 
            this.m_JobManagerToolStripMenuItem.Name = "m_JobManagerToolStripMenuItem";
            this.m_JobManagerToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.m_JobManagerToolStripMenuItem.Text = "Job Manager...";
            this.m_JobManagerToolStripMenuItem.Click += new System.EventHandler(this.MainForm_JobManagerMenuItemClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(187, 6);
            // 
            // m_ExitToolStripMenuItem
            // 
            this.m_ExitToolStripMenuItem.Name = "m_ExitToolStripMenuItem";
            this.m_ExitToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F4";
            this.m_ExitToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.m_ExitToolStripMenuItem.Text = "E&xit";
            this.m_ExitToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ExitMenuItemClick);
            // 
            // m_DeviceToolStripMenuItem
            // 
            this.m_DeviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ConnectToolStripMenuItem,
            this.m_DisconnectToolStripMenuItem,
            this.toolStripSeparator1,
            this.m_SynchronizeToolStripMenuItem,
            this.m_ConnectSocketToolStripMenuItem,
            this.m_ConnectSPMIToolStripMenuItem});
            this.m_DeviceToolStripMenuItem.Name = "m_DeviceToolStripMenuItem";
            this.m_DeviceToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.m_DeviceToolStripMenuItem.Text = "&Device";
            // 
            // m_ConnectToolStripMenuItem
            // 
            this.m_ConnectToolStripMenuItem.Name = "m_ConnectToolStripMenuItem";
            this.m_ConnectToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.m_ConnectToolStripMenuItem.Text = "&Connect";
            this.m_ConnectToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ConnectMenuItemClick);
            // 
            // m_DisconnectToolStripMenuItem
            // 
            this.m_DisconnectToolStripMenuItem.Name = "m_DisconnectToolStripMenuItem";
            this.m_DisconnectToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.m_DisconnectToolStripMenuItem.Text = "&Disconnect";
            this.m_DisconnectToolStripMenuItem.Click += new System.EventHandler(this.MainForm_DisconnectMenuItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(135, 6);
            // 
            // m_SynchronizeToolStripMenuItem
            // 
            this.m_SynchronizeToolStripMenuItem.Name = "m_SynchronizeToolStripMenuItem";
            this.m_SynchronizeToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.m_SynchronizeToolStripMenuItem.Text = "Synchronize";
            this.m_SynchronizeToolStripMenuItem.Click += new System.EventHandler(this.MainForm_SynchronizeMenuItemClick);
            // 
            // m_ConnectSocketToolStripMenuItem
            // 
            this.m_ConnectSocketToolStripMenuItem.Name = "m_ConnectSocketToolStripMenuItem";
            this.m_ConnectSocketToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.m_ConnectSocketToolStripMenuItem.Text = "Connect via Socket";
            this.m_ConnectSocketToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ConnectSocketMenuItemClick);
            // 
            // m_ConnectSPMIToolStripMenuItem
            // 
            this.m_ConnectSPMIToolStripMenuItem.Name = "m_ConnectSPMIToolStripMenuItem";
            this.m_ConnectSPMIToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.m_ConnectSPMIToolStripMenuItem.Text = "Connect via SPMI";
            this.m_ConnectSPMIToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ConnectSPMIMenuItemClick);
            // 
            // m_OptionsToolStripMenuItem
            // 
            this.m_OptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_CmodTypeToolStripMenuItem,
            this.m_UseCmodLegacyLibToolStripMenuItem,
            this.toolStripSeparator2,
            this.m_EnableCmodLogToolStripMenuItem,
            this.m_ShowCmodLogToolStripMenuItem});
            this.m_OptionsToolStripMenuItem.Name = "m_OptionsToolStripMenuItem";
            this.m_OptionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.m_OptionsToolStripMenuItem.Text = "&Options";
            // 
            // m_CmodTypeToolStripMenuItem
            // 
            this.m_CmodTypeToolStripMenuItem.Name = "m_CmodTypeToolStripMenuItem";
            this.m_CmodTypeToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.m_CmodTypeToolStripMenuItem.Text = "CMod Board Type";
            this.m_CmodTypeToolStripMenuItem.Visible = false;
            // 
            // m_UseCmodLegacyLibToolStripMenuItem
            // 
            this.m_UseCmodLegacyLibToolStripMenuItem.Name = "m_UseCmodLegacyLibToolStripMenuItem";
            this.m_UseCmodLegacyLibToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.m_UseCmodLegacyLibToolStripMenuItem.Text = "Use Legacy Library";
            this.m_UseCmodLegacyLibToolStripMenuItem.Visible = false;
            this.m_UseCmodLegacyLibToolStripMenuItem.CheckedChanged += new System.EventHandler(this.MainForm_UseCMODLegacyLibMenuItemCheckedChanged);
            this.m_UseCmodLegacyLibToolStripMenuItem.Click += new System.EventHandler(this.MainForm_UseCMODLegacyLibMenuItemClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(202, 6);
            this.toolStripSeparator2.Visible = false;
            // 
            // m_EnableCmodLogToolStripMenuItem
            // 
            this.m_EnableCmodLogToolStripMenuItem.Name = "m_EnableCmodLogToolStripMenuItem";
            this.m_EnableCmodLogToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.m_EnableCmodLogToolStripMenuItem.Text = "Enable CModComm Log";
            this.m_EnableCmodLogToolStripMenuItem.Click += new System.EventHandler(this.MainForm_EnableCMODLogMenuItemClick);
            // 
            // m_ShowCmodLogToolStripMenuItem
            // 
            this.m_ShowCmodLogToolStripMenuItem.Name = "m_ShowCmodLogToolStripMenuItem";
            this.m_ShowCmodLogToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.m_ShowCmodLogToolStripMenuItem.Text = "Show CModComm Log";
            this.m_ShowCmodLogToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ShowCMODLogMenuItemClick);
            // 
            // m_ToolsToolStripMenuItem
            // 
            this.m_ToolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_firmwareUpdateToolStripMenuItem,
            this.toolStripSeparator9});
            this.m_ToolsToolStripMenuItem.Name = "m_ToolsToolStripMenuItem";
            this.m_ToolsToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.m_ToolsToolStripMenuItem.Text = "&Tools";
            // 
            // m_AdminToolStripMenuItem
            // 
            this.m_AdminToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_UserConfigurationToolStripMenuItem,
            this.m_ProgramDataToolStripMenuItem,
            this.m_ReleasePublishToolStripMenuItem,
            this.m_SWDevToolsToolStripMenuItem});
            this.m_AdminToolStripMenuItem.Name = "m_AdminToolStripMenuItem";
            this.m_AdminToolStripMenuItem.Size = new System.Drawing.Size(55, 20);
            this.m_AdminToolStripMenuItem.Text = "&Admin";
            // 
            // m_UserConfigurationToolStripMenuItem
            // 
            this.m_UserConfigurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ViewCurrentUsrCfgsToolStripMenuItem,
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem});
            this.m_UserConfigurationToolStripMenuItem.Name = "m_UserConfigurationToolStripMenuItem";
            this.m_UserConfigurationToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.m_UserConfigurationToolStripMenuItem.Text = "User Configuration";
            // 
            // m_ViewCurrentUsrCfgsToolStripMenuItem
            // 
            this.m_ViewCurrentUsrCfgsToolStripMenuItem.Name = "m_ViewCurrentUsrCfgsToolStripMenuItem";
            this.m_ViewCurrentUsrCfgsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.m_ViewCurrentUsrCfgsToolStripMenuItem.Text = "View Current...";
            this.m_ViewCurrentUsrCfgsToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ViewCurrentUsrCfgsMenuItemClick);
            // 
            // m_ResetUsrCfgsToDefaultToolStripMenuItem
            // 
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem.Name = "m_ResetUsrCfgsToDefaultToolStripMenuItem";
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem.Text = "Reset to Default";
            this.m_ResetUsrCfgsToDefaultToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ResetUsrCfgsToDefaultMenuItemClick);
            // 
            // m_ProgramDataToolStripMenuItem
            // 
            this.m_ProgramDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ViewLoadLogToolStripMenuItem,
            this.changeDefaultToolStripMenuItem,
            this.toolStripSeparator3,
            this.m_ConvertDataToolStripMenuItem});
            this.m_ProgramDataToolStripMenuItem.Name = "m_ProgramDataToolStripMenuItem";
            this.m_ProgramDataToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.m_ProgramDataToolStripMenuItem.Text = "Program Data";
            // 
            // m_ViewLoadLogToolStripMenuItem
            // 
            this.m_ViewLoadLogToolStripMenuItem.Name = "m_ViewLoadLogToolStripMenuItem";
            this.m_ViewLoadLogToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.m_ViewLoadLogToolStripMenuItem.Text = "View Load Log...";
            this.m_ViewLoadLogToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ViewDataLoadLogMenuItemClick);
            // 
            // changeDefaultToolStripMenuItem
            // 
            this.changeDefaultToolStripMenuItem.Name = "changeDefaultToolStripMenuItem";
            this.changeDefaultToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.changeDefaultToolStripMenuItem.Text = "Change Default";
            this.changeDefaultToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ChangeDefaultDataMenuItemClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(157, 6);
            // 
            // m_ConvertDataToolStripMenuItem
            // 
            this.m_ConvertDataToolStripMenuItem.Name = "m_ConvertDataToolStripMenuItem";
            this.m_ConvertDataToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.m_ConvertDataToolStripMenuItem.Text = "Convert...";
            this.m_ConvertDataToolStripMenuItem.Click += new System.EventHandler(this.MainForm_ConvertDataToolStripMenuItemClick);
            // 
            // m_ReleasePublishToolStripMenuItem
            // 
            this.m_ReleasePublishToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_GenerateGUIDToolStripMenuItem,
            this.toolStripSeparator6,
            this.m_PublishCMODToolsToolStripMenuItem,
            this.m_PublishAsToolStripMenuItem});
            this.m_ReleasePublishToolStripMenuItem.Name = "m_ReleasePublishToolStripMenuItem";
            this.m_ReleasePublishToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.m_ReleasePublishToolStripMenuItem.Text = "Release/Publish";
            // 
            // m_GenerateGUIDToolStripMenuItem
            // 
            this.m_GenerateGUIDToolStripMenuItem.Name = "m_GenerateGUIDToolStripMenuItem";
            this.m_GenerateGUIDToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.m_GenerateGUIDToolStripMenuItem.Text = "Generate GUID...";
            this.m_GenerateGUIDToolStripMenuItem.Click += new System.EventHandler(this.MainForm_GenerateGUIDMenuItemClick);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(177, 6);
            // 
            // m_PublishCMODToolsToolStripMenuItem
            // 
            this.m_PublishCMODToolsToolStripMenuItem.Name = "m_PublishCMODToolsToolStripMenuItem";
            this.m_PublishCMODToolsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.m_PublishCMODToolsToolStripMenuItem.Text = "Publish CMod GUI...";
            this.m_PublishCMODToolsToolStripMenuItem.Click += new System.EventHandler(this.MainForm_PublishCModGUIMenuItemClick);
            // 
            // m_PublishAsToolStripMenuItem
            // 
            this.m_PublishAsToolStripMenuItem.Name = "m_PublishAsToolStripMenuItem";
            this.m_PublishAsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.m_PublishAsToolStripMenuItem.Text = "Publish As...";
            this.m_PublishAsToolStripMenuItem.Click += new System.EventHandler(this.MainForm_PublishAsMenuItemClick);
            // 
            // m_SWDevToolsToolStripMenuItem
            // 
            this.m_SWDevToolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_PEKindToolStripMenuItem,
            this.m_CPPCodeToolStripMenuItem,
            this.toolStripSeparator7,
            this.m_CompressToolStripMenuItem,
            this.m_DecompressToolStripMenuItem,
            this.toolStripSeparator8,
            this.m_EncryptToolStripMenuItem,
            this.m_DecryptToolStripMenuItem});
            this.m_SWDevToolsToolStripMenuItem.Name = "m_SWDevToolsToolStripMenuItem";
            this.m_SWDevToolsToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.m_SWDevToolsToolStripMenuItem.Text = "SW Dev Tools";
            // 
            // m_PEKindToolStripMenuItem
            // 
            this.m_PEKindToolStripMenuItem.Name = "m_PEKindToolStripMenuItem";
            this.m_PEKindToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_PEKindToolStripMenuItem.Text = "PE Kind...";
            this.m_PEKindToolStripMenuItem.Click += new System.EventHandler(this.MainForm_PEKindMenuItemClick);
            // 
            // m_CPPCodeToolStripMenuItem
            // 
            this.m_CPPCodeToolStripMenuItem.Name = "m_CPPCodeToolStripMenuItem";
            this.m_CPPCodeToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_CPPCodeToolStripMenuItem.Text = "C++ Code...";
            this.m_CPPCodeToolStripMenuItem.Click += new System.EventHandler(this.MainForm_CPPCodeMenuItemClick);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(161, 6);
            // 
            // m_CompressToolStripMenuItem
            // 
            this.m_CompressToolStripMenuItem.Name = "m_CompressToolStripMenuItem";
            this.m_CompressToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_CompressToolStripMenuItem.Text = "Compress...";
            this.m_CompressToolStripMenuItem.Click += new System.EventHandler(this.MainForm_CompressMenuItemClick);
            // 
            // m_DecompressToolStripMenuItem
            // 
            this.m_DecompressToolStripMenuItem.Name = "m_DecompressToolStripMenuItem";
            this.m_DecompressToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_DecompressToolStripMenuItem.Text = "Decompress...";
            this.m_DecompressToolStripMenuItem.Click += new System.EventHandler(this.MainForm_DecompressMenuItemClick);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(161, 6);
            // 
            // m_EncryptToolStripMenuItem
            // 
            this.m_EncryptToolStripMenuItem.Name = "m_EncryptToolStripMenuItem";
            this.m_EncryptToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_EncryptToolStripMenuItem.Text = "Encrypt...";
            this.m_EncryptToolStripMenuItem.Click += new System.EventHandler(this.MainForm_EncryptMenuItemClick);
            // 
            // m_DecryptToolStripMenuItem
            // 
            this.m_DecryptToolStripMenuItem.Name = "m_DecryptToolStripMenuItem";
            this.m_DecryptToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_DecryptToolStripMenuItem.Text = "Decrypt...";
            this.m_DecryptToolStripMenuItem.Click += new System.EventHandler(this.MainForm_DecryptMenuItemClick);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(161, 6);
            this.toolStripSeparator9.Visible = false;
            // 
            // m_firmwareUpdateToolStripMenuItem
            // 
            this.m_firmwareUpdateToolStripMenuItem.Name = "m_firmwareUpdateToolStripMenuItem";
            this.m_firmwareUpdateToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.m_firmwareUpdateToolStripMenuItem.Text = "Firmware Update";
            this.m_firmwareUpdateToolStripMenuItem.Visible = false;
            this.m_firmwareUpdateToolStripMenuItem.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // m_HelpToolStripMenuItem
            // 
            this.m_HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_AboutToolStripMenuItem});
            this.m_HelpToolStripMenuItem.Name = "m_HelpToolStripMenuItem";
            this.m_HelpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.m_HelpToolStripMenuItem.Text = "&Help";
            // 
            // m_AboutToolStripMenuItem
            // 
            this.m_AboutToolStripMenuItem.Name = "m_AboutToolStripMenuItem";
            this.m_AboutToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.m_AboutToolStripMenuItem.Text = "&About...";
            this.m_AboutToolStripMenuItem.Click += new System.EventHandler(this.MainForm_AboutMenuItemClick);
            // 
            // m_MenuShortcut
            // 
            this.m_MenuShortcut.AutoSize = true;
            this.m_MenuShortcut.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_MenuShortcut.Location = new System.Drawing.Point(0, 24);
            this.m_MenuShortcut.Name = "m_MenuShortcut";
            this.m_MenuShortcut.Padding = new System.Windows.Forms.Padding(3);
            this.m_MenuShortcut.Size = new System.Drawing.Size(1408, 8);
            this.m_MenuShortcut.TabIndex = 6;
            // 
            // m_MainPanel
            // 
            this.m_MainPanel.AutoSize = true;
            this.m_MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_MainPanel.Location = new System.Drawing.Point(0, 32);
            this.m_MainPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_MainPanel.Name = "m_MainPanel";
            this.m_MainPanel.Size = new System.Drawing.Size(1408, 707);
            this.m_MainPanel.TabIndex = 7;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1408, 761);
            this.Controls.Add(this.m_MainPanel);
            this.Controls.Add(this.m_MenuShortcut);
            this.Controls.Add(this.m_MenuStrip);
            this.MaximumSize = new System.Drawing.Size(int.MaxValue, int.MaxValue);
            this.MinimumSize = new System.Drawing.Size(1424, 720);
            this.Name = "MainForm";
            this.Text = "Contoso EV Kit GUI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Controls.SetChildIndex(this.m_MenuStrip, 0);
            this.Controls.SetChildIndex(this.m_MenuShortcut, 0);
            this.Controls.SetChildIndex(this.m_MainPanel, 0);
            this.m_MenuStrip.ResumeLayout(false);
            this.m_MenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip m_MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_FileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ConnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ConnectSocketToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ConnectSPMIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DisconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem m_SynchronizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_OptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ToolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_HelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_AboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ShowMenuShortcutsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem m_JobManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem m_CmodTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_UseCmodLegacyLibToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_EnableCmodLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ShowCmodLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_AdminToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_UserConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ViewCurrentUsrCfgsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ResetUsrCfgsToDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ProgramDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ReleasePublishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_SWDevToolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ViewLoadLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem m_ConvertDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_GenerateGUIDToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem m_PublishCMODToolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_PublishAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_PEKindToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_CPPCodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem m_CompressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DecompressToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem m_EncryptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DecryptToolStripMenuItem;
        private TelneVo.Library.GUI.MenuShortcut m_MenuShortcut;
        private System.Windows.Forms.Panel m_MainPanel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem m_firmwareUpdateToolStripMenuItem;
    }
}
