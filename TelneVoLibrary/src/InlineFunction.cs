using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelneVo.Library;

/// <summary>
/// Evaluates the small expressions the data file may hold, e.g. "(VFS * 2) / 3", after named
/// variables are substituted into them.
/// </summary>
public static class InlineFunction
{
    /// <summary>
    /// Replaces each whole-word variable name in expr by its value, longer names first, until no
    /// name is left (at most once per variable, so a variable naming itself stops).
    /// </summary>
    public static void Substitute(ref string expr, IEnumerable<KeyValuePair<string, object>> variables)
    {
        foreach (var pair in variables.OrderByDescending(_pair => _pair.Key.Length))
        {
            var value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            expr = Regex.Replace(expr, @"\b" + Regex.Escape(pair.Key) + @"\b", "(" + value + ")");
        }
    }

    /// <summary>
    /// Replaces the global (process) environment variables written as %NAME% in expr by their
    /// values; unknown names stay as written.
    /// </summary>
    public static void SubstituteGEnvs(ref string expr)
    {
        if (expr != null)
            expr = Environment.ExpandEnvironmentVariables(expr);
    }

    /// <summary>
    /// The value of expr as an arithmetic or logical expression; text that is not one comes back
    /// as it is.
    /// </summary>
    public static object Translate(string expr)
    {
        if (expr.IsNotMeaningful())
            return expr;
        if (expr.TryConvertSigned(out int number))
            return number;
        try
        {
            using (var table = new DataTable())
            {
                table.Locale = CultureInfo.InvariantCulture;
                return table.Compute(expr, null);
            }
        }
        catch (Exception)
        {
            return expr;
        }
    }

    /// <summary>
    /// Gives the value of a reference written in brackets, e.g. "[DEVNAME.ID@FG]" gives the bit's
    /// value; set by whoever knows the references (the device data).
    /// </summary>
    public static Func<string, object> ReferenceResolver { get; set; }

    /// <summary>
    /// As Translate(expr); with resolveReferences each "[reference]" is first replaced by the
    /// value ReferenceResolver gives it. A reference that cannot be resolved throws.
    /// </summary>
    public static object Translate(string expr, bool resolveReferences)
    {
        if (resolveReferences && expr != null && ReferenceResolver != null)
        {
            expr = Regex.Replace(expr, @"\[([^\[\]]+)\]", _match => Convert.ToString(ReferenceResolver(_match.Groups[1].Value.Trim()), CultureInfo.InvariantCulture));
        }
        return Translate(expr);
    }

    public static int? ConvertResultToInt32(object result)
    {
        var value = ConvertResultToDouble(result);
        return (value == null) ? (int?)null : (int)Math.Round(value.Value);
    }

    public static double? ConvertResultToDouble(object result)
    {
        if (result == null || result is DBNull)
            return null;
        if (result is string text)
            return text.TryConvertSigned(out int number) ? number : (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double real) ? real : (double?)null);
        return Convert.ToDouble(result, CultureInfo.InvariantCulture);
    }
}
