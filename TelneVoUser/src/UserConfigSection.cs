using System.Collections.Generic;
using System.Globalization;

namespace TelneVo.User;

/// <summary>
/// One section of the user config file: its values by key, as text.
/// </summary>
public class UserConfigSection
{
    readonly IDictionary<string, string> m_Values;

    /// <summary>Values that take the place of the file's for this run only (never saved).</summary>
    protected readonly Dictionary<string, string> m_Overrides = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

    /// <summary>The collection that saves this section when a value is set.</summary>
    internal UserConfigCollection Owner { get; set; }

    public UserConfigSection(IDictionary<string, string> values)
    {
        m_Values = values;
    }

    /// <summary>The value of key, or null when the section lacks it; setting it saves the file.</summary>
    public string this[string key]
    {
        get => m_Overrides.TryGetValue(key, out var value) || m_Values.TryGetValue(key, out value) ? value : null;
        set => SetValue(key, value);
    }

    /// <summary>The value of key as yes/no (TRUE/FALSE, YES/NO, 1/0), or defaultValue.</summary>
    protected bool GetBool(string key, bool defaultValue)
    {
        var text = this[key];
        if (text == null)
            return defaultValue;

        switch (text.Trim().ToUpperInvariant())
        {
            case "TRUE": case "YES": case "1": return true;
            case "FALSE": case "NO": case "0": return false;
            default: return defaultValue;
        }
    }

    /// <summary>The value of key, or defaultValue when absent.</summary>
    protected string GetString(string key, string defaultValue) => this[key] ?? defaultValue;

    /// <summary>Sets key in the file's values and saves the file.</summary>
    protected void SetValue(string key, string value)
    {
        m_Values[key] = value;
        Owner?.Save();
    }

    protected void SetBool(string key, bool value) => SetValue(key, value ? "TRUE" : "FALSE");

    /// <summary>The value of key as a number, or defaultValue when absent or not a number.</summary>
    protected int GetInt(string key, int defaultValue)
        => int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
}
