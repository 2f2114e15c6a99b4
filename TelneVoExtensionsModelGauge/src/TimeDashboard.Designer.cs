namespace TelneVo.Extensions.ModelGauge
{
    partial class TimeDashboard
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
            this.m_TTFLabel = new System.Windows.Forms.Label();
            this.m_TTF = new System.Windows.Forms.Label();
            this.m_AtRateTTFLabel = new System.Windows.Forms.Label();
            this.m_AtRateTTF = new System.Windows.Forms.Label();
            this.m_TTELabel = new System.Windows.Forms.Label();
            this.m_TTE = new System.Windows.Forms.Label();
            this.m_AtRateTTELabel = new System.Windows.Forms.Label();
            this.m_AtRateTTE = new System.Windows.Forms.Label();
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.AutoSize = true;
            this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 3;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TTFLabel, 1, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TTF, 2, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_AtRateTTFLabel, 1, 1);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_AtRateTTF, 2, 1);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TTELabel, 1, 2);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TTE, 2, 2);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_AtRateTTELabel, 1, 3);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_AtRateTTE, 2, 3);
            this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            this.m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 4;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(360, 120);
            this.m_TableLayoutPanelRoot.TabIndex = 6;
            // 
            // m_TTFLabel
            // 
            this.m_TTFLabel.AutoSize = true;
            this.m_TTFLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TTFLabel.Location = new System.Drawing.Point(93, 0);
            this.m_TTFLabel.Name = "m_TTFLabel";
            this.m_TTFLabel.Size = new System.Drawing.Size(124, 30);
            this.m_TTFLabel.TabIndex = 1;
            this.m_TTFLabel.Text = "Time to Full";
            this.m_TTFLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_TTF
            // 
            this.m_TTF.AutoSize = true;
            this.m_TTF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TTF.Location = new System.Drawing.Point(223, 0);
            this.m_TTF.Name = "m_TTF";
            this.m_TTF.Size = new System.Drawing.Size(134, 30);
            this.m_TTF.TabIndex = 1;
            this.m_TTF.Text = "00d 00h 00m 00s";
            this.m_TTF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_AtRateTTFLabel
            // 
            this.m_AtRateTTFLabel.AutoSize = true;
            this.m_AtRateTTFLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AtRateTTFLabel.Location = new System.Drawing.Point(93, 30);
            this.m_AtRateTTFLabel.Name = "m_AtRateTTFLabel";
            this.m_AtRateTTFLabel.Size = new System.Drawing.Size(124, 30);
            this.m_AtRateTTFLabel.TabIndex = 1;
            this.m_AtRateTTFLabel.Text = "AtRate Time to Full";
            this.m_AtRateTTFLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_AtRateTTF
            // 
            this.m_AtRateTTF.AutoSize = true;
            this.m_AtRateTTF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AtRateTTF.Location = new System.Drawing.Point(223, 30);
            this.m_AtRateTTF.Name = "m_AtRateTTF";
            this.m_AtRateTTF.Size = new System.Drawing.Size(134, 30);
            this.m_AtRateTTF.TabIndex = 1;
            this.m_AtRateTTF.Text = "00d 00h 00m 00s";
            this.m_AtRateTTF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_TTELabel
            // 
            this.m_TTELabel.AutoSize = true;
            this.m_TTELabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TTELabel.Location = new System.Drawing.Point(93, 60);
            this.m_TTELabel.Name = "m_TTELabel";
            this.m_TTELabel.Size = new System.Drawing.Size(124, 30);
            this.m_TTELabel.TabIndex = 1;
            this.m_TTELabel.Text = "Time to Empty";
            this.m_TTELabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_TTE
            // 
            this.m_TTE.AutoSize = true;
            this.m_TTE.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TTE.Location = new System.Drawing.Point(223, 60);
            this.m_TTE.Name = "m_TTE";
            this.m_TTE.Size = new System.Drawing.Size(134, 30);
            this.m_TTE.TabIndex = 1;
            this.m_TTE.Text = "00d 00h 00m 00s";
            this.m_TTE.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_AtRateTTELabel
            // 
            this.m_AtRateTTELabel.AutoSize = true;
            this.m_AtRateTTELabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AtRateTTELabel.Location = new System.Drawing.Point(93, 90);
            this.m_AtRateTTELabel.Name = "m_AtRateTTELabel";
            this.m_AtRateTTELabel.Size = new System.Drawing.Size(124, 30);
            this.m_AtRateTTELabel.TabIndex = 1;
            this.m_AtRateTTELabel.Text = "AtRate Time to Empty";
            this.m_AtRateTTELabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_AtRateTTE
            // 
            this.m_AtRateTTE.AutoSize = true;
            this.m_AtRateTTE.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AtRateTTE.Location = new System.Drawing.Point(223, 90);
            this.m_AtRateTTE.Name = "m_AtRateTTE";
            this.m_AtRateTTE.Size = new System.Drawing.Size(134, 30);
            this.m_AtRateTTE.TabIndex = 1;
            this.m_AtRateTTE.Text = "00d 00h 00m 00s";
            this.m_AtRateTTE.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TimeDashboard
            // 
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.Name = "TimeDashboard";
            this.Size = new System.Drawing.Size(360, 120);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private System.Windows.Forms.Label m_TTFLabel;
        private System.Windows.Forms.Label m_TTF;
        private System.Windows.Forms.Label m_AtRateTTFLabel;
        private System.Windows.Forms.Label m_AtRateTTF;
        private System.Windows.Forms.Label m_TTELabel;
        private System.Windows.Forms.Label m_TTE;
        private System.Windows.Forms.Label m_AtRateTTELabel;
        private System.Windows.Forms.Label m_AtRateTTE;
    }
}
