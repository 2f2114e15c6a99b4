using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// Names the values of a bit, from text like "0=Off, 1=On".
/// </summary>
public class ValueDescriptor
{
    private readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();

    public ValueDescriptor(string text)
    {
        foreach (var pair in (text ?? "").NakedSplitByComma(StringExtension.NakedSplitOptions.TrimEntries | StringExtension.NakedSplitOptions.RemoveEmptyEntries))
        {
            var index = pair.IndexOf('=');
            if (index > 0 && pair.Substring(0, index).TryConvertSigned(out int value))
                m_Names[value] = pair.Substring(index + 1).Trim();
        }
    }

    /// <summary>The name of value; null when it has none.</summary>
    public string NameOf(int value)
    {
        return m_Names.TryGetValue(value, out string name) ? name : null;
    }
}
