/*
 * Shows the paged register memory of two device slaves, BATTVIMON and SCRATCHPAD, each in its own
 * tab with a page combo box and a register grid. Initialize builds the toolbar buttons, fills both
 * grids from the bits of each slave's paging registers and sets a default export path. Load starts
 * a worker that, about once a second, burst-reads the BattVIMon bits while the device is connected
 * and CNT_RUN is set, and appends a CSV block when auto-save is on. The Current properties pick
 * the grid, page register, bits and path from the selected tab, so tab, combo and button handlers
 * all go through them. A page change writes the page register to the device before re-reading and
 * rebuilding the grid.
 */
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace TelneVo.Extensions.MappedMemory
{
	public partial class MappedMemory : ExtClient
   {
		public override string
			ID { get { return "MAPPEDMEMORY"; } }
		public override string
			Version { get { return "1.0"; } }
		public override string
			ButtonName { get { return "Mapped Memory"; } }
		public override IEnumerable<ExtClientButton>
			Buttons { get { return m_ExtClientButtonInfos.Values; } }

		/// <summary>
		/// Labels for the first cell of the four data rows in saved and logged CSV; the index order
		/// sets the row order in CreateClipboardBuffer and WriteLog.
		/// </summary>
		private readonly string[]
			CLIPBOARD_HEADER = new string[] { "Address(Dec)", "Address(Hex)", "Register", "Hex" };

		// all command bits as key, instead of register address
		private Dictionary<string, ExtClientButton>
			m_ExtClientButtonInfos = new Dictionary<string, ExtClientButton>(StringComparer.InvariantCultureIgnoreCase);

		public
			MappedMemory()
      {
			InitializeComponent();
		}
		public override bool
         Prereq(string id)
      {
         // The extension is offered only when the loaded program data has a device, which the
         // slave lookups below need.
         return base.Prereq(id) && !AppData.ProgramData.Device.IsEmpty;
      }

		public override void
			Initialize()
		{
			base.Initialize();

			// Buttons are created before anything reads them by key.
			CreateExtClientButtons();

			EditRegisterGridView(m_RegisterGridViewBattVIMon, BattVIMonBits);
			EditRegisterGridView(m_RegisterGridViewScratchpad, ScratchpadBits);

			// A null path makes the selected tab, at this point the first, take its default path.
			setExportFilePath(null);
		}

		private void
			EditRegisterGridView(RegisterGridView registerGridView, IEnumerable<ProgramData.Bit> sourceBit)
		{
			// Columns are found by name, so these names must match the ones RegisterGridView
			// defines; the two page-address columns are moved to the front.
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnSlaveAddr"].Visible = false;
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnName"].Visible = false;
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnBits"].Visible = false;
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnMeaning"].Visible = false;
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnDescription"].Visible = false;

			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnPageAddr_Dec"].DisplayIndex = 0;
			registerGridView.m_DataGridViewEx.Columns["dataGridViewColumnPageAddr_Hex"].DisplayIndex = 1;

			// The bits are added and sorted by register address inside one Begin/End edit pair.
			registerGridView.BeginDataSourceEdit();
			registerGridView.AddSource(sourceBit);
			registerGridView.SortRowByRegisterAddress(SortOrder.Ascending);
			registerGridView.EndDataSourceEdit();
		}

		#region Bound

		/// <summary>
		/// Single throws unless exactly one slave has this name; these properties query the program
		/// data again on each read.
		/// </summary>
		private ProgramData.Slave
			BattVIMonSlave =>
			AppData.ProgramData.Device.Slaves.Where((ProgramData.Slave x) => x.Name == "BATTVIMON").Single();
		/// <summary>
		/// Callers use element 0 as the page selector, so at least one register whose name contains
		/// PAGE_CTRL must exist.
		/// </summary>
		private IRegisterOrBit[]
			BattVIMonPageRegister => BattVIMonSlave.Registers.Where((ProgramData.Register x) => x.Name.Contains("PAGE_CTRL")).ToArray();
		/// <summary>
		/// Bits of each register marked Paging; page changes, the auto-read loop and the grids all
		/// use this set.
		/// </summary>
		private IEnumerable<ProgramData.Bit>
			BattVIMonBits => BattVIMonSlave.Registers.Where((ProgramData.Register x) => x.Paging).Bits();

		/// <summary>
		/// Uses the cached value of the CNT_RUN bit and expects exactly one bit with that name.
		/// </summary>
		private bool
			IsContinuousMode => BattVIMonSlave.Registers.Bits().Where(_bit => _bit.Name == "CNT_RUN").SingleOrDefault().BoolValue;

		private ProgramData.Slave
			ScratchpadSlave =>
			AppData.ProgramData.Device.Slaves.Where((ProgramData.Slave x) => x.Name == "SCRATCHPAD").Single();
		private IRegisterOrBit[]
			ScratchpadPageRegister => ScratchpadSlave.Registers.Where((ProgramData.Register x) => x.Name.Contains("PAGE_CTRL")).ToArray();
		private IEnumerable<ProgramData.Bit>
			ScratchpadBits => ScratchpadSlave.Registers.Where((ProgramData.Register x) => x.Paging).Bits();

		#endregion

		/// <summary>
		/// A reference test, so any tab other than the BattVIMon page counts as Scratchpad.
		/// </summary>
		private bool
			IsTabBattVIMon => ReferenceEquals(tabControl.SelectedTab, tabPageBattVIMon);
		#region Current

		private RegisterGridView
			CurrentRegisterGridView =>
			IsTabBattVIMon ? m_RegisterGridViewBattVIMon : m_RegisterGridViewScratchpad;
		private IRegisterOrBit[]
			CurrentPageRegister => IsTabBattVIMon ? BattVIMonPageRegister : ScratchpadPageRegister;
		private IEnumerable<ProgramData.Bit>
			CurrentBit => IsTabBattVIMon ? BattVIMonBits : ScratchpadBits;

		/// <summary>
		/// Each tab keeps its own path, so switching tabs puts back the path that tab last had.
		/// </summary>
		private string
			CurrentFilePath =>
			IsTabBattVIMon ? BattVIMonFilePath : ScratchpadFilePath;
		private string
			BattVIMonFilePath { get; set; }
		private string
			ScratchpadFilePath { get; set; }
		#endregion

		#region Settings

		/// <summary>
		/// Stored as a string in the user configs under this extension's ID, with false as the
		/// fallback.
		/// </summary>
		private bool
			EnableAutoSave
		{
			get { return SyntaxTool.StringToBool(UserConfigs[ID]["ENABLE AUTO SAVE"], false); }
			set { UserConfigs[ID]["ENABLE AUTO SAVE"] = SyntaxTool.BoolToString(value); }
		}
		/// <summary>
		/// When set, context-menu keys with any bit in 0xFF00 skip the confirmation prompt.
		/// </summary>
		private bool
			NoPromptToIO
		{
			get { return SyntaxTool.StringToBool(UserConfigs[ID]["NO PROMPT TO IO"], false); }
			set { UserConfigs[ID]["NO PROMPT TO IO"] = SyntaxTool.BoolToString(value); }
		}

		#endregion

		#region Export file path

		private void
			setExportFilePath(string filepath = null)
		{
			if (IsTabBattVIMon)
				setBattVIMonExportFilePath(filepath);
			else
				setScratchpadExportFilePath(filepath);
		}
		private void
			setBattVIMonExportFilePath(string filepath)
		{
			// A meaningful argument leaves the BattVIMon path unchanged; otherwise the old log
			// file is deleted and a new name is made.
			if (filepath.IsNotMeaningful())
			{
				// GetTempFileName creates its own file; the log uses a separate name formed with
				// the suffix and is created on the first append.
				string _tempFilePath = Path.GetTempFileName() + ".BattVIMon.csv";
				if (BattVIMonFilePath.IsMeaningful())
					File.Delete(BattVIMonFilePath);
				BattVIMonFilePath = _tempFilePath;
			}
			m_PathTextBoxCSVFile.Text = BattVIMonFilePath;
		}
		private void
			setScratchpadExportFilePath(string filepath)
		{
			// If no meaningful path is given, a relative file name is built with the current time
			// stamp.
			if (filepath.IsMeaningful())
				ScratchpadFilePath = filepath;
			else
				ScratchpadFilePath = string.Format("ScratchpadDump_{0}.csv", SyntaxTool.FilenameTimeStamp(DateTime.Now));
			m_PathTextBoxCSVFile.Text = ScratchpadFilePath;
		}

		#endregion

		private void
			TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Passes the tab's own path, which keeps that path, and only then updates the buttons.
			setExportFilePath(CurrentFilePath);
			handleTabControlSelectedIndexChanged();
		}

		private void handleTabControlSelectedIndexChanged()
		{
			updateExtClientButtonStatusOnBoundChanged(CurrentRegisterGridView);
		}

		#region Button in context menu
		/// <summary>
		/// The low four bits (OpMask) hold the operation and the higher bits hold the scope, so
		/// Read|Selected = 17 masks back to Read = 1.
		/// </summary>
		[Flags]
		private enum ButtonTypes : int
		{
			Read = (1 << 0), // 0b00000001
			Write = (1 << 1), // 0b00000010
			Reset = (1 << 2), // 0b00000100
			OpMask = (1 << 4) - 1, // 0b00001111
			Selected = (1 << 4), // 0b00010000
			AllInList = (1 << 5) // 0b00100000
		}
		private void
			registerGridView_ContextMenuItemPrompt(object sender, CancelEventArgs e)
		{
			ToolStripItem _info = (ToolStripItem)sender;
			RegisterExplorerView.RegisterGridViewContextMenu _contextMenu = (RegisterExplorerView.RegisterGridViewContextMenu)_info.Owner;
         RegisterGridView.ContextMenuKey _contextMenuKey = _contextMenu.GetItemKey(_info);

			// For keys in 0xFF00 with NoPromptToIO set, the handler returns with Cancel untouched;
			// otherwise the grid's own prompt decides whether to cancel.
			if (((int)_contextMenuKey & 0xFF00) != 0 && NoPromptToIO)
				return;

			RegisterGridView _registerGridView = _contextMenu.RegisterGridView;
			e.Cancel = !_registerGridView.PromptContextMenuItem(_contextMenuKey);
		}

		#endregion

		/// <summary>
		/// Both combo boxes share this handler, but it writes to the page register of the current
		/// tab.
		/// </summary>
		private void
			ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			int _selectedIndex = (sender as TelneVo.Library.GUI.ComboBox).SelectedIndex;
			CurrentPageRegister[0].IntValue = _selectedIndex;
			CurrentPageRegister[0].WriteDev();

			// The new page's bits are read from the device before the grid is rebuilt from them.
			CurrentBit.BurstReadDev(null);

			CurrentRegisterGridView.BeginDataSourceEdit();
			CurrentRegisterGridView.Clear();
			CurrentRegisterGridView.AddSource(CurrentBit);
			CurrentRegisterGridView.SortRowByRegisterAddress(SortOrder.Ascending);
			CurrentRegisterGridView.EndDataSourceEdit();

			// On BattVIMon page 3 the last 16 rows, indexes 127 down to 112, are removed, which
			// matches the range 0x180–0x1EF shown in the combo; going from the end keeps the lower
			// indexes valid, and the grid must have at least 128 rows.
			if (IsTabBattVIMon && _selectedIndex == 3)
			{
				// remove rows reserved
				for (int i = 127; i > 111; i--)
					m_RegisterGridViewBattVIMon.m_DataGridViewEx.Rows.RemoveAt(i);
			}
		}

		private void
			MappedMemory_Load(object sender, EventArgs e)
		{
			ParentForm.MinimizeBox = false;
			ParentForm.MaximizeBox = false;

			SetStatusMessage();

			Enabled = true;
			// Brings the buttons and combo boxes in line with the connection and the selected tab.
			handleTabControlSelectedIndexChanged();

			// Auto reading thread for continuous mode.
			m_AutoReadWorker = new Worker();
			// OnHandleDestroyed cancels this worker and clears the field.
			m_AutoReadWorker.DoWork += OnAutoReadWorkerDoWork;
			m_AutoReadWorker.RunWorkerAsync();
		}
		
		private void
			SetStatusMessage()
		{
			// The status shows Continuous only while the device is connected and CNT_RUN is set.
			if (AppData.IsCmodConnected && IsContinuousMode)
				SetServerStatusMessage("Continuous");
			else
				ClearServerStatusMessage();
		}

		protected override void
			OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			if (m_AutoReadWorker != null)
			{
				// The sync cancel runs once, because the null check and clearing stop a second
				// call.
				m_AutoReadWorker.CancelWorkerSync();
				m_AutoReadWorker = null;
			}
		}

		private void
			OnAutoReadWorkerDoWork(object sender, EventArgs e)
		{
			Worker _worker = (Worker)sender;
			// Connection and CNT_RUN are checked again on each pass, so reading starts and stops
			// with the device mode.
			while (!_worker.Aborting)
			{
				try
				{
					if (AppData.IsCmodConnected && IsContinuousMode)
					{
						// Read all registers
						BattVIMonBits.BurstReadDev(null);
						// WriteLog appends the BattVIMon grid cells to BattVIMonFilePath.
						if (EnableAutoSave)
							WriteLog(DateTime.Now);
					}
				}
				catch
				{
					// Any exception ends only the current pass and is reported with a mark that
					// switches between + and x by TickTock.
					_worker.ReportProgressSync(_worker.Reported, "{0} Error Occured", _worker.TickTock ? "+" : "x");
				}
				finally
				{
					// Runs after every pass, whether it succeeded or failed.
					Invalidate();
				}

				// The one-second pause also follows a pass that failed.
				Thread.Sleep(1000);
			}
		}
	}
}
