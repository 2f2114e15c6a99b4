using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using TelneVo.Setup;

namespace TelneVo
{
    public class InfoForm : TelneVoFormBase
    {
        /// <summary>
        /// Shown as link text. Load uses its position and length so that only the address part of
        /// the label is clickable.
        /// </summary>
        private const string WEBSITE_URL = "www.vendor.example";
        private const string SUPPORT_URL = "support.vendor.example";

        private IContainer components = null;

        private Button buttonMaximLogo;

        private Label m_LabelVersion;
        private Label m_LabelCopyright;
        private LinkLabel m_LinkLabelWebsite;
        private LinkLabel m_LinkLabelSupport;

        private Library.GUI.TableLayoutPanel tableLayoutPanel1;
        private Library.GUI.TableLayoutPanel tableLayoutPanel2;
        private Library.GUI.TableLayoutPanel tableLayoutPanel3;

        private LookAndFeel.ADIButton buttonOK;

        private LookAndFeel.ADICheckBox m_CheckBoxDisSplashScr;
        private RichTextBox m_RichTextBoxDetail;

        #region Constructors

        public InfoForm()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void ButtonMaximLogo_Click(object sender, EventArgs e)
        {
            // The string is handed to the shell, which opens it in the default browser.
            Process.Start("http://www.vendor.example");
        }

        private void LinkLabelWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Resetting Visited keeps the link in its unvisited colour after each click.
            e.Link.Visited = false;
            Process.Start("http://www.vendor.example");
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void LinkLabelSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            e.Link.Visited = false;
            Process.Start("http://support.vendor.example");
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            this.m_LabelVersion.SetMaximDefaultFont(1F, FontStyle.Bold);
            this.m_LabelVersion.Text = AppData.DisplayFullName;
            this.m_LabelCopyright.Text = AppData.Copyright + Environment.NewLine + "All Rights Reserved.";
            // Assigning Checked can raise CheckedChanged, which writes the same value back, so
            // loading leaves the setting unchanged.
            this.m_CheckBoxDisSplashScr.Checked = AppData.UserConfigs.ProgramOpts.DisableSplashScreen;
            this.m_LinkLabelWebsite.Text = "WEBSITE: " + WEBSITE_URL;
            // The prefix is 9 characters long, so IndexOf returns 9 and the link covers exactly
            // the address length after it.
            this.m_LinkLabelWebsite.LinkArea = new LinkArea(this.m_LinkLabelWebsite.Text.IndexOf(WEBSITE_URL), WEBSITE_URL.Length);
            this.m_LinkLabelSupport.Text = "SUPPORT: " + SUPPORT_URL;
            this.m_LinkLabelSupport.LinkArea = new LinkArea(this.m_LinkLabelSupport.Text.IndexOf(SUPPORT_URL), SUPPORT_URL.Length);
            this.m_RichTextBoxDetail.SetMaximMonospaceFont(1F);

            this.ShowLegalNotice();
            this.ShowComponentsCopyright();

            // Writes one row: the label left-aligned and padded to 20 characters by {0,-20}, then
            // the value in the accent colour, then a newline. With the monospace font set above,
            // the values line up in one column.
            Action<string, string> _show_info = (_item, _val) => {
                this.AppendDetail("{0,-20}", _item);
                this.AppendDetail(MaximColors.ADIBlue, _val);
                this.AppendDetail(Environment.NewLine);
            };

            _show_info("OS Version", Environment.OSVersion.ToString());
            _show_info("CLR Version", Environment.Version.ToString());
            _show_info("GUI Core", AppData.ExeFileVersion.ToString());
            _show_info("GUI Components", Properties.Resources.MAXIMSTYLE_VERSION);
            _show_info("MiniQUSB", Properties.Resources.MINIQUSB_VERSION);
            // Passing true lets the runtime collect garbage before measuring, so the figure is
            // closer to live memory.
            _show_info("Memory Used", GC.GetTotalMemory(true) + " bytes");

            // Rows for the data file appear only when the program data has a non-empty header.
            if (!AppData.ProgramData.Header.IsEmpty)
            {
                _show_info("Data File", AppData.UserConfigs.ProgramOpts.DataFilePath);
                _show_info("Data Version", AppData.ProgramData.Header.DataVersion);
            }
        }

        private void ShowLegalNotice()
        {
            this.AppendDetail(AppData.LegalNotice);
            this.AppendDetail(Environment.NewLine);
            this.AppendDetail(Environment.NewLine);
        }

        private void ShowComponentsCopyright()
        {
            this.AppendDetail(AppData.ThirdPartiesCopyright);
            this.AppendDetail(Environment.NewLine);
            this.AppendDetail(Environment.NewLine);
        }

        /// <summary>
        /// Moving the caret to the end with an empty selection makes the colour apply only to the
        /// appended text. Restoring ForeColor afterwards keeps the colour from carrying into the
        /// next append.
        /// </summary>
        private void AppendDetail(Color color, string format, params object[] args)
        {
            this.m_RichTextBoxDetail.SelectionStart = this.m_RichTextBoxDetail.TextLength;
            this.m_RichTextBoxDetail.SelectionLength = 0;
            this.m_RichTextBoxDetail.SelectionColor = color;
            this.m_RichTextBoxDetail.AppendText(string.Format(format, args));
            this.m_RichTextBoxDetail.SelectionColor = this.m_RichTextBoxDetail.ForeColor;
        }

        /// <summary>
        /// Appends in the box's normal text colour.
        /// </summary>
        private void AppendDetail(string format, params object[] args)
        {
            this.AppendDetail(this.m_RichTextBoxDetail.ForeColor, format, args);
        }

        private void CheckBoxDisSplashScr_CheckedChanged(object sender, EventArgs e)
        {
            AppData.UserConfigs.ProgramOpts.DisableSplashScreen = this.m_CheckBoxDisSplashScr.Checked;
        }

        #endregion

        #region Auto-generated
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.m_LabelCopyright = new Label();
            this.m_LabelVersion = new Label();
            this.buttonMaximLogo = new Button();
            this.m_LinkLabelWebsite = new LinkLabel();
            this.tableLayoutPanel1 = new Library.GUI.TableLayoutPanel(this.components);
            this.tableLayoutPanel2 = new Library.GUI.TableLayoutPanel(this.components);
            this.tableLayoutPanel3 = new Library.GUI.TableLayoutPanel(this.components);
            this.m_LinkLabelSupport = new LinkLabel();
            this.buttonOK = new LookAndFeel.ADIButton();
            this.m_CheckBoxDisSplashScr = new LookAndFeel.ADICheckBox();
            this.m_RichTextBoxDetail = new RichTextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelCopyright
            // 
            this.m_LabelCopyright.AutoSize = true;
            this.m_LabelCopyright.Dock = DockStyle.Fill;
            this.m_LabelCopyright.Location = new Point(12, 147);
            this.m_LabelCopyright.Margin = new Padding(12, 3, 3, 3);
            this.m_LabelCopyright.Name = "m_LabelCopyright";
            this.m_LabelCopyright.Size = new Size(609, 15);
            this.m_LabelCopyright.TabIndex = 0;
            this.m_LabelCopyright.Text = "$COPYRIGHT$";
            // 
            // m_LabelVersion
            // 
            this.m_LabelVersion.AutoSize = true;
            this.m_LabelVersion.Dock = DockStyle.Fill;
            this.m_LabelVersion.Location = new Point(12, 126);
            this.m_LabelVersion.Margin = new Padding(12, 3, 3, 3);
            this.m_LabelVersion.Name = "m_LabelVersion";
            this.m_LabelVersion.Size = new Size(609, 15);
            this.m_LabelVersion.TabIndex = 0;
            this.m_LabelVersion.Text = "$VERSION$";
            // 
            // buttonMaximLogo
            // 
            this.buttonMaximLogo.AutoSize = true;
            this.buttonMaximLogo.Cursor = Cursors.Hand;
            this.buttonMaximLogo.FlatAppearance.BorderColor = Color.White;
            this.buttonMaximLogo.FlatAppearance.BorderSize = 0;
            this.buttonMaximLogo.FlatAppearance.MouseDownBackColor = Color.White;
            this.buttonMaximLogo.FlatAppearance.MouseOverBackColor = Color.White;
            this.buttonMaximLogo.FlatStyle = FlatStyle.Flat;
            this.buttonMaximLogo.Image = Properties.Resources.MAXIM_LOGO;
            this.buttonMaximLogo.Location = new Point(3, 24);
            this.buttonMaximLogo.Margin = new Padding(3, 24, 3, 18);
            this.buttonMaximLogo.Name = "buttonMaximLogo";
            this.buttonMaximLogo.Size = new Size(237, 81);
            this.buttonMaximLogo.TabIndex = 0;
            this.buttonMaximLogo.UseVisualStyleBackColor = true;
            this.buttonMaximLogo.Click += new EventHandler(this.ButtonMaximLogo_Click);
            // 
            // m_LinkLabelWebsite
            // 
            this.m_LinkLabelWebsite.AutoSize = true;
            this.m_LinkLabelWebsite.LinkColor = Color.Blue;
            this.m_LinkLabelWebsite.Location = new Point(3, 0);
            this.m_LinkLabelWebsite.Name = "m_LinkLabelWebsite";
            this.m_LinkLabelWebsite.Size = new Size(74, 15);
            this.m_LinkLabelWebsite.TabIndex = 4;
            this.m_LinkLabelWebsite.TabStop = true;
            this.m_LinkLabelWebsite.Text = "$WEBSITE$";
            this.m_LinkLabelWebsite.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabelWebsite_LinkClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_LabelCopyright, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonMaximLogo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_LabelVersion, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.m_CheckBoxDisSplashScr, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.m_RichTextBoxDetail, 0, 3);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(624, 446);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.BackColor = Color.White;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(3, 407);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(618, 36);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.BackColor = Color.White;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.m_LinkLabelWebsite, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.m_LinkLabelSupport, 0, 1);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Location = new Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(531, 30);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // m_LinkLabelSupport
            // 
            this.m_LinkLabelSupport.AutoSize = true;
            this.m_LinkLabelSupport.LinkColor = Color.Blue;
            this.m_LinkLabelSupport.Location = new Point(3, 15);
            this.m_LinkLabelSupport.Name = "m_LinkLabelSupport";
            this.m_LinkLabelSupport.Size = new Size(79, 15);
            this.m_LinkLabelSupport.TabIndex = 4;
            this.m_LinkLabelSupport.TabStop = true;
            this.m_LinkLabelSupport.Text = "$SUPPORT$";
            this.m_LinkLabelSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabelSupport_LinkClicked);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new Point(540, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
            // 
            // m_CheckBoxDisSplashScr
            // 
            this.m_CheckBoxDisSplashScr.AutoSize = true;
            this.m_CheckBoxDisSplashScr.Dock = DockStyle.Fill;
            this.m_CheckBoxDisSplashScr.Location = new Point(12, 382);
            this.m_CheckBoxDisSplashScr.Margin = new Padding(12, 3, 3, 3);
            this.m_CheckBoxDisSplashScr.Name = "m_CheckBoxDisSplashScr";
            this.m_CheckBoxDisSplashScr.Size = new Size(609, 19);
            this.m_CheckBoxDisSplashScr.TabIndex = 0;
            this.m_CheckBoxDisSplashScr.TabStop = false;
            this.m_CheckBoxDisSplashScr.Text = "Disable Splash Screen";
            this.m_CheckBoxDisSplashScr.UseVisualStyleBackColor = true;
            this.m_CheckBoxDisSplashScr.CheckedChanged += new EventHandler(this.CheckBoxDisSplashScr_CheckedChanged);
            // 
            // m_RichTextBoxDetail
            // 
            this.m_RichTextBoxDetail.BackColor = Color.White;
            this.m_RichTextBoxDetail.BorderStyle = BorderStyle.None;
            this.m_RichTextBoxDetail.Dock = DockStyle.Fill;
            this.m_RichTextBoxDetail.Location = new Point(12, 177);
            this.m_RichTextBoxDetail.Margin = new Padding(12);
            this.m_RichTextBoxDetail.Name = "m_RichTextBoxDetail";
            this.m_RichTextBoxDetail.ReadOnly = true;
            this.m_RichTextBoxDetail.Size = new Size(600, 190);
            this.m_RichTextBoxDetail.TabIndex = 0;
            this.m_RichTextBoxDetail.TabStop = false;
            this.m_RichTextBoxDetail.Text = "";
            // 
            // InfoForm
            // 
            this.ClientSize = new Size(624, 446);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new Size(640, 480);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(640, 480);
            this.Name = "InfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Information";
            this.Load += new EventHandler(this.AboutForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
