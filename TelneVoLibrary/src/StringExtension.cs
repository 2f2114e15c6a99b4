using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;

namespace TelneVo.Library;

/// <summary>
/// String tests.
/// </summary>
public static class StringExtension
{
    /// <summary>True for null, empty or white space only.</summary>
    public static bool IsNotMeaningful(this string text) => string.IsNullOrWhiteSpace(text);

    public static bool InsensitivelyEquals(this string text, string other)
        => string.Equals(text, other, StringComparison.OrdinalIgnoreCase);

    public static bool IsMeaningful(this string text) => !text.IsNotMeaningful();

    /// <summary>text in double quotes, e.g. "Status" gives "\"Status\"".</summary>
    public static string EncloseDoubleQutoes(this string text) => "\"" + text + "\"";

    /// <summary>text in parentheses, e.g. "addr,cmd" gives "(addr,cmd)".</summary>
    public static string EncloseWithParenthesises(this string text) => "(" + text + ")";

    /// <summary>
    /// A number as ConvertSigned reads it, of any size, in as few bytes as hold it (at least one),
    /// in the byte order asked: "0x1234" gives 12 34 (big endian), "-1" gives FF, "255" gives FF.
    /// Text that is no number throws FormatException.
    /// </summary>
    public static byte[] SignedStringToShortestByteArray(this string text, bool littleEndian)
    {
        if (text.IsNotMeaningful())
            throw new FormatException("No number is given.");
        var t = text.Trim();
        var negative = t.StartsWith("-");
        if (negative)
            t = t.Substring(1);
        int radix = 10;
        if (t.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            radix = 16;
        else if (t.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
            radix = 2;
        if (radix != 10)
            t = t.Substring(2);
        if (t.Length == 0)
            throw new FormatException(MyString.Format("\"{0}\" is not a number.", text));
        var number = BigInteger.Zero;
        foreach (var c in t)
        {
            var digit = Uri.IsHexDigit(c) ? Uri.FromHex(c) : radix;
            if (digit >= radix)
                throw new FormatException(MyString.Format("\"{0}\" is not a number.", text));
            number = number * radix + digit;
        }
        if (negative)
            number = -number;
        // ToByteArray gives the shortest two's complement, low byte first; a positive number
        // drops the sign byte it may add.
        var bytes = number.ToByteArray().ToList();
        while (number.Sign >= 0 && bytes.Count > 1 && bytes[bytes.Count - 1] == 0)
            bytes.RemoveAt(bytes.Count - 1);
        if (!littleEndian)
            bytes.Reverse();
        return bytes.ToArray();
    }

    /// <summary>text without one pair of surrounding double quotes, if it has them.</summary>
    public static string TrimDoubleQutoes(this string text) => (text != null && text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') ? text.Substring(1, text.Length - 2) : text;

    /// <summary>The comma-separated pieces of text, trimmed; commas inside brackets or quotes do not split.</summary>
    public static string[] ParseCommaed(this string text) => text.NakedSplitByComma(NakedSplitOptions.TrimEntries | NakedSplitOptions.RemoveEmptyEntries);

    /// <summary>The same as SyntaxTool.StringToBool.</summary>
    public static bool StringToBool(this string text, bool fallback) => SyntaxTool.StringToBool(text, fallback);

    /// <summary>The comma-separated items of text, trimmed, empty ones left out; none for null.</summary>
    public static string[] SplitByComma(this string text)
        => (text ?? string.Empty).Split(',').Select(_item => _item.Trim()).Where(_item => _item.Length > 0).ToArray();

    public static bool InsensitivelyPrefixed(this string text, string prefix)
        => text != null && prefix != null && text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

    public static bool InsensitivelyContains(this string text, string part)
        => text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

    /// <summary>
    /// A decimal number, or hex with "0x" ("0x1F"), or binary with "0b"; false for any other
    /// text.
    /// </summary>
    public static bool TryConvertSigned(this string text, out int value)
    {
        value = 0;
        if (text.IsNotMeaningful())
            return false;
        var t = text.Trim();
        var negative = t.StartsWith("-");
        if (negative)
            t = t.Substring(1);
        long number;
        try
        {
            if (t.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                number = Convert.ToInt64(t.Substring(2), 16);
            else if (t.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
                number = Convert.ToInt64(t.Substring(2), 2);
            else if (!long.TryParse(t, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                return false;
        }
        catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
        {
            return false;
        }
        if (number > uint.MaxValue)
            return false;
        value = unchecked((int)(negative ? -number : number));
        return true;
    }

    /// <summary>Like TryConvertSigned, but text that is no number throws FormatException.</summary>
    public static int ConvertSigned(this string text)
    {
        if (!text.TryConvertSigned(out int value))
            throw new FormatException(MyString.Format("\"{0}\" is not a number.", text));
        return value;
    }

    public static uint ConvertUnsigned(this string text) => unchecked((uint)text.ConvertSigned());

    /// <summary>
    /// A number as ConvertSigned reads it, else a decimal fraction ("0.01"); other text throws
    /// FormatException.
    /// </summary>
    public static double ConvertSignedOrDouble(this string text)
    {
        if (text.TryConvertSigned(out int value))
            return value;
        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static Match RegexMatch(this string text, string pattern, bool ignoreCase = false)
        => Regex.Match(text ?? "", pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);

    public static bool RegexMatchSuccess(this string text, string pattern, bool ignoreCase = false)
        => text != null && text.RegexMatch(pattern, ignoreCase).Success;

    /// <summary>True when text, trimmed, is enclosed in '[' and ']'.</summary>
    public static bool BetweenArraySymbols(this string text)
    {
        var t = (text ?? "").Trim();
        return t.Length >= 2 && t[0] == '[' && t[t.Length - 1] == ']';
    }

    /// <summary>text trimmed, without its enclosing '[' and ']' if it has them.</summary>
    public static string TrimArraySymbols(this string text)
    {
        var t = (text ?? "").Trim();
        return t.BetweenArraySymbols() ? t.Substring(1, t.Length - 2).Trim() : t;
    }

    /// <summary>What NakedSplitByComma does with the pieces.</summary>
    [Flags]
    public enum NakedSplitOptions : ushort
    {
        None = 0,
        TrimEntries = 1,
        RemoveEmptyEntries = 2,
    }

    /// <summary>
    /// text split at the commas that are not inside brackets or double quotes, e.g.
    /// "A, [B, C], D" gives "A", "[B, C]" and "D".
    /// </summary>
    public static string[] NakedSplitByComma(this string text, NakedSplitOptions options = NakedSplitOptions.TrimEntries)
    {
        var pieces = new List<string>();
        if (text == null)
            return pieces.ToArray();
        var depth = 0;
        var quoted = false;
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (c == '"') quoted = !quoted;
            else if (!quoted && (c == '[' || c == '(')) depth++;
            else if (!quoted && (c == ']' || c == ')')) depth--;
            else if (!quoted && depth == 0 && c == ',')
            {
                pieces.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        pieces.Add(text.Substring(start));
        IEnumerable<string> result = pieces;
        if (options.HasFlag(NakedSplitOptions.TrimEntries))
            result = result.Select(_piece => _piece.Trim());
        if (options.HasFlag(NakedSplitOptions.RemoveEmptyEntries))
            result = result.Where(_piece => _piece.Trim().Length > 0);
        return result.ToArray();
    }

    /// <summary>text split at separator, without empty pieces.</summary>
    public static string[] EmptyRemovedSplit(this string text, char separator)
        => (text ?? "").Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);

    public static bool InsensitivelyNotEquals(this string text, string other)
        => !text.InsensitivelyEquals(other);

    /// <summary>
    /// The text without its first length characters.
    /// </summary>
    public static string RemoveHead(this string text, int length)
        => text.Substring(Math.Min(length, text.Length));

    /// <summary>
    /// True when the file at path can be opened for writing (created when missing).
    /// </summary>
    public static bool IsFileWriteable(this string path)
    {
        try
        {
            using (new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite)) { }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
