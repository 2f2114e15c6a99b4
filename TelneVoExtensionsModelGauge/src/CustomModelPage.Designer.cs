using TelneVo.Library.GUI;
using System;
using System.Windows.Forms;
using TelneVo.Library;

namespace TelneVo.Extensions.ModelGauge
{
    partial class CustomModelPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_TableLayoutPanelTop = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_ButtonLoad = new LookAndFeel.RALDARENButton();
            m_ButtonVerify = new LookAndFeel.RALDARENButton();
            m_TextBoxIniPath = new PathTextBox();
            m_PanelAddOns.SuspendLayout();
            m_TableLayoutPanelTop.SuspendLayout();
            SuspendLayout();
            // 
            // m_PanelAddOns
            // 
            m_PanelAddOns.Controls.Add(m_TableLayoutPanelTop);
            m_PanelAddOns.Size = new System.Drawing.Size(952, 31);
            // 
            // m_TableLayoutPanelTop
            // 
            m_TableLayoutPanelTop.AutoSize = true;
            m_TableLayoutPanelTop.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanelTop.ColumnCount = 3;
            m_TableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 51F));
            m_TableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 51F));
            m_TableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_TableLayoutPanelTop.Controls.Add(m_ButtonLoad, 0, 0);
            m_TableLayoutPanelTop.Controls.Add(m_ButtonVerify, 1, 0);
            m_TableLayoutPanelTop.Controls.Add(m_TextBoxIniPath, 2, 0);
            m_TableLayoutPanelTop.Dock = DockStyle.Fill;
            m_TableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanelTop.Margin = new Padding(0);
            m_TableLayoutPanelTop.Name = "m_TableLayoutPanelTop";
            m_TableLayoutPanelTop.RowCount = 1;
            m_TableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            m_TableLayoutPanelTop.Size = new System.Drawing.Size(952, 31);
            m_TableLayoutPanelTop.TabIndex = 3;
            // 
            // m_ButtonLoad
            // 
            m_ButtonLoad.AutoSize = true;
            m_ButtonLoad.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_ButtonLoad.Location = new System.Drawing.Point(3, 3);
            m_ButtonLoad.Name = "m_ButtonLoad";
            m_ButtonLoad.Size = new System.Drawing.Size(45, 25);
            m_ButtonLoad.TabIndex = 0;
            m_ButtonLoad.Text = "Load";
            m_ButtonLoad.UseVisualStyleBackColor = true;
            m_ButtonLoad.Click += new EventHandler(ButtonLoad_Click);
            // 
            // m_ButtonVerify
            // 
            m_ButtonVerify.AutoSize = true;
            m_ButtonVerify.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_ButtonVerify.Location = new System.Drawing.Point(54, 3);
            m_ButtonVerify.Name = "m_ButtonVerify";
            m_ButtonVerify.Size = new System.Drawing.Size(45, 25);
            m_ButtonVerify.TabIndex = 1;
            m_ButtonVerify.Text = "Verify";
            m_ButtonVerify.UseVisualStyleBackColor = true;
            m_ButtonVerify.Click += new EventHandler(ButtonVerify_Click);
            // 
            // m_TextBoxIniPath
            // 
            m_TextBoxIniPath.Dock = DockStyle.Fill;
            m_TextBoxIniPath.Location = new System.Drawing.Point(105, 5);
            m_TextBoxIniPath.Margin = new Padding(3, 5, 3, 3);
            m_TextBoxIniPath.Name = "m_TextBoxIniPath";
            m_TextBoxIniPath.ReadOnly = true;
            m_TextBoxIniPath.Size = new System.Drawing.Size(844, 21);
            m_TextBoxIniPath.TabIndex = 2;
            // 
            // CustomModelPage
            // 
            AddOnsPanelHeight = 31;
            Name = "CustomModelPage";
            m_PanelAddOns.ResumeLayout(false);
            m_PanelAddOns.PerformLayout();
            m_TableLayoutPanelTop.ResumeLayout(false);
            m_TableLayoutPanelTop.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelTop;
        private LookAndFeel.RALDARENButton m_ButtonLoad;
        private LookAndFeel.RALDARENButton m_ButtonVerify;
        private PathTextBox m_TextBoxIniPath;
    }
}
