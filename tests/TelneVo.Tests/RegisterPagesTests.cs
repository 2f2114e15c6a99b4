/*
 * Exercises the register pages client through the running program: box buttons, interrupt mask and
 * clear buttons, page-header actions with auto-read, and the version box. The constructor writes a
 * device file of its own and points the environment variable at it, and Dispose puts the previous
 * value back. Tests find controls by walking the control tree with All, find boxes by the text of
 * their first group box and buttons by caption, then check the shown text as joined by Shown and
 * the bytes read back over I2C. Most tests begin with StartConnected, which answers the start-up
 * message box, then unchecks slaves the device lacks in the Synchronize form.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Extensions;
using TelneVo.Setup;
using Xunit;
using static TelneVo.Data.ProgramData;
using MsgBoxForm = TelneVo.Library.GUI.MsgBoxForm;

namespace TelneVo.Tests;

/// <summary>
/// The register pages as the program's main client: the sample data file's "EXTUI@REGPAGES"
/// table built into bit boxes by BitBoxPagesClient, from the program's start on the FTDI stand-in.
/// Buttons are clicked as the user clicks them; error boxes are answered by the harness.
/// </summary>
public class RegisterPagesTests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();
    /// <summary>
    /// A field initializer runs before the constructor body, so this keeps the value from before
    /// the constructor replaces it, for Dispose to restore.
    /// </summary>
    readonly string m_DeviceFile = Environment.GetEnvironmentVariable("TELNEVO_DEVICE_FILE");

    /// <summary>FG: STATUS=0x0A, VALRTTH=0xA5, CONFIG=0x41 (TEN=1, ETHRM=1), DEVNAME=0x41 (ID 4, Rev 1); TOP_STAT=2; CHARGER registers 0..7.</summary>
    const string Device = "I2C 6C 00=0A 01=A5 02=41 03=41\nI2C CC 01=02\nI2C D2 00=05 01=41 02=00 03=00 04=11 05=22 06=33 07=44";

    public RegisterPagesTests()
    {
        // A device file of our own, so tests of other runs writing theirs do not change it.
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "telnevo-regpages-tests-device.txt");
        // The device text uses \n; the file is written with the platform's line endings.
        System.IO.File.WriteAllText(path, Device.Replace("\n", Environment.NewLine));
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose()
    {
        h.Dispose();
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", m_DeviceFile);
    }

    /// <summary>
    /// Depth-first over all descendants: each child is taken if it is a T, then its own children
    /// are searched, so nested boxes and buttons are found too.
    /// </summary>
    static T[] All<T>(Control root) where T : Control
        => root.Controls.Cast<Control>().SelectMany(_c => (_c is T t ? new[] { t } : new T[0]).Concat(All<T>(_c))).ToArray();

    BitBoxPagesClient Client => h.Main.Clients.OfType<BitBoxPagesClient>().Single();

    /// <summary>
    /// Single throws when no box, or more than one, has that title.
    /// </summary>
    BitBox Box(string title) => All<BitBox>(Client).Single(_b => All<GroupBox>(_b).First().Text == title);

    /// <summary>
    /// Hidden controls and empty texts are dropped, and so is every ButtonBase, which in WinForms
    /// includes check boxes and radio buttons, so only labels and value fields remain.
    /// </summary>
    static string[] Texts(Control root) => All<Control>(root).Where(_c => _c.Visible && !(_c is ButtonBase) && _c.Text != "").Select(_c => _c.Text).ToArray();

    static void Click(Control root, string text)
    {
        // The caption must match exactly one visible button; the pump then lets the click's work
        // finish.
        All<Button>(root).Single(_b => _b.Visible && _b.Text == text).PerformClick();
        Program_Harness.Pump(50);
    }

    Slave S(string name) => AppData.ProgramData.Device.Slave(name);

    static int Dev(int slave, int register) => CmodComm.Current.I2CReadBytes(slave, new[] { (byte)register }, 1)[0];

    /// <summary>
    /// Writes the register address followed by the value byte.
    /// </summary>
    static void SetDev(int slave, int register, int value) => CmodComm.Current.I2CWriteBytes(slave, new[] { (byte)register, (byte)value });

    /// <summary>The program started on the pages, connected and synchronized (slaves absent from the device unchecked).</summary>
    void StartConnected()
    {
        h.Start();
        // The check runs on the box when it appears, so another headline fails the test.
        h.Expect<MsgBoxForm>(DialogResult.Yes, _box => Assert.StartsWith("Could not confirm", _box.Headline));
        h.Expect<SyncDevForm>(DialogResult.OK, _form =>
        {
            var list = _form.Controls.Find("m_CheckedListBoxSlaves", true).OfType<CheckedListBox>().Single();
            // Slaves not probed on the device are unchecked, so synchronizing skips registers it
            // cannot reach.
            for (var i = 0; i < list.Items.Count; i++)
                if (!AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == list.Items[i].ToString()).Probed)
                    list.SetItemChecked(i, false);
        });
        h.Click("m_ConnectToolStripMenuItem");
        Assert.True(CmodComm.Current.IsConnected, string.Join("; ", h.Seen));
    }

    /// <summary>The page (tab) whose header has the given button.</summary>
    Control Page(string tab)
    {
        // Selecting the sub-page through the client, then pumping, lets the page lay out before
        // its tab is returned.
        Client.SelectSubPage(tab);
        Program_Harness.Pump(50);
        return All<TabPage>(Client).Single(_t => _t.Text == tab);
    }

    static string Shown(Control box) => string.Join(" | ", Texts(box));

    [Fact]
    public void Job1_Synchronize_ShowsDeviceValuesInEveryBox()
    {
        StartConnected();
        Assert.Equal(new[] { "Main", "Charger", "Interrupts" }, Client.SubPageKeys.ToArray());
        // Changed after connecting, so only a fresh Synchronize can bring these values into the
        // boxes.
        SetDev(0x6C, 0x00, 0x08);
        SetDev(0xD2, 0x06, 0x5A);
        // This time every slave's check is set to whether it was probed, checking the present ones
        // as well as unchecking the absent.
        h.Expect<SyncDevForm>(DialogResult.OK, _form =>
        {
            var list = _form.Controls.Find("m_CheckedListBoxSlaves", true).OfType<CheckedListBox>().Single();
            for (var i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == list.Items[i].ToString()).Probed);
        });

        h.Click("m_SynchronizeToolStripMenuItem");

        Page("Main");
        Assert.Contains("0 = No reset | Battery status | 0x1 | 1 = Absent", Shown(Box("Gauge Status")));
        Assert.Contains("State | 0x2 | 2 = On", Shown(Box("Top Status")));
        Assert.True(All<CheckBox>(Box("Configuration")).First().Checked);
        Assert.Contains("Maximum voltage alert | A", Shown(Box("Alert Threshold")));
        Page("Charger");
        Assert.Contains("Charger status 0 | 0x5A", Shown(Box("Charger Status")));
        Assert.Contains("Charge current | 11 |", Shown(Box("Charger Settings")));
        Page("Interrupts");
        Assert.Contains("Charge | ● | 1", Shown(Box("Charger Interrupt Flags")));
        // No dialog appeared that the test did not expect.
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Job2_BoxButtons_ReadWriteBurstReset()
    {
        StartConnected();
        var config = Box("Configuration");

        // CONFIG was 0x41; clearing the first check box and writing gives 0x40, so that box is bit
        // 0.
        All<CheckBox>(config).First().Checked = false;
        Click(config, "Write");
        Assert.Equal(0x40, Dev(0x6C, 0x02));

        SetDev(0x6C, 0x02, 0x05);
        Click(config, "Read");
        Assert.True(All<CheckBox>(config).First().Checked);
        Assert.True(All<CheckBox>(config).Skip(1).First().Checked);

        // Reset on the threshold box leaves 0xFF in register 0x01, which started at 0xA5.
        Click(Box("Alert Threshold"), "Reset");
        Assert.Equal(0xFF, Dev(0x6C, 0x01));

        Page("Charger");
        SetDev(0xD2, 0x06, 0x77);
        // Read Burst must pick up the value placed on the device after the page was shown.
        Click(Box("Charger Status"), "Read Burst");
        Assert.Contains("Charger status 0 | 0x77", Shown(Box("Charger Status")));

        // The first number field in Charger Settings is register 0x04 of the charger slave.
        All<TelneVo.Library.GUI.IntegerUpDown>(Box("Charger Settings")).First().Value = 0x3C;
        Click(Box("Charger Settings"), "Write Burst");
        Assert.Equal(0x3C, Dev(0xD2, 0x04));
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Job3_InterruptBox_ClearMaskMaskAllUnmaskAll()
    {
        StartConnected();
        Page("Interrupts");
        var flags = Box("Charger Interrupt Flags");
        var controls = All<InterruptBitControl>(flags);

        // Clear on the first flag control writes 0x01 to register 0x03.
        Click(controls[0], "Clear");
        Assert.Equal(0x01, Dev(0xD2, 0x03));

        // Mask on the second flag control sets 0x40 in register 0x02, and its button then reads
        // Unmask.
        Click(controls[1], "Mask");
        Assert.Equal(0x40, Dev(0xD2, 0x02));
        Assert.Contains("Unmask", All<Button>(controls[1]).Select(_b => _b.Text));

        // The box-wide Mask is told apart from the per-bit ones by its parent; it adds bit 0 to
        // the 0x40 already set, giving 0x41.
        All<Button>(flags).First(_b => _b.Text == "Mask" && !(_b.Parent is InterruptBitControl) && _b.Visible).PerformClick();
        Program_Harness.Pump(50);
        Assert.Equal(0x41, Dev(0xD2, 0x02));

        All<Button>(flags).First(_b => _b.Text == "Unmask" && !(_b.Parent is InterruptBitControl) && _b.Visible).PerformClick();
        Program_Harness.Pump(50);
        Assert.Equal(0x00, Dev(0xD2, 0x02));
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Job4_PageHeader_ReadWriteReset_AndAutoRead()
    {
        StartConnected();
        var charger = Page("Charger");
        var header = All<UIBoxPageHeader>(charger).Single();

        // Both values change on the device before the header's Read, which must refresh both
        // boxes.
        SetDev(0xD2, 0x06, 0x66);
        SetDev(0xD2, 0x04, 0x01);
        Click(header, "Read");
        Assert.Contains("Charger status 0 | 0x66", Shown(Box("Charger Status")));
        Assert.Contains("Charge current | 1 | 1", Shown(Box("Charger Settings")));

        // Sets the value held by the program only; the header's Write then sends it to register
        // 0x05.
        S("CHARGER")["CHG_CNFG_02"].IntValue = 0x2F;
        Click(header, "Write");
        Assert.Equal(0x2F, Dev(0xD2, 0x05));

        // Reset leaves 0x10 in register 0x04 and 0x20 in register 0x05.
        Click(header, "Reset");
        Assert.Equal(0x10, Dev(0xD2, 0x04));
        Assert.Equal(0x20, Dev(0xD2, 0x05));

        All<TelneVo.Library.GUI.EveryTimeBox>(header).Single().TimeValue = 100;
        Click(header, "Auto-Read");
        Assert.True(header.AutoReading);
        // Changed after auto-read has started, so only a timed read can show it in the box.
        SetDev(0xD2, 0x07, 0x99);
        Program_Harness.Pump(600);
        Assert.Contains("Charger status 1 | 0x99", Shown(Box("Charger Status")));
        Click(header, "Stop Auto-Read");
        Assert.False(header.AutoReading);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Job5_VersionBox_TextFromTitleAndFormat()
    {
        StartConnected();

        // The text joins the sample's title with the ID and revision read from DEVNAME 0x41, ID 4
        // Rev 1.
        Assert.Contains("TVX1000 ID 4 Rev 1", Shown(Box("Version")));
    }

    [Fact]
    public void Job6_NotConnected_ReadShowsMessage()
    {
        // Started without connecting, so the box's Read must answer with a message rather than
        // reach the device.
        h.Start();
        h.Expect<MsgBoxForm>(DialogResult.OK);

        Click(Box("Configuration"), "Read");

        // Single also proves that exactly one dialog appeared.
        Assert.Contains("not connected", h.Seen.Single(), StringComparison.OrdinalIgnoreCase);
        // The message leaves the main window open.
        Assert.False(h.Main.IsDisposed);
    }
}
