/*
 * Builds the toolbar buttons and the CSV output. Plain buttons share OnExtClientButtonClick, which
 * looks up a private handler named from the button text, so New reaches OnNewButtonClick. Read and
 * Write each get two submenu items whose Tag joins an operation and a scope, and a click replays
 * the matching context-menu command on the current grid. Which buttons are enabled depends on the
 * connection, the tab, continuous mode and auto-save, and the same update also sets the combo
 * boxes from the page registers. Save and the auto-save log write one layout: a time row, then
 * rows for decimal address, hex address, register name and value.
 */
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.User;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TelneVo.Extensions.MappedMemory
{
	public partial class MappedMemory : ExtClient
   {
		#region Button
		
		private void
			CreateExtClientButtons()
		{
			// Auto-save starts off each time, overwriting the stored setting, so the toggle below
			// starts unchecked.
			EnableAutoSave = false;

			// add buttons
			m_ExtClientButtonInfos.Add("Read", new ExtClientButton());
			m_ExtClientButtonInfos.Add("Write", new ExtClientButton());
			// Separators count as entries too, and the loop below also gives them text and the
			// click handler, because it filters out only null values.
			m_ExtClientButtonInfos.Add("separator0", new ExtClientButtonSeparator());
			m_ExtClientButtonInfos.Add("New", new ExtClientButton());
			m_ExtClientButtonInfos.Add("Save", new ExtClientButton());
			m_ExtClientButtonInfos.Add("separator1", new ExtClientButtonSeparator());
			// add click event handler
			foreach (var _keyValue in m_ExtClientButtonInfos.Where(_info =>  _info.Value != null))
			{
				string _key = _keyValue.Key;
				// The text equals the key; OnExtClientButtonClick builds a method name from it and
				// ReinforceOpButton parses it as a ButtonTypes name.
				m_ExtClientButtonInfos[_key].Text = _key;
				m_ExtClientButtonInfos[_key].Click += OnExtClientButtonClick;
			}
			// special buttons
			ExtClientButton _settingButton = new ExtClientButton();
			_settingButton.Text = "Setting";
			ExtClientMenu _toggleAutoSaveMenu = new ExtClientMenu();
			_toggleAutoSaveMenu.Text = "Automatically Save Files when Continuous";
			_toggleAutoSaveMenu.CheckBox = true;
			_toggleAutoSaveMenu.Checked = EnableAutoSave;
			_toggleAutoSaveMenu.Click += OnToggleAutoSave;
			_settingButton.MenuItems.Add(_toggleAutoSaveMenu);
			// Setting is added after the loop, so it gets no generic click handler; only its menu
			// item acts.
			m_ExtClientButtonInfos.Add("Setting", _settingButton);

			// add menu to buttons
			ReinforceOpButton(m_ExtClientButtonInfos["Read"]);
			// Both texts must parse as ButtonTypes names.
			ReinforceOpButton(m_ExtClientButtonInfos["Write"]);
		}
		private void
			OnExtClientButtonClick(object sender, EventArgs e)
		{
			// For example Save gives OnSaveButtonClick; if no delegate is made for the name, the
			// click does nothing.
			string _handlerName = "On" + ((ExtClientMenuItem)sender).Text + "ButtonClick";
			EventHandler _handler = TypeTool.CreateNonPublicDelegate<EventHandler>(this, _handlerName) as EventHandler;
			if (_handler == null) return;

			_handler(sender, e);
		}
		private void
			OnToggleAutoSave(object sender, EventArgs e)
		{
			// While auto-save is on, New and Save are disabled.
			EnableAutoSave = !EnableAutoSave;
			((ExtClientMenu)sender).Checked = EnableAutoSave;

			m_ExtClientButtonInfos["New"].Enabled = !EnableAutoSave;
			m_ExtClientButtonInfos["Save"].Enabled = !EnableAutoSave;
		}

		private void
			updateExtClientButtonStatusOnBoundChanged(RegisterGridView registerGridView)
		{
			if (m_ExtClientButtonInfos.NullOrEmpty()) return;

			// When disconnected, every button and both combo boxes are disabled.
			if (!AppData.IsCmodConnected)
			{
				m_ExtClientButtonInfos.Values.ForEach((_extClientButton) => _extClientButton.Enabled = false);
				m_ComboBoxBattVIMon.Enabled = false;
				m_ComboBoxScratchpad.Enabled = false;
			}
			else
			{
				// read
				m_ExtClientButtonInfos["Read"].Enabled = registerGridView != null && registerGridView.ShowingRegistersAndBits.Any((_devElement) => _devElement.Readable);
				// write
				m_ExtClientButtonInfos["Write"].Enabled = registerGridView != null && registerGridView.ShowingRegistersAndBits.Any((_devElement) => _devElement.Writeable);

				if (IsTabBattVIMon)
				{
					// This replaces the grid-based Read result: in continuous mode the worker is
					// already reading, so manual Read is off.
					m_ExtClientButtonInfos["Read"].Enabled = !IsContinuousMode;
					m_ExtClientButtonInfos["Setting"].Enabled = IsContinuousMode;

					m_ExtClientButtonInfos["New"].Enabled = !EnableAutoSave;
					m_ExtClientButtonInfos["Save"].Enabled = !EnableAutoSave;
				}
				else
				{
					m_ExtClientButtonInfos["Setting"].Enabled = false;

					m_ExtClientButtonInfos["New"].Enabled = true;
					m_ExtClientButtonInfos["Save"].Enabled = true;
				}

				m_ComboBoxBattVIMon.Enabled = true;
				m_ComboBoxScratchpad.Enabled = true;
			}

			// Runs whether connected or not; each page register's cached value must be a valid
			// combo index from 0 to 3.
			m_ComboBoxBattVIMon.SelectedIndex = BattVIMonPageRegister[0].IntValue;
			m_ComboBoxScratchpad.SelectedIndex = ScratchpadPageRegister[0].IntValue;
		}

		/// <summary>
		/// Adds a selected-rows item tagged op|Selected and an all-rows item tagged op|AllInList;
		/// for Read these tags are 17 (0b10001) and 33 (0b100001).
		/// </summary>
		private void
			ReinforceOpButton(ExtClientButton opButton)
		{
			// <Item>
			string _opName = opButton.Text;
			ButtonTypes _opType = (ButtonTypes)Enum.Parse(typeof(ButtonTypes), _opName);

			// <Item><submenu>
			ExtClientMenu _opAllOutlitSelected = new ExtClientMenu();
			_opAllOutlitSelected.Text = _opName;
			_opAllOutlitSelected.Tag = _opType|ButtonTypes.Selected;
			// Only the selected-rows item checks the selection when it opens, so the all-in-list
			// item stays enabled.
			_opAllOutlitSelected.Opening += OnOpSelectedOpening;
			// event handler
			_opAllOutlitSelected.Click += OnOpButtonClick;
			opButton.MenuItems.Add(_opAllOutlitSelected);

			// <Item><submenu>
			ExtClientMenu _opAllInlist = new ExtClientMenu();
			_opAllInlist.Text = _opName + " all in list";
			_opAllInlist.Tag = _opType|ButtonTypes.AllInList;
			// event handler
			_opAllInlist.Click += OnOpButtonClick;
			opButton.MenuItems.Add(_opAllInlist);
		}
		private void
			OnOpSelectedOpening(object sender, EventArgs e)
		{
			ExtClientMenu _opButton = (ExtClientMenu)sender;
			if (CurrentRegisterGridView == null)
			{
				_opButton.Enabled = false;
				return;
			}

			// Masking drops the scope bits; an operation other than Read or Write leaves Enabled
			// as it is.
			switch ((ButtonTypes)_opButton.Tag & ButtonTypes.OpMask)
			{
				case ButtonTypes.Read:
					_opButton.Enabled = CurrentRegisterGridView.SelectedRegistersAndBits.Any((_devElement) => _devElement.Readable);
					break;
				case ButtonTypes.Write:
					_opButton.Enabled = CurrentRegisterGridView.SelectedRegistersAndBits.Any((_devElement) => _devElement.Writeable);
					break;
			}
		}
		private void
			OnOpButtonClick(object sender, EventArgs e)
		{
			ButtonTypes _opKey = (ButtonTypes)((ExtClientMenu)sender).Tag;

			// prepare button event
			string _keyName = Enum.GetName(typeof(ButtonTypes), (_opKey & ButtonTypes.OpMask));
			// For example tag 33 masks to 1, whose name Read parses, ignoring case, to
			// ContextMenuKey.Read; AllInList then adds the AllOnTable flag.
			RegisterGridView.ContextMenuKey _contextMenuKey = (RegisterGridView.ContextMenuKey)Enum.Parse(typeof(RegisterGridView.ContextMenuKey), _keyName, true);
			// allinlist
			if (_opKey.HasFlag(ButtonTypes.AllInList))
				_contextMenuKey |= RegisterGridView.ContextMenuKey.AllOnTable;

			// simulate button event
			((RegisterExplorerView.ContextMenu<RegisterGridView.ContextMenuKey>)CurrentRegisterGridView.ContextMenuStrip).PerformClick(_contextMenuKey);
		}
		private void
			OnNewButtonClick(object sender, EventArgs e)
		{
			// For BattVIMon this also deletes the previous log file.
			setExportFilePath(null);
		}
		private void
			OnSaveButtonClick(object sender, EventArgs e)
		{
			using (SaveFileDialog _saveFileDialog = new SaveFileDialog())
			{
				_saveFileDialog.Title = "Save";
				_saveFileDialog.Filter = "CSV File|*.csv";
				_saveFileDialog.RestoreDirectory = true;
				_saveFileDialog.OverwritePrompt = true;
				// BattVIMon suggests a fresh time-stamped name and keeps its log path; Scratchpad
				// starts from its current path and takes the chosen file as its new path.
				if (IsTabBattVIMon)
				{
					_saveFileDialog.FileName = string.Format("BattVIMonDataLog_{0}.csv", SyntaxTool.FilenameTimeStamp(DateTime.Now));
				}
				else
				{
					_saveFileDialog.FileName = ScratchpadFilePath;
				}

				// Cancelling returns before any path change or write.
				if (_saveFileDialog.ShowDialog() != DialogResult.OK) return;
				if (!IsTabBattVIMon)
					setExportFilePath(_saveFileDialog.FileName);

				try
				{
					// Any failure while building or writing is shown in an error box and is not
					// passed on.
					string _clipboardBuffer = CreateClipboardBuffer();
					File.WriteAllText(_saveFileDialog.FileName, _clipboardBuffer, Encoding.UTF8);
				}
				catch (Exception _ex)
				{
					ErrMsgBox.Show(FindForm(), _ex, "Save " + _saveFileDialog.FileName.EncloseDoubleQutoes());
				}
			}
		}
		#endregion

		#region Save

		/// <summary>
		/// Turns the grid on its side: grid row i becomes column i+1 of each output row. Cells are
		/// read by index 1, 4, 7 and 8, which follow the column collection order, not the
		/// DisplayIndex changes in EditRegisterGridView, and each read cell must hold a value.
		/// </summary>
		private string
			CreateClipboardBuffer()
		{
			var _stringBuilder = new StringBuilder();
			var _pageAddrDecs = new System.Collections.Generic.List<string>();
			var _pageAddrHexs = new System.Collections.Generic.List<string>();
			var _regNames = new System.Collections.Generic.List<string>();
			var _regValues = new System.Collections.Generic.List<string>();

			for (int _i = 0; _i < CurrentRegisterGridView.m_DataGridViewEx.RowCount; _i++)
			{
				_regNames.Add(CurrentRegisterGridView.m_DataGridViewEx.Rows[_i].Cells[1].Value.ToString());
				_regValues.Add(CurrentRegisterGridView.m_DataGridViewEx.Rows[_i].Cells[4].Value.ToString());
				_pageAddrDecs.Add(CurrentRegisterGridView.m_DataGridViewEx.Rows[_i].Cells[7].Value.ToString());
				_pageAddrHexs.Add(CurrentRegisterGridView.m_DataGridViewEx.Rows[_i].Cells[8].Value.ToString());
			}

			// The time row comes first, then the CLIPBOARD_HEADER rows in index order.
			_stringBuilder.AppendLine(string.Join(",", "Time", SyntaxTool.LogTimeStamp(DateTime.Now)));
			_stringBuilder.AppendLine(
				new string[] { CLIPBOARD_HEADER[0] }.Concat(_pageAddrDecs).JoinWithComma()
				);
			_stringBuilder.AppendLine(
				new string[] { CLIPBOARD_HEADER[1] }.Concat(_pageAddrHexs).JoinWithComma()
				);
			_stringBuilder.AppendLine(
				new string[] { CLIPBOARD_HEADER[2] }.Concat(_regNames).JoinWithComma()
				);
			_stringBuilder.AppendLine(
				new string[] { CLIPBOARD_HEADER[3] }.Concat(_regValues).JoinWithComma()
				);

			return _stringBuilder.ToString();
		}

		/// <summary>
		/// Each call appends one five-row block to BattVIMonFilePath and creates the file on the
		/// first call; it always reads the BattVIMon grid, whatever tab is shown.
		/// </summary>
		private void
			WriteLog(DateTime time)
		{
			using (StreamWriter writer = new StreamWriter(BattVIMonFilePath, true, Encoding.UTF8))
			{
				writer.AutoFlush = true;

				var _pageAddrDecs = new System.Collections.Generic.List<string>();
				var _pageAddrHexs = new System.Collections.Generic.List<string>();
				var _regNames = new System.Collections.Generic.List<string>();
				var _regValues = new System.Collections.Generic.List<string>();

				for (int _i = 0; _i < m_RegisterGridViewBattVIMon.m_DataGridViewEx.RowCount; _i++)
				{
					_regNames.Add(m_RegisterGridViewBattVIMon.m_DataGridViewEx.Rows[_i].Cells[1].Value.ToString());
					_regValues.Add(m_RegisterGridViewBattVIMon.m_DataGridViewEx.Rows[_i].Cells[4].Value.ToString());
					_pageAddrDecs.Add(m_RegisterGridViewBattVIMon.m_DataGridViewEx.Rows[_i].Cells[7].Value.ToString());
					_pageAddrHexs.Add(m_RegisterGridViewBattVIMon.m_DataGridViewEx.Rows[_i].Cells[8].Value.ToString());
				}

				writer.WriteLine(
					new string[]
						{
							"Time", SyntaxTool.LogTimeStamp(time)
						}.JoinWithComma()
					);
				writer.WriteLine(
					new string[] { CLIPBOARD_HEADER[0] }.Concat(_pageAddrDecs).JoinWithComma()
					);
				writer.WriteLine(
					new string[] { CLIPBOARD_HEADER[1] }.Concat(_pageAddrHexs).JoinWithComma()
					);
				writer.WriteLine(
					new string[] { CLIPBOARD_HEADER[2] }.Concat(_regNames).JoinWithComma()
					);
				writer.WriteLine(
					new string[] { CLIPBOARD_HEADER[3] }.Concat(_regValues).JoinWithComma()
					);
			}
		}
		#endregion
	}
}
