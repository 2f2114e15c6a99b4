using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// Names the values of a bit, from text like "0=Off, 1=On", or gives its value in units by a
/// formula, from text like "=X*0.078125 [mV]": X is the bit's value, other names are
/// substitutions (e.g. a slave's EnvVars, "RSENSE"), + - * / and parentheses work as usual, and
/// the bracketed unit is optional.
/// </summary>
public class ValueDescriptor
{
    private readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();

    private readonly string m_Formula;
    private readonly Dictionary<string, double> m_Substitutions = new Dictionary<string, double>(System.StringComparer.OrdinalIgnoreCase);

    public ValueDescriptor(string text)
    {
        if ((text ?? "").TrimStart().StartsWith("="))
        {
            var formula = text.Trim().Substring(1);
            var unitStart = formula.LastIndexOf('[');
            if (unitStart >= 0 && formula.TrimEnd().EndsWith("]"))
            {
                FormulaUnit = formula.Substring(unitStart + 1).TrimEnd().TrimEnd(']').Trim();
                formula = formula.Substring(0, unitStart);
            }
            m_Formula = formula.Trim();
            return;
        }
        foreach (var pair in (text ?? "").NakedSplitByComma(StringExtension.NakedSplitOptions.TrimEntries | StringExtension.NakedSplitOptions.RemoveEmptyEntries))
        {
            var index = pair.IndexOf('=');
            if (index > 0 && pair.Substring(0, index).TryConvertSigned(out int value))
                m_Names[value] = pair.Substring(index + 1).Trim();
        }
    }

    /// <summary>The named values and their names, in the order given.</summary>
    public IEnumerable<KeyValuePair<int, string>> Values { get { return m_Names; } }

    /// <summary>The name of value; null when it has none.</summary>
    public string NameOf(int value)
    {
        return m_Names.TryGetValue(value, out string name) ? name : null;
    }

    public bool HasFormula => m_Formula != null;

    /// <summary>The unit of the formula's result, e.g. "mV"; empty when none is given.</summary>
    public string FormulaUnit { get; private set; } = "";

    /// <summary>
    /// Takes each numeric value of substitutions as the value of its name in the formula.
    /// </summary>
    public void AddSubstitutions(IEnumerable<KeyValuePair<string, object>> substitutions)
    {
        foreach (var pair in substitutions)
            if (pair.Value != null && double.TryParse(pair.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number))
                m_Substitutions[pair.Key] = number;
    }

    /// <summary>
    /// The formula's result for value as X; null without a formula or when a name has no value.
    /// </summary>
    public double? Evaluate(int value)
    {
        if (m_Formula == null) return null;
        var position = 0;
        var result = parseSum(m_Formula, ref position, value);
        skipSpaces(m_Formula, ref position);
        return position == m_Formula.Length ? result : null;
    }

    private double? parseSum(string text, ref int position, int x)
    {
        var result = parseProduct(text, ref position, x);
        while (true)
        {
            skipSpaces(text, ref position);
            if (position >= text.Length || (text[position] != '+' && text[position] != '-')) return result;
            var op = text[position++];
            var right = parseProduct(text, ref position, x);
            result = op == '+' ? result + right : result - right;
        }
    }

    private double? parseProduct(string text, ref int position, int x)
    {
        var result = parseFactor(text, ref position, x);
        while (true)
        {
            skipSpaces(text, ref position);
            if (position >= text.Length || (text[position] != '*' && text[position] != '/')) return result;
            var op = text[position++];
            var right = parseFactor(text, ref position, x);
            result = op == '*' ? result * right : result / right;
        }
    }

    private double? parseFactor(string text, ref int position, int x)
    {
        skipSpaces(text, ref position);
        if (position >= text.Length) return null;
        var c = text[position];
        if (c == '-') { position++; return -parseFactor(text, ref position, x); }
        if (c == '(')
        {
            position++;
            var inner = parseSum(text, ref position, x);
            skipSpaces(text, ref position);
            if (position >= text.Length || text[position] != ')') return null;
            position++;
            return inner;
        }
        var start = position;
        if (char.IsDigit(c) || c == '.')
        {
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '.')) position++;
            var literal = text.Substring(start, position - start);
            if (literal.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
                return literal.TryConvertSigned(out int hex) ? hex : (double?)null;
            return double.TryParse(literal, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number) ? number : (double?)null;
        }
        while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_')) position++;
        var name = text.Substring(start, position - start);
        if (name.Length == 0) return null;
        if (name.Equals("X", System.StringComparison.OrdinalIgnoreCase)) return x;
        return m_Substitutions.TryGetValue(name, out double substitution) ? substitution : (double?)null;
    }

    private static void skipSpaces(string text, ref int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
    }
}
