using System.Collections.Generic;

namespace TelneVo.User;

/// <summary>
/// Program options the user changes while the program runs, section [PROGRAM OPTIONS] of the
/// user config file. Setting an option saves the file.
/// </summary>
public class ProgramOpts : UserConfigSection
{
    /// <summary>The data file loaded when DATA FILE PATH is not set.</summary>
    public const string DefaultDataFilePath = "TelneVo.DAT";

    public ProgramOpts(IDictionary<string, string> values) : base(values) { }

    /// <summary>Start without a data file (NO DATA FILE, default no).</summary>
    public bool NoDataFile
    {
        get => GetBool("NO DATA FILE", false);
        set => SetBool("NO DATA FILE", value);
    }

    /// <summary>Kind of the data file (DATA FILE TYPE), as DataFileDescriptor.MatchType reads it.</summary>
    public string DataFileType
    {
        get => GetString("DATA FILE TYPE", null);
        set => SetValue("DATA FILE TYPE", value);
    }

    /// <summary>The data file, relative to the working folder (DATA FILE PATH, default the sample).</summary>
    public string DataFilePath
    {
        get => GetString("DATA FILE PATH", DefaultDataFilePath);
        set => SetValue("DATA FILE PATH", value);
    }

    /// <summary>No splash screen at start (DISABLE SPLASH SCREEN, default no).</summary>
    public bool DisableSplashScreen
    {
        get => GetBool("DISABLE SPLASH SCREEN", false);
        set => SetBool("DISABLE SPLASH SCREEN", value);
    }

    /// <summary>CmodComm logs each transfer (USE CMODCOMM LOGGER, default no).</summary>
    public bool UseCmodCommLogger
    {
        get => GetBool("USE CMODCOMM LOGGER", false);
        set => SetBool("USE CMODCOMM LOGGER", value);
    }

    /// <summary>The shortcut bar is shown (SHOW MENU SHORTCUTS, default yes).</summary>
    public bool ShowMenuShortcuts
    {
        get => GetBool("SHOW MENU SHORTCUTS", true);
        set => SetBool("SHOW MENU SHORTCUTS", value);
    }

    /// <summary>The legacy CMod library is used (USE LEGACY CMODCOMM DLL, default no).</summary>
    public bool UseLegacyCmodCommDll
    {
        get => GetBool("USE LEGACY CMODCOMM DLL", false);
        set => SetBool("USE LEGACY CMODCOMM DLL", value);
    }
}
