/*
 * A WinForms user control that holds the path of a temporary data log file in a read-only path
 * box, with New, Save and View buttons for that file. The constructor lays out the controls and
 * then creates the first temp file, so a path is in place before any button can be pressed. New
 * deletes the current file and switches to a fresh temp file, Save copies the current file to a
 * location the user picks, and View opens it through the shell. Changes to the box's text raise
 * LogFilePathChanged, so listeners can read LogFilePath again.
 */
using LookAndFeel;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TableLayoutPanel = TelneVo.Library.GUI.TableLayoutPanel;

namespace TelneVo.Extensions.ModelGauge
{
    internal class LogFileControl : TelneVoUserControlBase
    {
        # region Event-Handling Methods
        private void createNewLogFile()
        {
            // Path.GetTempFileName creates an empty file with a unique name and returns its path.
            // The old file is deleted only after the new one exists.
            var filePath = Path.GetTempFileName();
            if (m_TextBoxLogPath.FullPath.IsMeaningful())
                File.Delete(m_TextBoxLogPath.FullPath);
            // Setting Text fires TextChanged, which raises LogFilePathChanged.
            m_TextBoxLogPath.Text = filePath;
        }

        private void ButtonNewDataLog_Click(object sender, EventArgs e)
        {
            createNewLogFile();
        }

        private void ButtonSaveDataLog_Click(object sender, EventArgs e)
        {
            var title = "Save Data Log";

            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "CSV File|*.csv";
                saveFileDialog.Title = title;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.FileName = MyString.Format("ModelGaugeDataLog_{0}.csv", SyntaxTool.FilenameTimeStamp(DateTime.Now));
                // Removes every ".csv" from the path, so "C:\t\a.csv" becomes "C:\t\a".
                var fileName = m_TextBoxLogPath.FullPath.Replace(".csv", "");
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Overwriting is allowed because OverwritePrompt has already asked the
                        // user to confirm.
                        File.Copy(fileName, saveFileDialog.FileName, true);
                    }
                    catch (Exception exc)
                    {
                        ErrMsgBox.Show(FindForm(), exc, title, "Please check 'Every' and 'Log' Boxes.", TelneVoFontType.Label);
                    }
                }
            }
        }

        private void ButtonViewDataLog_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the file with whatever program is associated with its extension.
                Process.Start(m_TextBoxLogPath.FullPath);
            }
            catch (Exception exc)
            {
                ErrMsgBox.Show(FindForm(), exc, "View Data Log", TelneVoFontType.Label);
            }
        }

        /// <summary>
        /// Because the box is read-only, in this control only createNewLogFile changes its text.
        /// </summary>
        private void TextBoxLogPath_TextChanged(object sender, EventArgs e)
        {
            ThreadTool.SafeInvoke(LogFilePathChanged, this);
        }
        # endregion

        #region Properties
        public event EventHandler LogFilePathChanged;

		public string LogFilePath
		{
			get
			{
				return m_TextBoxLogPath.FullPath;
			}
		}
        #endregion

        # region Construction
        public LogFileControl()
        {
            // This must run before createNewLogFile, which reads and writes m_TextBoxLogPath.
            InitializeComponent();
            createNewLogFile();
        }
        #endregion

        #region Cleanup
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Lays out four columns: three 70-pixel button columns, then the path box, which fills the
        /// remaining width.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.m_TableLayoutPanelRoot = new global::TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_TextBoxLogPath = new TelneVo.Library.GUI.PathTextBox();
            this.m_ButtonViewDataLog = new global::LookAndFeel.RALDARENButton();
            this.m_ButtonSaveDataLog = new global::LookAndFeel.RALDARENButton();
            this.m_BbuttonNewDataLog = new global::LookAndFeel.RALDARENButton();
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.AutoSize = true;
            this.m_TableLayoutPanelRoot.BackColor = global::System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 4;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 70F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 70F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 70F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TextBoxLogPath, 3, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_ButtonViewDataLog, 2, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_ButtonSaveDataLog, 1, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_BbuttonNewDataLog, 0, 0);
            this.m_TableLayoutPanelRoot.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new global::System.Drawing.Point(0, 0);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 1;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_TableLayoutPanelRoot.Size = new global::System.Drawing.Size(280, 33);
            this.m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_TextBoxLogPath
            // 
            this.m_TextBoxLogPath.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_TextBoxLogPath.Location = new global::System.Drawing.Point(213, 5);
            this.m_TextBoxLogPath.Margin = new global::System.Windows.Forms.Padding(3, 5, 3, 3);
            this.m_TextBoxLogPath.Name = "m_TextBoxLogPath";
            this.m_TextBoxLogPath.ReadOnly = true;
            this.m_TextBoxLogPath.Size = new global::System.Drawing.Size(64, 22);
            this.m_TextBoxLogPath.TabIndex = 11;
            this.m_TextBoxLogPath.TextChanged += new global::System.EventHandler(this.TextBoxLogPath_TextChanged);
            // 
            // m_ButtonViewDataLog
            // 
            this.m_ButtonViewDataLog.AutoSize = true;
            this.m_ButtonViewDataLog.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_ButtonViewDataLog.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonViewDataLog.Font = new global::System.Drawing.Font("Barlow Medium", 9F);
            this.m_ButtonViewDataLog.Location = new global::System.Drawing.Point(143, 3);
            this.m_ButtonViewDataLog.Name = "m_ButtonViewDataLog";
            this.m_ButtonViewDataLog.Size = new global::System.Drawing.Size(64, 27);
            this.m_ButtonViewDataLog.TabIndex = 10;
            this.m_ButtonViewDataLog.Text = "View";
            this.m_ButtonViewDataLog.UseVisualStyleBackColor = true;
            this.m_ButtonViewDataLog.Click += new global::System.EventHandler(this.ButtonViewDataLog_Click);
            // 
            // m_ButtonSaveDataLog
            // 
            this.m_ButtonSaveDataLog.AutoSize = true;
            this.m_ButtonSaveDataLog.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_ButtonSaveDataLog.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonSaveDataLog.Font = new global::System.Drawing.Font("Barlow Medium", 9F);
            this.m_ButtonSaveDataLog.Location = new global::System.Drawing.Point(73, 3);
            this.m_ButtonSaveDataLog.Name = "m_ButtonSaveDataLog";
            this.m_ButtonSaveDataLog.Size = new global::System.Drawing.Size(64, 27);
            this.m_ButtonSaveDataLog.TabIndex = 9;
            this.m_ButtonSaveDataLog.Text = "Save";
            this.m_ButtonSaveDataLog.UseVisualStyleBackColor = true;
            this.m_ButtonSaveDataLog.Click += new global::System.EventHandler(this.ButtonSaveDataLog_Click);
            // 
            // m_BbuttonNewDataLog
            // 
            this.m_BbuttonNewDataLog.AutoSize = true;
            this.m_BbuttonNewDataLog.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_BbuttonNewDataLog.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_BbuttonNewDataLog.Font = new global::System.Drawing.Font("Barlow Medium", 9F);
            this.m_BbuttonNewDataLog.Location = new global::System.Drawing.Point(3, 3);
            this.m_BbuttonNewDataLog.Name = "m_BbuttonNewDataLog";
            this.m_BbuttonNewDataLog.Size = new global::System.Drawing.Size(64, 27);
            this.m_BbuttonNewDataLog.TabIndex = 8;
            this.m_BbuttonNewDataLog.Text = "New";
            this.m_BbuttonNewDataLog.UseVisualStyleBackColor = true;
            this.m_BbuttonNewDataLog.Click += new global::System.EventHandler(this.ButtonNewDataLog_Click);
            // 
            // LogFileControl
            // 
            this.Controls.Add(this.m_TableLayoutPanelRoot);
            this.Name = "LogFileControl";
            this.Size = new global::System.Drawing.Size(280, 33);
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private global::TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private global::LookAndFeel.RALDARENButton m_BbuttonNewDataLog;
        private global::LookAndFeel.RALDARENButton m_ButtonSaveDataLog;
        private global::LookAndFeel.RALDARENButton m_ButtonViewDataLog;
        private TelneVo.Library.GUI.PathTextBox m_TextBoxLogPath;
    }
}
