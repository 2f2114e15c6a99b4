/*
 * Starts the program with a device that adds an I2C slave at 4A and an SPMI slave 04 whose
 * register 0000 holds 5A. It connects via SPMI unless told not to, then opens the CMod Advanced UI
 * window and keeps its SPMI page. Open must run first, because it sets m_Page, which every field
 * helper searches. Execute fills the page's fields and clicks Execute; Log, Result and RxData then
 * read what the page shows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Extensions.CMODAdvUI;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// The CMod Advanced UI tool window from the program's start: Device > Connect via SPMI on
/// the sample data file (its USRCFGOVR shows the SPMI entry), the SPMI stand-in holding slave 4,
/// then Options > CMod Advanced UI with its SPMI page.
/// </summary>
public class CmodAdvUITests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();
    /// <summary>
    /// Null until Open sets it; Find, Log, Result and RxData all throw before that.
    /// </summary>
    SPMIPage m_Page;

    public CmodAdvUITests()
    {
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose() => h.Dispose();

    /// <summary>Starts the program, connects via SPMI unless told not to, opens the window.</summary>
    void Open(bool connect = true)
    {
        // Set before Start so that the connect made afterwards finds the added slaves.
        Program_Harness.Device(Program_Harness.AllSlaves + "\nI2C 4A\nSPMI 04 0000=5A");
        h.Start();
        if (connect)
        {
            // Connecting opens the sync dialog, answered with Cancel so the connect can finish.
            h.Expect<SyncDevForm>(DialogResult.Cancel);
            h.Click("m_ConnectSPMIToolStripMenuItem");
            // On failure the message lists the dialogs seen, to show what stopped the connect.
            Assert.True(CmodComm.Current.IsConnected, string.Join("; ", h.Seen));
        }
        h.Item("m_OptionsToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Single(_i => _i.Text == "CMod Advanced UI...").PerformClick();
        Program_Harness.Pump(200);
        // The window is taken from the main form's m_CmodAdvUIForm field.
        var win = h.Field<ExtServerWin>("m_CmodAdvUIForm");
        Assert.True(win.Visible);
        Assert.Equal("CMod Advanced UI", win.Text);
        m_Page = win.Controls.Find("SPMIPage", true).OfType<SPMIPage>().Single();
    }

    T Find<T>(string name) where T : Control => m_Page.Controls.Find(name, true).OfType<T>().Single();

    /// <summary>
    /// The log text sits in a RichTextBox two levels inside the TextLogBox, found through each
    /// child's own controls.
    /// </summary>
    string Log => Find<TextLogBox>("m_SPMIGeneralCmdTextLogBox").Controls.OfType<Control>().SelectMany(_c => _c.Controls.OfType<RichTextBox>()).Single().Text;

    /// <summary>
    /// Null while the label is hidden, so tests can tell "no result shown" from PASS or FAIL.
    /// </summary>
    string Result => Find<Label>("m_LabelResult").Visible ? Find<Label>("m_LabelResult").Text : null;

    /// <summary>Types the address, picks the command, fills its fields and clicks Execute.</summary>
    void Execute(string address, string command, int cmd, string txData = null, int rxLen = 1)
    {
        Find<TextBox>("m_TextBoxAddress").Text = address;
        var commands = Find<TelneVo.Library.GUI.ComboBox>("m_ComboBoxCommand");
        // Matching the name plus "(" keeps "SPMIExtendedRegisterWrite" from also matching
        // "SPMIExtendedRegisterWriteLong(...)", which would make Single throw.
        commands.SelectedItem = commands.Items.Cast<object>().Single(_c => _c.ToString().StartsWith(command + "("));
        Find<ByteComboBox>("m_ComboBoxCmdByte").SelectedNumber = cmd;
        Find<TextBox>("m_TextBoxTxData").Text = txData ?? "";
        Find<IntegerUpDown>("m_NumericUpDownRxLen").Value = rxLen;
        Find<LookAndFeel.ADIButton>("m_ButtonExecute").PerformClick();
        Program_Harness.Pump(50);
    }

    string RxData => Find<TextBox>("m_TextBoxRxData").Text;

    [Fact]
    public void OptionsCmod_OpensSPMIPage_ProbesTypedAddress()
    {
        Open();

        Assert.Equal("SPMI", m_Page.PageTitle);
        Assert.Equal(new[] { "General Commands" }, m_Page.SubPageKeys);
        var probe = Find<LookAndFeel.ADIButton>("m_ButtonProbe");
        var answer = Find<Label>("m_LabelProbeResult");
        // The address box takes hex with or without 0x: 0x4 is the emulated slave, 5 has none.
        foreach (var typed in new[] { Tuple.Create("0x4", "Present"), Tuple.Create("5", "Absent") })
        {
            Find<TextBox>("m_TextBoxAddress").Text = typed.Item1;
            probe.PerformClick();
            // Probing disables the button until it answers, so this waits up to 40 × 50 ms = 2 s
            // for it to come back.
            for (var i = 0; i < 40 && !probe.Enabled; i++) Program_Harness.Pump(50);
            Assert.Equal(typed.Item2, answer.Text);
        }
        Assert.True(Find<TelneVo.Library.GUI.TabControl>("m_TabControlSPMI").Enabled);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void GeneralCommands_ExecuteOnEmulatedSlave_WriteThenReadReturnsBytes()
    {
        Open();

        Execute("0x4", "SPMIExtendedRegisterWrite", 0x10, "0x112233");
        Assert.Equal("PASS", Result);
        Assert.Contains("SPMIExtendedRegisterWrite(0x4, 0x10, 0x11 0x22 0x33) -> Success: Device accepted", Log);

        Execute("0x4", "SPMIExtendedRegisterRead", 0x10, rxLen: 3);
        Assert.Equal("PASS", Result);
        Assert.Equal("0x11 0x22 0x33", RxData);
        Assert.Contains("SPMIExtendedRegisterRead(0x4, 0x10) -> 0x11 0x22 0x33", Log);

        // A command value wider than one byte, 0x1234, is logged high byte first as "0x12 0x34"
        // and labelled as a 16-bit command.
        Execute("0x4", "SPMIExtendedRegisterWriteLong", 0x1234, "0xA5B6");
        Assert.Equal("PASS", Result);
        Assert.Equal("16-bit command", Find<Label>("m_LabelCommandBits").Text);
        Assert.Contains("SPMIExtendedRegisterWriteLong(0x4, 0x12 0x34, 0xA5 0xB6) -> Success: Device accepted", Log);

        Execute("0x4", "SPMIExtendedRegisterReadLong", 0x1234, rxLen: 2);
        Assert.Equal("PASS", Result);
        Assert.Equal("0xA5 0xB6", RxData);

        Execute("0x4", "SPMIMasterWrite", 0x20, "0x7E");
        Assert.Equal("PASS", Result);
        Assert.Contains("SPMIMasterWrite(0x4, 0x20, 0x7E) -> Success: Device accepted", Log);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void EmptyOrOutOfRangeField_ShowsFailOrMarksField()
    {
        Open();

        // An empty TX field still runs the command, which fails and logs empty data.
        Execute("0x4", "SPMIMasterWrite", 0x20, "");
        Assert.Equal("FAIL", Result);
        Assert.Contains("SPMIMasterWrite(0x4, 0x20, ) -> ", Log);

        Execute("0x4", "SPMIExtendedRegisterRead", 0x10, rxLen: 99);
        // A receive length of 99 is clamped to the field's maximum of 16.
        Assert.Equal(16, Find<IntegerUpDown>("m_NumericUpDownRxLen").Value);

        var before = Log;
        // Address 0x10 is outside the field's range: the box turns pink and nothing runs, so no
        // result shows and the log is unchanged.
        Execute("0x10", "SPMIExtendedRegisterWrite", 0x10, "0x01");
        Assert.Null(Result);
        Assert.Equal(before, Log);
        Assert.Equal(System.Drawing.Color.Pink, Find<TextBox>("m_TextBoxAddress").BackColor);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void NotConnected_PageShowsMessage_CommandFails()
    {
        Open(connect: false);

        // Without a connection Execute shows exactly this message box and no result.
        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Equal("Command module is not connected.", _box.Detail));
        Execute("0x4", "SPMIExtendedRegisterWrite", 0x10, "0x01");
        Assert.Equal(0, h.Pending);
        Assert.Null(Result);

        // Run directly, outside the page, the command fails and reports the reason in UserOutput.
        var command = new SPMICmdExtendedRegisterRead { ExeArgAddress = 4, ExeArgCmdBuf = new byte[] { 0x10 }, ExeArgCmdByteLen = 1, ExeArgRdLen = 1 };
        Assert.False(command.Execute());
        Assert.Equal("Failure: Command module not connected", command.UserOutput);
        Assert.Empty(h.Unexpected);
    }
}
