using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Selecting bits by their text attributes (the extra columns of a BIT table, e.g. GROUP).
/// </summary>
public static class ProgramDataAttrExtension
{
    /// <summary>
    /// The bits that have attribute key.
    /// </summary>
    public static IEnumerable<Bit> AttrDefined(this IEnumerable<Bit> bits, string key)
        => bits.Where(_bit => _bit.Attrs[key].IsMeaningful());

    /// <summary>
    /// The bits whose attribute key is value, without regard to case.
    /// </summary>
    public static IEnumerable<Bit> AttrValue(this IEnumerable<Bit> bits, string key, string value)
        => bits.Where(_bit => _bit.Attrs[key].InsensitivelyEquals(value));

    /// <summary>
    /// The bits whose attribute key matches the regular expression pattern.
    /// </summary>
    public static IEnumerable<Bit> AttrPattern(this IEnumerable<Bit> bits, string key, string pattern)
        => bits.Where(_bit => _bit.Attrs[key] != null && Regex.IsMatch(_bit.Attrs[key], pattern));

    /// <summary>
    /// The items of attribute key: "[SOC, RepSOC]" gives ("0", "SOC") and ("1", "RepSOC"), an item
    /// "K=V" gives (K, V), and a plain value gives itself as item "0"; none when it is absent.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> GetNameableValues(this AttrCollection attrs, string key)
    {
        var value = attrs[key];
        if (value.IsNotMeaningful())
            return new KeyValuePair<string, string>[0];
        var items = value.BetweenArraySymbols() ? value.TrimArraySymbols().NakedSplitByComma() : new[] { value };
        return items.Select((_item, _index) =>
        {
            var text = _item.Trim();
            var equal = text.IndexOf('=');
            return equal > 0
                ? new KeyValuePair<string, string>(text.Substring(0, equal).Trim(), text.Substring(equal + 1).Trim())
                : new KeyValuePair<string, string>(_index.ToString(), text);
        }).ToArray();
    }

    public static IEnumerable<string> Values(this IEnumerable<KeyValuePair<string, string>> pairs)
        => pairs.Select(_pair => _pair.Value);
}
