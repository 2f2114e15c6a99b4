/*
 * Starts MainForm the way Program.Main does, on the sample data file and a device file of the
 * test's own. A 50 ms WinForms timer answers every modal dialog that opens. Each dialog is checked
 * against a queue of expected types. It gets its queued answer, or it is cancelled and recorded.
 * ProgramTests builds a fresh Program_Harness for each test and sets the device and data path
 * before calling Start. Dispose closes the window and the connection, then puts the user config
 * file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Cmod;
using MenuShortcut = TelneVo.Library.GUI.MenuShortcut;
using MsgBoxForm = TelneVo.Library.GUI.MsgBoxForm;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// Starts MainForm as Program.Main does (AppData from the arguments, then the window) on the
/// sample data file and a device file of our own, and answers its dialogs: each expected dialog
/// gets its answer, any other one is cancelled and recorded, so no test waits on a modal box.
/// The user config file is put back as it was at the end.
/// </summary>
public class Program_Harness : IDisposable
{
    static string ConfigPath => User.UserConfigs.Current.FilePath;
    /// <summary>
    /// Captured when the harness is built. It is null when no file exists, and then Dispose leaves
    /// the reset file in place instead of writing old text back.
    /// </summary>
    readonly string m_SavedConfig = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
    /// <summary>
    /// One slave per line. Device turns each '\n' into Environment.NewLine, and UICParserTests
    /// splits on '\n' to add a line of its own.
    /// </summary>
    public const string AllSlaves = "I2C 6C 00=02 01=FF 02=00 03=41\nI2C 16 00=01\nI2C CC\nI2C D2 00=05\nI2C 50 00=80\nI2C A0";

    /// <summary>
    /// A WinForms timer ticks through the message loop. A modal dialog's ShowDialog runs its own
    /// loop, so answer still runs while the code under test is blocked in that call.
    /// </summary>
    readonly Timer m_Timer = new Timer { Interval = 50 };
    /// <summary>
    /// Only the head of the queue is checked. Expectations must be queued in the order the dialogs
    /// appear. A dialog of another type is cancelled while the head stays queued.
    /// </summary>
    readonly Queue<Tuple<Type, Func<Form, DialogResult>>> m_Expected = new Queue<Tuple<Type, Func<Form, DialogResult>>>();
    /// <summary>
    /// A form whose DialogResult is already set can stay open and visible until its loop ends. This
    /// set keeps it from being answered or recorded again on a later tick.
    /// </summary>
    readonly HashSet<Form> m_Answered = new HashSet<Form>();
    public readonly List<string> Seen = new List<string>();
    public readonly List<string> Unexpected = new List<string>();
    public readonly List<string> SplashMessages = new List<string>();
    public MainForm Main;

    public Program_Harness()
    {
        m_Timer.Tick += (_s, _e) => answer();
        m_Timer.Start();
    }

    public static string SamplePath
    {
        get
        {
            var beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelneVo.DAT");
            // Falls back to the project's data folder five directories above the test output.
            return File.Exists(beside) ? beside
                : Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TelneVo/Data/TelneVo.DAT"));
        }
    }

    /// <summary>Writes the device file the stand-ins read ('\n' between slaves).</summary>
    public static void Device(string lines)
    {
        var path = Path.Combine(Path.GetTempPath(), "telnevo-mainform-tests-device.txt");
        File.WriteAllText(path, lines.Replace("\n", Environment.NewLine));
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
    }

    /// <summary>The next modal dialog of type T gets answer (after act, if given).</summary>
    public Program_Harness Expect<T>(DialogResult answer, Action<T> act = null) where T : Form
    {
        // act runs before the answer is returned, so it can set the dialog's controls (as the
        // InfoForm test ticks a box) before the dialog closes.
        m_Expected.Enqueue(Tuple.Create(typeof(T), (Func<Form, DialogResult>)(_form => { act?.Invoke((T)_form); return answer; })));
        return this;
    }

    public int Pending => m_Expected.Count;

    void answer()
    {
        // A message is added only when it differs from the last one recorded. Repeated ticks add
        // nothing, and a message shown for less than one tick can be missed.
        foreach (var splash in Application.OpenForms.OfType<SplashScreenForm>().Where(_f => _f.ShowMessage))
            if (SplashMessages.LastOrDefault() != splash.Message) SplashMessages.Add(splash.Message);

        // ToArray takes a snapshot because setting DialogResult closes the form, which changes
        // OpenForms during the loop.
        foreach (var form in Application.OpenForms.Cast<Form>().Where(_f => _f.Modal && _f.Visible && !m_Answered.Contains(_f)).ToArray())
        {
            m_Answered.Add(form);
            // For example "MsgBoxForm: File Not Found | Could not find data file ...", which the
            // missing-file test matches with StartsWith.
            var text = form.GetType().Name + ((form is MsgBoxForm box) ? ": " + box.Headline + " | " + box.Detail : "");
            Seen.Add(text);
            if (m_Expected.Count > 0 && m_Expected.Peek().Item1.IsInstanceOfType(form))
                form.DialogResult = m_Expected.Dequeue().Item2(form);
            else
            {
                Unexpected.Add(text);
                form.DialogResult = DialogResult.Cancel;
            }
        }
    }

    /// <summary>Program.Main's start: AppData from args, then MainForm shown and loaded.</summary>
    public MainForm Start(params string[] args)
    {
        // Cleared first, so an earlier start with "EngMode" in the shared configs does not carry
        // into this one.
        AppData.UserConfigs.ExecParams.EngMode = false;
        new AppData(args);
        Main = new MainForm();
        Main.Show();
        // Gives the window's load, and any dialog it opens, 100 ms of message processing before
        // returning.
        Pump(100);
        return Main;
    }

    public static void Pump(int ms)
    {
        var end = DateTime.Now.AddMilliseconds(ms);
        // The do-while pumps at least once, even for 0 ms.
        do Application.DoEvents(); while (DateTime.Now < end);
    }

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field fails with a
    /// NullReferenceException.
    /// </summary>
    public T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);

    public ToolStripMenuItem Item(string name) => Field<ToolStripMenuItem>(name);

    /// <summary>Clicks the menu item and lets the window settle.</summary>
    public void Click(string name)
    {
        Item(name).PerformClick();
        Pump(100);
    }

    public static string SavedConfig => File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : "";

    public void Dispose()
    {
        // Stopped first, so no dialog gets answered while the window closes.
        m_Timer.Stop();
        if (Main != null && !Main.IsDisposed)
        {
            Main.Close();
            Main.Dispose();
        }
        Pump(50);
        m_Timer.Dispose();
        CmodComm.Current.ConnClose();
        // The reset is saved before the old text is restored, so without a prior file the run's
        // defaults remain.
        User.UserConfigs.Current.ResetAndSave();
        if (m_SavedConfig != null) File.WriteAllText(ConfigPath, m_SavedConfig);
    }
}

public class ProgramTests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();

    public ProgramTests()
    {
        Program_Harness.Device(Program_Harness.AllSlaves);
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = false;
    }

    public void Dispose() => h.Dispose();

    [Fact]
    public void Start_SplashShowsProgress_ThenMainWindowWithProduct()
    {
        var main = h.Start();

        Assert.Equal("TVX1000 Fuel Gauge and Charger EV Kit", main.Text);
        Assert.Contains("Postprocessing loaded data ...", h.SplashMessages);
        Assert.Contains("Starting up program ...", h.SplashMessages);
        Assert.Empty(Application.OpenForms.OfType<SplashScreenForm>());
        Assert.Equal("Ready", main.StatusMessage);
        Assert.True(main.StatusStripVisible);
        Assert.True(h.Field<MenuShortcut>("m_MenuShortcut").Visible);
        Assert.Contains(AppData.ProgramData.Device.Slaves, _s => _s.Name == "FG");
        Assert.False(h.Item("m_ConnectSocketToolStripMenuItem").Available);
        Assert.False(h.Item("m_AdminToolStripMenuItem").Available);
        Assert.True(h.Item("m_ConnectToolStripMenuItem").Enabled);
        Assert.False(h.Item("m_DisconnectToolStripMenuItem").Enabled);
        Assert.False(h.Item("m_SynchronizeToolStripMenuItem").Enabled);
        Assert.Empty(h.Unexpected);
    }

    [Fact]
    public void Start_EngMode_TitleAndSocketEntry()
    {
        var main = h.Start("EngMode");

        Assert.Equal("TVX1000 Fuel Gauge and Charger EV Kit (Engineer Mode)", main.Text);
        Assert.True(h.Item("m_ConnectSocketToolStripMenuItem").Available);
    }

    [Fact]
    public void Start_DataFileMissingOrBroken_ReportsAndCloses()
    {
        AppData.UserConfigs.ProgramOpts.DataFilePath = Path.Combine(Path.GetTempPath(), "no-such-file.DAT");
        h.Expect<MsgBoxForm>(DialogResult.OK);

        var main = h.Start();

        // Single fails if the missing data file raised more than one dialog.
        Assert.StartsWith("MsgBoxForm: File Not Found | Could not find data file", h.Seen.Single());
        Assert.False(main.Visible);
        Assert.True(main.IsDisposed || !Application.OpenForms.Cast<Form>().Contains(main));

        // A slave of the data file that cannot be made is reported too, not passed over.
        AppData.UserConfigs.ProgramOpts.DataFilePath = DataLoadTests.WriteDataFile("ADDR=6C");
        h.Expect<MsgBoxForm>(DialogResult.OK);

        main = h.Start();

        // Seen still holds the first start's dialog, so only the last entry belongs to this start.
        Assert.Contains("NAME key is not found.", h.Seen.Last());
        Assert.True(main.IsDisposed || !Application.OpenForms.Cast<Form>().Contains(main));
    }

    [Fact]
    public void DisabledSplash_FromInformation_IsSavedAndHonoured()
    {
        var main = h.Start();
        // Queued before the message is sent, because the WndProc call blocks inside the InfoForm's
        // modal loop until the timer answers it.
        h.Expect<InfoForm>(DialogResult.OK, _info => _info.Controls.Find("m_CheckBoxDisSplashScr", true).OfType<CheckBox>().Single().Checked = true);

        // The system menu's Information entry (WM_SYSCOMMAND, id 3).
        var message = Message.Create(main.Handle, 0x0112, (IntPtr)3, IntPtr.Zero);
        // WndProc is protected, so it is reached by reflection and runs synchronously on this
        // thread.
        typeof(MainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { message });

        Assert.Equal(0, h.Pending);
        Assert.Contains("DISABLE SPLASH SCREEN = TRUE", Program_Harness.SavedConfig);
        main.Close();
        main.Dispose();

        // Cleared so that only the second start's splash would show up here. An empty list means
        // no splash was shown.
        h.SplashMessages.Clear();
        h.Start();
        Assert.Empty(h.SplashMessages);
        Assert.Equal("Ready", h.Main.StatusMessage);
    }
}
