using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Extensions.UIC_MICOM;
using MsgBoxForm = TelneVo.Library.GUI.MsgBoxForm;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// USBCPDParser as the UIC MICOM tool client joins it, from the program's start: Tools > UIC MICOM
/// on the sample data file, connected to the FTDI stand-in, whose UIC slave (0x4A) holds the
/// response the test places at OPCODE_R (0x51): the op code, the result byte, then 32-bit data
/// objects low byte first. Our data role is UFP and requests go to SOP, as the window starts.
/// </summary>
public class UICParserTests : IDisposable
{
    const int UicSlave = 0x4A, OpCodeWrite = 0x21, OpCodeRead = 0x51;

    readonly Program_Harness h = new Program_Harness();

    public UICParserTests()
    {
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose() => h.Dispose();

    /// <summary>
    /// Places the response, starts the program, connects, picks the op code in the tool window,
    /// clicks Run and gives the text shown.
    /// </summary>
    string Run(string opCodeName, int opCode, int result, params uint[] dataObjs)
    {
        var resp = new[] { opCode, result }.Concat(dataObjs.SelectMany(BitConverter.GetBytes).Select(_b => (int)_b));
        var device = Path.Combine(Path.GetTempPath(), "telnevo-uic-tests-device.txt");
        File.WriteAllLines(device, Program_Harness.AllSlaves.Split('\n').Concat(new[] { "I2C 4A " + string.Join(" ", resp.Select((_b, _i) => $"{OpCodeRead + _i:X2}={_b:X2}")) }));
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", device);
        h.Start();
        if (AppData.ProgramData.Device.Slaves.Public().Any(_s => _s.Address < 0))
            h.Expect<MsgBoxForm>(DialogResult.Yes);
        h.Expect<SyncDevForm>(DialogResult.Cancel);
        h.Click("m_ConnectToolStripMenuItem");
        Assert.True(CmodComm.Current.IsConnected, string.Join("; ", h.Seen));

        var item = h.Item("m_ToolsToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Single(_i => _i.Text == "UIC MICOM...");
        item.PerformClick();
        Program_Harness.Pump(200);
        var client = ((ExtServerWin)item.Tag).Clients.OfType<UICMICOM>().Single();
        T Find<T>(string name) where T : Control => client.Controls.Find(name, true).OfType<T>().Single();

        var opCodes = Find<ComboBox>("m_OpCodeComboBox");
        opCodes.SelectedItem = opCodes.Items.Cast<UICOpCode>().Single(_opCode => _opCode.Name == opCodeName);
        Find<Button>("m_RunButton").PerformClick();
        Assert.Equal(new[] { (byte)opCode }, CmodComm.Current.I2CReadBytes(UicSlave, new[] { (byte)OpCodeWrite }, 1));
        Assert.Empty(h.Unexpected);
        return Find<TextBox>("m_RespTextBox").Text.Replace(Environment.NewLine, "\n");
    }

    /// <summary>The op code's result byte: Result 2:0, CMDType 4:3, NoDataObj 7:5.</summary>
    static int Result(int result, int cmdType, int noDataObj) => result | cmdType << 3 | noDataObj << 5;

    [Fact]
    public void SwapResponse()
    {
        Assert.Equal("DR Swap:\nDone.", Run("DR Swap", 0x35, 1));
    }

    [Fact]
    public void DiscoverIdentityResponse()
    {
        // IDHeader: UFP product type 2 (bits 29:27), DFP product type 3 (bits 25:23), VID 0x1234.
        Assert.Equal("VDM Discover Identity:\nProduct type: 3 = DFP / Power Brick\nVendor ID: 0x1234\nProduct ID: 0x5678",
            Run("VDM Discover Identity", 0x41, Result(0, 1, 5), 0xFF00A041, 0x11801234, 0, 0x56780100, 0));
    }

    [Fact]
    public void DiscoverSVIDsResponse()
    {
        Assert.Equal("VDM Discover SVIDs:\nSVID: 0xFF01\nSVID: 0x8087\nSVID: 0x1234",
            Run("VDM Discover SVIDs", 0x43, Result(0, 1, 3), 0xFF00A043, 0xFF018087, 0x12340000));
    }

    [Fact]
    public void DiscoverModesResponse()
    {
        Assert.Equal("VDM Discover Modes:\nMode: 0x00000405", Run("VDM Discover Modes", 0x45, Result(0, 1, 2), 0xFF01A045, 0x00000405));
    }

    [Fact]
    public void ResponseWithNoDataObjects()
    {
        Assert.Equal("VDM Discover Identity: No data object received.", Run("VDM Discover Identity", 0x41, Result(0, 1, 0)));
    }
}
