/*
 * Builds the extension clients that fill the main window and the tool windows, and tears them down
 * again. Client ids come from the comma-separated user config constants "MAIN CLIENTS" and "TOOL
 * CLIENTS". Each id is expanded through the program data's ext UI table, or created directly when
 * that table has no entry for it. Failures are logged and dropped. The main clients go into
 * m_MainPanel, either alone in a filling panel or as pages of a page control, while each tool
 * client gets its own ExtServerWin opened from a Tools menu item. ExtClients_Destroy releases the
 * CMod tool windows, then the tool windows, then the main clients.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using TelneVo.Extensions;

using TelneVo.Data;
using TelneVo.Setup;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;

namespace TelneVo
{
    public partial class MainForm : ExtServerForm
    {
        /// <summary>
        /// Windows created by ExtClients_SetupToolClients, one per tool client;
        /// ExtClients_DestroyToolClients disposes each and empties the list.
        /// </summary>
        private List<ExtServerWin> m_ToolClientWins = new List<ExtServerWin>();

        #region Client

        private void ExtClients_Initialize()
        {
        }

        /// <summary>
        /// Returns the client for one id, or null when the manager returns none or throws. The
        /// cause, or the creation time in milliseconds, goes to the data load log, so callers only
        /// need a null check.
        /// </summary>
        private ExtClient ExtClients_CreateClient(string id)
        {
            try
            {
                var stopwatch = Stopwatch.StartNew();

                var client = ExtensionManager.CreateClient(id);

                // A null client is logged as a warning and falls through to the final null return,
                // just as an exception does.
                if (client != null)
                {
                    TelneVo.Setup.AppData.DataLoadLog.DebugLine("Extension UI \"{0}\" creation time elapsed {1}ms.", id, stopwatch.ElapsedMilliseconds);

                    return client;
                }
                else
                {
                    TelneVo.Setup.AppData.DataLoadLog.WarningLine("Extension UI \"{0}\" not available.", id);
                }
            }
            catch (Exception e)
            {
                TelneVo.Setup.AppData.DataLoadLog.ErrorLine(e, "Failed to create extension UI \"{0}\".", id);
            }


            return null;
        }

        /// <summary>
        /// Each id is first searched in the ext UI data. With no match the id itself is created;
        /// otherwise one client is created per returned entry key. Nulls from failed creations are
        /// dropped, so the result can be shorter than the id list, or empty. Example: for ids A and
        /// B, where A returns two entries and B fails, the result holds two clients.
        /// </summary>
        private ExtClient[] ExtClients_GetClients(IEnumerable<string> ids)
        {
            Func<string, IEnumerable<ExtClient>> read = delegate(string _id)
            {
                var extUIColl = AppData.ProgramData.SearchExtUIData(_id);

                if (extUIColl.NullOrEmpty())
                {
                    var client = ExtClients_CreateClient(_id);

                    // An empty array rather than null, so SelectMany can flatten it.
                    if (client == null) return new ExtClient[0];

                    return new ExtClient[] { client };
                }
                else
                {
                    // NotNull removes entries whose creation failed and was logged by
                    // ExtClients_CreateClient.
                    return extUIColl.Select(delegate(KeyValuePair<string, ExtUIData> _clientInfo)
                        {
                            return ExtClients_CreateClient(_clientInfo.Key);
                        }
                    ).NotNull();
                }
            };

            return ids.SelectMany(read).ToArray();
        }

        private string[] ExtClients_GetUserConfigClientIDs(string key)
        {
            // The constant holds a comma-separated list; for example "X,Y" gives the ids X and Y.
            return AppData.UserConfigs.ProgramConsts[key].SplitByComma();
        }

        private ExtClient[] ExtClients_GetUserConfigClients(string key)
        {
            var mainClientIDs = ExtClients_GetUserConfigClientIDs(key);

            return ExtClients_GetClients(mainClientIDs);
        }

        /// <param name="clients">[UseAsIs]</param>
        private void ExtClients_SetupMain(/* [UseAsIs] */ ExtClient[] clients)
        {
            // With no client, nothing is added and the panel keeps what it has.
            if (clients.NullOrEmpty())
            {
                return;
            }

            // Layout of the form and the panel stays suspended while the clients are added and
            // placed, and is resumed in reverse order at the end.
            this.SuspendLayout();
            m_MainPanel.SuspendLayout();

            AddClients(clients);

            // The placement below reads the clients back through Clients, so these base form calls
            // come first.
            AttachClients();
            GetReadyClients();

            Control mainCtrl;

            // One client fills a plain panel; two or more become pages of a page control. Example:
            // "MAIN CLIENTS" naming one id with no ext UI entries gives the plain panel.
            if (Clients.Count() == 1)
            {
                Panel panel = new Panel();

                panel.SuspendLayout();

                var client = Clients.First();

                panel.Controls.Add(client);

                client.Dock = DockStyle.Fill;

                mainCtrl = panel;
            }
            else
            {
                // UsePageNavigation selects tree view navigation instead of tabs.
                MaximPageNavigationStyle style = AppData.UserConfigs.ProgramConsts.UsePageNavigation ? MaximPageNavigationStyle.TreeView : MaximPageNavigationStyle.TabControl;

                MaximPageControl pageControl = new MaximPageControl(style);

                // Switching pages clears the status message.
                pageControl.SelectedChanged += this.ExtClients_PageControlSelectedChanged;
                pageControl.SuspendLayout();

                foreach (var client in Clients)
                {
                    pageControl.AddPage(client, AppData.UserConfigs.ProgramConsts.ShowSubPageInNavigation);
                }

                pageControl.Navigation.ExpandAll();
                pageControl.NavigationAutoWidth = true;

                // Only the tree view style gets the outline.
                if (style != MaximPageNavigationStyle.TabControl)
                {
                    pageControl.Outline = true;
                    pageControl.OutlineColor = MaximColors.Outline;
                    pageControl.OutlineMargin = 3;
                }

                mainCtrl = pageControl;
            }

            mainCtrl.AutoSize = true;
            mainCtrl.Dock = DockStyle.Fill;

            // Earlier contents of the panel are removed, so only the new control remains.
            m_MainPanel.Controls.Clear();
            m_MainPanel.Controls.Add(mainCtrl);

            // mainCtrl was suspended when it was created, whether it is the panel or the page
            // control, so it is resumed before its parents.
            mainCtrl.ResumeLayout(false);
            mainCtrl.PerformLayout();

            m_MainPanel.ResumeLayout(false);
            m_MainPanel.PerformLayout();

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region PageControl

        private void ExtClients_PageControlSelectedChanged(object sender, MaximPageControl.SelectedChangedEventArgs e)
        {
            SetStatusMessage("");
        }

        #endregion

        /// <summary>
        /// When "MAIN CLIENTS" gives no client, a mode is chosen from the data: CMod tool mode when
        /// no device is loaded, otherwise register explorer mode. Whichever mode is set, here or
        /// earlier, replaces the list with that mode's single built-in client.
        /// </summary>
        private void ExtClients_SetupMain()
        {
            var clients = ExtClients_GetUserConfigClients("MAIN CLIENTS");

            if (clients.NullOrEmpty())
            {
                if (AppData.ProgramData.Device.IsEmpty)
                {
                    this.UserConfigs.ExecParams.CmodToolMode = true;
                }
                else
                {
                    this.UserConfigs.ExecParams.RegExplorerMode = true;
                }
            }

            // CMod tool mode is checked first, so it wins when both modes are set.
            if (this.UserConfigs.ExecParams.CmodToolMode)
            {
                clients = new ExtClient[] { ExtClients_CreateClient(ExtensionManager.CMODToolModeClientID) };
            }
            else if (this.UserConfigs.ExecParams.RegExplorerMode)
            {
                clients = new ExtClient[] { ExtClients_CreateClient(ExtensionManager.ExplorerModeClientID) };
            }

            // NotNull drops a failed mode client, and the overload then returns early on the empty
            // array.
            ExtClients_SetupMain(clients.NotNull().ToArray());
        }

        /// <summary>
        /// Removes the controls from the panel and resets the base form's client list.
        /// </summary>
        private void ExtClients_DestroyMain()
        {
            m_MainPanel.Controls.Clear();

            this.ResetClients();
        }

        /// <summary>
        /// The clicked item's Tag carries the window, set by MenuToolStrip_AddToolMenuItem.
        /// </summary>
        private void ExtClients_ToolClientMenuItemClick(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;

            var win = (sender == null) ? null : (menuItem.Tag as ExtServerWin);

            // A window already on screen is left alone, so repeated clicks do nothing.
            if ((win == null) || win.Visible)
            {
                return;
            }

            win.Show(this);
        }

        private void ExtClients_ToolClientWinVisibleChanged(object sender, EventArgs e)
        {
        }

        private void ExtClients_DestroyToolClients()
        {
            // Disposing the windows releases the clients they hold.
            foreach (var win in m_ToolClientWins)
            {
                win.Dispose();
            }

            m_ToolClientWins.Clear();
        }

        /// <summary>
        /// The active mode's built-in client already fills the main window, so its id is removed
        /// from the tool list. The comparison ignores case.
        /// </summary>
        private void ExtClients_SetupToolClients()
        {
            IEnumerable<ExtClient> toolClients;

            var toolClientIDs = ExtClients_GetUserConfigClientIDs("TOOL CLIENTS");

            // The mode flags are read here from AppData.UserConfigs; ExtClients_SetupMain may have
            // just set them.
            if (TelneVo.Setup.AppData.UserConfigs.ExecParams.CmodToolMode)
            {
                toolClients = ExtClients_GetClients(toolClientIDs
                    .Where(_id => !_id.InsensitivelyEquals(ExtensionManager.CMODToolModeClientID))
                );
            }
            else if (TelneVo.Setup.AppData.UserConfigs.ExecParams.RegExplorerMode)
            {
                toolClients = ExtClients_GetClients(toolClientIDs
                    .Where(_id => !_id.InsensitivelyEquals(ExtensionManager.ExplorerModeClientID))
                );
            }
            else
            {
                toolClients = ExtClients_GetClients(toolClientIDs);
            }

            foreach (var client in toolClients)
            {
                // Each tool client gets its own window, which is kept in m_ToolClientWins so it
                // can be disposed later.
                var win = new ExtServerWin(client);

                m_ToolClientWins.Add(win);

                // SubstituteGEnvs rewrites the title and the menu text in place through the ref
                // argument.
                var title = client.WindowsTitle;
                InlineFunction.SubstituteGEnvs(ref title);

                var menuTitle = client.ButtonName;
                InlineFunction.SubstituteGEnvs(ref menuTitle);

                win.VisibleChanged += ExtClients_ToolClientWinVisibleChanged;

                win.Text = title;

                // The window becomes the menu item's Tag, which ExtClients_ToolClientMenuItemClick
                // reads back.
                MenuToolStrip_AddToolMenuItem(menuTitle, win, ExtClients_ToolClientMenuItemClick);
            }
        }

        /// <summary>
        /// Shows the advanced UI window modelessly, owned by this form; nothing happens while it is
        /// missing or already visible.
        /// </summary>
        private void ExtClients_CMODAdvUIMenuItemClick(object sender, EventArgs e)
        {
            if ((m_CmodAdvUIForm == null)|| m_CmodAdvUIForm.Visible)
            {
                return;
            }

            m_CmodAdvUIForm.Show(this);
        }

        private void ExtClients_CMODPinMonitorMenuItemClick(object sender, EventArgs e)
        {
            if ((m_CmodPinMonForm == null) || m_CmodPinMonForm.Visible)
            {
                return;
            }

            m_CmodPinMonForm.Show(this);
        }

        /// <summary>
        /// Creates one CMod tool window and its Options menu entry. Returns null when the client
        /// can't be created. The menu entry's Tag is null, so openHandler must find the window
        /// through a field.
        /// </summary>
        private ExtServerWin ExtClients_SetupCmodTool(string clientId, EventHandler openHandler)
        {
            // In CMod tool mode the built-in mode client already fills the main window, so no
            // separate window is made for it.
            if (TelneVo.Setup.AppData.UserConfigs.ExecParams.CmodToolMode && clientId.InsensitivelyEquals(ExtensionManager.CMODToolModeClientID))
            {
                return null;
            }

            var client = ExtClients_CreateClient(clientId);

            if (client == null) return null;

            // The menu entry and its shortcut button are added only after the client exists.
            MenuToolStrip_AddCmodToolMenuItem(client.ButtonName, null, openHandler);

            return new ExtServerWin(client)
            {
                Text = client.WindowsTitle
            };
        }

        /// <summary>
        /// The advanced UI window is stored in the field that ExtClients_CMODAdvUIMenuItemClick
        /// reads.
        /// </summary>
        private void ExtClients_SetupCmodTools()
        {
            m_CmodAdvUIForm = ExtClients_SetupCmodTool("CMODADVUI", ExtClients_CMODAdvUIMenuItemClick);
        }

        /// <summary>
        /// Each field is set to null after disposal, so the click handlers then see no window and a
        /// second call skips both.
        /// </summary>
        private void ExtClients_DestroyCmodTools()
        {
            if (m_CmodAdvUIForm != null)
            {
                m_CmodAdvUIForm.Dispose();
                m_CmodAdvUIForm = null;
            }

            if (m_CmodPinMonForm != null)
            {
                m_CmodPinMonForm.Dispose();
                m_CmodPinMonForm = null;
            }
        }

        /// <summary>
        /// Releases CMod tool windows, tool windows and main clients in that order.
        /// </summary>
        private void ExtClients_Destroy()
        {
            ExtClients_DestroyCmodTools();
            ExtClients_DestroyToolClients();
            ExtClients_DestroyMain();

            // A full collection, followed by a wait for finalizers, runs before closing goes on.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Returns the size the clients need. This is the page size for a page control; for a
        /// single control, its client area minus its padding. When the shortcut bar is visible, the
        /// bar's height and vertical margin are added. Example: 800x600 with padding 3 on each side
        /// gives 794x594; a visible bar 40 high with margins of 3 makes it 794x640.
        /// </summary>
        protected override Size RealSizeOfClients
        {
            get
            {
                int width, height;

                // Reads Controls[0], so a control must already have been placed by
                // ExtClients_SetupMain.
                var ctrl = m_MainPanel.Controls[0];

                if (ctrl is MaximPageControl)
                {
                    var pageSize = ((MaximPageControl)ctrl).PageSize;

                    width = pageSize.Width;
                    height = pageSize.Height;
                }
                else
                {
                    // Padding.Horizontal and Padding.Vertical are the sums of the opposite sides.
                    width = ctrl.ClientSize.Width - ctrl.Padding.Horizontal;
                    height = ctrl.ClientSize.Height - ctrl.Padding.Vertical;
                }

                // The bar sits above the panel, so it only adds height.
                if (m_MenuShortcut.Visible)
                {
                    height += m_MenuShortcut.Height + m_MenuShortcut.Margin.Vertical;
                }

                return new Size(width, height);
            }
        }

        #endregion
    }
}
