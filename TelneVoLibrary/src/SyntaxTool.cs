namespace TelneVo.Library;

/// <summary>
/// Conversions between text and values as the data file writes them.
/// </summary>
public static class SyntaxTool
{
    /// <summary>
    /// "TRUE", "YES", "Y", "ON" or a non-zero number read as true; "FALSE", "NO", "N", "OFF" or 0
    /// as false; anything else, or no text, gives fallback.
    /// </summary>
    public static bool StringToBool(string text, bool fallback)
    {
        if (text.IsNotMeaningful())
            return fallback;
        switch (text.Trim().ToUpperInvariant())
        {
            case "TRUE": case "YES": case "Y": case "ON": return true;
            case "FALSE": case "NO": case "N": case "OFF": return false;
        }
        return text.TryConvertSigned(out int number) ? number != 0 : fallback;
    }

    public static string BoolToString(bool value) => value ? "TRUE" : "FALSE";

    /// <summary>time written for a file name, e.g. "20240131_235959".</summary>
    public static string FilenameTimeStamp(System.DateTime time) => time.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
}
