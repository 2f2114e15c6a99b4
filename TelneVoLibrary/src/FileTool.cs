using System;
using System.IO;
using System.Reflection;

namespace TelneVo.Library;

/// <summary>
/// File and folder helpers.
/// </summary>
public static class FileTool
{
    /// <summary>
    /// The folder the program was started from (that of the entry assembly, else the app base).
    /// </summary>
    public static string GetStartUpDirectory()
    {
        var assembly = Assembly.GetEntryAssembly();

        return (assembly == null) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(assembly.Location);
    }

    /// <summary>
    /// The path of fileName in the start-up folder.
    /// </summary>
    public static string GetStartUpDirectoryPath(string fileName)
    {
        return Path.Combine(GetStartUpDirectory(), fileName);
    }
}
