/*
 * Runs MainForm's Device, Options, File and Help menu jobs end to end. Each test starts the
 * program on the sample data file, writes a device file from the loaded slave list, sets up the
 * dialogs it expects and clicks menu items by name. It then checks the connection, the register
 * values read back and which items are enabled. Slaves with a negative address are off the I2C
 * bus, so an I2C connect first meets a confirmation box for them and then the sync dialog; the
 * helpers set up expectations in that order. The socket tests run a DeviceServer on a port chosen
 * at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DeviceEmulator;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Setup;
using Xunit;
using MsgBoxForm = TelneVo.Library.GUI.MsgBoxForm;

namespace TelneVo.Tests;

/// <summary>
/// The Device, Options, File and Help jobs of MainForm, each from the program's start on the
/// sample data file and the stand-ins, with their dialogs answered by the harness.
/// </summary>
public class MainFormTests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();

    public MainFormTests()
    {
        // Set before any test calls Start, so the program opens the sample file without a splash
        // screen.
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose() => h.Dispose();

    /// <summary>A device file with every I2C slave of the data present, the ID register matching, except the named one.</summary>
    static void DeviceOfSample(string absent = null)
    {
        // Reads the loaded slave list, so it only works after Start. Negative addresses are
        // skipped because those slaves are not on the I2C bus, and absent leaves one more slave
        // out. FG gets registers 02=C4 and 03=41; the tests later expect 0xC4 as its CONFIG value.
        var lines = AppData.ProgramData.Device.Slaves.Where(_s => _s.Address >= 0 && _s.Name != absent)
            .Select(_s => "I2C " + _s.Address.ToString("X2") + (_s.Name == "FG" ? " 02=C4 03=41" : ""));
        Program_Harness.Device(string.Join("\n", lines));
    }

    static bool Connected => CmodComm.Current.IsConnected;

    /// <summary>
    /// Reads the value the program holds, not the device, and throws unless there is exactly one FG
    /// slave with one CONFIG register.
    /// </summary>
    int FGConfig => AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == "FG").Registers.Single(_r => _r.Name == "CONFIG").IntValue;

    /// <summary>
    /// Connect's dialogs: slaves off the I2C bus (an SPMI-only slave) are absent there, so that
    /// question is answered Yes; then the sync choice, with the absent slaves unchecked.
    /// </summary>
    void ExpectConnect(DialogResult sync)
    {
        // Only public slaves with a negative address cannot be found on I2C, so the confirmation
        // box is expected only when one exists; Yes goes on without them.
        if (AppData.ProgramData.Device.Slaves.Public().Any(_s => _s.Address < 0))
            h.Expect<MsgBoxForm>(DialogResult.Yes, _box => Assert.StartsWith("Could not confirm", _box.Headline));
        ExpectSync(sync);
    }

    void ExpectSync(DialogResult sync)
    {
        // Unchecks every slave that was not probed on the bus, so the sync is asked to read only
        // slaves the device file holds.
        h.Expect<SyncDevForm>(sync, _form =>
        {
            var list = _form.Controls.Find("m_CheckedListBoxSlaves", true).OfType<CheckedListBox>().Single();
            for (var i = 0; i < list.Items.Count; i++)
                if (!AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == list.Items[i].ToString()).Probed)
                    list.SetItemChecked(i, false);
        });
    }

    [Fact]
    public void Connect_ReadsChosenSlaves_ThenDisconnectAndConnectAgain()
    {
        h.Start();
        DeviceOfSample();
        ExpectConnect(DialogResult.OK);

        h.Click("m_ConnectToolStripMenuItem");

        Assert.True(Connected, string.Join("; ", h.Seen));
        Assert.Equal(CMOD.FTDIMPSSE, CmodComm.Current.ConnectedCMOD);
        // 0xC4 is FG's register 02 in the device file, so this proves the sync read reached the
        // program's data.
        Assert.Equal(0xC4, FGConfig);
        Assert.False(h.Item("m_ConnectToolStripMenuItem").Enabled);
        Assert.True(h.Item("m_DisconnectToolStripMenuItem").Enabled);
        Assert.True(h.Item("m_SynchronizeToolStripMenuItem").Enabled);

        // After Disconnect, Connect is enabled again and Synchronize is disabled. Reconnecting
        // with Cancel at the sync dialog still leaves the link open.
        h.Click("m_DisconnectToolStripMenuItem");
        Assert.False(Connected);
        Assert.True(h.Item("m_ConnectToolStripMenuItem").Enabled);
        Assert.False(h.Item("m_SynchronizeToolStripMenuItem").Enabled);

        ExpectConnect(DialogResult.Cancel);
        h.Click("m_ConnectToolStripMenuItem");
        Assert.True(Connected);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Connect_AbsentSlave_AsksAndNoLeavesDisconnected()
    {
        h.Start();
        // TOP is left out of the device file, so connecting names it in a question. No leads to a
        // second box saying access was denied, and the link stays closed.
        DeviceOfSample("TOP");
        h.Expect<MsgBoxForm>(DialogResult.No, _box => Assert.Contains("TOP", _box.Detail));
        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Contains("denied", _box.Detail));

        h.Click("m_ConnectToolStripMenuItem");

        Assert.False(Connected);
        Assert.Equal(0, h.Pending);
        Assert.True(h.Item("m_ConnectToolStripMenuItem").Enabled);
    }

    [Fact]
    public void Synchronize_OnItsOwn_ReadsTheDeviceAgain()
    {
        h.Start();
        DeviceOfSample();
        ExpectConnect(DialogResult.Cancel);
        h.Click("m_ConnectToolStripMenuItem");
        Assert.True(Connected);
        // Checked first, so the later 0x7C can only have come from the Synchronize read.
        Assert.NotEqual(0x7C, FGConfig);

        // Writes 0x7C straight to register 02 of the FG slave at 0x6C, bypassing the program; only
        // a fresh read can bring it into FGConfig.
        CmodComm.Current.I2CWriteBytes(0x6C, new byte[] { 0x02, 0x7C });
        ExpectSync(DialogResult.OK);
        h.Click("m_SynchronizeToolStripMenuItem");

        Assert.Equal(0x7C, FGConfig);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Socket_Cancel_DoesNotConnect()
    {
        h.Start("EngMode");
        h.Expect<SocketConnForm>(DialogResult.Cancel);

        h.Click("m_ConnectSocketToolStripMenuItem");

        Assert.False(Connected);
        // Only the socket dialog appeared, so cancelling it ends the job with no further box.
        Assert.Equal(new[] { "SocketConnForm" }, h.Seen);
    }

    [Fact]
    public void Socket_ConnectsToEmulatorOnce_AtTheTypedPort()
    {
        h.Start("EngMode");
        DeviceOfSample();
        // Built with port 0 and its Port read after Start, so the test types whatever port the
        // server actually listens on.
        using (var server = new DeviceServer(0))
        {
            server.Start();
            // Only address and port are typed. OK then leads to the same connect dialogs as the
            // FTDI path.
            h.Expect<SocketConnForm>(DialogResult.OK, _form => { _form.Address = "127.0.0.1"; _form.Port = server.Port.ToString(); });
            ExpectConnect(DialogResult.OK);

            h.Click("m_ConnectSocketToolStripMenuItem");

            Assert.True(Connected, string.Join("; ", h.Seen));
            Assert.Equal(CMOD.SOCKET, CmodComm.Current.ConnectedCMOD);
            // FG's 0xC4 arriving over the socket link shows that the emulator answered the sync
            // reads.
            Assert.Equal(0xC4, FGConfig);
            Assert.Empty(h.Unexpected);
        }
    }

    [Fact]
    public void Socket_Refused_ReportsAndStaysDisconnected()
    {
        h.Start("EngMode");
        int port;
        // The server starts and is disposed at once, leaving a port number that nothing should be
        // listening on when the click comes.
        using (var server = new DeviceServer(0)) { server.Start(); port = server.Port; }
        h.Expect<SocketConnForm>(DialogResult.OK, _form => _form.Port = port.ToString());
        // The refusal is reported in a box titled Connect via Socket, after which the socket item
        // must still be enabled.
        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Equal("Connect via Socket", _box.Text));

        h.Click("m_ConnectSocketToolStripMenuItem");

        Assert.False(Connected);
        Assert.Equal(0, h.Pending);
        Assert.True(h.Item("m_ConnectSocketToolStripMenuItem").Enabled);
    }

    [Fact]
    public void Spmi_ShownBySetting_ConnectsTheSpmiSlaves()
    {
        // SHOW SPMI INTERFACE is overridden to FALSE before Start, and the check ties the item's
        // availability to ShowSPMIInterface rather than to a fixed value.
        AppData.UserConfigs.ProgramConsts.Override(new[] { new KeyValuePair<string, string>("SHOW SPMI INTERFACE", "FALSE") });
        h.Start();
        Assert.Equal(AppData.UserConfigs.ProgramConsts.ShowSPMIInterface, h.Item("m_ConnectSPMIToolStripMenuItem").Available);
        // Names of the slaves with negative addresses, reached only over SPMI; each must be probed
        // after the connect.
        var spmi = AppData.ProgramData.Device.Slaves.Where(_s => _s.Address < 0).Select(_s => _s.Name).ToArray();
        // The device file holds one SPMI entry and no I2C slaves.
        Program_Harness.Device("SPMI 04 0000=12");
        ExpectSync(DialogResult.Cancel);

        h.Click("m_ConnectSPMIToolStripMenuItem");

        Assert.True(Connected, string.Join("; ", h.Seen));
        Assert.Equal(CMOD.SPMI, CmodComm.Current.ConnectedCMOD);
        Assert.All(spmi, _name => Assert.True(AppData.ProgramData.Device.Slaves.Single(_s => _s.Name == _name).Probed));
        Assert.True(h.Unexpected.Count == 0, string.Join("; ", h.Seen));
    }

    [Fact]
    public void Log_EnableAndShow_ListsTransfers()
    {
        h.Start();
        DeviceOfSample();
        // Enabling the logger saves the choice to the user config at once and enables Show.
        h.Click("m_EnableCmodLogToolStripMenuItem");
        Assert.Contains("USE CMODCOMM LOGGER = TRUE", Program_Harness.SavedConfig);
        Assert.True(h.Item("m_ShowCmodLogToolStripMenuItem").Enabled);

        h.Click("m_ShowCmodLogToolStripMenuItem");
        var log = h.Field<CmodCommLogForm>("m_CmodCommLogForm");
        Assert.True(log.Visible);
        Assert.True(h.Item("m_ShowCmodLogToolStripMenuItem").Checked);

        ExpectConnect(DialogResult.OK);
        h.Click("m_ConnectToolStripMenuItem");
        Program_Harness.Pump(200);
        // The wait lets the log form catch up before its line count is checked; a connect plus
        // sync must produce more than ten lines.
        Assert.True(log.LogText.Split('\n').Length > 10, log.LogText);

        // Clicking Enable again turns logging off: the log form hides, Show is disabled and
        // CmodComm stops logging.
        h.Click("m_EnableCmodLogToolStripMenuItem");
        Assert.False(log.Visible);
        Assert.False(h.Item("m_ShowCmodLogToolStripMenuItem").Enabled);
        Assert.False(CmodComm.Current.LogEnabled);
    }

    [Fact]
    public void Shortcuts_HiddenAndSaved_ThenExit()
    {
        var main = h.Start();
        var bar = h.Field<Control>("m_MenuShortcut");
        Assert.True(bar.Visible);

        // Hiding the shortcut bar is written to the user config straight away, not only at exit.
        h.Click("m_ShowMenuShortcutsToolStripMenuItem");
        Assert.False(bar.Visible);
        Assert.Contains("SHOW MENU SHORTCUTS = FALSE", Program_Harness.SavedConfig);

        // Exit both hides the main form and drops it from Application.OpenForms.
        h.Click("m_ExitToolStripMenuItem");
        Assert.False(main.Visible);
        Assert.DoesNotContain(main, Application.OpenForms.Cast<Form>());
    }

    [Fact]
    public void About_ShowsTheSplashAsBox()
    {
        h.Start();
        // About reuses the splash screen form with the title About and no message, answered with
        // OK.
        h.Expect<SplashScreenForm>(DialogResult.OK, _about =>
        {
            Assert.Equal("About", _about.Text);
            Assert.False(_about.ShowMessage);
        });

        h.Click("m_AboutToolStripMenuItem");

        Assert.Equal(0, h.Pending);
    }
}
