using System.Collections;
using System.Globalization;
using System.Linq;

namespace TelneVo.Library;

/// <summary>
/// String formatting in the invariant culture.
/// </summary>
public static class MyString
{
    /// <summary>
    /// Fills format with args; sequences among args appear as their items joined by spaces.
    /// Without args the format is returned as it is, braces included.
    /// </summary>
    public static string Format(string format, params object[] args)
    {
        if (args == null || args.Length == 0)
            return format;

        var shown = args.Select(_arg => _arg is IEnumerable sequence && !(_arg is string)
                                        ? string.Join(" ", sequence.Cast<object>())
                                        : _arg)
                        .ToArray();

        return string.Format(CultureInfo.InvariantCulture, format, shown);
    }

    /// <summary>The texts joined with nothing between them.</summary>
    public static string New(params string[] texts) => string.Concat(texts);
}
