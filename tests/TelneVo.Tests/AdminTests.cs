/*
 * Drives the engineer-mode Admin menu and the Job Manager through the started main form, with the
 * emulated device holding all slaves and the sample file set as the data file. Each test writes
 * its files (plain XML copies, a converted file, a copied data file, a publish target) into its
 * own temporary folder. Dispose closes the harness, restores the working directory and deletes
 * that folder. Most tests click a menu item and read the form it opened through Open and Find. The
 * Publish As check and the compress and encrypt checks call library code directly.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Release;
using TelneVo.Setup;
using Xunit;

namespace TelneVo.Tests;

/// <summary>
/// The Admin menu (engineer mode) and File > Job Manager, each job from the program's start on
/// the sample data file, with the harness of ProgramTests answering the dialogs.
/// </summary>
public class AdminTests : IDisposable
{
    readonly Program_Harness h = new Program_Harness();
    /// <summary>
    /// The fresh Guid in "N" form (32 hex digits, no dashes) keeps each test instance's folder
    /// apart, so the recursive delete in Dispose removes only this test's files.
    /// </summary>
    readonly string m_Folder = Path.Combine(Path.GetTempPath(), "telnevo-admin-tests-" + Guid.NewGuid().ToString("N"));
    readonly string m_SavedDirectory = Directory.GetCurrentDirectory();

    public AdminTests()
    {
        Directory.CreateDirectory(m_Folder);
        Program_Harness.Device(Program_Harness.AllSlaves);
        // Set before any test calls Start, so the program opens the sample file and shows no
        // splash screen.
        AppData.UserConfigs.ProgramOpts.DataFilePath = Program_Harness.SamplePath;
        AppData.UserConfigs.ProgramOpts.DisableSplashScreen = true;
    }

    public void Dispose()
    {
        h.Dispose();
        // Restored before the delete, because Windows will not delete a folder that is still the
        // process's current directory.
        Directory.SetCurrentDirectory(m_SavedDirectory);
        Directory.Delete(m_Folder, true);
    }

    static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().Last();

    /// <summary>
    /// Searches all nested controls; Single throws on zero or several matches, so a renamed or
    /// duplicated control fails the test.
    /// </summary>
    static T Find<T>(Control parent, string name) where T : Control => parent.Controls.Find(name, true).OfType<T>().Single();

    /// <summary>
    /// Reads the sample with its schema and writes it back as schema-less DataSet XML. With
    /// withHeader false the header table is dropped, which gives the file that conversion and the
    /// header check must refuse. The two variants have different names, so one test can write both.
    /// </summary>
    string SampleAsPlainXml(bool withHeader)
    {
        var path = Path.Combine(m_Folder, withHeader ? "plain.xml" : "noheader.xml");
        using (var dataset = new DataSet())
        {
            dataset.ReadXml(Program_Harness.SamplePath, XmlReadMode.ReadSchema);
            if (!withHeader) dataset.Tables.Remove(DataLoad.HeaderTableName);
            dataset.WriteXml(path, XmlWriteMode.IgnoreSchema);
        }
        return path;
    }

    [Fact]
    public void JobManager_ListsTheRunningWorker()
    {
        h.Start("EngMode");
        h.Click("m_JobManagerToolStripMenuItem");
        var list = Find<ListBox>(Open<JobManagerForm>(), "m_ListBoxJobs");

        string[] whileRunning = null;
        var worker = new Worker("Test job");
        worker.DoWork += (_s, _e) =>
        {
            Thread.Sleep(800);
            // Invoke runs the read on the thread that owns the list box, since WinForms controls
            // may only be touched there; the typed delegate brings the string[] back to the
            // worker.
            whileRunning = (string[])list.Invoke((Func<string[]>)(() => list.Items.Cast<string>().ToArray()));
        };
        worker.RunWorkerSync();
        // Pumping lets the job end and the list refresh; after that the list must be empty.
        Program_Harness.Pump(700);

        Assert.Equal(new[] { "Test job" }, whileRunning);
        Assert.Empty(list.Items);
    }

    [Fact]
    public void UserConfig_ViewShowsValues_ResetBringsDefaultsAtNextStart()
    {
        h.Start("EngMode");
        h.Click("m_ViewCurrentUsrCfgsToolStripMenuItem");
        Assert.Contains("[PROGRAM OPTIONS]", Open<UserConfigForm>().Controls.OfType<TextBox>().Single().Text);
        Assert.Contains("DISABLE SPLASH SCREEN = TRUE", Open<UserConfigForm>().Controls.OfType<TextBox>().Single().Text);

        // No leaves the saved configuration as it was, with the splash screen still disabled.
        h.Expect<MsgBoxForm>(DialogResult.No);
        h.Click("m_ResetUsrCfgsToDefaultToolStripMenuItem");
        Assert.Contains("DISABLE SPLASH SCREEN = TRUE", Program_Harness.SavedConfig);

        // Yes confirms and OK dismisses the notice; the reset is checked on the file the next
        // start loads, not on the running options.
        h.Expect<MsgBoxForm>(DialogResult.Yes).Expect<MsgBoxForm>(DialogResult.OK);
        h.Click("m_ResetUsrCfgsToDefaultToolStripMenuItem");
        Assert.Equal(0, h.Pending);
        var next = User.UserConfigCollection.Load(User.UserConfigs.FilePath);
        Assert.False(next.ProgramOpts.DisableSplashScreen);
        Assert.Equal(User.ProgramOpts.DefaultDataFilePath, next.ProgramOpts.DataFilePath);
    }

    [Fact]
    public void ViewLoadLog_ShowsLinesAndCounts()
    {
        h.Start("EngMode");
        h.Click("m_ViewLoadLogToolStripMenuItem");
        var form = Open<DataLoadResultForm>();

        // The title carries the log's own counts, e.g. 0 errors and 2 warnings give "Data Load Log
        // - 0 error(s), 2 warning(s)".
        Assert.Equal(string.Format("Data Load Log - {0} error(s), {1} warning(s)", AppData.DataLoadLog.ErrorCount, AppData.DataLoadLog.WarningCount), form.Text);
        Assert.Contains(form.Controls.OfType<TextBox>().Single().Lines, _line => _line.StartsWith("<INFO>\tData file") && _line.Contains("TelneVo.DAT"));
    }

    [Fact]
    public void ChangeDefault_ChoiceIsSavedAndLoadedAtNextStart_CancelKeepsIt()
    {
        File.Copy(Program_Harness.SamplePath, Path.Combine(m_Folder, "Other.DAT"));
        Directory.SetCurrentDirectory(m_Folder);
        h.Start("EngMode");
        AppData.UserConfigs.ProgramOpts.NoDataFile = true;          // an earlier "(No data file)"

        // Cancel must discard the pick, so NoDataFile stays true although index 1 was selected.
        h.Expect<SelectDataForm>(DialogResult.Cancel, _f => Find<ListBox>(_f, "m_ListBox").SelectedIndex = 1);
        h.Click("changeDefaultToolStripMenuItem");
        Assert.True(AppData.UserConfigs.ProgramOpts.NoDataFile);

        // OK saves the pick as the relative name Other.DAT, which the next start resolves against
        // the current folder set above.
        h.Expect<SelectDataForm>(DialogResult.OK, _f => Find<ListBox>(_f, "m_ListBox").SelectedIndex = 1).Expect<MsgBoxForm>(DialogResult.OK);
        h.Click("changeDefaultToolStripMenuItem");
        Assert.Equal(0, h.Pending);
        Assert.False(AppData.UserConfigs.ProgramOpts.NoDataFile);
        Assert.Contains("DATA FILE PATH = Other.DAT", Program_Harness.SavedConfig);

        h.Main.Close();
        h.Main.Dispose();
        h.Start("EngMode");
        // The load log quoting "Other.DAT" and a device with slaves show that the saved choice was
        // loaded at the new start.
        Assert.Contains(AppData.DataLoadLog.Lines(DataLoadLogType.INFO), _line => _line.Contains("\"Other.DAT\""));
        Assert.NotEmpty(AppData.ProgramData.Device.Slaves);
    }

    [Fact]
    public void Convert_PlainXmlBecomesALoadableDataFile_NoHeaderIsRefused()
    {
        var target = Path.Combine(m_Folder, "Converted.DAT");
        h.Start("EngMode");
        h.Click("m_ConvertDataToolStripMenuItem");
        var form = Open<ConvertDataForm>();

        Find<TextBox>(form, "m_TextBoxSource").Text = SampleAsPlainXml(false);
        Find<TextBox>(form, "m_TextBoxTarget").Text = target;
        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Contains("has no HEADER table", _box.Headline + _box.Detail));
        Find<Button>(form, "m_ButtonConvert").PerformClick();
        Assert.Equal(0, h.Pending);
        Assert.False(File.Exists(target));

        Find<TextBox>(form, "m_TextBoxSource").Text = SampleAsPlainXml(true);
        h.Expect<MsgBoxForm>(DialogResult.OK, _box => Assert.Equal("Conversion is completed successfully.", _box.Headline));
        Find<Button>(form, "m_ButtonConvert").PerformClick();
        Assert.Equal(0, h.Pending);
        // The converted file must open by the file kind matched from its header and hold as many
        // header rows as the sample read as DataSet XML.
        using (var loader = new DataLoad())
        using (var sample = new DataLoad())
        {
            loader.OpenDataFile(DataFileDescriptor.MatchFileHeader(target), target);
            sample.OpenDataFile(DataFileDescriptor.DataSetXml, Program_Harness.SamplePath);
            Assert.Equal(sample.HeaderTable.Rows.Count, loader.HeaderTable.Rows.Count);
        }
    }

    [Fact]
    public void GenerateGUID_ForTheProduct()
    {
        h.Start("EngMode");
        string product = null, guid = null;
        // The fields are read in the answer callback while the dialog is still open: the editable
        // box holds the product name, the read-only one the GUID.
        h.Expect<GenGUIDForm>(DialogResult.OK, _f =>
        {
            product = _f.Controls.OfType<TextBox>().Single(_box => !_box.ReadOnly).Text;
            guid = _f.Controls.OfType<TextBox>().Single(_box => _box.ReadOnly).Text;
        });
        h.Click("m_GenerateGUIDToolStripMenuItem");

        Assert.Equal(AppData.ProgramData.Header.MaximProductName, product);
        Assert.True(Guid.TryParse(guid, out _));
    }

    [Fact]
    public void Publish_CopiesProgramDependenciesAndDataFile()
    {
        h.Start("EngMode");
        var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelneVo.exe");
        var data = Path.Combine(m_Folder, "TelneVo.DAT");
        File.Copy(Program_Harness.SamplePath, data);
        var target = Path.Combine(m_Folder, "published");

        // As Publish As sets it, shown modeless so that the log can be read.
        var form = new ReleaseForm
        {
            AutoClose = false, IgnoringDep = true, CreateProductDirectory = false, ReleaseStandaloneCmodTool = false, Config = "RELEASE",
            MainAssemblySourceFilePath = program, DataSourceFiles = new[] { data }, ReleaseTargetDirectory = target, PublishingTargetDirectory = target,
        };
        form.Show();
        // Pumping lets the shown form run its release steps; "Completed." as the last log line
        // marks their end.
        Program_Harness.Pump(300);

        Assert.Equal("Completed.", Find<ListBox>(form, "m_ListBoxLog").Items.Cast<string>().Last());
        Assert.True(File.Exists(Path.Combine(target, Path.GetFileName(program))));
        Assert.True(File.Exists(Path.Combine(target, "MeldaVia.dll")));
        Assert.True(File.Exists(Path.Combine(target, "TelneVo.DAT")));
        Assert.False(File.Exists(Path.Combine(target, "System.Windows.Forms.dll")));
        form.Close();
    }

    [Fact]
    public void PublishAs_RefusesAFileWithoutHeaderTable()
    {
        // The check Publish As makes on the chosen file (filter 1, the data file kind).
        var descriptor = DataFileDescriptor.AllDescriptors.ElementAtOrDefault(0);

        Assert.True(DataLoad.ContainsHeaderTable(descriptor, Program_Harness.SamplePath));
        Assert.False(DataLoad.ContainsHeaderTable(descriptor, SampleAsPlainXml(false)));
    }

    [Fact]
    public void PEKindAndCPPCode_ListAssembliesAndDefinesOfTheLoadedData()
    {
        h.Start("EngMode");
        System.Reflection.Assembly.Load("MeldaVia");   // the program loads its entry assembly's references at start; the test host's are others
        h.Click("m_PEKindToolStripMenuItem");
        var modules = Find<ListView>(Open<PEKindForm>(), "m_ListView").Items.Cast<ListViewItem>().Select(_item => _item.Text).ToArray();
        Assert.Contains("TelneVo", modules);
        Assert.Contains("MeldaVia", modules);

        Assert.True(h.Item("m_CPPCodeToolStripMenuItem").Enabled);
        h.Click("m_CPPCodeToolStripMenuItem");
        Assert.Contains("#define ", Find<TextBox>(Open<CPPCodeForm>(), "textBoxCode").Text);
    }

    [Fact]
    public void CompressDecompress_RoundTrip_NotZippedIsAnError()
    {
        var original = File.ReadAllBytes(Program_Harness.SamplePath);

        var zipped = new MemoryStream(original).Zip().ReadBytes();

        Assert.True(zipped.Length < original.Length);
        Assert.Equal(original, new MemoryStream(zipped).Unzip().ReadBytes());
        Assert.ThrowsAny<Exception>(() => new MemoryStream(original).Unzip());
    }

    [Fact]
    public void Encrypt_SaltedCipherText_CancelAtKeyEndsQuietly()
    {
        var original = File.ReadAllBytes(Program_Harness.SamplePath);

        var first = new MemoryStream(original).Encrypt("key").ReadBytes();
        var second = new MemoryStream(original).Encrypt("key").ReadBytes();

        // The length is a 32-byte prefix plus the input padded to whole 16-byte blocks with at
        // least one pad byte: 1000 bytes give 32 + (62 + 1) × 16 = 1040, and 32 bytes give 32 + 3
        // × 16 = 80.
        Assert.Equal(32 + (original.Length / 16 + 1) * 16, first.Length);
        Assert.NotEqual(first, second);

        h.Start("EngMode");
        h.Expect<CryptionKeyForm>(DialogResult.Cancel);
        h.Click("m_EncryptToolStripMenuItem");
        // Cancel at the key dialog ends the job with no further dialog.
        Assert.Equal(new[] { "CryptionKeyForm" }, h.Seen);
    }
}
