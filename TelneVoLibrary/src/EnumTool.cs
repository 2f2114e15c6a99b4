using System;

namespace TelneVo.Library;

/// <summary>
/// Enum parsing by member name, without regard to case.
/// </summary>
public static class EnumTool
{
    /// <summary>value's text as a member of T; false when it names none.</summary>
    public static bool TryParse<T>(object value, out T result) where T : struct
    {
        result = default(T);
        var text = value?.ToString().Trim();
        if (text.IsNotMeaningful() || !Enum.TryParse(text, true, out T parsed) || !Enum.IsDefined(typeof(T), parsed))
            return false;
        result = parsed;
        return true;
    }

    /// <summary>Like TryParse, but a text naming no member throws FormatException.</summary>
    public static T Parse<T>(string text) where T : struct
    {
        if (!TryParse(text, out T result))
            throw TelneVo.Exceptions.New<FormatException>("\"{0}\" is not a {1}.", text, typeof(T).Name);
        return result;
    }
}
