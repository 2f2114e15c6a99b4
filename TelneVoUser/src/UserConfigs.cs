using System;
using System.IO;

namespace TelneVo.User;

/// <summary>
/// The user configuration of this run, loaded on first use from the user config file.
/// </summary>
public static class UserConfigs
{
    /// <summary>Environment variable naming the user config file, e.g. for tests.</summary>
    public const string FileVariable = "TELNEVO_USER_CONFIG";

    static readonly Lazy<UserConfigCollection> s_Current = new Lazy<UserConfigCollection>(() => UserConfigCollection.Load(FilePath));

    public static UserConfigCollection Current => s_Current.Value;

    /// <summary>
    /// The file named by TELNEVO_USER_CONFIG, else TelneVo/TelneVo.usercfg in the user's local
    /// application data folder.
    /// </summary>
    public static string FilePath
    {
        get
        {
            var path = Environment.GetEnvironmentVariable(FileVariable);
            if (!string.IsNullOrEmpty(path))
                return path;

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelneVo", "TelneVo.usercfg");
        }
    }
}
