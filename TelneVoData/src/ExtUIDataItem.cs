using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// One KEY and VALUE of an ext-UI table. A value in brackets, e.g. "[CTRL.EN@FG, 1, NAME=Enable]",
/// holds children split at its top-level commas; a child "K=V" has key K, any other child has its
/// position as key.
/// </summary>
public class ExtUIDataItem : INameable, IHasChildren<ExtUIDataItem>
{
    private ExtUIDataItem[] m_Children;

    public ExtUIData Site { get; private set; }
    public string Key { get; private set; }
    public string Name { get { return Key; } }
    public string Value { get; private set; }
    /// <summary>
    /// False for a child given without "K=", whose key is only its position.
    /// </summary>
    public bool IsNamed { get; private set; } = true;

    public IEnumerable<ExtUIDataItem> Children { get { return m_Children; } }
    public int NumberOfChildren { get { return m_Children.Length; } }
    public ExtUIDataItem this[int index] { get { return m_Children.ElementAtOrDefault(index); } }
    /// <summary>The child named name, without regard to case; null when there is none.</summary>
    public ExtUIDataItem this[string name] { get { return m_Children.FirstOrDefault(_child => _child.IsNamed && _child.Key.InsensitivelyEquals(name)); } }
    /// <summary>The value as a number, e.g. "0x40" or "-3".</summary>
    public int Int32Value { get { return Value.ConvertSigned(); } }
    /// <summary>The value as a number; null when it is not one.</summary>
    public int? NullableInt32Value { get { return Value.TryConvertSigned(out int value) ? value : (int?)null; } }

    public ExtUIDataItem(ExtUIData site, string key, string value)
    {
        Site = site;
        Key = key;
        Value = value.Trim();
        m_Children = new ExtUIDataItem[0];
        if (Value.BetweenArraySymbols())
        {
            m_Children = Value.TrimArraySymbols().NakedSplitByComma()
                .Select((_text, _index) => newChild(_text.Trim(), _index)).ToArray();
        }
    }

    private ExtUIDataItem newChild(string text, int index)
    {
        var equal = text.IndexOf('=');
        if (equal > 0 && !text.BetweenArraySymbols())
            return new ExtUIDataItem(Site, text.Substring(0, equal).Trim(), text.Substring(equal + 1));
        return new ExtUIDataItem(Site, index.ToString(), text) { IsNamed = false };
    }
}
