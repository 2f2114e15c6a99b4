/*
 * Builds the header's fixed layout: Read, Write and Reset sit in three 60-pixel columns, and a
 * nested table holds the auto-read button, an interval box capped at 5000 and the R/C check box.
 * Layout is suspended while the controls are placed and resumed afterwards.
 */
using LookAndFeel;
using TelneVo.Library.GUI;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TableLayoutPanel = TelneVo.Library.GUI.TableLayoutPanel;
using CheckBox = TelneVo.Library.GUI.CheckBox;

namespace TelneVo.Extensions
{
    /// <summary>
    /// Header row with Read, Write and Reset buttons, plus an auto-read group holding an interval
    /// box and the R/C option.
    /// </summary>
    internal partial class BitBoxPageHeader : UIBoxPageHeader
    {
        /// <summary>
        /// Disposing the container also disposes the two layout panels and the tooltip registered
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 100% column pushes the auto-read group, in column 4, to the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.m_TableLayoutPanelRoot = new TableLayoutPanel(this.components);
            this.m_ButtonRead = new ADIButton();
            this.m_ButtonWrite = new ADIButton();
            this.m_ButtonReset = new ADIButton();
            this.m_CheckBoxIncludeRCRegisters = new CheckBox();
            this.m_ButtonAutoRead = new ADIButton();
            this.m_EveryTimeBox = new EveryTimeBox();
            this.m_TableLayoutPanelAutoRead = new TableLayoutPanel(this.components);
            this.m_ToolTip = new ToolTip(this.components);
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.m_TableLayoutPanelAutoRead.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.AutoSize = true;
            this.m_TableLayoutPanelRoot.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.m_TableLayoutPanelRoot.BackColor = Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 5;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle());
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_ButtonRead, 0, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_ButtonWrite, 1, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_ButtonReset, 2, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TableLayoutPanelAutoRead, 4, 0);
            this.m_TableLayoutPanelRoot.Dock = DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new Point(0, 0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 1;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Size = new Size(640, 33);
            this.m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_ButtonRead
            // 
            this.m_ButtonRead.Dock = DockStyle.Fill;
            this.m_ButtonRead.Location = new Point(3, 3);
            this.m_ButtonRead.Name = "m_ButtonRead";
            this.m_ButtonRead.Size = new Size(54, 27);
            this.m_ButtonRead.TabIndex = 0;
            this.m_ButtonRead.Text = "Read";
            this.m_ToolTip.SetToolTip(this.m_ButtonRead, "Read all readable in tab");
            this.m_ButtonRead.UseVisualStyleBackColor = true;
            // 
            // m_ButtonWrite
            // 
            this.m_ButtonWrite.Dock = DockStyle.Fill;
            this.m_ButtonWrite.Location = new Point(63, 3);
            this.m_ButtonWrite.Name = "m_ButtonWrite";
            this.m_ButtonWrite.Size = new Size(54, 27);
            this.m_ButtonWrite.TabIndex = 1;
            this.m_ButtonWrite.Text = "Write";
            this.m_ToolTip.SetToolTip(this.m_ButtonWrite, "Write all writeable in tab");
            this.m_ButtonWrite.UseVisualStyleBackColor = true;
            // 
            // m_ButtonReset
            // 
            this.m_ButtonReset.Dock = DockStyle.Fill;
            this.m_ButtonReset.Location = new Point(123, 3);
            this.m_ButtonReset.Name = "m_ButtonReset";
            this.m_ButtonReset.Size = new Size(54, 27);
            this.m_ButtonReset.TabIndex = 2;
            this.m_ButtonReset.Text = "Reset";
            this.m_ToolTip.SetToolTip(this.m_ButtonReset, "Reset all resetable in tab");
            this.m_ButtonReset.UseVisualStyleBackColor = true;
            // 
            // m_CheckBoxIncludeRCRegisters
            // 
            this.m_CheckBoxIncludeRCRegisters.AutoSize = true;
            this.m_CheckBoxIncludeRCRegisters.Dock = DockStyle.Fill;
            this.m_CheckBoxIncludeRCRegisters.Location = new Point(265, 7);
            this.m_CheckBoxIncludeRCRegisters.Margin = new Padding(3);
            this.m_CheckBoxIncludeRCRegisters.Name = "m_CheckBoxIncludeRCRegisters";
            this.m_CheckBoxIncludeRCRegisters.Size = new Size(147, 23);
            this.m_CheckBoxIncludeRCRegisters.TabIndex = 3;
            this.m_CheckBoxIncludeRCRegisters.Text = "Include R/C Registers";
            this.m_CheckBoxIncludeRCRegisters.UseVisualStyleBackColor = true;
            // 
            // m_ButtonAutoRead
            // 
            this.m_ButtonAutoRead.Dock = DockStyle.Fill;
            this.m_ButtonAutoRead.Location = new Point(3, 3);
            this.m_ButtonAutoRead.Name = "m_ButtonAutoRead";
            this.m_ButtonAutoRead.Size = new Size(114, 27);
            this.m_ButtonAutoRead.TabIndex = 6;
            this.m_ButtonAutoRead.Text = "$AUTOREAD";
            this.m_ButtonAutoRead.UseVisualStyleBackColor = true;
            // 
            // m_EveryTimeBox
            // 
            this.m_EveryTimeBox.AutoSize = true;
            this.m_EveryTimeBox.Dock = DockStyle.Fill;
            this.m_EveryTimeBox.Location = new Point(123, 3);
            this.m_EveryTimeBox.MaxTime = 5000;
            this.m_EveryTimeBox.Name = "m_EveryTimeBox";
            this.m_EveryTimeBox.Size = new Size(136, 27);
            this.m_EveryTimeBox.TabIndex = 7;
            // 
            // m_TableLayoutPanelAutoRead
            // 
            this.m_TableLayoutPanelAutoRead.AutoSize = true;
            this.m_TableLayoutPanelAutoRead.BackColor = Color.White;
            this.m_TableLayoutPanelAutoRead.ColumnCount = 3;
            this.m_TableLayoutPanelAutoRead.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            this.m_TableLayoutPanelAutoRead.ColumnStyles.Add(new ColumnStyle());
            this.m_TableLayoutPanelAutoRead.ColumnStyles.Add(new ColumnStyle());
            this.m_TableLayoutPanelAutoRead.Controls.Add(this.m_ButtonAutoRead, 0, 0);
            this.m_TableLayoutPanelAutoRead.Controls.Add(this.m_EveryTimeBox, 1, 0);
            this.m_TableLayoutPanelAutoRead.Controls.Add(this.m_CheckBoxIncludeRCRegisters, 2, 0);
            this.m_TableLayoutPanelAutoRead.Dock = DockStyle.Fill;
            this.m_TableLayoutPanelAutoRead.Location = new Point(225, 0);
            this.m_TableLayoutPanelAutoRead.Margin = new Padding(0);
            this.m_TableLayoutPanelAutoRead.Name = "m_TableLayoutPanelAutoRead";
            this.m_TableLayoutPanelAutoRead.RowCount = 1;
            this.m_TableLayoutPanelAutoRead.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_TableLayoutPanelAutoRead.Size = new Size(415, 33);
            this.m_TableLayoutPanelAutoRead.TabIndex = 8;
            // 
            // BitBoxTabPageHeader
            // 
            this.AutoSize = true;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.Name = "BitBoxTabPageHeader";
            this.Size = new Size(640, 33);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.m_TableLayoutPanelAutoRead.ResumeLayout(false);
            this.m_TableLayoutPanelAutoRead.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Stays null until InitializeComponent runs, which is why Dispose checks it.
        /// </summary>
        private IContainer components;

        private TableLayoutPanel m_TableLayoutPanelRoot;

        private ADIButton m_ButtonRead;
        private ADIButton m_ButtonWrite;
        private ToolTip m_ToolTip;
        private ADIButton m_ButtonReset;
        private CheckBox m_CheckBoxIncludeRCRegisters;

        private ADIButton m_ButtonAutoRead;
        private EveryTimeBox m_EveryTimeBox;
        private TableLayoutPanel m_TableLayoutPanelAutoRead;
    }
}
