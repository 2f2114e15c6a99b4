/*
 * Main window of the GUI. It loads the data file and builds the window at startup, connects to and
 * synchronizes with the evaluation board, and hosts the menu handlers. MainForm_Load opens the
 * data file, shows a splash screen and runs MainForm_DoStartupWork on a Worker, which passes each
 * step (data import, main clients, tool clients) through Invoke. The connect handlers hold the
 * connection event lock and a one-time register event flag while they scan, open the link, probe
 * slaves, check identity and synchronize; a failure closes the link and is shown in an error box.
 * A shortcut bar mirrors menu items through m_MenuShortcutMap.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Extensions;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using TelneVo.Setup;
using TelneVo.User;

namespace TelneVo
{
	public partial class MainForm : ExtServerForm
	{
        #region DLL Import
        /// <summary>
        /// Win32 calls for the window's system menu, used by OnHandleCreated.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// AppendMenu adds an item at the end of the menu, with the given flags and command id.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InsertMenu(IntPtr hMenu, int uPosition, int uFlags, int uIDNewItem, string lpNewItem);
        #endregion

        #region Fields
        /// <summary>
        /// WM_SYSCOMMAND is the Win32 message for system menu commands; MF_STRING and MF_SEPARATOR
        /// are the AppendMenu flags for a text item and a separator.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int MF_STRING = 0x00000000;
        const int MF_SEPARATOR = 0x00000800;

        /// <summary>
        /// Command ids of the items appended in OnHandleCreated; WndProc matches the same values.
        /// </summary>
        const int SYSMENU_SHOW_MENU_SHORTCUTS_ID = 1;
        const int SYSMENU_JOB_MANAGER_ID = 2;
        const int SYSMENU_INFO_ID = 3;
        #endregion

        #region Constants
        /// <summary>
        /// Pauses passed to GUIThreading.Sleep between startup steps, so the splash screen messages
        /// can be seen; the short one is zero.
        /// </summary>
        private const double LoadMessageShortDelay = 0.0;
        private const double LoadMessageLongDelay  = 500.0;
        #endregion

        #region Members
        /// <summary>
        /// Exists only from MainForm_Load until MainForm_CloseSplashScreen, and is null when the
        /// splash screen is disabled.
        /// </summary>
        SplashScreenForm m_SplashScreenForm;
        /// <summary>
        /// Created on first use, and created again once a closed instance has been disposed.
        /// </summary>
        JobManagerForm m_JobManagerForm;
        /// <summary>
        /// Created at the end of MainForm_Load; the log menu handlers use it directly from then on.
        /// </summary>
        CmodCommLogForm m_CmodCommLogForm;

        /// <summary>
        /// CMod tool windows, null until set up and again after ExtClients_DestroyCmodTools.
        /// </summary>
        ExtServerWin m_CmodAdvUIForm;
        ExtServerWin m_CmodPinMonForm;

        /// <summary>
        /// MainForm_SyncFTDIDevice uses the port name and device id to count matching boards and to
        /// look up the port, and stores in IS_PORT_FIXED whether at most one was found.
        /// </summary>
        string FIXED_PORT_NAME = "A";
        uint FT2232H_DEV_ID = 0x04036010;
        bool IS_PORT_FIXED;

        /// <summary>
        /// Counts CMod tool shortcuts; the first one adds a separator and a new column to the CMod
        /// group.
        /// </summary>
        int m_CmodToolShortcutCount;
        /// <summary>
        /// The Device and CMod groups are made in MenuShortcuts_Initialize; the Tools group is made
        /// only when the first tool shortcut arrives.
        /// </summary>
        MenuShortcutGroup m_MenuShortcutGroupDevice;
        MenuShortcutGroup m_MenuShortcutGroupCmod;
        MenuShortcutGroup m_MenuShortcutGroupTools;

        /// <summary>
        /// Pairs each shortcut control with the menu item it mirrors. Handlers search it in both
        /// directions, and one item can have several pairs; for example, the board type combo box
        /// is paired with every board type item.
        /// </summary>
        List<Tuple<Control, ToolStripMenuItem>> m_MenuShortcutMap = new List<Tuple<Control, ToolStripMenuItem>>();
        #endregion

        #region Constructors
        public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

            // Top-level items get the common font at size 9. The cast expects every top-level item
            // to be a ToolStripMenuItem, as the six designer items are.
            foreach (var item in m_MenuStrip.Items)
            {
                ((ToolStripMenuItem)item).Font = LookAndFeel.CommonFont.Context(9, FontStyle.Regular);
            }

            SendStatusStripToBack();
		}
        #endregion

        /// <summary>
        /// After the base handling, the three connect items are disabled and Disconnect is enabled.
        /// The legacy library item is refreshed, which disables it while connected, and the slaves
        /// are told the new link state.
        /// </summary>
        protected override void HandleCmodCommConnected()
        {
            base.HandleCmodCommConnected();

            m_ConnectToolStripMenuItem.Enabled = false;
            m_ConnectSocketToolStripMenuItem.Enabled = false;
            m_ConnectSPMIToolStripMenuItem.Enabled = false;
            m_DisconnectToolStripMenuItem.Enabled = true;

            // Synchronize also needs loaded device data. Example: connected with an empty device,
            // it stays disabled.
            m_SynchronizeToolStripMenuItem.Enabled = !this.ProgramData.Device.IsEmpty;

            MenuToolStrip_UpdateCmodLegacyLibCheckUI();
            this.ProgramData.Device.Slaves.HandleCmodCommConnectionStatusChanged(this.CmodComm);
        }

        /// <summary>
        /// The opposite of HandleCmodCommConnected: the connect items are enabled, and Disconnect
        /// and Synchronize are disabled.
        /// </summary>
        protected override void HandleCmodCommDisconnected()
        {
            base.HandleCmodCommDisconnected();

            m_ConnectToolStripMenuItem.Enabled = true;
            m_ConnectSocketToolStripMenuItem.Enabled = true;
            m_ConnectSPMIToolStripMenuItem.Enabled = true;
            m_DisconnectToolStripMenuItem.Enabled = false;

            m_SynchronizeToolStripMenuItem.Enabled = false;

            MenuToolStrip_UpdateCmodLegacyLibCheckUI();
            this.ProgramData.Device.Slaves.HandleCmodCommConnectionStatusChanged(this.CmodComm);
        }

        #region Load program data

        /// <summary>
        /// The field is cleared after closing, so later calls do nothing.
        /// </summary>
        private void MainForm_CloseSplashScreen()
        {
            if (m_SplashScreenForm == null)
            {
                return;
            }

            m_SplashScreenForm.Close();
            m_SplashScreenForm.Dispose();
            m_SplashScreenForm = null;
        }

        /// <summary>
        /// Formats the message once. It goes to the splash screen only while one exists, and to the
        /// status bar every time.
        /// </summary>
        private void MainForm_ShowStartupProgress(string format, params object[] args)
        {
            var message = MyString.Format(format, args);

            if (m_SplashScreenForm != null)
            {
                m_SplashScreenForm.PutMessage(message);
            }

            SetStatusMessage(message);
        }

        /// <param name="loader">[UseAsIs]</param>
        private void MainForm_LoadProgramData(/* [UseAsIs] */ TelneVo.Setup.DataLoad loader)
        {
            // Creates slaves from the header's descriptions. For each slave it then imports
            // registers, register descriptions and UI data, and removes deprecated entries, in
            // that order. The shared batch, UI and ext UI tables come last. Any exception
            // deinitializes program data and is rethrown, so the startup worker aborts with it.
            MainForm_ShowStartupProgress("Loading device data ...");

            try
            {
                var descKeys = this.ProgramData.Header.SlaveDescriptions;
                // Slaves are made from the header's slave description keys and added to the device
                // before any import works on them.
                var slaves = loader.CreateSlaves(descKeys);

                this.ProgramData.Device.AddSlaves(slaves);

                foreach (var slave in this.ProgramData.Device.Slaves)
                {
                    MainForm_ShowStartupProgress("Loading {0} registers ...", slave.Name);

                    loader.ImportRegisters(slave);

                    MainForm_ShowStartupProgress("Loading {0} register details ...", slave.Name);

                    loader.ImportRegisterDescriptions(slave);

                    MainForm_ShowStartupProgress("Loading {0} UI data ...", slave.Name);

                    loader.ImportUIData(slave);

                    MainForm_ShowStartupProgress("Compacting {0} data ...", slave.Name);

                    loader.RemoveDeprecated(slave);
                }

                MainForm_ShowStartupProgress("Loading UI data ...");

                this.ProgramData.ImportBatchCmd(loader.BatchCmdTables);
                this.ProgramData.ImportUIData(loader.UIDataTables);
                this.ProgramData.ImportExtUIData(loader.ExtUIDataTables);
            }
            catch
            {
                this.ProgramData.Deinitialize();
                throw;
            }
        }

        /// <summary>
        /// Final startup step, run through Invoke after all clients and tools exist.
        /// </summary>
        private void MainForm_EndStartupWork()
        {
            this.ProgramData.Device.Slaves.Registers().SetValueDirty(true);     // For Lazy bit update regardless of UI creation timing

            // The C++ code tool needs loaded device data, so it is enabled here, after the load.
            m_CPPCodeToolStripMenuItem.Enabled = !AppData.ProgramData.Device.IsEmpty;
        }

        /// <param name="sender">[UseAsIs]</param>
        private void MainForm_DoStartupWork(object sender, EventArgs e)
        {
            // Steps that touch the form or the program data run through Invoke, which executes
            // them on the form's thread and waits for them; the progress text and the pauses run
            // here. The stopwatch runs over the whole startup, and each ElapsedTime call logs one
            // phase. An exception from any step ends the work, and MainForm_Load reads it from the
            // Worker.
            var stopwatch = Stopwatch.StartNew();

            MainForm_ShowStartupProgress("Opening data file ...");

            GUIThreading.Sleep(LoadMessageShortDelay);

            // The loader comes from the Worker's Tag, set by MainForm_Load.
            this.Invoke((Action<DataLoad>)this.MainForm_LoadProgramData, (DataLoad)((Worker)sender).Tag);

            AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Data Open");

            MainForm_ShowStartupProgress("Postprocessing loaded data ...");

            // A longer pause after the data is loaded.
            GUIThreading.Sleep(LoadMessageLongDelay);

            AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Loaded Data Process");

            MainForm_ShowStartupProgress("Creating main window ...");

            GUIThreading.Sleep(LoadMessageShortDelay);

            // Main clients come first. Tool and CMod tool setup then add their menu items and
            // shortcut buttons after them.
            this.Invoke((Action)this.ExtClients_SetupMain);

            AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Main Window Creation");

            MainForm_ShowStartupProgress("Initializing tools ...");

            GUIThreading.Sleep(LoadMessageShortDelay);

            // ExtClients_SetupToolClients reads the mode flags that ExtClients_SetupMain may have
            // just set, so the order matters.
            this.Invoke((Action)this.ExtClients_SetupToolClients);

            this.Invoke((Action)this.ExtClients_SetupCmodTools);

            AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Tool Initialization");

            MainForm_ShowStartupProgress("Starting up program ...");

            GUIThreading.Sleep(LoadMessageLongDelay);

            this.Invoke((Action)this.MainForm_EndStartupWork);
        }

        #endregion

        #region Connect

        /// <summary>
        /// Reads the device id and revision registers from the board. A failed read falls back to
        /// the register's reset value, with 0 as the fallback given to SafeCast. The connected UI
        /// state is applied before the identity check. Any exception, including the user's refusal,
        /// closes the link and is rethrown to the connect handler.
        /// </summary>
        private void MainForm_IdentifyConnected()
        {
            try
            {
                if (AppData.ProgramData.DevIDReference != null)
                {
                    try
                    {
                        AppData.ProgramData.DevIDReference.ReadDev();
                    }
                    catch
                    {
                        // A read failure here does not end the connection; only the identity
                        // comparison below can.
                        AppData.ProgramData.DevIDReference.IntValue = AppData.ProgramData.DevIDReference.ResetValue.SafeCast(0);
                    }
                }

                if (AppData.ProgramData.DevRevReference != null)
                {
                    try
                    {
                        AppData.ProgramData.DevRevReference.ReadDev();
                    }
                    catch
                    {
                        AppData.ProgramData.DevRevReference.IntValue = AppData.ProgramData.DevRevReference.ResetValue.SafeCast(0);
                    }
                }

                // Menus switch to the connected state here, before the user is asked about a
                // mismatch.
                this.HandleCmodCommConnected();

                // When ConnectedTo matches DesignedFor, no question is asked.
                if (AppData.ProgramData.ConnectedTo == AppData.ProgramData.DesignedFor)
                {
                    return;
                }

                var title = "Connect";

                var msg = "Connected EVKit has been identified as below.\r\nDo you want to continue?";
                var ident = AppData.ProgramData.ConnectedTo;

                // Answering No throws an IOException, which the catch below turns into closing the
                // link.
                if (!YesNoMsgBox.Show(this, msg, title, ident))
                {
                    throw new IOException("Connection is denied due to EVKit identification mismatch.");
                }
            }
            catch (Exception e)
            {
                AppData.CmodComm.ConnClose();

                throw e;
            }
        }

        /// <param name="cmodcomm">[UseAsIs]</param>
        /// <param name="slaves">[UseAsIs]</param>
        private void MainForm_ProbeSlaves(/* [UseAsIs] */ CmodComm cmodcomm, /* [UseAsIs] */ IEnumerable<ProgramData.Slave> slaves)
        {
            // Detect runs on every slave, and the ones it rejects are listed together in one
            // question. When all are detected, nothing is asked. Refusing throws an IOException,
            // which the callers turn into closing the link.
            var unprobed = slaves.Where(_slave => !_slave.Detect(cmodcomm)).ToArray();

            if (unprobed.NullOrEmpty())
            {
                return;
            }

            var title = "Connect";

            var msg = "Could not confirm existence of devices.\r\nDo you want to continue?";
            // Names are joined with commas; for example, two missing slaves S1 and S2 are shown as
            // "S1,S2" or similar, depending on JoinWithComma.
            var ident = unprobed.Select(_slave => _slave.Name).JoinWithComma();

            if (!YesNoMsgBox.Show(this, msg, title, ident))
            {
                throw new IOException("Connection is denied due to the disabled in EVKit.");
            }
        }

        /// <param name="cmodType">[UseAsIs]</param>
        private void MainForm_FTDIConnect(string cmodType)
        {
            // Parses the board type name and runs the scan under the wait cursor, which is
            // restored even when the scan fails. The link is not opened here; MainForm_Connect
            // does that.
            var cmodcomm = this.CmodComm;
            // Enum.Parse throws for a null name or a name that isn't a CMOD member; the exception
            // reaches the caller's error box.
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), cmodType);

            this.SetWaitCursor(true);

            try
            {
                cmodcomm.FTDIScan(cmod);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.SetWaitCursor(false);
            }
        }
        /// <summary>
        /// Same as MainForm_FTDIConnect, with the socket scan.
        /// </summary>
        private void MainForm_SOCKETConnect(string cmodType)
        {
            var cmodcomm = this.CmodComm;
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), cmodType);

            this.SetWaitCursor(true);

            try
            {
                cmodcomm.SOCKETScan(cmod);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.SetWaitCursor(false);
            }
        }
        /// <summary>
        /// Unlike the FTDI path, this one scans and also opens the link.
        /// </summary>
        private void MainForm_SPMIConnect(string cmodType)
        {
            var userconfigs = this.UserConfigs;
            var cmodcomm = this.CmodComm;
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), cmodType);

            this.SetWaitCursor(true);

            try
            {
                // Logging is set after the scan but before ConnOpen, as the comment below
                // requires.
                cmodcomm.SPMIScan(cmod);

                // Open logging session (must beofre ConnOpen)
                cmodcomm.LogEnabled = userconfigs.ProgramOpts.UseCmodCommLogger;

                // Open EVKit connection
                cmodcomm.ConnOpen(cmod);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.SetWaitCursor(false);
            }
        }

        /// <param name="cmodType">[UseAsIs]</param>
        private void MainForm_Connect(string cmodType, uint portIndex)
        {
            // Opens the link on the chosen port under the wait cursor, then probes the public
            // slaves. A failure or refusal during probing closes the link that was just opened; a
            // failure while opening is rethrown without ConnClose. Example: answering No in
            // MainForm_ProbeSlaves throws an IOException, ConnClose runs, and the exception
            // reaches the Connect error box.
            var userconfigs = this.UserConfigs;
            var programdata = this.ProgramData;
            var cmodcomm = this.CmodComm;
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), cmodType);

            this.SetWaitCursor(true);

            try
            {
                // Open logging session (must beofre ConnOpen)
                cmodcomm.LogEnabled = userconfigs.ProgramOpts.UseCmodCommLogger;

                // Open EVKit connection
                cmodcomm.ConnOpen(cmod, portIndex);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.SetWaitCursor(false);
            }

            // Probing runs after the wait cursor is cleared, because it can show a question box.
            try
            {
                var slaves = programdata.Device.Slaves.Public();

                this.MainForm_ProbeSlaves(cmodcomm, slaves);
            }
            catch (Exception e)
            {
                cmodcomm.ConnClose();

                throw e;
            }
        }

        /// <summary>
        /// Works like MainForm_Connect, but opens the link with port index 1 and the host address
        /// and port strings from SocketConnForm.
        /// </summary>
        private void MainForm_SocketConnect(string cmodType, string addr, string port)
        {
            var userconfigs = this.UserConfigs;
            var programdata = this.ProgramData;
            var cmodcomm = this.CmodComm;
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), cmodType);

            this.SetWaitCursor(true);

            try
            {
                // Open logging session (must beofre ConnOpen)
                cmodcomm.LogEnabled = userconfigs.ProgramOpts.UseCmodCommLogger;

                // Open EVKit connection
                cmodcomm.ConnOpen(cmod, 1, addr, port);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.SetWaitCursor(false);
            }

            try
            {
                var slaves = programdata.Device.Slaves.Public();

                this.MainForm_ProbeSlaves(cmodcomm, slaves);
            }
            catch (Exception e)
            {
                cmodcomm.ConnClose();

                throw e;
            }
        }

        /// <summary>
        /// Asks for the server address and port. On OK it writes them to the ref arguments and
        /// returns true; on cancel it returns false and leaves them unchanged.
        /// </summary>
        private bool MainForm_SocketConn(ref string server_addr, ref string port_num)
        {
            const string title = "Socket Synchronize";

            var cmodcomm = this.CmodComm;
            var programdata = this.ProgramData;
            var cmodName = cmodcomm.ConnectedCMODType;
            var devName = programdata.ConnectedTo;

            var msg = MyString.Format("Currently connected to Socket.");

            var form = new SocketConnForm();

            form.Caption = title;
            form.Message = msg;

            // The dialog's Address and Port values are passed on to ConnOpen without further
            // checks here.
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            port_num = form.Port;
            server_addr = form.Address;

            return true;
        }

        /// <summary>
        /// Shows the port selection dialog and returns the chosen port through portIndex; returns
        /// false on cancel.
        /// </summary>
        private bool MainForm_SyncSOCKETDevice(ref uint portIndex)
        {
            const string title = "SOCKET Synchronize";

            var cmodcomm = this.CmodComm;
            var programdata = this.ProgramData;
            var cmodName = cmodcomm.ConnectedCMODType;
            var devName = programdata.ConnectedTo;

            var msg = MyString.Format("Currently connected to FTDI \"{0}\".", cmodName);

            var form = new SyncFTDIDevForm();

            form.Caption = title;
            form.Message = msg;

            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            portIndex = form.FTDIPort;

            return true;
        }

        /// <summary>
        /// Picks the port index for MainForm_Connect. When the count check finds at most one
        /// matching board, the port is looked up without a dialog and true is returned. With two or
        /// more, the user picks the port, and cancel returns false. Example: two matching boards
        /// bring up the dialog.
        /// </summary>
        private bool MainForm_SyncFTDIDevice(ref uint portIndex)
        {
            const string title = "FTDI Synchronize";

            var cmodcomm = this.CmodComm;
            var programdata = this.ProgramData;
            var cmodName = cmodcomm.ConnectedCMODType;
            var devName = programdata.ConnectedTo;

            var form = new SyncFTDIDevForm();

            // The result is kept in the IS_PORT_FIXED field, so it changes on every connect.
            if (form.SyncFTDIDevForm_check_MAXUSB_count(FIXED_PORT_NAME, FT2232H_DEV_ID) > 1)
            {
                IS_PORT_FIXED = false;
            }
            else
            {
                IS_PORT_FIXED = true;
            }

            // In the fixed case no message or caption is set, because the dialog is never shown.
            if (IS_PORT_FIXED)
            {
                portIndex = form.SyncFTDIDevForm_Get_Port(FIXED_PORT_NAME, FT2232H_DEV_ID);
            }
            else
            {
                var msg = MyString.Format("Currently connected to FTDI \"{0}\".", cmodName);

                form.Caption = title;
                form.Message = msg;

                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }

                portIndex = form.FTDIPort;

                return true;
            }

            return true;
        }

        /// <summary>
        /// Registers each public slave with the SPMI link, runs SPMIInitialize, and then probes the
        /// slaves. It only ever returns true; any failure closes the link and is thrown.
        /// </summary>
        private bool MainForm_SPMISlaveConnect()
        {
            var programdata = this.ProgramData;
            var cmodcomm = this.CmodComm;

            try
            {
                var slaves = programdata.Device.Slaves.Public();

                // Slaves have to be added before SPMIInitialize, which sets up the link for them.
                slaves.ForEach(_slave => _slave.AddSPMISlave(cmodcomm));

                // A false result is turned into an IOException, so the caller's error box reports
                // it.
                if (!cmodcomm.SPMIInitialize())
                {
                    cmodcomm.ConnClose();
                    throw new IOException("SPMI Initialize Configuration Setting Fault.");
                }

                this.MainForm_ProbeSlaves(cmodcomm, slaves);
            }
            catch (Exception e)
            {
                cmodcomm.ConnClose();

                throw e;
            }

            return true;
        }

        /// <summary>
        /// Asks which slaves to read. Cancel, or an empty selection, ends without reading. For each
        /// selected slave, a progress box reads all its registers while the one-time flag from
        /// ValueChangedEventTap is held. A failure on any slave but the last asks whether to go on,
        /// and No stops the loop. A failure on the last slave only shows a confirmation. Example:
        /// with three slaves, a failure on the second asks; a failure on the third only informs.
        /// </summary>
        private void MainForm_SyncDevice()
        {
            const string title = "Synchronize";

            var cmodcomm = this.CmodComm;
            var programdata = this.ProgramData;
            var cmodName = cmodcomm.ConnectedCMODType;
            var devName  = programdata.ConnectedTo;

            var form = new SyncDevForm();

            var msg = MyString.Format("Currently connected to \"{0}\"\r\nand device \"{1}\".", cmodName, devName);

            form.Caption = title;
            form.Message = msg;

            // Cancel reads nothing and leaves the connection open.
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            if (form.Slaves.NullOrEmpty())
            {
                return;
            }

            // The loop uses the index to tell whether a failure happened on the last slave.
            for (var i = 0; i < form.Slaves.Count(); i++)
            {
                var slave = form.Slaves.ElementAt(i);

                // A new progress box per slave; Cancellable lets the user stop reading it.
                var progress = new ReadProgressBox(this);

                progress.Caption = title;
                progress.Message = "Getting current state of " + slave.ID;
                progress.Cancellable = true;
                progress.InProgressMessage = "Synchronizing";
                progress.CompletionMessage = "Synchronization completed";

                // The flag is released when the using block ends, after the read or its error
                // message.
                using (slave.Registers.ValueChangedEventTap().GetOneTimeFlag())
                {
                    slave.Registers.SetValueOvr(false);

                    try
                    {
                        progress.Start(slave.Registers.AsEnumerable());
                    }
                    catch (Exception e)
                    {
                        var caption = ErrMsgBox.ExceptionTitles.Title(e);
                        var message = e.Message;

                        // Only a failure before the last slave offers to continue.
                        if (i < form.Slaves.Count() - 1)
                        {
                            message += Environment.NewLine;
                            message += Environment.NewLine;
                            message += "Do you want to continue synchronizing?";

                            if (!YesNoMsgBox.Show(this, caption, title, message))
                            {
                                break;
                            }
                        }
                        else
                        {
                            ConfirmMsgBox.Show(this, caption, title, message);
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <param name="sender">[UseAsIs]</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Step 0: init env vaiable and data
            using (var loader = new DataLoad())
            {
                // A failure in this block (missing file, unknown type, or a bad header) shows the
                // error and closes the form before any splash screen or worker starts. With
                // NoDataFile set, no file is opened, and program data is initialized from the
                // loader's header table without one.
                try
                {
                    // DataFileType and DataFilePath are the values written by
                    // MainForm_ChangeDefaultDataMenuItemClick.
                    if (!this.UserConfigs.ProgramOpts.NoDataFile)
                    {
                        var type = this.UserConfigs.ProgramOpts.DataFileType;
                        var path = this.UserConfigs.ProgramOpts.DataFilePath;

                        // Checking first gives a FileNotFoundException whose message includes the
                        // path.
                        if (!File.Exists(path))
                        {
                            throw Exceptions.New<FileNotFoundException>("Could not find data file \"{0}\".", path);
                        }

                        loader.OpenDataFile(DataFileDescriptor.MatchType(type), path);
                    }

                    // The loader stays open for the startup work, which imports the rest of its
                    // tables.
                    this.ProgramData.Initialize(loader.HeaderTable);
                    // The header's user config overrides are applied right after initialization,
                    // before the menus and clients read ProgramConsts.
                    this.UserConfigs.ProgramConsts.Override(this.ProgramData.Header.UsrCfgOvrs);
                }
                catch (Exception ex)
                {
                    SetStatusMessage("Data initialization failed");

                    ErrMsgBox.Show(this, ex, "Startup " + AppData.ExeFileName);

                    this.Close();

                    return;
                }

                this.Text = AppData.DisplayFullName;
                // Engineer mode is marked in the title.
                this.Text += AppData.UserConfigs.ExecParams.EngMode ? " (Engineer Mode)" : "";

                // The splash screen is owned by this form and shows the progress messages from
                // MainForm_ShowStartupProgress.
                if (!this.UserConfigs.ProgramOpts.DisableSplashScreen)
                {
                    m_SplashScreenForm = new SplashScreenForm();
                    m_SplashScreenForm.Text = AppData.DisplayFullName + " ...";
                    m_SplashScreenForm.AutoSize = false;
                    m_SplashScreenForm.ShowMessage = true;
                    m_SplashScreenForm.ShowInTaskbar = true;
                    m_SplashScreenForm.StartPosition = FormStartPosition.CenterScreen;
                    m_SplashScreenForm.FormBorderStyle = FormBorderStyle.None;

                    m_SplashScreenForm.Show(this);

                    // Messages are pumped until the splash screen is visible, so it appears before
                    // the long work starts.
                    while (!m_SplashScreenForm.Visible)
                    {
                        Application.DoEvents();
                    }

                    // Refresh forces a paint, because the work that follows may block message
                    // handling.
                    m_SplashScreenForm.Refresh();
                }

                // Layout stays suspended until the worker succeeds and is resumed further down;
                // the failure path closes the form without resuming it.
                this.SuspendLayout();

                // Step 0: create UI context
                var stopwatch = Stopwatch.StartNew();

                #region Load Assemblies
                var loaded = new Dictionary<string, Assembly>();
                var missing = new List<AssemblyName>();

                // Loads the assemblies the entry assembly depends on and lists them in the data
                // load log. Missing assemblies are only logged, and startup goes on.
                AssemblyExtension.LoadDependentAssemblies(Assembly.GetEntryAssembly(), ref loaded, ref missing);

                foreach (var assem in loaded.Values)
                {
                    // An asterisk marks an assembly not loaded from the global assembly cache; a
                    // blank marks one that was.
                    AppData.DataLoadLog.DebugLine("Startup: Assembly Load - [{0}] {1}",
                            assem.GlobalAssemblyCache ? " " : "*" ,
                            assem.FullName
                    );
                }

                // Each missing assembly is written to the data load log by full name.
                foreach (var name in missing)
                {
                    AppData.DataLoadLog.DebugLine("Startup: Assembly Missing - {0}", name.FullName);
                }

                AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Dependent Assemblies Load");
                #endregion

                // The menus and the shortcut bar, including the CMod shortcut group, must exist
                // before the worker, because the client setup steps add menu items and shortcut
                // buttons to them.
                MenuToolStrip_Initialize();
                AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Menu Tool Strip Initialization");

                this.ExtClients_Initialize();
                AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Ext. Clients Initialization");

                // The loader reaches MainForm_DoStartupWork through Tag and is disposed at the end
                // of this using block, after RunWorkerSync returns.
                var worker = new Worker("Startup " + AppData.ExeFileName);

                worker.Tag = loader;
                worker.DoWork += this.MainForm_DoStartupWork;
                // RunWorkerSync returns when the work is done; failures are then read from the
                // Worker rather than caught here.
                worker.RunWorkerSync();

                AppData.DataLoadLog.ElapsedTime(stopwatch, "Startup: Background Worker Completion");

                // Worker failures are not thrown here. They surface through ExceptionAborted and
                // Exception, and the form then shows the error and closes. A step's error comes
                // back through Invoke, wrapped where Invoke wraps it, so its base is shown.
                if (worker.ExceptionAborted)
                {
                    SetStatusMessage("Data load failed");

                    this.MainForm_CloseSplashScreen();

                    ErrMsgBox.Show(this, worker.Exception.GetBaseException(), "Startup " + AppData.ExeFileName);

                    this.Close();

                    return;
                }

                // The worker is released only on success; the failure path returns above.
                Worker.SafeDestroy(ref worker);
                this.ResumeLayout(false);
                this.PerformLayout();

                // A last pause, so the final startup message stays visible before the splash
                // screen closes.
                GUIThreading.Sleep(MainForm.LoadMessageLongDelay);
            }

            // The global hooks are installed only after a successful load; MainForm_FormClosing
            // removes them.
            GlobalKeyHook.Hook(this);
            GlobalMouseWheelHook.Hook(this);
            this.MainForm_CloseSplashScreen();

            SetStatusMessage("Ready");

            // The log window starts hidden. Its visibility changes keep the Show Log check and the
            // shortcut button text in step.
            m_CmodCommLogForm = new CmodCommLogForm();

            m_CmodCommLogForm.VisibleChanged += delegate (object _sender, EventArgs _e)
            {
                MenuToolStrip_UpdateCmodCommLogMenuItems();
            };
        }

        /// <summary>
        /// Hides and disables the window first. It then removes the global hooks, closes the log
        /// window, destroys the clients, suspends register change events and deinitializes the
        /// data. Last, it closes the connection under the connection event lock and discards any
        /// pending connection event. Closing is never cancelled here.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SetStatusMessage("Closing...");

            // Hiding and disabling before teardown keeps the user from acting on controls that are
            // being destroyed.
            this.Cursor = Cursors.WaitCursor;
            this.Visible = false;
            this.Enabled = false;

            this.SuspendLayout();
            m_MenuShortcut.SuspendLayout();
            m_MainPanel.SuspendLayout();

            // Hooks come off first, so no global key or wheel input reaches the form during
            // teardown.
            GlobalMouseWheelHook.Unhook();
            GlobalKeyHook.Unhook();

            // The field is null when MainForm_Load failed before creating the window.
            if (m_CmodCommLogForm != null)
            {
                m_CmodCommLogForm.Close();
                m_CmodCommLogForm.Dispose();
            }

            m_CmodCommLogForm = null;

            // Clients are destroyed while the program data still exists.
            this.ExtClients_Destroy();

            // Register change events are suspended before the data is deinitialized.
            this.ProgramData.Device.Slaves.Registers().ValueChangedEventTap().Suspend();
            this.ProgramData.Deinitialize();

            // Holding the lock keeps connection events from being handled while the link closes
            // and pending events are dropped.
            using (AppData.CmodComm.ConnectionEventLock)
            {
                AppData.CmodComm.ConnClose();
                AppData.CmodComm.DiscardPendingConnectionEvent();
            }
        }

        private void MainForm_CPPCodeMenuItemClick(object sender, EventArgs e)
        {
            // Each click opens a new modeless window, and no reference is kept.
            new CPPCodeForm().Show(this);
        }

        private void MainForm_PEKindMenuItemClick(object sender, EventArgs e)
        {
            new PEKindForm().Show(this);
        }

        /// <summary>
        /// Asks for the source file, then for the target, which starts in the source's folder;
        /// cancel at either step writes nothing. The whole file is read into memory, zipped with
        /// the Zip extension and written out. Errors go to an error box.
        /// </summary>
        private void MainForm_CompressMenuItemClick(object sender, EventArgs e)
        {
            var title = "Compress";

            var dialog = new OpenFileDialog();

            dialog.Title = "Open Compressing File";
            dialog.Filter = "All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The save dialog asks before overwriting an existing file.
            var dialog2 = new SaveFileDialog();

            dialog2.Title = "Save Compressed File";
            dialog2.InitialDirectory = Path.GetDirectoryName(dialog.FileName);
            dialog2.RestoreDirectory = true;
            dialog2.OverwritePrompt = true;
            dialog2.Filter = "All files (*.*)|*.*";

            if (dialog2.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Both files are held fully in memory, so the file size is limited by available
                // memory.
                using (var orgstream = new MemoryStream(File.ReadAllBytes(dialog.FileName)))
                {
                    File.WriteAllBytes(dialog2.FileName, orgstream.Zip().ReadBytes());
                }

                var message = Path.GetFileName(dialog.FileName) + " is compressed\r\nand saved as " + Path.GetFileName(dialog2.FileName) + ".";

                InfoMsgBox.Show(this, "Compression is completed successfully.", title, message);
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, title);
            }
        }

        /// <summary>
        /// Mirror of MainForm_CompressMenuItemClick, using Unzip; input that Unzip can't read ends
        /// in the error box.
        /// </summary>
        private void MainForm_DecompressMenuItemClick(object sender, EventArgs e)
        {
            var title = "Decompress";

            var dialog = new OpenFileDialog();

            dialog.Title = "Open Compressed File";
            dialog.Filter = "All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var dialog2 = new SaveFileDialog();

            dialog2.Title = "Save Decompressed File";
            dialog2.InitialDirectory = Path.GetDirectoryName(dialog.FileName);
            dialog2.RestoreDirectory = true;
            dialog2.OverwritePrompt = true;
            dialog2.Filter = "All files (*.*)|*.*";

            if (dialog2.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The whole compressed file is read into memory before Unzip runs.
                using (var orgstream = new MemoryStream(File.ReadAllBytes(dialog.FileName)))
                {
                    File.WriteAllBytes(dialog2.FileName, orgstream.Unzip().ReadBytes());
                }

                var message = Path.GetFileName(dialog.FileName) + " is decompressed\r\nand saved as " + Path.GetFileName(dialog2.FileName) + ".";

                InfoMsgBox.Show(this, "Decompression is completed successfully.", title, message);
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, title);
            }
        }

        #region Encrypt

        /// <param name="sender">[UseAsIs]</param>
        private void MainForm_EncryptMenuItemClick(object sender, EventArgs e)
        {
            // Asks for the key before any file. Cancel, or a key that IsMeaningful rejects, ends
            // here with nothing written.
            var title = "Encrypt";

            var keyform = new CryptionKeyForm();

            if (keyform.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // No error message is shown for a rejected key.
            if (!keyform.Key.IsMeaningful())
            {
                return;
            }

            var basefile = new OpenFileDialog();

            basefile.Title = "Open Encrypting File";
            basefile.Filter = "All files (*.*)|*.*";
            basefile.RestoreDirectory = true;
            basefile.Multiselect = false;

            if (basefile.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var encryptedfile = new SaveFileDialog();

            encryptedfile.Title = "Save Encrypted File";
            encryptedfile.InitialDirectory = Path.GetDirectoryName(basefile.FileName);
            // The suggested target name adds ".encrypted" to the source name, in the source's
            // folder.
            encryptedfile.FileName = Path.GetFileName(basefile.FileName) + ".encrypted";
            encryptedfile.RestoreDirectory = true;
            encryptedfile.OverwritePrompt = true;
            encryptedfile.Filter = "All files (*.*)|*.*";

            if (encryptedfile.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Reads the whole source into memory and writes the output of the Encrypt
                // extension for the entered key.
                using (var orgstream = new MemoryStream(File.ReadAllBytes(basefile.FileName)))
                {
                    File.WriteAllBytes(encryptedfile.FileName, orgstream.Encrypt(keyform.Key).ReadBytes());
                }

                var message = Path.GetFileName(basefile.FileName) + " is encrypted\r\nand saved as " + Path.GetFileName(encryptedfile.FileName) + ".";

                // The completion message shows the key used.
                message += "\r\n\r\nEncryption Key: " + keyform.Key;

                InfoMsgBox.Show(this, "Encryption is completed successfully.", title, message);
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, title);
            }
        }

        #endregion
        #region Decrypt

        /// <param name="sender">[UseAsIs]</param>
        private void MainForm_DecryptMenuItemClick(object sender, EventArgs e)
        {
        }

        #endregion

        #region Release
        /// <summary>
        /// Opens the GUID generator as a modal dialog, disposed by the using block.
        /// </summary>
        private void MainForm_GenerateGUIDMenuItemClick(object sender, EventArgs e)
        {
            using (var form = new TelneVo.Release.GenGUIDForm())
            {
                // Product is filled in only when the data header has a meaningful product name.
                if (AppData.ProgramData.Header.MaximProductName.IsMeaningful())
                {
                    form.Product = AppData.ProgramData.Header.MaximProductName;
                }

                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Asks for a target folder and publishes the standalone CMod tool there, with no data
        /// files. The folder serves as both the release and the publishing target. Errors go to an
        /// error box.
        /// </summary>
        private void MainForm_PublishCModGUIMenuItemClick(object sender, EventArgs e)
        {
            string title = "Publish CMod GUI";

            // Under the detected host process the user must confirm first; No ends here.
            if (AppData.IsVSHostExeDetected)
            {
                var message = "VSHOST is detected. It will cause publishing incorrect contents.\r\n\r\nAre you sure you want to continue?";

                if (!YesNoMsgBox.Show(this, message, title))
                {
                    return;
                }
            }

            try
            {
                string srcPath;

                // ShowDialogEx is the library's variant of ShowDialog; anything but OK ends
                // without publishing.
                using (var form = new FolderBrowserDialog())
                {
                    form.Reset();
                    form.SelectedPath = FileTool.GetStartUpDirectory();
                    form.ShowNewFolderButton = true;
                    form.Description = "Select a directory where you want to place publishing CMod GUI.";

                    if (form.ShowDialogEx(this) != DialogResult.OK) return;

                    srcPath = form.SelectedPath;
                }

                // AutoClose is off, so the release form stays open after publishing.
                using (var form = new TelneVo.Release.ReleaseForm())
                {
                    form.AutoClose = false;
                    form.IgnoringDep = true;
                    form.CreateProductDirectory = false;
                    form.ReleaseStandaloneCmodTool = true;
                    form.Config = "RELEASE";
                    // An empty array, not null, marks "no data files".
                    form.DataSourceFiles = new string[]{ /* empty */ };
                    form.ReleaseTargetDirectory = srcPath;
                    form.PublishingTargetDirectory = srcPath;

                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, title);
            }
        }

        /// <summary>
        /// Asks for a data file, checks that it holds the header table, asks for a target folder,
        /// and publishes the running executable with that file. A file without the header throws a
        /// FormatException, which the error box shows.
        /// </summary>
        private void MainForm_PublishAsMenuItemClick(object sender, EventArgs e)
        {
            string title = "Publish As";

            if (AppData.IsVSHostExeDetected)
            {
                var message = "VSHOST is detected. It will cause publishing incorrect contents.\r\n\r\nAre you sure you want to continue?";

                if (!YesNoMsgBox.Show(this, message, title))
                {
                    return;
                }
            }

            try
            {
                string srcPath, tarPath;

                using (var form = new OpenFileDialog())
                {
                    form.Title = "Open Publishing Data File";
                    form.InitialDirectory = FileTool.GetStartUpDirectory();
                    form.RestoreDirectory = true;
                    form.Multiselect = false;
                    form.Filter = DataFileDescriptor.FileFilters.Join("|");

                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // FilterIndex counts from 1, so it is lowered by one to index AllDescriptors.
                    // This expects the filters to follow the same order. Example: the second
                    // filter entry selects AllDescriptors[1]; an index past the end gives null
                    // from ElementAtOrDefault.
                    if (!DataLoad.ContainsHeaderTable(DataFileDescriptor.AllDescriptors.ElementAtOrDefault(form.FilterIndex - 1), form.FileName))
                    {
                        // The message names the file that lacks the header.
                        throw Exceptions.New<FormatException>("Contoso EV Kit GUI header was not found in \"{0}\".", form.FileName);
                    }

                    srcPath = form.FileName;
                }

                // The folder dialog starts at the startup directory and can create a new folder.
                using (var form = new FolderBrowserDialog())
                {
                    form.Reset();
                    form.SelectedPath = FileTool.GetStartUpDirectory();
                    form.ShowNewFolderButton = true;
                    form.Description = "Select a directory where you want to place publishing EV Kit GUI.";

                    if (form.ShowDialogEx(this) != DialogResult.OK) return;

                    tarPath = form.SelectedPath;
                }

                using (var form = new TelneVo.Release.ReleaseForm())
                {
                    form.AutoClose = false;
                    form.IgnoringDep = true;
                    form.CreateProductDirectory = false;
                    form.ReleaseStandaloneCmodTool = false;
                    form.Config = "RELEASE";
                    // The main assembly is named by the current application domain's friendly
                    // name.
                    form.MainAssemblySourceFilePath = AppDomain.CurrentDomain.FriendlyName;
                    form.DataSourceFiles = new string[] {srcPath};
                    form.ReleaseTargetDirectory = tarPath;
                    form.PublishingTargetDirectory = tarPath;

                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, title);
            }
        }
        #endregion

        #region File Menu

        private void MainForm_ExitMenuItemClick(object sender, EventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// The item does not check itself on click, so the handler flips Checked and then applies
        /// it.
        /// </summary>
        private void MainForm_ShowMenuShortcutsMenuItemClick(object sender, EventArgs e)
        {
            // Toggle returns the opposite value.
            m_ShowMenuShortcutsToolStripMenuItem.Checked = m_ShowMenuShortcutsToolStripMenuItem.Checked.Toggle();
            MenuToolStrip_HandleShowMenuShortcutsMenuItemCheckedChanged();
        }

        /// <summary>
        /// Keeps one job manager window. A modeless form is disposed when it closes, so the next
        /// click after closing creates a new one.
        /// </summary>
        private void MainForm_JobManagerMenuItemClick(object sender, EventArgs e)
        {
            // A disposed instance can't be shown again, hence the IsDisposed test.
            if ((m_JobManagerForm == null) || m_JobManagerForm.IsDisposed)
            {
                m_JobManagerForm = new JobManagerForm();
            }

            m_JobManagerForm.Show(this);
        }

        #endregion

        #region Device Menu

        /// <summary>
        /// Holds the connection event lock and the one-time register event flag during the whole
        /// sequence: scan, port choice, open and probe, identify, synchronize. Cancel in the port
        /// dialog ends quietly after the scan, with the link never opened. Any failure is shown in
        /// a box titled Connect.
        /// </summary>
        private void MainForm_ConnectMenuItemClick(object sender, EventArgs e)
        {
            const string title = "Connect";

            // Connection events wait until the lock is released at the end of the handler.
            using (this.CmodComm.ConnectionEventLock)
            {
                using (this.ProgramData.Device.Slaves.Registers().ValueChangedEventTap().GetOneTimeFlag())
                {
                    // Registers are marked dirty, so the UI redraws them after the new values are
                    // read.
                    AppData.ProgramData.Device.Slaves.Registers().SetValueOvr(false);
                    AppData.ProgramData.Device.Slaves.Registers().SetValueDirty(true);      // To redraw UI

                    try
                    {
                        var portIndex = 0u;

                        // The board type comes from the checked board type item; see
                        // MenuToolStrip_GetSelectedCmodType.
                        this.MainForm_FTDIConnect(MenuToolStrip_GetSelectedCmodType());

                        // Step 2: check device
                        if (this.MainForm_SyncFTDIDevice(ref portIndex))
                        {
                            // Each step throws on failure, so a later step runs only after the
                            // earlier ones succeed.
                            this.MainForm_Connect(MenuToolStrip_GetSelectedCmodType(), portIndex);
                            this.MainForm_IdentifyConnected();
                            this.MainForm_SyncDevice();
                        }                        
                    }
                    catch (Exception ex)
                    {
                        ErrMsgBox.Show(this, ex, title);
                    }
                }
            }
        }

        /// <summary>
        /// Like MainForm_ConnectMenuItemClick, but the host address and port come from
        /// SocketConnForm and no scan runs first.
        /// </summary>
        private void MainForm_ConnectSocketMenuItemClick(object sender, EventArgs e)
        {
            const string title = "Connect via Socket";

            using (this.CmodComm.ConnectionEventLock)
            {
                using (this.ProgramData.Device.Slaves.Registers().ValueChangedEventTap().GetOneTimeFlag())
                {
                    AppData.ProgramData.Device.Slaves.Registers().SetValueOvr(false);
                    AppData.ProgramData.Device.Slaves.Registers().SetValueDirty(true);      // To redraw UI

                    try
                    {
                        string serv_addr = "";
                        string port_num = "";

                        // This name must be a CMOD member, because the connect methods parse it
                        // with Enum.Parse.
                        var cmod = "SOCKET";

                        // Step 1: check host (from SocketConnForm); Cancel ends here unconnected.
                        if (this.MainForm_SocketConn(ref serv_addr, ref port_num))
                        {
                            // Step 2: connect to device and check it
                            this.MainForm_SocketConnect(cmod, serv_addr, port_num);
                            // Identification and synchronization follow only after a successful
                            // open and probe.
                            this.MainForm_IdentifyConnected();
                            this.MainForm_SyncDevice();
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrMsgBox.Show(this, ex, title);
                    }
                }
            }
        }
        /// <param name="sender">[UseAsIs]</param>
        private void MainForm_ConnectSPMIMenuItemClick(object sender, EventArgs e)
        {
            // The SPMI path has no port dialog: it scans and opens, registers the slaves and
            // initializes, then identifies and synchronizes.
            const string title = "Connect via SPMI";

            using (this.CmodComm.ConnectionEventLock)
            {
                using (this.ProgramData.Device.Slaves.Registers().ValueChangedEventTap().GetOneTimeFlag())
                {
                    AppData.ProgramData.Device.Slaves.Registers().SetValueOvr(false);
                    AppData.ProgramData.Device.Slaves.Registers().SetValueDirty(true);      // To redraw UI

                    try
                    {
                        var cModType = "SPMI";

                        // Step 1: connect to daughter board only at initial connection

                        this.MainForm_SPMIConnect(cModType);

                        // Step 2: check device (SPMI Only)

                        this.MainForm_SPMISlaveConnect();

                        // MainForm_SPMISlaveConnect has already probed the slaves by this point.
                        this.MainForm_IdentifyConnected();

                        this.MainForm_SyncDevice();
                    }

                    catch (Exception ex)
                    {
                        ErrMsgBox.Show(this, ex, title);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the link at once, without asking the user.
        /// </summary>
        private void MainForm_DisconnectMenuItemClick(object sender, EventArgs e)
        {
            AppData.CmodComm.ConnClose();
        }

        private void MainForm_SynchronizeMenuItemClick(object sender, EventArgs e)
        {
            this.MainForm_SyncDevice();
        }

        #endregion

        #region Options Menu

        /// <summary>
        /// The click flips Checked. That raises CheckedChanged, which switches the board type and
        /// saves the option.
        /// </summary>
        private void MainForm_UseCMODLegacyLibMenuItemClick(object sender, EventArgs e)
        {
            m_UseCmodLegacyLibToolStripMenuItem.Checked = m_UseCmodLegacyLibToolStripMenuItem.Checked.Toggle();
        }

        /// <summary>
        /// true saves the choice to UseLegacyCmodCommDll; initialization calls the same method with
        /// false.
        /// </summary>
        private void MainForm_UseCMODLegacyLibMenuItemCheckedChanged(object sender, EventArgs e)
        {
            MenuToolStrip_HandleUseCmodLegacyLibCheckedChanged(true);
        }

        /// <summary>
        /// Flips the saved logger option and applies it to the link. When logging is turned off
        /// while the log window is showing, hiding the window is enough, because its VisibleChanged
        /// handler refreshes the menu items. In every other case they are refreshed here.
        /// </summary>
        private void MainForm_EnableCMODLogMenuItemClick(object sender, EventArgs e)
        {
            var checkedState = this.UserConfigs.ProgramOpts.UseCmodCommLogger.Toggle();

            this.UserConfigs.ProgramOpts.UseCmodCommLogger = checkedState;
            AppData.CmodComm.LogEnabled = checkedState;

            // The saved option was updated just above, so this reads the new state.
            if (!this.UserConfigs.ProgramOpts.UseCmodCommLogger)
            {
                if (m_CmodCommLogForm.Visible)
                {
                    m_CmodCommLogForm.Hide();

                    return;
                }
            }

            MenuToolStrip_UpdateCmodCommLogMenuItems();
        }

        /// <summary>
        /// Shows or hides the log window. The Show Log check follows through the window's
        /// VisibleChanged handler.
        /// </summary>
        private void MainForm_ShowCMODLogMenuItemClick(object sender, EventArgs e)
        {
            // Toggle turns the current visibility into the requested one; false means hide.
            if (!m_CmodCommLogForm.Visible.Toggle())
            {
                m_CmodCommLogForm.Hide();
            }
            else
            {
                m_CmodCommLogForm.Show(this);
            }
        }

        #endregion

        #region Tools Menu

        #endregion

        #region Admin Menu

        private void MainForm_ViewCurrentUsrCfgsMenuItemClick(object sender, EventArgs e)
        {
            new UserConfigForm().Show(this);
        }

        /// <summary>
        /// Asks first; No leaves everything as it is.
        /// </summary>
        private void MainForm_ResetUsrCfgsToDefaultMenuItemClick(object sender, EventArgs e)
        {
            const string title = "Reset All User Configurations";

            var question = "Are you sure you want to reset all user configurations?";

            if (!YesNoMsgBox.Show(this, question, title))
            {
                return;
            }

            // The defaults are saved at once. The message says some take effect only on the next
            // run.
            this.UserConfigs.ResetAndSave();

            var msg = "All user configurations were reset to default.";

            msg += "\r\n";
            msg += "Some of them will be effective from next execution.";

            ConfirmMsgBox.Show(this, msg, title);
        }

        private void MainForm_ViewDataLoadLogMenuItemClick(object sender, EventArgs e)
        {
            new DataLoadResultForm().Show(this);
        }

        /// <summary>
        /// Lists the *.DAT files in the current directory. A selection stores the file's type,
        /// detected from its header by full path, stores the file name as the data path, and clears
        /// NoDataFile. An empty selection sets NoDataFile, so the next start loads no file.
        /// MainForm_Load reads these values only at startup.
        /// </summary>
        private void MainForm_ChangeDefaultDataMenuItemClick(object sender, EventArgs e)
        {
            var dialog = new TelneVo.Release.SelectDataForm();

            // The search is relative to the current directory, not the executable's folder.
            dialog.DataFileList = Directory.EnumerateFiles(".", "*.DAT");
            if (dialog.ShowDialog(this) != DialogResult.OK) return;

            // A selection counts only when its full path is meaningful.
            if (dialog.SelectedDataFileFullPath.IsMeaningful())
            {
                AppData.UserConfigs.ProgramOpts.DataFileType = DataFileDescriptor.MatchFileHeader(dialog.SelectedDataFileFullPath).ToString();
                AppData.UserConfigs.ProgramOpts.DataFilePath = dialog.SelectedDataFileName;
                AppData.UserConfigs.ProgramOpts.NoDataFile = false;
            }
            else
            {
                // An OK with no file selected turns data loading off.
                AppData.UserConfigs.ProgramOpts.NoDataFile = true;
            }

            ConfirmMsgBox.Show(this, "Default program data was changed.\r\nThis change will be effective from next execution.", "Change Data");
        }

        private void MainForm_ConvertDataToolStripMenuItemClick(object sender, EventArgs e)
        {
            new ConvertDataForm().Show(this);
        }

        /// <summary>
        /// The firmware update dialog is modal and has no owner.
        /// </summary>
        private void firmwareUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new FirmwareUpdateForm().ShowDialog();
        }
        #endregion

        #region Help Menu

        /// <summary>
        /// Reuses the splash form as a modal About box, sized to its contents, without the message
        /// line, and centered on this form.
        /// </summary>
        private void MainForm_AboutMenuItemClick(object sender, EventArgs e)
        {
            var win = new SplashScreenForm()
            {
                Text = "About",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ShowMessage = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedToolWindow
            };

            win.ShowDialog(this);
        }

        #endregion

        #endregion

        #region Menu Shortcuts

        #region Initialize

        /// <summary>
        /// Device buttons come first, then the CMod group; the tool groups are added later by the
        /// startup work.
        /// </summary>
        private void MenuShortcuts_Initialize()
        {
            MenuShortcuts_CreateDeviceItems();
            MenuShortcuts_CreateCmodItems();
        }

        /// <summary>
        /// The first CMod tool shortcut adds a separator and a new column to the CMod group, and
        /// later ones fill that column. Example: after two tools the count is 2 and the group has
        /// one separator.
        /// </summary>
        private void MenuShortcuts_CreateCmodToolShortcut(ToolStripMenuItem menuItem, string text = null)
        {
            // Post-increment: the test sees the count before this shortcut is counted.
            if (m_CmodToolShortcutCount++ == 0)
            {
                m_MenuShortcutGroupCmod.AddSeparator();
                m_MenuShortcutGroupCmod.AddColumn();
            }

            MenuShortcuts_CreateButton(m_MenuShortcutGroupCmod, menuItem, text);
        }

        /// <summary>
        /// The Tools group and its separator are created with the first tool shortcut, so without
        /// tool clients the bar has no Tools group.
        /// </summary>
        private void MenuShortcuts_CreateToolShortcut(ToolStripMenuItem menuItem, string text = null)
        {
            // A null group field means no tool shortcut has been added yet.
            if (m_MenuShortcutGroupTools == null)
            {
                m_MenuShortcutGroupTools = m_MenuShortcut.AddGroup("Tools");
                m_MenuShortcut.AddSeparator();
            }

            MenuShortcuts_CreateButton(m_MenuShortcutGroupTools, menuItem, text);
        }

        /// <summary>
        /// Buttons copy the enabled state of their items, which MenuToolStrip_Initialize has
        /// already set, so Disconnect and Synchronize start disabled.
        /// </summary>
        private void MenuShortcuts_CreateDeviceItems()
        {
            m_MenuShortcutGroupDevice = m_MenuShortcut.AddGroup("Device");

            m_MenuShortcut.AddSeparator();

            // Each button clicks its menu item through MenuShortcuts_ShortcutClick.
            MenuShortcuts_CreateButton(m_MenuShortcutGroupDevice, m_ConnectToolStripMenuItem);
            MenuShortcuts_CreateButton(m_MenuShortcutGroupDevice, m_DisconnectToolStripMenuItem);
            MenuShortcuts_CreateButton(m_MenuShortcutGroupDevice, m_SynchronizeToolStripMenuItem);
        }

        /// <summary>
        /// Adds the CMod group and fills it with the log buttons.
        /// </summary>
        private void MenuShortcuts_CreateCmodItems()
        {
            m_MenuShortcutGroupCmod = m_MenuShortcut.AddGroup("Commmand Module");

            m_MenuShortcut.AddSeparator();

            MenuShortcuts_CreateCmodLogItems(m_MenuShortcutGroupCmod);
        }

        /// <summary>
        /// Adds a label and a combo box listing the text of every board type item, selecting the
        /// checked one. Each item is paired with the combo box, so checking an item selects its
        /// text. The combo's enabled state follows the first item only, so at least one board type
        /// item must exist, since First throws on none.
        /// </summary>
        private void MenuShortcuts_CreateCmodBoardTypeItem(MenuShortcutGroup groupCmod)
        {
            var boardLabel = new Label();

            boardLabel.SetMaximDefaultFont(1);
            boardLabel.Text = "CMod Board:";
            boardLabel.AutoSize = true;
            boardLabel.Dock = DockStyle.Fill;
            boardLabel.Margin = Padding.Empty;
            boardLabel.TextAlign = ContentAlignment.TopLeft;

            m_MenuShortcut.AddGroupControl(groupCmod, boardLabel);

            // The cast expects the board type submenu to hold only menu items, not separators.
            var comboBoxMenuItems = m_CmodTypeToolStripMenuItem.DropDownItems.Cast<ToolStripMenuItem>();
            var items = comboBoxMenuItems.Select(_comboBoxMenuItem => _comboBoxMenuItem.Text);

            var boardType = new TelneVo.Library.GUI.ComboBox();

            boardType.SetMaximDefaultFont(1);
            boardType.AutoSize = true;
            boardType.Dock = DockStyle.Fill;
            boardType.Margin = Padding.Empty;
            boardType.DropDownStyle = ComboBoxStyle.DropDownList;
            boardType.Items.AddRange(items.ToArray());

            m_MenuShortcut.AddGroupControl(groupCmod, boardType);

            // Subscribing to each item's CheckedChanged keeps the combo box selection in step with
            // the menu.
            foreach (var comboBoxMenuItem in comboBoxMenuItems)
            {
                if (comboBoxMenuItem.Checked)
                {
                    boardType.SelectedItem = comboBoxMenuItem.Text;
                }

                MenuShortcuts_AddShortcut(groupCmod, boardType, comboBoxMenuItem);

                comboBoxMenuItem.CheckedChanged += MenuShortcuts_CmodTypeMenuItemCheckedChanged;
            }

            boardType.SelectedIndexChanged += MenuShortcuts_CmodTypeComboBoxSelectedIndexChanged;
            // This reads the first item only, as does the EnabledChanged subscription below.
            boardType.Enabled = comboBoxMenuItems.First().Enabled;

            comboBoxMenuItems.First().EnabledChanged += MenuShortcuts_MenuItemEnabledChanged;
        }

        /// <summary>
        /// Mirrors the legacy library item as a check box, copying its text, enabled and checked
        /// state now and following later changes.
        /// </summary>
        private void MenuShortcuts_CreateCmodUseLegacyLibItem(MenuShortcutGroup groupCmod)
        {
            var check = new LookAndFeel.ADICheckBox();

            check.SetMaximDefaultFont(1);
            check.Text = m_UseCmodLegacyLibToolStripMenuItem.Text;
            check.Enabled = m_UseCmodLegacyLibToolStripMenuItem.Enabled;
            check.Checked = m_UseCmodLegacyLibToolStripMenuItem.Checked;
            // AutoCheck is off, so a click doesn't flip the box itself.
            // MenuShortcuts_ShortcutClick clicks the menu item, and the box follows the item's
            // CheckedChanged.
            check.AutoCheck = false;
            check.AutoSize = true;
            check.Dock = DockStyle.Fill;
            check.Margin = Padding.Empty;

            m_MenuShortcut.AddGroupControl(groupCmod, check);

            MenuShortcuts_AddShortcut(groupCmod, check, m_UseCmodLegacyLibToolStripMenuItem);

            // A click on the box is passed to the paired menu item, like a button click.
            check.Click += MenuShortcuts_ShortcutClick;

            m_UseCmodLegacyLibToolStripMenuItem.TextChanged += MenuShortcuts_MenuItemTextChanged;
            m_UseCmodLegacyLibToolStripMenuItem.EnabledChanged += MenuShortcuts_MenuItemEnabledChanged;
            m_UseCmodLegacyLibToolStripMenuItem.CheckedChanged += MenuShortcuts_MenuItemCheckedChanged;

            // Visibility uses the same rule as the menu item and then follows its VisibleChanged.
            check.Visible = MenuToolStrip_IsUseCmodLegacyLibMenuItemVisible();
            m_UseCmodLegacyLibToolStripMenuItem.VisibleChanged += MenuShortcuts_MenuItemVisibleChanged;
        }

        private void MenuShortcuts_CreateCmodLogItems(MenuShortcutGroup groupCmod)
        {
            MenuShortcuts_CreateButton(groupCmod, m_EnableCmodLogToolStripMenuItem);
            // The handler is called once directly to set the button text for the current state,
            // then subscribed for later changes.
            MenuShortcuts_EnableCmodLogMenuItemCheckedChanged(m_EnableCmodLogToolStripMenuItem, EventArgs.Empty);
            m_EnableCmodLogToolStripMenuItem.CheckedChanged += MenuShortcuts_EnableCmodLogMenuItemCheckedChanged;

            MenuShortcuts_CreateButton(groupCmod, m_ShowCmodLogToolStripMenuItem);
            MenuShortcuts_ShowCmodLogMenuItemCheckedChanged(m_ShowCmodLogToolStripMenuItem, EventArgs.Empty);
            m_ShowCmodLogToolStripMenuItem.CheckedChanged += MenuShortcuts_ShowCmodLogMenuItemCheckedChanged;
        }

        /// <summary>
        /// Shortcut buttons read "Disable Log" while logging is checked and "Enable Log" otherwise.
        /// </summary>
        private void MenuShortcuts_EnableCmodLogMenuItemCheckedChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                tuple.Item1.Text = toolStripMenuItem.Checked ? "Disable Log" : "Enable Log";
            }
        }

        private void MenuShortcuts_ShowCmodLogMenuItemCheckedChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                tuple.Item1.Text = toolStripMenuItem.Checked ? "Hide Log" : "Show Log";
            }
        }

        /// <summary>
        /// Only the item that becomes checked updates the combo box; the item being unchecked is
        /// ignored.
        /// </summary>
        private void MenuShortcuts_CmodTypeMenuItemCheckedChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            // Unchecking raises this event too, so it returns early here.
            if (!toolStripMenuItem.Checked)
            {
                return;
            }

            // Single expects exactly one pair for the item and throws otherwise.
            var tuple = m_MenuShortcutMap.Single(_tuple => _tuple.Item2 == toolStripMenuItem);
            var comboBox = (TelneVo.Library.GUI.ComboBox)tuple.Item1;

            comboBox.SelectedItem = toolStripMenuItem.Text;
        }

        private void MenuShortcuts_CmodTypeComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates a button for a menu item and pairs them. Clicks go to the item, and the button's
        /// enabled state follows it.
        /// </summary>
        private Button MenuShortcuts_CreateButton(MenuShortcutGroup group, ToolStripMenuItem menuItem, string buttonText = null)
        {
            // The text passed in is used when IsMeaningful accepts it; otherwise the menu item's
            // own text is used.
            var button = new MenuShortcutButton(buttonText.IsMeaningful() ? buttonText : menuItem.Text);

            button.SetMaximDefaultFont(1);
            button.Enabled = menuItem.Enabled;
            button.AutoSize = true;
            button.Dock = DockStyle.Fill;
            button.Margin = Padding.Empty;
            button.TabIndex = 1;
            button.TabStop = true;

            m_MenuShortcut.AddGroupControl(group, button);

            MenuShortcuts_AddShortcut(group, button, menuItem);

            button.Click += MenuShortcuts_ShortcutClick;

            // Only enabled changes are mirrored for plain buttons; text and checked changes are
            // handled by the callers that need them.
            menuItem.EnabledChanged += MenuShortcuts_MenuItemEnabledChanged;

            return button;
        }

        /// <summary>
        /// Pairs are only added; nothing in this form removes them, so a control stays linked to
        /// its item for the form's lifetime.
        /// </summary>
        private void MenuShortcuts_AddShortcut(MenuShortcutGroup group, Control control, ToolStripMenuItem toolStripMenuItem)
        {
            var tuple = new Tuple<Control, ToolStripMenuItem>(control, toolStripMenuItem);

            m_MenuShortcutMap.Add(tuple);
        }

        /// <summary>
        /// Runs the menu item paired with the clicked control, so a shortcut behaves like choosing
        /// the item, handlers included.
        /// </summary>
        private void MenuShortcuts_ShortcutClick(object sender, EventArgs e)
        {
            var control = (Control)sender;
            var tuples = m_MenuShortcutMap.Where(_tuple => _tuple.Item1 == control);

            // Focus moves off the shortcut before the item's action runs.
            control.MoveFocusToParent();

            foreach (var tuple in tuples)
            {
                // PerformClick raises the item's Click event as if the user had chosen it.
                tuple.Item2.PerformClick();
            }
        }

        /// <summary>
        /// Copies a changed item text to every paired control.
        /// </summary>
        private void MenuShortcuts_MenuItemTextChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                tuple.Item1.Text = toolStripMenuItem.Text;
            }
        }

        /// <summary>
        /// Copies a changed item enabled state to every paired control.
        /// </summary>
        private void MenuShortcuts_MenuItemEnabledChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                tuple.Item1.Enabled = toolStripMenuItem.Enabled;
            }
        }

        /// <summary>
        /// Copies a changed item visibility to every paired control.
        /// </summary>
        private void MenuShortcuts_MenuItemVisibleChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                tuple.Item1.Visible = toolStripMenuItem.Visible;
            }
        }

        /// <summary>
        /// The cast expects the paired control to be the check box; only
        /// MenuShortcuts_CreateCmodUseLegacyLibItem subscribes this handler.
        /// </summary>
        private void MenuShortcuts_MenuItemCheckedChanged(object sender, EventArgs e)
        {
            var toolStripMenuItem = (ToolStripMenuItem)sender;

            var tupleMap = m_MenuShortcutMap.Where(_tuple => _tuple.Item2 == toolStripMenuItem);

            foreach (var tuple in tupleMap)
            {
                ((LookAndFeel.ADICheckBox)tuple.Item1).Checked = toolStripMenuItem.Checked;
            }
        }
        #endregion

        #endregion

        #region OS SysMenu

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The IDs appended here must match the cases in WndProc. Where there is no Win32
            // system menu (Mono on X11 has no user32), the window goes without these entries.
            try
            {
                // Passing false returns the window's own system menu for editing, not a reset
                // copy.
                var sysMenuHandle = GetSystemMenu(this.Handle, false);

                // A separator, the shortcuts item, another separator, then the job manager and
                // information items.
                AppendMenu(sysMenuHandle, MF_SEPARATOR, 0, string.Empty);
                AppendMenu(sysMenuHandle, MF_STRING, SYSMENU_SHOW_MENU_SHORTCUTS_ID, "Show/Hide Menu Shortcuts");
                AppendMenu(sysMenuHandle, MF_SEPARATOR, 0, string.Empty);
                AppendMenu(sysMenuHandle, MF_STRING, SYSMENU_JOB_MANAGER_ID, "Job Manager...");
                AppendMenu(sysMenuHandle, MF_STRING, SYSMENU_INFO_ID, "Information...");
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
            }
        }

        /// <summary>
        /// Handles only WM_SYSCOMMAND for this window carrying one of the three appended ids, and
        /// does not pass it on. Every other message, including the standard system commands, goes
        /// to the base. Example: choosing "Job Manager..." arrives with wParam 2 and clicks the Job
        /// Manager menu item.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SYSCOMMAND:
                    // Only commands addressed to this window are checked.
                    if (m.HWnd == this.Handle)
                    {
                        // The command id arrives in wParam.
                        var key = (int)m.WParam;

                        switch (key)
                        {
                            case SYSMENU_SHOW_MENU_SHORTCUTS_ID:
                                m_ShowMenuShortcutsToolStripMenuItem.PerformClick();
                                return;
                            case SYSMENU_JOB_MANAGER_ID:
                                m_JobManagerToolStripMenuItem.PerformClick();
                                return;
                            case SYSMENU_INFO_ID:
                                new InfoForm().ShowDialog(this);
                                return;
                        }
                    }
                    break;
            }

            // Unmatched commands and all other messages keep their default handling.
            base.WndProc(ref m);
        }

        #endregion

        #region MenuToolStrip

        #region Initialize

        /// <summary>
        /// Sets up the menus in order: the File menu, which applies the saved shortcut bar
        /// visibility; the Device items; the Options, Tools and Admin menus; then the shortcut
        /// buttons, which copy the enabled states set before them. The shortcut visibility is
        /// applied again at the end.
        /// </summary>
        private void MenuToolStrip_Initialize()
        {
            this.MenuToolStrip_InitiazlieFileMenu();

            // Socket connection is offered only in engineer mode; SPMI depends on the
            // ShowSPMIInterface constant.
            m_ConnectSocketToolStripMenuItem.Visible = AppData.UserConfigs.ExecParams.EngMode;
            m_ConnectSPMIToolStripMenuItem.Visible = AppData.UserConfigs.ProgramConsts.ShowSPMIInterface;

            // The program starts unconnected: Disconnect and Synchronize wait for a connection.
            m_DisconnectToolStripMenuItem.Enabled = false;
            m_SynchronizeToolStripMenuItem.Enabled = false;

            this.MenuToolStrip_InitializeOptionMenu();
            this.MenuToolStrip_InitializeToolMenu();
            this.MenuToolStrip_InitializeAdminMenu();
            // Shortcuts come after the menu states are set, because buttons copy Enabled when they
            // are created.
            this.MenuShortcuts_Initialize();

            // Applies the check to the finished bar; this also writes the value back to
            // ShowMenuShortcuts.
            MenuToolStrip_HandleShowMenuShortcutsMenuItemCheckedChanged();
            
        }

        /// <summary>
        /// Adds a CMod tool entry at the end of the Options menu, with a separator when the menu
        /// already has items. The menu reads "CMod &lt;text&gt;...", while the shortcut button uses
        /// the plain text. Example: the text "Adv UI" gives the menu entry "CMod Adv UI..." and the
        /// button "Adv UI".
        /// </summary>
        private void MenuToolStrip_AddCmodToolMenuItem(string text, object tag, EventHandler openHandler)
        {
            // The count includes the hidden designer items, so a separator is added even when only
            // hidden items come before it.
            if (m_OptionsToolStripMenuItem.DropDownItems.Count > 0)
            {
                m_OptionsToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
            }

            var toolStripMenuItem = new ToolStripMenuItem();

            toolStripMenuItem.Text = "CMod " + text + "...";
            toolStripMenuItem.Tag = tag;
            toolStripMenuItem.Click += openHandler;

            m_OptionsToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);

            // The shortcut button clicks this new menu item.
            MenuShortcuts_CreateCmodToolShortcut(toolStripMenuItem, text);
        }

        /// <summary>
        /// Adds a tool entry to the Tools menu and a matching button in the Tools shortcut group.
        /// The menu text ends with "...", and the button uses the plain text.
        /// </summary>
        private void MenuToolStrip_AddToolMenuItem(string text, object tag, EventHandler openHandler)
        {
            var toolStripMenuItem = new ToolStripMenuItem();

            toolStripMenuItem.Text = text + "...";
            toolStripMenuItem.Tag = tag;
            toolStripMenuItem.Click += openHandler;

            // Without the firmware update entry, the Tools menu starts hidden and appears with its
            // first added entry.
            m_ToolsToolStripMenuItem.Visible = true;
            // The separator after the firmware update entry shows only when that entry is set to
            // appear. Example: with ShowFirmwareUpdate false the firmware entry stays hidden, and
            // so does the separator.
            toolStripSeparator9.Visible = m_firmwareUpdateToolStripMenuItem.Available;
            m_ToolsToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);

            MenuShortcuts_CreateToolShortcut(toolStripMenuItem, text);
        }

        #region File Menu

        /// <summary>
        /// The saved ShowMenuShortcuts option sets the check and is applied at once.
        /// </summary>
        private void MenuToolStrip_InitiazlieFileMenu()
        {
            m_ShowMenuShortcutsToolStripMenuItem.Checked = AppData.UserConfigs.ProgramOpts.ShowMenuShortcuts;
            MenuToolStrip_HandleShowMenuShortcutsMenuItemCheckedChanged();
        }

        /// <summary>
        /// Shows or hides the shortcut bar to match the check and saves the choice to
        /// ShowMenuShortcuts.
        /// </summary>
        private void MenuToolStrip_HandleShowMenuShortcutsMenuItemCheckedChanged()
        {
            // Layout is suspended so the panel below moves only once, when the bar appears or
            // disappears.
            this.SuspendLayout();

            m_MenuShortcut.Visible = m_ShowMenuShortcutsToolStripMenuItem.Checked;
            AppData.UserConfigs.ProgramOpts.ShowMenuShortcuts = m_ShowMenuShortcutsToolStripMenuItem.Checked;

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Options Menu

        /// <summary>
        /// The Options menu setup here only syncs the log items with the saved logger option.
        /// </summary>
        private void MenuToolStrip_InitializeOptionMenu()
        {
            MenuToolStrip_InitializeCmodCommLogMenu();
        }

        #region CMod Options
        private void MenuToolStrip_InitializeCmodCommLogMenu()
        {
            MenuToolStrip_UpdateCmodCommLogMenuItems();
        }

        /// <summary>
        /// Fills the board type submenu with one item per CMOD value. Each item's Tag holds the
        /// enum name, and AUTO is labeled "(Auto Detect)". FTDIMPSSE is checked, and every item is
        /// disabled, so the user can't pick one from the menu.
        /// </summary>
        private void MenuToolStrip_InitializeCmodTypeMenu()
        {
            m_CmodTypeToolStripMenuItem.DropDownItems.Clear();

            foreach (CMOD item in Enum.GetValues(typeof(CMOD)))
            {
                var toolStripMenuItem = new ToolStripMenuItem();

                // The Tag holds the enum name, so Enum.Parse can turn it back into the value.
                toolStripMenuItem.Tag = Enum.GetName(typeof(CMOD), item);
                toolStripMenuItem.Text = (item == CMOD.AUTO) ? "(Auto Detect)" : (string)toolStripMenuItem.Tag;

                toolStripMenuItem.Click += MenuToolStrip_CmodTypeMenuItemClick;

                m_CmodTypeToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
            }

            // The default is chosen before the items are disabled, because selection only sets
            // Checked.
            MenuToolStrip_SelectCmodType(CMOD.FTDIMPSSE);

            // The cast expects only menu items, which the loop above ensures.
            foreach (var toolStripMenuItem in m_CmodTypeToolStripMenuItem.DropDownItems)
            {
                ((ToolStripMenuItem)toolStripMenuItem).Enabled = false;
            }
        }

        /// <summary>
        /// With SupportLegacyCmodCommDll set, the item reads "Use Fast Library" and starts from the
        /// saved option; otherwise it reads "Use Legacy Library" and starts unchecked. Then the
        /// visibility, enabled state and board type are applied without saving.
        /// </summary>
        private void MenuToolStrip_InitializeUseCmodLegacyLibMenu()
        {
            if (this.UserConfigs.ProgramConsts.SupportLegacyCmodCommDll)
            {
                m_UseCmodLegacyLibToolStripMenuItem.Text = "Use Fast Library";
                m_UseCmodLegacyLibToolStripMenuItem.Checked = this.UserConfigs.ProgramOpts.UseLegacyCmodCommDll;
            }
            else
            {
                m_UseCmodLegacyLibToolStripMenuItem.Text = "Use Legacy Library";
                m_UseCmodLegacyLibToolStripMenuItem.Checked = false;
            }

            // Uses the same rule as the shortcut check box.
            m_UseCmodLegacyLibToolStripMenuItem.Visible = MenuToolStrip_IsUseCmodLegacyLibMenuItemVisible();

            MenuToolStrip_UpdateCmodLegacyLibCheckUI();
            // false: the initial state is applied without writing the option back.
            MenuToolStrip_HandleUseCmodLegacyLibCheckedChanged(false);
        }

        /// <summary>
        /// Shown in engineer mode and in CMod tool mode; otherwise the
        /// ShowLegacyCmodCommDllCheckBox constant decides.
        /// </summary>
        private bool MenuToolStrip_IsUseCmodLegacyLibMenuItemVisible()
        {
            if (AppData.UserConfigs.ExecParams.EngMode || AppData.UserConfigs.ExecParams.CmodToolMode)
            {
                return true;
            }

            return AppData.UserConfigs.ProgramConsts.ShowLegacyCmodCommDllCheckBox;
        }

        /// <summary>
        /// Parses the clicked item's Tag back into a CMOD value and selects it.
        /// </summary>
        private void MenuToolStrip_CmodTypeMenuItemClick(object sender, EventArgs e)
        {
            var tag = (string)((ToolStripMenuItem)sender).Tag;
            var cmod = (CMOD)Enum.Parse(typeof(CMOD), tag);

            MenuToolStrip_SelectCmodType(cmod);
        }

        /// <summary>
        /// Works like a radio group: only the item whose Tag matches the name, ignoring case, stays
        /// checked. A value with no item leaves none checked.
        /// </summary>
        private void MenuToolStrip_SelectCmodType(CMOD cmod)
        {
            var tag = Enum.GetName(typeof(CMOD), cmod);

            foreach (ToolStripMenuItem toolStripMenuItem in m_CmodTypeToolStripMenuItem.DropDownItems)
            {
                // Checked is set on every item, so an earlier choice is cleared.
                toolStripMenuItem.Checked = tag.InsensitivelyEquals((string)toolStripMenuItem.Tag);
            }
        }

        /// <summary>
        /// Finds the item by its visible text, ignoring case, and selects its type. An unknown text
        /// changes nothing.
        /// </summary>
        private void MenuToolStrip_SelectCmodType(string menuText)
        {
            foreach (ToolStripMenuItem toolStripMenuItem in m_CmodTypeToolStripMenuItem.DropDownItems)
            {
                if (menuText.InsensitivelyEquals(toolStripMenuItem.Text))
                {
                    var tag = (string)toolStripMenuItem.Tag;
                    var cmod = (CMOD)Enum.Parse(typeof(CMOD), tag);

                    MenuToolStrip_SelectCmodType(cmod);

                    return;
                }
            }
        }

        /// <summary>
        /// Returns the Tag of the first checked board type item.
        /// </summary>
        private string MenuToolStrip_GetSelectedCmodType()
        {
            foreach (ToolStripMenuItem toolStripMenuItem in m_CmodTypeToolStripMenuItem.DropDownItems)
            {
                if (toolStripMenuItem.Checked)
                {
                    return (string)toolStripMenuItem.Tag;
                }
            }

            // With an empty submenu the default "FTDIMPSSE" is returned.
            if (m_CmodTypeToolStripMenuItem.DropDownItems.Count == 0)
            {
                return "FTDIMPSSE";
            }

            // With items present but none checked the result is null, and the Enum.Parse calls in
            // the connect methods then throw.
            return null;
        }

        /// <summary>
        /// A checked item selects FTDILEGACY, an unchecked one FTDIMPSSE.
        /// </summary>
        private void MenuToolStrip_HandleUseCmodLegacyLibCheckedChanged(bool save)
        {
            MenuToolStrip_SelectCmodType(m_UseCmodLegacyLibToolStripMenuItem.Checked ? CMOD.FTDILEGACY : CMOD.FTDIMPSSE);

            // save is true only when the user changed the item.
            if (save)
            {
                this.UserConfigs.ProgramOpts.UseLegacyCmodCommDll = m_UseCmodLegacyLibToolStripMenuItem.Checked;
            }
        }

        /// <summary>
        /// The item is disabled while connected. Otherwise it is enabled in engineer or CMod tool
        /// mode, or else according to SupportLegacyCmodCommDll. Called on connect and disconnect,
        /// and at setup.
        /// </summary>
        private void MenuToolStrip_UpdateCmodLegacyLibCheckUI()
        {
            if (AppData.IsCmodConnected)
            {
                m_UseCmodLegacyLibToolStripMenuItem.Enabled = false;
            }
            else if (AppData.UserConfigs.ExecParams.EngMode || AppData.UserConfigs.ExecParams.CmodToolMode)
            {
                m_UseCmodLegacyLibToolStripMenuItem.Enabled = true;
            }
            else
            {
                m_UseCmodLegacyLibToolStripMenuItem.Enabled = AppData.UserConfigs.ProgramConsts.SupportLegacyCmodCommDll;
            }
        }

        /// <summary>
        /// Show Log is checked only while the log window exists and is visible. With the logger
        /// off, Show Log is disabled and Enable is unchecked. Changes to these checks update the
        /// shortcut button text through their CheckedChanged handlers.
        /// </summary>
        private void MenuToolStrip_UpdateCmodCommLogMenuItems()
        {
            if ((m_CmodCommLogForm != null) && m_CmodCommLogForm.Visible)
            {
                m_ShowCmodLogToolStripMenuItem.Checked = true;
            }
            else
            {
                m_ShowCmodLogToolStripMenuItem.Checked = false;
            }

            // The menu state follows the saved option, which the enable handler changes before
            // calling this method.
            if (!this.UserConfigs.ProgramOpts.UseCmodCommLogger)
            {
                m_ShowCmodLogToolStripMenuItem.Enabled = false;
                m_EnableCmodLogToolStripMenuItem.Checked = false;
            }
            else
            {
                m_ShowCmodLogToolStripMenuItem.Enabled = true;
                m_EnableCmodLogToolStripMenuItem.Checked = true;
            }
        }
        #endregion

        #endregion

        private void MenuToolStrip_InitializeToolMenu()
        {
            // The firmware update entry, and with it the Tools menu, is offered when
            // ShowFirmwareUpdate is set; its separator appears once tool entries follow it.
            m_ToolsToolStripMenuItem.Visible = AppData.UserConfigs.ProgramConsts.ShowFirmwareUpdate;
            m_firmwareUpdateToolStripMenuItem.Visible = AppData.UserConfigs.ProgramConsts.ShowFirmwareUpdate;
        }

        private void MenuToolStrip_InitializeAdminMenu()
        {
            // The Admin menu exists only in engineer mode. The C++ code tool stays disabled until
            // the device data is loaded (MainForm_EndStartupWork).
            m_AdminToolStripMenuItem.Visible = AppData.UserConfigs.ExecParams.EngMode;

            m_CPPCodeToolStripMenuItem.Enabled = false;
        }

        #endregion

        #endregion
    }
}
