/*
 * Drives the ModelGauge client inside the running program and checks what its read, continuous
 * read with logging, snapshot, INI load, register-grid edit and GUI settings do to shown values
 * and to the emulated device. xUnit builds a new instance for each test, so the constructor resets
 * the device content before every test. Each test then calls Open, which starts the harness,
 * answers the connect dialogs and brings the client's tab forward. Private controls are reached by
 * name through Field, and Dev reads a byte back over I2C so each check sees the device itself.
 * Waits pump the message loop instead of blocking, so the UI and its workers keep running.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Data;
using TabControl = System.Windows.Forms.TabControl;
using TelneVo.Extensions.ModelGauge;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// The ModelGauge client from the program's start, a main client of the sample data file,
/// connected to the FTDI stand-in: the gauge at 0x6C, its NV slave at 0x16.
/// </summary>
public class ModelGaugeTests : IDisposable
{
    const int Gauge = 0x6C;

    /// <summary>
    /// Owns the started program; Dispose hands it back so the next test starts from scratch.
    /// </summary>
    readonly Program_Harness h = new Program_Harness();
    ModelGauge m_Client;

    public ModelGaugeTests()
    {
        // Set before h.Start, which reads the data file and options when the program starts.
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
        // RepSOC 0x80 (64 %), TTE 0x02 (2048 s), RepCap 0x20.
        Program_Harness.Device("I2C 6C 03=41 06=20 07=80 0B=02\nI2C 16\nI2C CC\nI2C D2\nI2C 50\nI2C A0\nI2C 4A");
    }

    public void Dispose() => h.Dispose();

    /// <summary>
    /// CallerFilePath is filled in by the compiler with this source file's path, so the INI is
    /// looked up beside this file rather than in the output folder.
    /// </summary>
    static string IniPath([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "ModelGauge.ini");

    void Open(bool connect = true)
    {
        h.Start();
        if (connect)
        {
            // The SPMI-only PMIC slave is absent on the FTDI link: continue without it, then skip Synchronize.
            h.Expect<MsgBoxForm>(DialogResult.Yes);
            h.Expect<SyncDevForm>(DialogResult.Cancel);
            h.Click("m_ConnectToolStripMenuItem");
            Assert.True(CmodComm.Current.IsConnected, string.Join("; ", h.Seen));
        }
        // Single throws unless the sample data file yields exactly one ModelGauge client.
        m_Client = h.Main.Clients.OfType<ModelGauge>().Single();
        // Its page beside the register pages is shown, as the user picks it: buttons click only when visible.
        var page = m_Client.Parent as TabPage ?? m_Client.Parent.Parent as TabPage;
        ((TabControl)page.Parent).SelectedTab = page;
        Program_Harness.Pump(100);
    }

    static T Field<T>(object owner, string name)
    {
        // Type.GetField does not return private fields declared on base classes, so the loop
        // climbs BaseType until one declares the name.
        for (var type = owner.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (field != null) return (T)field.GetValue(owner);
        }
        // Reached only when no class in the chain has the field, so a renamed field fails the test
        // with its name.
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    /// <summary>
    /// Sends the register address, then reads one byte back from the slave.
    /// </summary>
    static byte Dev(int slave, int register) => CmodComm.Current.I2CReadBytes(slave, new[] { (byte)register }, 1)[0];

    /// <summary>
    /// The read controls live two levels down: the client's bottom bar, then its read worker
    /// control.
    /// </summary>
    ReadWorkerControl Reader => Field<ReadWorkerControl>(Field<BottomControl>(m_Client, "m_BottomControl"), "m_ReadWorkerControl");

    /// <summary>Clicks Read (or Stop) and waits until the read run has completed.</summary>
    void ClickReadAndWait()
    {
        var completed = false;
        // Subscribed before the click so a run that completes quickly still sets the flag;
        // unsubscribed afterwards so later runs leave this closure alone.
        EventHandler done = (_s, _e) => completed = true;
        Reader.WorkerCompleted += done;
        Field<Button>(Reader, "m_ButtonRead").PerformClick();
        Until(() => completed);
        Reader.WorkerCompleted -= done;
        // Also used to stop a continuous run: while running, the same button reads Stop, and the
        // wait ends when the stopped worker completes.
        Assert.False(Reader.IsRunning);
    }

    static void Until(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(10);
        // Pumps at least once and gives up after 10 s; the assertion below rechecks the condition
        // so a timeout fails rather than passing silently.
        do Program_Harness.Pump(20); while (!condition() && DateTime.Now < end);
        Assert.True(condition());
    }

    [Fact]
    public void Read_ShowsBoundBitsInDialsAndTimeTo()
    {
        Open();
        ClickReadAndWait();

        var dashboard = Field<Dashboard>(m_Client, "m_Dashboard");
        var gauges = Field<GaugeDashboard>(dashboard, "m_GaugeDashboard");
        var soc = Field<BitRadialGauge>(gauges, "m_GaugeSOC");
        Assert.Equal("RepSOC", soc.PrimaryHandName);
        // Checks the decoded value of the bit behind the dial against the RepSOC byte set in the
        // constructor.
        Assert.Equal(64.0, HAL.ModelGaugeBits.Single(_b => _b.Name == "REPSOC").DecodedBitValueToHumanValue());
        var time = Field<TimeDashboard>(dashboard, "m_TimeDashboard");
        // TimeDashboard is nested two containers below the dashboard.
        Assert.Same(dashboard, time.Parent.Parent);
        // TTE was set to 2048 s: 34 × 60 = 2040, plus 8 s, shown as 00h 34m 08s.
        Assert.Equal("00h 34m 08s", Field<Label>(time, "m_TTE").Text);
    }

    [Fact]
    public void Read_JEITAChartLimitsFollowTheDevice()
    {
        Open();
        // JEITAT1..JEITAT4 (0x25..0x28): -5, 15, 40 and 60 degC.
        CmodComm.Current.I2CWriteBytes(Gauge, new byte[] { 0x25, 0xFB, 0x0F, 0x28, 0x3C });
        // The write above starts at register 0x25 and carries four data bytes for 0x25..0x28; 0xFB
        // is -5 as a signed byte.
        ClickReadAndWait();

        var chart = Field<JEITABarChart>(Field<JEITAPage>(m_Client, "m_JEITAPage"), "m_BarChart");
        // The chart's X-axis limits T1..T4 must match the device values after the read, not the
        // data file's defaults.
        Assert.Equal(new[] { -5.0, 15, 40, 60 }, new[] { "T1", "T2", "T3", "T4" }.Select(_t => chart.AxisX.Data[_t].Value));
    }

    [Fact]
    public void ContinuousRead_LogsRowsAtItsPeriod_AndSnapshotWritesCsv()
    {
        Open();
        var read = Field<EveryTimeBox>(Reader, "m_EveryTimeBoxRead");
        var log = Field<EveryTimeBox>(Reader, "m_EveryTimeBoxLog");
        read.Checked = true;
        read.TimeValue = 200;
        log.Checked = true;
        // The log period is not set here; setting the read period to 200 made it 400.
        Assert.Equal(400, log.TimeValue);   // the log period follows the read period (+200 ms)
        // New starts a fresh log file in place of the old one.
        var oldPath = Reader.LogFilePath;
        Field<Button>(Field<LogFileControl>(Field<BottomControl>(m_Client, "m_BottomControl"), "m_LogFileControl"), "m_BbuttonNewDataLog").PerformClick();
        var logPath = Reader.LogFilePath;
        Assert.NotEqual(oldPath, logPath);
        Assert.False(File.Exists(oldPath));
        var reads = 0;
        // Counts each completed read so the wait below can require at least five.
        Reader.WorkerProgressChanged += (_s, _e) => reads++;
        Field<Button>(Reader, "m_ButtonRead").PerformClick();
        Until(() => reads >= 5);
        // Still running after five reads, so the click in ClickReadAndWait stops the run.
        Assert.Equal("Stop", Field<Button>(Reader, "m_ButtonRead").Text);
        ClickReadAndWait();

        var lines = File.ReadAllLines(logPath);
        Assert.StartsWith("Time, 0x00, ", lines[0]);
        // Reads every 200 ms, logs every 400 ms: a row every second read.
        Assert.InRange(lines.Length - 1, (reads - 1) / 2, (reads + 1) / 2);
        // The first data row holds the RepSOC byte 0x80.
        Assert.Contains(", 0x80, ", lines[1]);

        // saveRegisterSnapshot is private, so it is invoked by reflection; disposing the writer
        // flushes it, and MemoryStream.ToArray still works on the closed stream.
        var snapshot = new MemoryStream();
        using (var writer = new StreamWriter(snapshot))
            typeof(BottomControl).GetMethod("saveRegisterSnapshot", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Field<BottomControl>(m_Client, "m_BottomControl"), new object[] { writer });
        var csv = System.Text.Encoding.UTF8.GetString(snapshot.ToArray());
        Assert.Contains("# Name,Slave,Address,Hex,Meaning,Description", csv);
        Assert.Contains("RepSOC, 0x6C, 0x07, 0x80, 64 %", csv);
        // Model table entries appear in the snapshot by name; Table[1][7] is the last one, at
        // 0x3F.
        Assert.Contains("Table[1][7], 0x6C, 0x3F, ", csv);
    }

    [Fact]
    public void LoadIni_WritesRegistersAndModelTable_ThenVerifies()
    {
        Open();
        var ini = new IniFile(IniPath());
        // false here writes the INI's registers and model table to the device.
        ini.WriteAndVerify(h.Main, false);

        Assert.Equal(0x64, Dev(Gauge, 0x0F));                 // DesignCap
        Assert.Equal(0x4D, Dev(0x16, 0x02));                  // nRComp0
        // The model table fills the 16 registers 0x30..0x3F.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 },
            Enumerable.Range(0x30, 16).Select(_r => Dev(Gauge, _r)).ToArray());
        // With true, the call succeeds while the device still matches the file.
        new IniFile(IniPath()).WriteAndVerify(h.Main, true);

        // Changing only the last table register is enough to make the check fail.
        CmodComm.Current.I2CWriteBytes(Gauge, new byte[] { 0x3F, 0x99 });
        var error = Assert.ThrowsAny<Exception>(() => new IniFile(IniPath()).WriteAndVerify(h.Main, true));
        Assert.Contains("IC table does not match", error.Message);
    }

    [Fact]
    public void MalformedIni_IsRefusedBeforeAnyWrite()
    {
        Open();
        var path = Path.Combine(Path.GetTempPath(), "modelgauge-bad.ini");
        // Drops the file's last four lines; the constructor then rejects the file as a 12-word
        // table.
        File.WriteAllLines(path, File.ReadAllLines(IniPath()).Take(File.ReadAllLines(IniPath()).Length - 4));
        var error = Assert.ThrowsAny<Exception>(() => new IniFile(path));
        Assert.Contains("Invalid table size - 12 word(s).", error.Message);
        // Both registers were never set, so zero shows nothing was written before the error.
        Assert.Equal(0, Dev(Gauge, 0x0F));
        Assert.Equal(0, Dev(Gauge, 0x30));
    }

    [Fact]
    public void EachTab_ShowsItsRegisters_AndAConfirmedHexEditReachesTheDevice()
    {
        Open();
        var tabs = Field<TabControl>(m_Client, "m_TabControlRoot");
        Assert.Equal(new[] { "Custom Model", "Chart", "Status", "Configuration", "System Current", "Smart Charging", "JEITA", "Time To",
                             "Alerts", "All Registers", "All NVM Registers", "GUI Settings" }, tabs.TabPages.Cast<TabPage>().Select(_p => _p.Text));
        foreach (TabPage page in tabs.TabPages)
        {
            tabs.SelectedTab = page;
            Program_Harness.Pump(30);
            // Custom Model is left out: only the other grid pages must show rows.
            if (page.Controls[0] is RegisterGridViewContainedPage grid && page.Text != "Custom Model")
                Assert.False(grid.RegisterGridViewEmpty, page.Text);
        }

        var all = Field<AllRegistersPage>(m_Client, "m_AllRegistersPage").RegisterGridView;
        // The DESIGNCAP row index is found before the tab is shown, then used for the grid's row.
        var row = all.ShowingRegistersAndBits.ToList().FindIndex(_b => _b.Name == "DESIGNCAP");
        tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(_p => _p.Text == "All Registers");
        Program_Harness.Pump(50);
        // Armed before the edit: committing the cell raises a confirmation, answered Yes so the
        // write goes ahead.
        h.Expect<MsgBoxForm>(DialogResult.Yes);
        var cell = all.m_DataGridViewEx.Rows[row].Cells[4];
        all.m_DataGridViewEx.CurrentCell = cell;
        all.m_DataGridViewEx.BeginEdit(true);
        all.m_DataGridViewEx.EditingControl.Text = "0x5A";
        all.m_DataGridViewEx.EndEdit();
        Program_Harness.Pump(200);
        // 0x0F is DesignCap, so the hex text typed in column 4 has reached the device.
        Assert.Equal(0x5A, Dev(Gauge, 0x0F));
    }

    [Fact]
    public void GUISettings_RsenseAndTaskPeriod_UpdateShownValues()
    {
        Open();
        ClickReadAndWait();
        var repCap = HAL.ModelGaugeBits.Single(_b => _b.Name == "REPCAP");
        var tte = HAL.ModelGaugeBits.Single(_b => _b.Name == "TTE");
        // Value with the start-up settings, before they change.
        Assert.Equal(16.0, repCap.DecodedBitValueToHumanValue());

        var settings = Field<GUISettingsPage>(m_Client, "m_GUISettingsPage");
        Field<NumericUpDown>(settings, "m_NumericRsense").Value = 20M;
        Field<NumericUpDown>(settings, "m_NumericTaskPeriod").Value = 0.35M;
        // After the change RepCap halves from 16 to 8 and TTE doubles from 2048 to 4096 s, from
        // the same device bytes.
        Assert.Equal(8.0, repCap.DecodedBitValueToHumanValue());
        Assert.Equal(4096.0, tte.DecodedBitValueToHumanValue());
        Assert.Equal("8 mAh", repCap.DecodedBitValueToHumanValueString(true));
    }

    [Fact]
    public void NotConnected_ReadIsRefusedWithAMessage()
    {
        // Skips the connect dialogs; the client is still located and shown.
        Open(connect: false);
        Field<Button>(Reader, "m_ButtonRead").PerformClick();
        Program_Harness.Pump(200);
        Assert.False(Reader.IsRunning);
        // The harness records each dialog it sees by a text starting with its form type.
        Assert.Contains(h.Seen, _s => _s.StartsWith("MsgBoxForm"));
    }
}
