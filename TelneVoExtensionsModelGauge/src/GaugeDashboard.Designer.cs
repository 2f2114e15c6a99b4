namespace TelneVo.Extensions.ModelGauge
{
    partial class GaugeDashboard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.components = new System.ComponentModel.Container();
            this.m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_GaugeCap = new TelneVo.Extensions.ModelGauge.BitRadialGauge();
            this.m_GaugeTemp = new TelneVo.Extensions.ModelGauge.BitRadialGauge();
            this.m_GaugeCurr = new TelneVo.Extensions.ModelGauge.BitRadialGauge();
            this.m_GaugeVolt = new TelneVo.Extensions.ModelGauge.BitRadialGauge();
            this.m_GaugeSOC = new TelneVo.Extensions.ModelGauge.BitRadialGauge();
            this.m_ToolTip = new TelneVo.Library.GUI.MaximToolTip(this.components);
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.AutoSize = true;
            this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 5;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_GaugeCap, 4, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_GaugeTemp, 3, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_GaugeCurr, 2, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_GaugeVolt, 1, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_GaugeSOC, 0, 0);
            this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            this.m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 1;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(600, 120);
            this.m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_GaugeCap
            // 
            this.m_GaugeCap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GaugeCap.Location = new System.Drawing.Point(483, 3);
            this.m_GaugeCap.Name = "m_GaugeCap";
            this.m_GaugeCap.Size = new System.Drawing.Size(114, 114);
            this.m_GaugeCap.TabIndex = 5;
            this.m_GaugeCap.TabStop = false;
            this.m_GaugeCap.Title = "Capacity";
            // 
            // m_GaugeTemp
            // 
            this.m_GaugeTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GaugeTemp.Location = new System.Drawing.Point(363, 3);
            this.m_GaugeTemp.Name = "m_GaugeTemp";
            this.m_GaugeTemp.Size = new System.Drawing.Size(114, 114);
            this.m_GaugeTemp.TabIndex = 4;
            this.m_GaugeTemp.TabStop = false;
            this.m_GaugeTemp.Title = "Temperature";
            // 
            // m_GaugeCurr
            // 
            this.m_GaugeCurr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GaugeCurr.Location = new System.Drawing.Point(243, 3);
            this.m_GaugeCurr.Name = "m_GaugeCurr";
            this.m_GaugeCurr.Size = new System.Drawing.Size(114, 114);
            this.m_GaugeCurr.TabIndex = 3;
            this.m_GaugeCurr.TabStop = false;
            this.m_GaugeCurr.Title = "Current";
            // 
            // m_GaugeVolt
            // 
            this.m_GaugeVolt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GaugeVolt.Location = new System.Drawing.Point(123, 3);
            this.m_GaugeVolt.Name = "m_GaugeVolt";
            this.m_GaugeVolt.Size = new System.Drawing.Size(114, 114);
            this.m_GaugeVolt.TabIndex = 2;
            this.m_GaugeVolt.TabStop = false;
            this.m_GaugeVolt.Title = "Voltage";
            // 
            // m_GaugeSOC
            // 
            this.m_GaugeSOC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GaugeSOC.Location = new System.Drawing.Point(3, 3);
            this.m_GaugeSOC.Name = "m_GaugeSOC";
            this.m_GaugeSOC.Size = new System.Drawing.Size(114, 114);
            this.m_GaugeSOC.TabIndex = 1;
            this.m_GaugeSOC.TabStop = false;
            this.m_GaugeSOC.Title = "SOC";
            // 
            // GaugeDashboard
            // 
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.Name = "GaugeDashboard";
            this.Size = new System.Drawing.Size(600, 120);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private TelneVo.Extensions.ModelGauge.BitRadialGauge m_GaugeSOC;
        private TelneVo.Extensions.ModelGauge.BitRadialGauge m_GaugeVolt;
        private TelneVo.Extensions.ModelGauge.BitRadialGauge m_GaugeCurr;
        private TelneVo.Extensions.ModelGauge.BitRadialGauge m_GaugeTemp;
        private TelneVo.Extensions.ModelGauge.BitRadialGauge m_GaugeCap;
        private TelneVo.Library.GUI.MaximToolTip m_ToolTip;
    }
}
