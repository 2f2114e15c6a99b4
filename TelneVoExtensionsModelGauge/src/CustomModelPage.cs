/*
 * Lets the user pick a ModelGauge INI file and either load it or verify it against the command
 * module. Both buttons go through one handler that checks the connection, opens the file through a
 * dialog, then runs a retry loop around the IniFile calls. While loading, each register the file
 * writes raises an event whose handler adds that register to the page's register grid. A failure
 * while connected offers a retry, and declining it resets the device.
 */
using TelneVo.Data;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using TelneVo.Setup;
using System;
using System.Windows.Forms;

namespace TelneVo.Extensions.ModelGauge
{
    internal partial class CustomModelPage : RegisterGridViewContainedPage
    {
        public CustomModelPage()
        {
            InitializeComponent();
            RegisterGridViewGroup = "Custom Model";
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or when the IniFile constructor throws; in the
        /// second case the error is shown first, so callers only need to check for null.
        /// </summary>
        private IniFile openIniFile(string caption)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Select INI File";
                dialog.Filter = "ModelGauge Initialization File|*.ini;*.ini.txt";
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }

                try
                {
                    return new IniFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    ErrMsgBox.Show(FindForm(), ex, caption, TelneVoFontType.Dialog);
                }
                return null;
            }
        }

        private void handleIniRegisterWritten(ProgramData.Register register)
        {
            RegisterGridView.BeginDataSourceEdit();
            RegisterGridView.AddSource(register);
            RegisterGridView.EndDataSourceEdit();
        }

        private void onIniRegisterWritten(object sender, RegisterEventArgs e)
        {
            // Routes the grid update through GUIThreading against RegisterGridView, so the grid is
            // edited on the thread that owns it and the call waits for the edit to finish.
            GUIThreading.BestInvokeSync<ProgramData.Register>(RegisterGridView, new Action<ProgramData.Register>(handleIniRegisterWritten), e.Register);
        }

        private void handleLoadOrVerifyClick(Button button)
        {
            // The sender decides the mode, so the Verify button yields the caption "Verify Model"
            // and the Load button yields "Load Model".
            bool verify = button == m_ButtonVerify;
            string caption = (verify ? "Verify" : "Load") + " Model";

            // Neither mode starts without a connection, so the later not-connected branches only
            // run if the connection drops while the loop is running.
            if (!AppData.IsCmodConnected)
            {
                ErrMsgBox.Show(FindForm(), new Exception("Command module is not connected."), caption, TelneVoFontType.Dialog);
                return;
            }

            IniFile iniFile = openIniFile(caption);
            if (iniFile == null)
            {
                return;
            }

            while (true)
            {
                try
                {
                    // The connection is read again on each pass, so a Verify whose connection has
                    // dropped falls through to the else branch and checks the file offline.
                    if (AppData.IsCmodConnected & verify)
                    {
                        iniFile.WriteAndVerify(FindForm(), true);
                        InfoMsgBox.Show(FindForm(), "Model verification is done successfully.", caption, TelneVoFontType.Dialog);
                    }
                    else
                    {
                        m_TextBoxIniPath.Text = iniFile.FilePath;
                        // Removing the handler before adding it keeps one subscription when the
                        // same IniFile is retried, so each written register is added to the grid
                        // only once.
                        iniFile.IniRegisterWritten -= onIniRegisterWritten;
                        iniFile.IniRegisterWritten += onIniRegisterWritten;

                        RegisterGridView.BeginDataSourceEdit();
                        // Clearing the grid before writing means every retry starts with an empty
                        // register list.
                        RegisterGridView.Clear();
                        RegisterGridView.EndDataSourceEdit();

                        if (!AppData.IsCmodConnected)
                        {
                            iniFile.VerifyFile();
                            InfoMsgBox.Show(FindForm(), "INI file verification is done successfully.", caption, TelneVoFontType.Dialog);
                        }
                        else
                        {
                            iniFile.WriteAndVerify(FindForm(), false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Without a connection there is nothing to retry against, so the error is
                    // shown and the loop ends.
                    if (!AppData.IsCmodConnected)
                    {
                        ErrMsgBox.Show(FindForm(), ex, caption, TelneVoFontType.Dialog);
                        break;
                    }

                    // Yes repeats the whole attempt through continue, while No resets the device
                    // and leaves the loop.
                    if (!YesNoMsgBox.Show(FindForm(), ex.Message + "\r\n\r\nDo you want to retry?", caption, (string)null))
                    {
                        HAL.ResetDevice();
                        break;
                    }
                    continue;
                }
                // Reached only when the attempt succeeded.
                break;
            }
        }

        private void ButtonLoad_Click(object sender, EventArgs e)
        {
            handleLoadOrVerifyClick((Button)sender);
        }

        private void ButtonVerify_Click(object sender, EventArgs e)
        {
            handleLoadOrVerifyClick((Button)sender);
        }
    }
}
