using System;
using System.Globalization;

namespace ProdigyFramework.Converters;

/// <summary>
/// Powers of a thousand that FormatNumber scales to.
/// </summary>
public enum Units
{
    pico = -12,
    nano = -9,
    micro = -6,
    milli = -3,
    none = 0,
    kilo = 3,
    mega = 6,
    giga = 9
}

/// <summary>
/// Number formats of the reports.
/// </summary>
public static class NumberConverters
{
    private static readonly string[] m_Prefixes = { "p", "n", "\u00b5", "m", "", "k", "M", "G" };

    /// <summary>
    /// Mantissa in [1, 1000) and an SI prefix: 2.5E-06 gives "2.5µ", 0 gives "0".
    /// </summary>
    public static string ToEngineeringNotation(this double value)
    {
        if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            return value.ToString(CultureInfo.InvariantCulture);
        int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3) * 3;
        exponent = Math.Max(-12, Math.Min(9, exponent));
        double mantissa = value / Math.Pow(10, exponent);
        return mantissa.ToString("#,0.###", CultureInfo.InvariantCulture) + m_Prefixes[exponent / 3 + 4];
    }

    /// <summary>
    /// The value in the given unit with its prefix: 12500000 in kilo gives "12500k".
    /// </summary>
    public static string FormatNumber(this double value, Units unit)
    {
        double scaled = value / Math.Pow(10, (int)unit);
        return scaled.ToString("0.###", CultureInfo.InvariantCulture) + m_Prefixes[(int)unit / 3 + 4];
    }
}
