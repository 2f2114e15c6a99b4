using System;
using System.Collections;
using System.Collections.Generic;

namespace TelneVo.Library;

/// <summary>
/// A dictionary keyed by strings, optionally ignoring case; reading a missing key gives the
/// default value.
/// </summary>
public class PublicStringIndexedDictionaryType<T> : IEnumerable<KeyValuePair<string, T>>
{
    readonly Dictionary<string, T> m_Items;
    readonly T m_DefaultValue;

    public PublicStringIndexedDictionaryType(bool ignoreCase = false, T defaultValue = default, IEnumerable<KeyValuePair<string, T>> items = null)
    {
        m_Items = new Dictionary<string, T>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        m_DefaultValue = defaultValue;
        if (items != null)
            foreach (var item in items)
                m_Items[item.Key] = item.Value;
    }

    public T this[string key]
    {
        get { return m_Items.TryGetValue(key, out var value) ? value : m_DefaultValue; }
        set { m_Items[key] = value; }
    }

    /// <summary>
    /// Sets the value of key; a key not held yet is added only with addIfMissing, otherwise it
    /// throws KeyNotFoundException.
    /// </summary>
    public void SetValue(string key, T value, bool addIfMissing)
    {
        if (!addIfMissing && !m_Items.ContainsKey(key))
            throw new KeyNotFoundException(MyString.Format("\"{0}\" is not found.", key));
        m_Items[key] = value;
    }

    public int Count => m_Items.Count;

    public IEnumerable<string> Keys => m_Items.Keys;

    public IEnumerable<T> Values => m_Items.Values;

    public void SetValues(IEnumerable<KeyValuePair<string, T>> items, bool addIfMissing)
    {
        foreach (var item in items)
            SetValue(item.Key, item.Value, addIfMissing);
    }

    /// <summary>
    /// The first key whose value equals value; null when none does.
    /// </summary>
    public string KeyOf(T value)
    {
        foreach (var item in m_Items)
            if (Equals(item.Value, value))
                return item.Key;
        return null;
    }

    public void Clear() => m_Items.Clear();

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => m_Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
