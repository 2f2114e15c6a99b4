/*
 * Drives the MD03 load-control channel the way a user would, but inside a plain form rather than
 * the main window. The constructor writes a device file naming the calibration EEPROM and the DAC,
 * loads the sample data into ProgramData and creates the LDCTL client. It then finds the single
 * DAC control and its algorithm panel by walking the control tree. Tests that talk to the device
 * call Connect first, and the not-connected test relies on the constructor leaving the link
 * closed. Dispose closes the link, tears down the data and restores the earlier device-file
 * variable, so later test classes see their own setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Devices;
using TelneVo.Extensions;
using TelneVo.Extensions.LDCTL;
using TelneVo.Extensions.MD03_LDCTL;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// The jobs of the MD03 load-control channel as the program runs them: the sample data file
/// loaded, the LDCTL tool client created and shown, the FTDI stand-in connected with a
/// calibration EEPROM at 0xAE and the channel's DAC (slave MD03) at 0x20.
/// </summary>
public class LoadControlTests : IDisposable
{
    /// <summary>
    /// Saved before the constructor overwrites it, so Dispose can put back whatever was set before,
    /// null included.
    /// </summary>
    readonly string m_OldDeviceFile = Environment.GetEnvironmentVariable("TELNEVO_DEVICE_FILE");
    readonly Form m_Form = new Form();
    readonly MD03_DACControl m_DAC;
    readonly LoadControlAlgo m_Algo;

    public LoadControlTests()
    {
        var path = Path.Combine(Path.GetTempPath(), "telnevo-ldctl-tests-device.txt");
        // Big-endian words at 0x0700 (0x0003), 0x0704 (0x0102), 0x0708 (0xFFFE) and 0x070C
        // (0x0108). The tests read the first pair as offset and gain of the 10 mA range and the
        // second pair as those of the other range.
        File.WriteAllLines(path, new[] { "I2C AE ADDR16 0700=00 0701=03 0704=01 0705=02 0708=FF 0709=FE 070C=01 070D=08", "I2C 20 ADDR16" });
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
        // The instance is not kept; only what its constructor sets up is used.
        new AppData(new string[0]);

        using (var loader = new DataLoad())
        {
            // Initialize must come first, because the slaves are then created from the header's
            // SlaveDescriptions.
            loader.OpenDataFile(DataFileDescriptor.MatchType("DAT"), Program_Harness.SamplePath);
            ProgramData.Current.Initialize(loader.HeaderTable);
            ProgramData.Current.Device.AddSlaves(loader.CreateSlaves(ProgramData.Current.Header.SlaveDescriptions));
            ProgramData.Current.ImportExtUIData(loader.ExtUIDataTables);
        }

        var client = ExtensionManager.CreateClient("LDCTL");
        client.Initialize();
        client.Dock = DockStyle.Fill;
        m_Form.Controls.Add(client);
        // Button.PerformClick does nothing unless the button can be selected, which needs the form
        // to be visible.
        m_Form.Show();

        // Single throws if the client holds no DAC control or several, so a changed layout fails
        // here in construction rather than inside a test.
        m_DAC = All(client).OfType<MD03_DACControl>().Single();
        m_Algo = All(m_DAC).OfType<LoadControlAlgo>().Single();
    }

    public void Dispose()
    {
        CmodComm.Current.ConnClose();
        m_Form.Dispose();
        ProgramData.Current.Deinitialize();
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", m_OldDeviceFile);
    }

    /// <summary>
    /// Depth-first, each control before its own children, so nested controls such as the
    /// LoadControlAlgo under the DAC control are reached.
    /// </summary>
    static IEnumerable<Control> All(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (var grandChild in All(child))
                yield return grandChild;
        }
    }

    /// <summary>
    /// Scans for FTDI MPSSE devices and opens the one at index 0, served from the device file
    /// written in the constructor.
    /// </summary>
    static void Connect()
    {
        CmodComm.Current.FTDIScan(CMOD.FTDIMPSSE);
        CmodComm.Current.ConnOpen(CMOD.FTDIMPSSE, 0);
    }

    /// <summary>
    /// Single throws unless exactly one button under the DAC control carries that text.
    /// </summary>
    void Click(string text)
    {
        All(m_DAC).OfType<Button>().Single(_button => _button.Text == text).PerformClick();
    }

    /// <summary>
    /// Reads one word at address from the named device, the EEPROM by default or "MD03" for the
    /// DAC. The tests use it to check what Save and the load current wrote.
    /// </summary>
    static int Word(int address, string device = "0xAE")
    {
        var driver = Device.Open(CmodComm.Current, device);
        driver.CommandAddress = address;
        return driver.ReadWord();
    }

    /// <summary>
    /// Runs with no connection, so these limits and Ciout 498002 hold before any device read.
    /// </summary>
    [Fact]
    public void ChannelTab_ShowsDACControlWithTheLimitsOfThe10mARange()
    {
        var tab = All(m_Form).OfType<ChannelTab>().Single();
        Assert.Equal("MD03", tab.ChannelName);
        Assert.Equal(0, m_Algo.MinCurrent_mA);
        Assert.Equal(10, m_Algo.MaxCurrent_mA);
        Assert.Contains(All(m_Algo).OfType<Label>(), _label => _label.Text == "Range: 0.000 ~ 10.000 mA");
        Assert.Equal("10mA Range", All(m_Algo).OfType<ToggleButton>().Single().Text);
        Assert.Equal(498002, m_DAC.CioutDec);
    }

    [Fact]
    public void RangeToggle_WritesTheGPIOAndSwitchesLimitsAndCalibration()
    {
        Connect();
        var toggle = All(m_Algo).OfType<ToggleButton>().Single();
        var pin = CmodComm.Current.GPIOGetInfo("K1");

        // Checking the toggle drives GPIO K1 high and switches to the other range: max 2560 mA,
        // Ciout 1996, and the gain and offset from 0x070C and 0x0708.
        toggle.Checked = true;
        Assert.Equal(CmodComm.PinState.High, pin.State);
        Assert.Equal(2560, m_Algo.MaxCurrent_mA);
        Assert.Equal(1996, m_DAC.CioutDec);
        Assert.Equal(0x0108, m_DAC.GainHex);
        Assert.Equal(0xFFFE, m_DAC.OfstHex);

        // Unchecking goes back to K1 low, the 10 mA limit and the first calibration pair.
        toggle.Checked = false;
        Assert.Equal(CmodComm.PinState.Low, pin.State);
        Assert.Equal(10, m_Algo.MaxCurrent_mA);
        Assert.Equal(0x0102, m_DAC.GainHex);
        Assert.Equal(0x0003, m_DAC.OfstHex);
    }

    /// <summary>
    /// Worked example: 498002 × 0.005 A = 2490.01; dividing by gain 0x0102/256 = 1.0078125 gives
    /// 2470.71; subtracting offset 3/256 = 0.0117 gives 2470.70, which rounds to 2471, the word
    /// expected at DAC address 0x0000.
    /// </summary>
    [Fact]
    public void SetLoadCurrent_WritesTheCodeOfTheCalibrationToTheDAC()
    {
        Connect();
        All(m_Algo).OfType<LookAndFeel.ADICheckBox>().Single().Checked = true;         // gain 0x0102, offset 0x0003 loaded
        var bar = All(m_Algo).OfType<TrackBar>().Single();
        bar.Value = 5000;                                               // 5 mA, 1000 steps per mA
        // Setting Value does not raise TrackBar.Scroll, so OnScroll is invoked by reflection to
        // run the handler that a user's drag would run.
        typeof(TrackBar).GetMethod("OnScroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });

        // Code = Ciout * I[A] / Gain - Offset
        Assert.Equal((int)Math.Round(498002 * 0.005 / (0x0102 / 256.0) - 0x0003 / 256.0), Word(0x0000, "MD03"));
    }

    /// <summary>
    /// The first Load confirms the constructor's EEPROM words. Save then writes gain to 0x0704 and
    /// offset to 0x0700, and the last Load, after both were zeroed, proves they come back from the
    /// device.
    /// </summary>
    [Fact]
    public void SaveAndLoad_WriteAndReadTheNVMEMWords()
    {
        Connect();
        Click("Load");
        Assert.Equal(0x0102, m_DAC.GainHex);
        Assert.Equal(0x0003, m_DAC.OfstHex);

        m_DAC.GainHex = 0x0123;
        // −1 is stored as the 16-bit word 0xFFFF, so it reads back as 0xFFFF, not −1.
        m_DAC.OfstHex = -1;
        Click("Save");
        Assert.Equal(0x0123, Word(0x0704));
        Assert.Equal(0xFFFF, Word(0x0700));

        m_DAC.GainHex = 0;
        m_DAC.OfstHex = 0;
        Click("Load");
        Assert.Equal(0x0123, m_DAC.GainHex);
        Assert.Equal(0xFFFF, m_DAC.OfstHex);
    }

    /// <summary>
    /// Connect is never called, so Load meets a closed link. The modal box blocks Click until it
    /// closes; the timer keeps ticking in the box's message loop, records its Detail and closes it,
    /// letting the test go on.
    /// </summary>
    [Fact]
    public void Load_NotConnected_ShowsTheMessage()
    {
        string shown = null;
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (_s, _e) =>
            {
                var box = Application.OpenForms.OfType<MsgBoxForm>().FirstOrDefault();
                if (box == null)
                    return;
                shown = box.Detail;
                box.Close();
            };
            timer.Start();
            Click("Load");
        }

        Assert.Equal("EEPROM is not connected.", shown);
        // GainHex keeps its initial 0, since nothing was loaded.
        Assert.Equal(0, m_DAC.GainHex);
    }
}
