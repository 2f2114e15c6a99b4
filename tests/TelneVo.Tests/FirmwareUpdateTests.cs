using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Library;
using TelneVo.Setup;
using MsgBoxForm = TelneVo.Library.GUI.MsgBoxForm;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// FirmwareUpdateForm's jobs on the FTDI stand-in: a .bin of our own (8-byte header, 42-byte
/// session-start packet, 840-byte frames, 42-byte app-valid and session-end packets) is picked as
/// Open does and run with Start; a device file of our own makes the four slaves present.
/// </summary>
public class FirmwareUpdateTests : IDisposable
{
    // Top (0xCC) reads firmware v2.5, not busy (0xB1 = 0), CRC bytes 0x34 0x12 after app-valid.
    const string Device = "I2C CC 62=02 63=05 B2=34 B3=12\nI2C 50\nI2C D2\nI2C 6C FF=AA";

    readonly DateTime m_Started = DateTime.Now.AddSeconds(-1);
    readonly FirmwareUpdateForm m_Form = new FirmwareUpdateForm();

    public FirmwareUpdateTests()
    {
        m_Form.Show();
    }

    public void Dispose()
    {
        m_Form.Close();
        m_Form.Dispose();
        CmodComm.Current.ConnClose();
        foreach (var log in Logs())
            File.Delete(log);
    }

    static void Connect(string device)
    {
        var path = Path.Combine(Path.GetTempPath(), "telnevo-fwupdate-tests-device.txt");
        File.WriteAllText(path, device.Replace("\n", Environment.NewLine));
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
        CmodComm.Current.FTDIScan(CMOD.FTDIMPSSE);
        CmodComm.Current.ConnOpen(CMOD.FTDIMPSSE, 0);
    }

    /// <summary>A firmware file: header, session start, dataLength data bytes, app valid, session end.</summary>
    static byte[] Firmware(int dataLength)
    {
        var bytes = new byte[8 + 42 + dataLength + 42 + 42];
        new Random(dataLength).NextBytes(bytes);
        return bytes;
    }

    T Field<T>(string name) => (T)typeof(FirmwareUpdateForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Form);

    /// <summary>What Open does with the file chosen in its dialog.</summary>
    void Select(byte[] firmware)
    {
        var path = Path.Combine(Path.GetTempPath(), "telnevo-fwupdate-test.bin");
        File.WriteAllBytes(path, firmware);
        Field<OpenFileDialog>("m_file_dialog").FileName = path;
        Field<TextBox>("m_text_selected_filename").Text = path;
    }

    void ClickStart() => Field<Button>("m_btn_start").PerformClick();

    static void Pump(int ms)
    {
        var end = DateTime.Now.AddMilliseconds(ms);
        do Application.DoEvents(); while (DateTime.Now < end);
    }

    void WaitDone()
    {
        var end = DateTime.Now.AddSeconds(120);
        do Pump(50); while (m_Form.IsRunning && DateTime.Now < end);
        Pump(100);
    }

    string Shown => Field<TextBox>("m_textbox_log").Text;

    string[] Logs() => Directory.GetFiles(FileTool.GetStartUpDirectory(), "FirmwareUpdate_Log_*.txt")
        .Where(_f => File.GetLastWriteTime(_f) >= m_Started).ToArray();

    static byte[] Read(int slave, int register, int count) => CmodComm.Current.I2CReadBytes(slave, new byte[] { (byte)register }, count);

    [Fact]
    public void Start_WritesEveryBlock_ReportsProgressAndResult_AndSavesLog()
    {
        Connect(Device);
        var firmware = Firmware(840 + 100);
        Select(firmware);

        ClickStart();
        WaitDone();

        Assert.EndsWith("Completed. ( v2.5 / crc : 0x1234 )\r\n", Shown);
        var progress = Field<ProgressBar>("m_progress");
        Assert.Equal(firmware.Length, progress.Maximum);
        Assert.Equal(firmware.Length, progress.Value);

        // Every page of every block went to battvimon (0x50) behind 0x80; the last one stays there.
        var log = File.ReadAllText(Logs().Single());
        foreach (var block in new[] { (8, 42), (50, 256), (50 + 768, 72), (50 + 840, 100), (firmware.Length - 84, 42), (firmware.Length - 42, 42) })
            Assert.Contains("WR SLAVE 0x50 : 0x80 0x" + BitConverter.ToString(firmware, block.Item1, block.Item2).Replace("-", " 0x") + "\n", log);
        Assert.Equal(firmware.Skip(firmware.Length - 42).ToArray(), Read(0x50, 0x80, 42));
        Assert.Contains("Data Frame Start [ 2 / 2 ]", log);
        Assert.Contains("Firmware Update Completed", log);
    }

    [Fact]
    public void Stop_DuringUpdate_ReportsCancelled()
    {
        // The top slave reads busy (0xB1 = 0xFF), so the update waits there until Stop.
        Connect(Device.Replace("B2=34", "B1=FF B2=34"));
        Select(Firmware(840));

        ClickStart();
        Pump(1500);
        Assert.True(m_Form.IsRunning);
        ClickStart();
        WaitDone();

        Assert.EndsWith("Canceled.\r\n", Shown);
        Assert.Equal("Start", Field<Button>("m_btn_start").Text);
        Assert.Contains("Canceled to update", File.ReadAllText(Logs().Single()));
    }

    [Fact]
    public void Start_FileTooShort_RefusedWithInvalidLength_BeforeAnyDeviceWrite()
    {
        Connect(Device);
        Select(Firmware(0).Take(60).ToArray());

        string error = null;
        using (var timer = new Timer { Interval = 50 })
        {
            timer.Tick += (_s, _e) =>
            {
                var box = Application.OpenForms.OfType<MsgBoxForm>().FirstOrDefault();
                if (box == null)
                    return;
                error = box.Headline;
                box.Close();
            };
            timer.Start();
            ClickStart();
            WaitDone();
        }

        Assert.NotNull(error);
        Assert.EndsWith("Failed to update. (Invalid Length)\r\n", Shown);
        Assert.Equal(new byte[] { 0xAA }, Read(0x6C, 0xFF, 1));
    }

    [Fact]
    public void Start_NotConnected_Fails()
    {
        Select(Firmware(840));

        ClickStart();
        WaitDone();

        Assert.EndsWith("Failed to update.\r\n", Shown);
    }
}

/// <summary>Tools &gt; Firmware Update from the program's start, as ShowFirmwareUpdate offers it.</summary>
public class FirmwareUpdateMenuTests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();

    public void Dispose() => h.Dispose();

    [Fact]
    public void ShowFirmwareUpdate_ToolsEntryOpensTheForm()
    {
        // No data file, so no tool client, and no splash screen.
        AppData.UserConfigs.ProgramOpts.NoDataFile = true;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
        AppData.UserConfigs.ProgramConsts["SHOW FIRMWARE UPDATE"] = "TRUE";
        h.Start();

        var tools = h.Item("m_ToolsToolStripMenuItem");
        Assert.True(tools.Available);
        Assert.True(h.Item("m_firmwareUpdateToolStripMenuItem").Available);
        Assert.Contains(h.Field<ToolStripSeparator>("toolStripSeparator9"), tools.DropDownItems.Cast<ToolStripItem>());

        h.Expect<FirmwareUpdateForm>(DialogResult.Cancel);
        h.Click("m_firmwareUpdateToolStripMenuItem");
        Assert.Equal(0, h.Pending);
        Assert.Empty(h.Unexpected);
    }
}

