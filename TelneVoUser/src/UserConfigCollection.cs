using System;
using System.Collections.Generic;
using System.IO;

namespace TelneVo.User;

/// <summary>
/// All user settings. The user config file is plain text: "[SECTION]" lines open a section, and
/// "KEY = VALUE" lines inside it set a value; '#' starts a comment. Keys and section names ignore
/// case. Settings absent from the file take their defaults. ExecParams come from the command line
/// and are not kept in the file.
/// </summary>
public class UserConfigCollection
{
    public const string ProgramConstsSection = "PROGRAM CONSTS";
    public const string ProgramOptsSection = "PROGRAM OPTIONS";

    readonly Dictionary<string, Dictionary<string, string>> m_Sections =
        new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    public string FilePath { get; }

    public ExecParams ExecParams { get; } = new ExecParams();

    public ProgramConsts ProgramConsts { get; }

    public ProgramOpts ProgramOpts { get; }

    /// <summary>The section of that name (e.g. an extension client's ID); setting nothing creates it.</summary>
    public UserConfigSection this[string sectionName]
        => new UserConfigSection(section(sectionName)) { Owner = this };

    UserConfigCollection(string filePath)
    {
        FilePath = filePath;
        ProgramConsts = new ProgramConsts(section(ProgramConstsSection)) { Owner = this };
        ProgramOpts = new ProgramOpts(section(ProgramOptsSection)) { Owner = this };
    }

    /// <summary>
    /// Writes every section that holds values to the file, creating its folder when needed.
    /// </summary>
    public void Save()
    {
        var folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        using (var writer = new StreamWriter(FilePath, false))
        {
            foreach (var pair in m_Sections)
            {
                if (pair.Value.Count == 0)
                    continue;

                writer.WriteLine("[" + pair.Key + "]");
                foreach (var value in pair.Value)
                    writer.WriteLine(value.Key + " = " + value.Value);
                writer.WriteLine();
            }
        }
    }

    /// <summary>
    /// Drops every saved value, so all settings take their defaults, and saves the file.
    /// </summary>
    public void ResetAndSave()
    {
        foreach (var values in m_Sections.Values)
            values.Clear();

        Save();
    }

    /// <summary>
    /// Reads the file at path; a missing file gives all defaults.
    /// </summary>
    public static UserConfigCollection Load(string path)
    {
        var configs = new UserConfigCollection(path);
        if (!File.Exists(path))
            return configs;

        Dictionary<string, string> current = null;
        foreach (var raw in File.ReadAllLines(path))
        {
            var line = raw.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;

            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                current = configs.section(line.Substring(1, line.Length - 2).Trim());
                continue;
            }

            var equals = line.IndexOf('=');
            if (current == null || equals <= 0)
                throw new FormatException("User config file " + path + ": bad line '" + raw + "'.");

            current[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
        }
        return configs;
    }

    Dictionary<string, string> section(string name)
    {
        if (!m_Sections.TryGetValue(name, out var values))
            m_Sections[name] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        return values;
    }
}
