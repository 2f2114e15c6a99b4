using System.Collections.Generic;
using System.Linq;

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

    /// <summary>value as hex with "0x", one digit per started 4 of bits, e.g. 0x4 with 4 bits gives "0x4".</summary>
    public static string HexStringPrefixed0x(int value, int bits) => value.HexStringPrefixed0x(bits);

    /// <summary>value as two hex digits with "0x", e.g. "0x0A".</summary>
    public static string HexStringPrefixed0x(byte value) => ((int)value).HexStringPrefixed0x(8);

    /// <summary>Each byte with "0x", separated by spaces, e.g. "0x12 0x34"; no bytes (or null) give "".</summary>
    public static string ByteArrayToString(IEnumerable<byte> bytes)
        => (bytes == null) ? string.Empty : string.Join(" ", bytes.Select(_b => HexStringPrefixed0x(_b)));

    /// <summary>time written for a file name, e.g. "20240131_235959".</summary>
    public static string FilenameTimeStamp(System.DateTime time) => time.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>time written for a log line, e.g. "2024-01-31 23:59:59.123".</summary>
    public static string LogTimeStamp(this System.DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
}
