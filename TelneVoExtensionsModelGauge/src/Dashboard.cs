/*
 * Shows a gauge panel and a timing panel side by side in a one-row table, and forwards SyncUp to
 * both so that one call refreshes the whole view.
 */
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge
{
    /// <summary>
    /// The first column is fixed at 600 pixels for the gauge panel.
    /// </summary>
    internal class Dashboard : TelneVoUserControlBase
    {
        private System.ComponentModel.IContainer components;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private GaugeDashboard m_GaugeDashboard;
        private TimeDashboard m_TimeDashboard;

        public Dashboard()
        {
            InitializeComponent();
        }

        // HAL

        public void SyncUp()
        {
            // Refreshes the gauge panel first, then the timing panel.
            m_GaugeDashboard.SyncUp();
            m_TimeDashboard.SyncUp();
        }

        // Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The timing panel fills the percent-sized second column. Nothing is added to the
        /// auto-sized third column, so the table is left with an empty column.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_GaugeDashboard = new GaugeDashboard();
            m_TimeDashboard = new TimeDashboard();
            m_TableLayoutPanelRoot.SuspendLayout();
            SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            m_TableLayoutPanelRoot.AutoSize = true;
            m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanelRoot.ColumnCount = 3;
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 600F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle());
            m_TableLayoutPanelRoot.Controls.Add(m_GaugeDashboard, 0, 0);
            m_TableLayoutPanelRoot.Controls.Add(m_TimeDashboard, 1, 0);
            m_TableLayoutPanelRoot.Dock = DockStyle.Fill;
            m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanelRoot.Margin = new Padding(0);
            m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            m_TableLayoutPanelRoot.RowCount = 1;
            m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.Size = new System.Drawing.Size(960, 120);
            m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_GaugeDashboard
            // 
            m_GaugeDashboard.AutoSize = true;
            m_GaugeDashboard.Dock = DockStyle.Fill;
            m_GaugeDashboard.Location = new System.Drawing.Point(0, 0);
            m_GaugeDashboard.Margin = new Padding(0);
            m_GaugeDashboard.Name = "m_GaugeDashboard";
            m_GaugeDashboard.Size = new System.Drawing.Size(600, 120);
            m_GaugeDashboard.TabIndex = 0;
            m_GaugeDashboard.TabStop = false;
            // 
            // m_TimeDashboard
            // 
            m_TimeDashboard.AutoSize = true;
            m_TimeDashboard.Dock = DockStyle.Fill;
            m_TimeDashboard.Location = new System.Drawing.Point(693, 3);
            m_TimeDashboard.Name = "m_TimeDashboard";
            m_TimeDashboard.Size = new System.Drawing.Size(264, 114);
            m_TimeDashboard.TabIndex = 1;
            // 
            // Dashboard
            // 
            Controls.Add(m_TableLayoutPanelRoot);
            Name = "Dashboard";
            Size = new System.Drawing.Size(960, 120);
            m_TableLayoutPanelRoot.ResumeLayout(false);
            m_TableLayoutPanelRoot.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
