/*
 * Lays out the control: a root table with a read-only path box on top and a tab control below.
 * Each tab holds a page combo box with four page entries and a register grid spanning both
 * columns. Both combo boxes use ComboBox_SelectedIndexChanged, tab changes use
 * TabControl_SelectedIndexChanged, and only the BattVIMon grid has ContextMenuItemPrompt attached.
 */
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.User;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Extensions.MappedMemory
{
	public partial class MappedMemory : ExtClient
   {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
		private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelFile;
		private System.Windows.Forms.Label m_LabelFilePath;
		private TelneVo.Library.GUI.PathTextBox m_PathTextBoxCSVFile;
		private LookAndFeel.ADITabControl tabControl;
		private System.Windows.Forms.TabPage tabPageBattVIMon;
		private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelBattVIMon;
		private System.Windows.Forms.Label m_LabelBattVIMonPage;
		private TelneVo.Library.GUI.ComboBox m_ComboBoxBattVIMon;
		private RegisterGridView m_RegisterGridViewBattVIMon;
		private System.Windows.Forms.TabPage tabPageScratchpad;
		private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelScratchpad;
		private System.Windows.Forms.Label m_LabelScratchpadPage;
		private TelneVo.Library.GUI.ComboBox m_ComboBoxScratchpad;
		private RegisterGridView m_RegisterGridViewScratchpad;
		/// <summary>
		/// Auto-read worker, created in MappedMemory_Load and cleared in OnHandleDestroyed; it is
		/// not added to components.
		/// </summary>
		private Worker
			m_AutoReadWorker;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void
			Dispose(bool disposing)
		{
			// Only containers built with components are disposed here.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void
			InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_TableLayoutPanelFile = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_LabelFilePath = new System.Windows.Forms.Label();
			this.m_PathTextBoxCSVFile = new TelneVo.Library.GUI.PathTextBox();
			this.tabControl = new TelneVo.Library.GUI.TabControl();
			this.tabPageBattVIMon = new System.Windows.Forms.TabPage();
			this.m_TableLayoutPanelBattVIMon = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_LabelBattVIMonPage = new System.Windows.Forms.Label();
			this.m_ComboBoxBattVIMon = new TelneVo.Library.GUI.ComboBox();
			this.m_RegisterGridViewBattVIMon = new RegisterGridView();
			this.tabPageScratchpad = new System.Windows.Forms.TabPage();
			this.m_TableLayoutPanelScratchpad = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_LabelScratchpadPage = new System.Windows.Forms.Label();
			this.m_ComboBoxScratchpad = new TelneVo.Library.GUI.ComboBox();
			this.m_RegisterGridViewScratchpad = new RegisterGridView();
			this.m_TableLayoutPanelRoot.SuspendLayout();
			this.m_TableLayoutPanelFile.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageBattVIMon.SuspendLayout();
			this.m_TableLayoutPanelBattVIMon.SuspendLayout();
			this.tabPageScratchpad.SuspendLayout();
			this.m_TableLayoutPanelScratchpad.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_TableLayoutPanelRoot
			// 
			this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
			this.m_TableLayoutPanelRoot.ColumnCount = 1;
			this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelRoot.Controls.Add(this.m_TableLayoutPanelFile, 0, 0);
			this.m_TableLayoutPanelRoot.Controls.Add(this.tabControl, 0, 1);
			this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
			this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
			this.m_TableLayoutPanelRoot.RowCount = 2;
			this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(410, 900);
			this.m_TableLayoutPanelRoot.TabIndex = 2;
			// 
			// m_TableLayoutPanelFile
			// 
			this.m_TableLayoutPanelFile.BackColor = System.Drawing.Color.White;
			this.m_TableLayoutPanelFile.ColumnCount = 2;
			this.m_TableLayoutPanelFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
			this.m_TableLayoutPanelFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelFile.Controls.Add(this.m_LabelFilePath, 0, 0);
			this.m_TableLayoutPanelFile.Controls.Add(this.m_PathTextBoxCSVFile, 1, 0);
			this.m_TableLayoutPanelFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelFile.Location = new System.Drawing.Point(3, 3);
			this.m_TableLayoutPanelFile.Name = "m_TableLayoutPanelFile";
			this.m_TableLayoutPanelFile.RowCount = 1;
			this.m_TableLayoutPanelFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelFile.Size = new System.Drawing.Size(404, 34);
			this.m_TableLayoutPanelFile.TabIndex = 2;
			// 
			// m_LabelFilePath
			// 
			this.m_LabelFilePath.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LabelFilePath.Location = new System.Drawing.Point(3, 6);
			this.m_LabelFilePath.Margin = new System.Windows.Forms.Padding(3, 6, 0, 3);
			this.m_LabelFilePath.Name = "m_LabelFilePath";
			this.m_LabelFilePath.Size = new System.Drawing.Size(67, 25);
			this.m_LabelFilePath.TabIndex = 1;
			this.m_LabelFilePath.Text = "File Path";
			// 
			// m_PathTextBoxCSVFile
			// 
			this.m_PathTextBoxCSVFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_PathTextBoxCSVFile.Location = new System.Drawing.Point(70, 4);
			this.m_PathTextBoxCSVFile.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.m_PathTextBoxCSVFile.Name = "m_PathTextBoxCSVFile";
			this.m_PathTextBoxCSVFile.ReadOnly = true;
			this.m_PathTextBoxCSVFile.Size = new System.Drawing.Size(334, 21);
			this.m_PathTextBoxCSVFile.TabIndex = 4;
			this.m_PathTextBoxCSVFile.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageBattVIMon);
			this.tabControl.Controls.Add(this.tabPageScratchpad);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Font = new System.Drawing.Font("Barlow Medium", 9F);
			this.tabControl.Location = new System.Drawing.Point(3, 43);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(404, 854);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
			// 
			// tabPageBattVIMon
			// 
			this.tabPageBattVIMon.Controls.Add(this.m_TableLayoutPanelBattVIMon);
			this.tabPageBattVIMon.Location = new System.Drawing.Point(4, 25);
			this.tabPageBattVIMon.Name = "tabPageBattVIMon";
			this.tabPageBattVIMon.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageBattVIMon.Size = new System.Drawing.Size(396, 825);
			this.tabPageBattVIMon.TabIndex = 1;
			this.tabPageBattVIMon.Text = "Battery V/I Monitor";
			this.tabPageBattVIMon.UseVisualStyleBackColor = true;
			// 
			// m_TableLayoutPanelBattVIMon
			// 
			this.m_TableLayoutPanelBattVIMon.BackColor = System.Drawing.Color.White;
			this.m_TableLayoutPanelBattVIMon.ColumnCount = 2;
			this.m_TableLayoutPanelBattVIMon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.m_TableLayoutPanelBattVIMon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelBattVIMon.Controls.Add(this.m_LabelBattVIMonPage, 0, 0);
			this.m_TableLayoutPanelBattVIMon.Controls.Add(this.m_ComboBoxBattVIMon, 1, 0);
			this.m_TableLayoutPanelBattVIMon.Controls.Add(this.m_RegisterGridViewBattVIMon, 0, 1);
			this.m_TableLayoutPanelBattVIMon.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelBattVIMon.Location = new System.Drawing.Point(3, 3);
			this.m_TableLayoutPanelBattVIMon.Name = "m_TableLayoutPanelBattVIMon";
			this.m_TableLayoutPanelBattVIMon.RowCount = 2;
			this.m_TableLayoutPanelBattVIMon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.m_TableLayoutPanelBattVIMon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelBattVIMon.Size = new System.Drawing.Size(390, 819);
			this.m_TableLayoutPanelBattVIMon.TabIndex = 2;
			// 
			// m_LabelBattVIMonPage
			// 
			this.m_LabelBattVIMonPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LabelBattVIMonPage.Location = new System.Drawing.Point(3, 3);
			this.m_LabelBattVIMonPage.Margin = new System.Windows.Forms.Padding(3);
			this.m_LabelBattVIMonPage.Name = "m_LabelBattVIMonPage";
			this.m_LabelBattVIMonPage.Size = new System.Drawing.Size(74, 22);
			this.m_LabelBattVIMonPage.TabIndex = 1;
			this.m_LabelBattVIMonPage.Text = "Page";
			// 
			// m_ComboBoxBattVIMon
			// 
			this.m_ComboBoxBattVIMon.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ComboBoxBattVIMon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxBattVIMon.FormattingEnabled = true;
			this.m_ComboBoxBattVIMon.Items.AddRange(new object[] {
            "0x0 = Page 0 (0x000 - 0x07F)",
            "0x1 = Page 1 (0x080 - 0x0FF)",
            "0x2 = Page 2 (0x100 - 0x17F)",
            "0x3 = Page 3 (0x180 - 0x1EF)"});
			this.m_ComboBoxBattVIMon.Location = new System.Drawing.Point(80, 0);
			this.m_ComboBoxBattVIMon.Margin = new System.Windows.Forms.Padding(0);
			this.m_ComboBoxBattVIMon.Name = "m_ComboBoxBattVIMon";
			this.m_ComboBoxBattVIMon.SelectedIndex = 0;
			this.m_ComboBoxBattVIMon.Size = new System.Drawing.Size(310, 23);
			this.m_ComboBoxBattVIMon.TabIndex = 3;
			this.m_ComboBoxBattVIMon.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
			// 
			// m_RegisterGridViewBattVIMon
			// 
			this.m_RegisterGridViewBattVIMon.AllowToggleShowingBits = false;
			this.m_TableLayoutPanelBattVIMon.SetColumnSpan(this.m_RegisterGridViewBattVIMon, 2);
			this.m_RegisterGridViewBattVIMon.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_RegisterGridViewBattVIMon.Location = new System.Drawing.Point(0, 28);
			this.m_RegisterGridViewBattVIMon.Margin = new System.Windows.Forms.Padding(0);
			this.m_RegisterGridViewBattVIMon.Name = "m_RegisterGridViewBattVIMon";
			this.m_RegisterGridViewBattVIMon.RowSortOrder = System.Windows.Forms.SortOrder.None;
			this.m_RegisterGridViewBattVIMon.Size = new System.Drawing.Size(390, 791);
			this.m_RegisterGridViewBattVIMon.SortColumnIndex = 0;
			this.m_RegisterGridViewBattVIMon.TabIndex = 4;
			this.m_RegisterGridViewBattVIMon.ValueEditable = false;
			this.m_RegisterGridViewBattVIMon.ContextMenuItemPrompt += new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.registerGridView_ContextMenuItemPrompt);
			// 
			// tabPageScratchpad
			// 
			this.tabPageScratchpad.Controls.Add(this.m_TableLayoutPanelScratchpad);
			this.tabPageScratchpad.Location = new System.Drawing.Point(4, 25);
			this.tabPageScratchpad.Name = "tabPageScratchpad";
			this.tabPageScratchpad.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageScratchpad.Size = new System.Drawing.Size(366, 725);
			this.tabPageScratchpad.TabIndex = 5;
			this.tabPageScratchpad.Text = "Scratchpad";
			this.tabPageScratchpad.UseVisualStyleBackColor = true;
			// 
			// m_TableLayoutPanelScratchpad
			// 
			this.m_TableLayoutPanelScratchpad.BackColor = System.Drawing.Color.White;
			this.m_TableLayoutPanelScratchpad.ColumnCount = 2;
			this.m_TableLayoutPanelScratchpad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.m_TableLayoutPanelScratchpad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelScratchpad.Controls.Add(this.m_LabelScratchpadPage, 0, 0);
			this.m_TableLayoutPanelScratchpad.Controls.Add(this.m_ComboBoxScratchpad, 1, 0);
			this.m_TableLayoutPanelScratchpad.Controls.Add(this.m_RegisterGridViewScratchpad, 0, 1);
			this.m_TableLayoutPanelScratchpad.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelScratchpad.Location = new System.Drawing.Point(3, 3);
			this.m_TableLayoutPanelScratchpad.Name = "m_TableLayoutPanelScratchpad";
			this.m_TableLayoutPanelScratchpad.RowCount = 2;
			this.m_TableLayoutPanelScratchpad.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.m_TableLayoutPanelScratchpad.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelScratchpad.Size = new System.Drawing.Size(360, 719);
			this.m_TableLayoutPanelScratchpad.TabIndex = 6;
			// 
			// m_LabelScratchpadPage
			// 
			this.m_LabelScratchpadPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LabelScratchpadPage.Location = new System.Drawing.Point(3, 3);
			this.m_LabelScratchpadPage.Margin = new System.Windows.Forms.Padding(3);
			this.m_LabelScratchpadPage.Name = "m_LabelScratchpadPage";
			this.m_LabelScratchpadPage.Size = new System.Drawing.Size(74, 22);
			this.m_LabelScratchpadPage.TabIndex = 1;
			this.m_LabelScratchpadPage.Text = "Page";
			// 
			// m_ComboBoxScratchpad
			// 
			this.m_ComboBoxScratchpad.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ComboBoxScratchpad.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxScratchpad.FormattingEnabled = true;
			this.m_ComboBoxScratchpad.Items.AddRange(new object[] {
            "0x0 = Page 0 (0x000 - 0x07F)",
            "0x1 = Page 1 (0x080 - 0x0FF)",
            "0x2 = Page 2 (0x100 - 0x17F)",
            "0x3 = Page 3 (0x180 - 0x1FF)"});
			this.m_ComboBoxScratchpad.Location = new System.Drawing.Point(80, 0);
			this.m_ComboBoxScratchpad.Margin = new System.Windows.Forms.Padding(0);
			this.m_ComboBoxScratchpad.Name = "m_ComboBoxScratchpad";
			this.m_ComboBoxScratchpad.SelectedIndex = 0;
			this.m_ComboBoxScratchpad.Size = new System.Drawing.Size(280, 23);
			this.m_ComboBoxScratchpad.TabIndex = 3;
			this.m_ComboBoxScratchpad.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
			// 
			// m_RegisterGridViewScratchpad
			// 
			this.m_RegisterGridViewScratchpad.AllowToggleShowingBits = false;
			this.m_TableLayoutPanelScratchpad.SetColumnSpan(this.m_RegisterGridViewScratchpad, 2);
			this.m_RegisterGridViewScratchpad.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_RegisterGridViewScratchpad.Location = new System.Drawing.Point(0, 28);
			this.m_RegisterGridViewScratchpad.Margin = new System.Windows.Forms.Padding(0);
			this.m_RegisterGridViewScratchpad.Name = "m_RegisterGridViewScratchpad";
			this.m_RegisterGridViewScratchpad.RowSortOrder = System.Windows.Forms.SortOrder.None;
			this.m_RegisterGridViewScratchpad.Size = new System.Drawing.Size(360, 691);
			this.m_RegisterGridViewScratchpad.SortColumnIndex = 0;
			this.m_RegisterGridViewScratchpad.TabIndex = 6;
			this.m_RegisterGridViewScratchpad.ValueEditable = false;
			// 
			// MappedMemory
			// 
			this.Controls.Add(this.m_TableLayoutPanelRoot);
			this.DesignedMinSize = new System.Drawing.Size(410, 738);
			this.Name = "MappedMemory";
			this.Size = new System.Drawing.Size(410, 738);
			this.Load += new System.EventHandler(this.MappedMemory_Load);
			this.m_TableLayoutPanelRoot.ResumeLayout(false);
			this.m_TableLayoutPanelFile.ResumeLayout(false);
			this.m_TableLayoutPanelFile.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPageBattVIMon.ResumeLayout(false);
			this.m_TableLayoutPanelBattVIMon.ResumeLayout(false);
			this.tabPageScratchpad.ResumeLayout(false);
			this.m_TableLayoutPanelScratchpad.ResumeLayout(false);
			this.ResumeLayout(false);

       }
		#endregion
	}
}
