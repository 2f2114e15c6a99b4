using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Release;

/// <summary>
/// Publishes the program: when shown it copies the main executable with its config file, the
/// assemblies it depends on from its own folder, and the data source files into the target
/// folder, listing each step.
/// </summary>
public class ReleaseForm : TelneVoFormBase
{
    private readonly ListBox m_ListBoxLog = new ListBox { Dock = DockStyle.Fill, Name = "m_ListBoxLog" };

    public ReleaseForm()
    {
        this.Text = "Release";
        this.ClientSize = new Size(600, 360);
        this.Controls.Add(m_ListBoxLog);
        this.Shown += (_sender, _e) => Publish();
    }

    /// <summary>Close the form once publishing has succeeded.</summary>
    public bool AutoClose { get; set; }

    /// <summary>A dependency that cannot be found is listed and skipped instead of stopping.</summary>
    public bool IgnoringDep { get; set; }

    /// <summary>Put the files under a folder named after the product in the target folder.</summary>
    public bool CreateProductDirectory { get; set; }

    /// <summary>Publish the CMod tool alone, named as the standalone tool.</summary>
    public bool ReleaseStandaloneCmodTool { get; set; }

    /// <summary>The build configuration published, e.g. "RELEASE"; shown in the log.</summary>
    public string Config { get; set; }

    /// <summary>The main executable; defaults to the running one.</summary>
    public string MainAssemblySourceFilePath { get; set; }

    public string[] DataSourceFiles { get; set; } = new string[0];

    public string ReleaseTargetDirectory { get; set; }

    public string PublishingTargetDirectory { get; set; }

    /// <summary>
    /// Copies the files; an error is listed and shown, and the form stays open.
    /// </summary>
    private void Publish()
    {
        try
        {
            var target = PublishingTargetDirectory ?? ReleaseTargetDirectory;

            if (target.IsNotMeaningful())
            {
                throw new ArgumentException("No publishing target directory.");
            }

            if (CreateProductDirectory)
            {
                target = Path.Combine(target, Setup.AppData.DisplayName);
            }

            Directory.CreateDirectory(target);
            write("Publishing ({0}) to {1}", Config, target);

            var main = MainAssemblySourceFilePath.IsMeaningful() ? MainAssemblySourceFilePath : AppDomain.CurrentDomain.FriendlyName;
            var mainPath = Path.GetFullPath(Path.IsPathRooted(main) ? main : Path.Combine(FileTool.GetStartUpDirectory(), Path.GetFileName(main)));
            var mainName = ReleaseStandaloneCmodTool ? Setup.AppData.StandaloneCmodToolExeName + ".exe" : Path.GetFileName(mainPath);
            var folder = Path.GetDirectoryName(mainPath);

            copy(mainPath, Path.Combine(target, mainName));

            if (File.Exists(mainPath + ".config"))
            {
                copy(mainPath + ".config", Path.Combine(target, mainName + ".config"));
            }

            // The dependencies are the referenced assemblies whose files lie beside the executable;
            // those of the framework live elsewhere and are not published.
            var loaded = new Dictionary<string, Assembly>();
            var missing = new List<AssemblyName>();

            var mainAssembly = Assembly.LoadFrom(mainPath);

            mainAssembly.LoadDependentAssemblies(ref loaded, ref missing);

            foreach (var dependency in loaded.Values.Where(_assembly => _assembly != mainAssembly))
            {
                var file = new[] { ".dll", ".exe" }.Select(_extension => Path.Combine(folder, dependency.ShortName() + _extension)).FirstOrDefault(File.Exists);

                if (file != null)
                {
                    copy(file, Path.Combine(target, Path.GetFileName(file)));
                }
            }

            foreach (var name in missing)
            {
                if (!IgnoringDep)
                {
                    throw Exceptions.New<FileNotFoundException>("Dependency {0} was not found.", name.FullName);
                }

                write("Skipped {0}: not found", name.Name);
            }

            foreach (var file in DataSourceFiles ?? new string[0])
            {
                copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            write("Completed.");

            if (AutoClose) this.Close();
        }
        catch (Exception ex)
        {
            write("Failed: {0}", ex.Message);
            ErrMsgBox.Show(this, ex, this.Text);
        }
    }

    private void copy(string source, string destination)
    {
        if (Path.GetFullPath(source) != Path.GetFullPath(destination))
        {
            File.Copy(source, destination, true);
        }

        write("Copied {0}", Path.GetFileName(destination));
    }

    private void write(string format, params object[] args)
    {
        m_ListBoxLog.Items.Add(MyString.Format(format, args));
    }
}
