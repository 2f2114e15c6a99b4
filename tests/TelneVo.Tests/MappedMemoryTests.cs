/*
 * Opens the Mapped Memory tool from the running program and checks that its monitor and scratchpad
 * grids follow page choices, reads, writes, CSV saving and continuous logging on the device. Every
 * test calls Open first. Open starts the program, writes a device file, connects and syncs unless
 * told not to, clicks the Tools entry and takes the client from the server window held in the
 * entry's Tag. Private grids, combo boxes and the path box are reached through Field by
 * reflection, so renaming one of those fields breaks these tests only at run time. As the page
 * assertions show, the device answers each row at its offset within the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Extensions;
using TelneVo.Extensions.MappedMemory;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// The Mapped Memory tool window from the program's start: Tools > Mapped Memory on the
/// sample data file, the FTDI stand-in holding the monitor at 0x50 and the scratchpad at 0xA0.
/// </summary>
public class MappedMemoryTests : IDisposable
{
    /// <summary>
    /// PageCtrl is the register where both slaves receive the chosen page number, as the page tests
    /// read back.
    /// </summary>
    const int Monitor = 0x50, Scratchpad = 0xA0, PageCtrl = 0xFF;

    readonly Program_Harness h = new Program_Harness();
    /// <summary>
    /// Set by Open and null until then, so every helper that uses it needs Open first.
    /// </summary>
    MappedMemory m_Client;

    public MappedMemoryTests()
    {
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose() => h.Dispose();

    /// <summary>Every slave of the sample present; the monitor's CNT_RUN (0x02 bit 0) as given.</summary>
    static void Device(bool continuous)
    {
        // Reads the loaded slave list, so it runs after Start. Every I2C slave except the two the
        // tool uses is present; those two get their own lines: monitor 00=80, 01=10, 02 holding
        // CNT_RUN, 05=5A, and scratchpad 00–03 = 11 22 33 44.
        var others = AppData.ProgramData.Device.Slaves.Where(_s => _s.Address >= 0 && _s.Name != "BATTVIMON" && _s.Name != "SCRATCHPAD")
            .Select(_s => "I2C " + _s.Address.ToString("X2") + (_s.Name == "FG" ? " 03=41" : ""));
        Program_Harness.Device(string.Join("\n", others) +
                               "\nI2C 50 00=80 01=10 02=0" + (continuous ? "1" : "0") + " 05=5A\nI2C A0 00=11 01=22 02=33 03=44");
    }

    /// <summary>Starts the program, connects (all slaves read) unless told not to, opens the tool.</summary>
    void Open(bool connect = true, bool continuous = false)
    {
        h.Start();
        Device(continuous);
        if (connect)
        {
            // slaves off the I2C bus (SPMI-only) are absent there: go on without them
            if (AppData.ProgramData.Device.Slaves.Public().Any(_s => _s.Address < 0))
                h.Expect<MsgBoxForm>(DialogResult.Yes, _box => Assert.StartsWith("Could not confirm", _box.Headline));
            // Unchecks unprobed slaves, so the sync is asked to read only what the device file
            // holds.
            h.Expect<SyncDevForm>(DialogResult.OK, _form =>
            {
                var list = _form.Controls.Find("m_CheckedListBoxSlaves", true).OfType<CheckedListBox>().Single();
                for (var i = 0; i < list.Items.Count; i++)
                    if (!AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == list.Items[i].ToString()).Probed)
                        list.SetItemChecked(i, false);
            });
            h.Click("m_ConnectToolStripMenuItem");
            Assert.True(CmodComm.Current.IsConnected, string.Join("; ", h.Seen));
        }
        // The entry is matched by text prefix, so anything after "Mapped Memory" in the label does
        // not matter; Single throws if no entry or several match.
        var item = h.Item("m_ToolsToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Single(_i => _i.Text.StartsWith("Mapped Memory"));
        item.PerformClick();
        // Gives the tool window time to come up before its client is looked up through the entry's
        // Tag.
        Program_Harness.Pump(200);
        m_Client = ((ExtServerWin)item.Tag).Clients.OfType<MappedMemory>().Single();
    }

    /// <summary>
    /// GetField returns null for a renamed field, and GetValue then throws NullReferenceException.
    /// </summary>
    T Field<T>(string name) => (T)typeof(MappedMemory).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Client);

    ExtClientButton Button(string text) => m_Client.Buttons.Single(_b => _b.Text == text);

    RegisterGridView Grid(bool monitor) => Field<RegisterGridView>(monitor ? "m_RegisterGridViewBattVIMon" : "m_RegisterGridViewScratchpad");

    /// <summary>
    /// Columns as the tests use them: 1 is the name, 4 the value in hex, 7 and 8 the address in
    /// decimal and hex.
    /// </summary>
    static string Cell(RegisterGridView grid, int row, int column) => grid.m_DataGridViewEx.Rows[row].Cells[column].Value.ToString();

    /// <summary>
    /// Reads one byte straight from the device, bypassing the tool, so assertions see what was
    /// really written.
    /// </summary>
    static byte Dev(int slave, int register) => CmodComm.Current.I2CReadBytes(slave, new[] { (byte)register }, 1)[0];

    void ShowScratchpad()
    {
        var tabs = Field<System.Windows.Forms.TabControl>("tabControl");
        // The scratchpad grid sits on its own tab; selecting it and pumping lets the tab come up
        // before its controls are used.
        tabs.SelectedTab = Field<TabPage>("tabPageScratchpad");
        Program_Harness.Pump(50);
    }

    [Fact]
    public void ChoosingAPage_WritesPageControl_AndFillsTheGridFromTheDevice()
    {
        Open();
        var monitor = Grid(true);
        // Before any page is chosen the monitor grid holds 128 rows, one page of 0x80 addresses.
        Assert.Equal(128, monitor.m_DataGridViewEx.RowCount);

        // Page 2 writes 2 to the page register. Row 0 is then address 2 × 128 = 256 = 0x100, named
        // VBATT, and shows register 00's 0x80; row 5 (0x105) shows register 05's 0x5A.
        Field<TelneVo.Library.GUI.ComboBox>("m_ComboBoxBattVIMon").SelectedIndex = 2;
        Assert.Equal(2, Dev(Monitor, PageCtrl));
        Assert.Equal(new[] { "VBATT", "0x80", "256", "0x100" }, new[] { Cell(monitor, 0, 1), Cell(monitor, 0, 4), Cell(monitor, 0, 7), Cell(monitor, 0, 8) });
        Assert.Equal("0x5A", Cell(monitor, 5, 4));

        Field<TelneVo.Library.GUI.ComboBox>("m_ComboBoxBattVIMon").SelectedIndex = 3;
        // 0x1EF − 0x180 + 1 = 0x70 = 112, so page 3 is shorter than a full page.
        Assert.Equal(112, monitor.m_DataGridViewEx.RowCount);       // 0x180 - 0x1EF

        ShowScratchpad();
        var scratch = Grid(false);
        // Page 1 starts at 0x080, so row 3 is address 0x083, while its values 0x11–0x44 come from
        // scratchpad registers 00–03.
        Field<TelneVo.Library.GUI.ComboBox>("m_ComboBoxScratchpad").SelectedIndex = 1;
        Assert.Equal(1, Dev(Scratchpad, PageCtrl));
        Assert.Equal(new[] { "0x11", "0x22", "0x33", "0x44" }, Enumerable.Range(0, 4).Select(_r => Cell(scratch, _r, 4)).ToArray());
        Assert.Equal("0x083", Cell(scratch, 3, 8));
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void ReadAndWrite_FromTheToolbar_ReachTheDevice()
    {
        Open();
        var monitor = Grid(true);
        // Changes register 06 on the device behind the grid, so only Read all in list can bring
        // 0x77 into row 6.
        CmodComm.Current.I2CWriteBytes(Monitor, new byte[] { 0x06, 0x77 });
        h.Expect<MsgBoxForm>(DialogResult.Yes, _box => Assert.Equal("Read all registers in the list from the device?", _box.Headline));
        Button("Read").MenuItems.Single(_m => _m.Text == "Read all in list").PerformClick();
        Assert.Equal("0x77", Cell(monitor, 6, 4));

        ShowScratchpad();
        var scratch = Grid(false);
        // The register in row 1. Its value changes only in memory, and the Write below must send
        // it to the device.
        var bit = scratch.ShowingRegistersAndBits.ElementAt(1);
        bit.IntValue = 0x5A;                                        // the edited value
        // Only row 1 is selected, so plain Write sends just that register and register 2 keeps its
        // 0x33.
        scratch.m_DataGridViewEx.ClearSelection();
        scratch.m_DataGridViewEx.Rows[1].Selected = true;
        Button("Write").MenuItems.Single(_m => _m.Text == "Write").PerformClick();
        Assert.Equal(0x5A, Dev(Scratchpad, 1));
        Assert.Equal(0x33, Dev(Scratchpad, 2));

        // Write all in list sends every shown register, whatever the selection.
        foreach (var b in scratch.ShowingRegistersAndBits) b.IntValue = 0x60;
        Button("Write").MenuItems.Single(_m => _m.Text == "Write all in list").PerformClick();
        Assert.Equal(new byte[] { 0x60, 0x60, 0x60, 0x60 }, CmodComm.Current.I2CReadBytes(Scratchpad, new byte[] { 0 }, 4));
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void NewAndSave_WriteTheCsv_CancelledSaveWritesNothing()
    {
        Open();
        ShowScratchpad();
        var path = Field<PathTextBox>("m_PathTextBoxCSVFile");
        var first = path.Text;
        // The default CSV name, not yet on disk; a cancelled Save must leave both the name and the
        // disk untouched.
        Assert.StartsWith("ScratchpadDump_", first);

        h.Expect<Form>(DialogResult.Cancel);                        // a cancelled Save writes nothing
        Button("Save").PerformClick();
        Assert.Equal(0, h.Pending);
        Assert.Equal(first, path.Text);
        Assert.False(File.Exists(first));

        // A unique temp name keeps runs apart, and the file is deleted right after reading, before
        // any assertion can fail.
        var file = Path.Combine(Path.GetTempPath(), "mapped-memory-" + Guid.NewGuid().ToString("N") + ".csv");
        SaveTo(file);
        var lines = File.ReadAllLines(file);
        File.Delete(file);
        Assert.Equal(5, lines.Length);
        Assert.Equal("Address(Hex), 0x000, 0x001, 0x002, 0x003", lines[2]);
        Assert.Equal("Register, SCRATCH0, SCRATCH1, SCRATCH2, SCRATCH3", lines[3]);
        // After saving, the path box shows the chosen file, and New then replaces it with a fresh
        // name.
        Assert.Equal(file, path.Text);

        Button("New").PerformClick();
        Assert.NotEqual(file, path.Text);
    }

    /// <summary>
    /// Depth-first, each control followed by all of its descendants.
    /// </summary>
    static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(_c => new[] { _c }.Concat(All(_c)));

    /// <summary>Save, typing file into the file dialog's name box and pressing its Save button.</summary>
    void SaveTo(string file)
    {
        h.Expect<Form>(DialogResult.OK, _dialog =>
        {
            // Picks the dialog's ComboBox of exactly that type, not a subclass, whose text ends
            // with .csv (the proposed file name). It types the path there and presses the accept
            // button to confirm it.
            All(_dialog).OfType<System.Windows.Forms.ComboBox>().First(_c => _c.GetType() == typeof(System.Windows.Forms.ComboBox) && _c.Text.EndsWith(".csv")).Text = file;
            ((Button)_dialog.AcceptButton).PerformClick();
        });
        Button("Save").PerformClick();
        Assert.Equal(0, h.Pending);
    }

    [Fact]
    public void Continuous_ReadsEverySecond_AndWithAutoSaveSettingAppendsToTheLog()
    {
        Open(continuous: true);
        // CNT_RUN set in the device file makes the tool open in continuous mode.
        Assert.Equal("Continuous", ((ExtServerWin)m_Client.FindForm()).StatusMessage);
        Assert.True(Button("Setting").Enabled);
        // Setting's single menu item turns auto save on, and the choice lands both in the user
        // config and in its saved file.
        Button("Setting").MenuItems.Single().PerformClick();       // auto save on, kept in the user config
        Assert.Equal("TRUE", AppData.UserConfigs["MAPPEDMEMORY"]["ENABLE AUTO SAVE"]);
        Assert.Contains("ENABLE AUTO SAVE = TRUE", Program_Harness.SavedConfig);
        var log = Field<PathTextBox>("m_PathTextBoxCSVFile").Text;

        // About 2.6 s at one read per second gives two or three samples; the range 2–4 allows for
        // timing.
        Program_Harness.Pump(2600);

        var times = File.ReadAllLines(log).Count(_line => _line.StartsWith("Time,"));
        Assert.InRange(times, 2, 4);
        // The log also carries the monitor's register header, which starts with VBATT, IBATT and
        // MON_CTRL.
        Assert.Contains(File.ReadAllLines(log), _line => _line.StartsWith("Register, VBATT, IBATT, MON_CTRL"));
    }

    [Fact]
    public void NotConnected_ReadShowsTheMessage()
    {
        Open(connect: false);
        // Without a connection the Read button is disabled, so the read goes through the grid's
        // context menu, which reports the missing link in a box.
        Assert.False(Button("Read").Enabled);
        ShowScratchpad();

        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Equal("Command module is not connected.", _box.Detail));
        ((RegisterExplorerView.RegisterGridViewContextMenu)Grid(false).ContextMenuStrip).PerformClick(RegisterGridView.ContextMenuKey.Read | RegisterGridView.ContextMenuKey.AllOnTable);
        Assert.Equal(0, h.Pending);
    }
}
