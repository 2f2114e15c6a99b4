using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// A named set of values looked up by string key, kept in the order the keys were first set. A
/// missing key reads as default(T). Keys compare with keyComparer, or without regard to case when
/// it is null.
/// </summary>
public class StringKeyValuePairCollection<T> : IEnumerable<KeyValuePair<string, T>>, INameable
{
    private readonly List<string> m_Keys = new List<string>();
    private readonly Dictionary<string, T> m_Values;

    public string Name { get; private set; }
    public IEnumerable<string> Keys { get { return m_Keys; } }
    public int Count { get { return m_Keys.Count; } }
    public IEnumerable<T> Values { get { return m_Keys.Select(_key => m_Values[_key]); } }

    public T this[string key]
    {
        get { return (key != null && m_Values.TryGetValue(key, out T value)) ? value : default(T); }
        set { SetValue(key, value); }
    }

    public StringKeyValuePairCollection(string name, IEqualityComparer<string> keyComparer = null, IEnumerable<KeyValuePair<string, T>> initials = null)
    {
        Name = name;
        m_Values = new Dictionary<string, T>(keyComparer ?? StringComparer.OrdinalIgnoreCase);
        if (initials != null)
            SetValues(initials);
    }

    public bool ContainsKey(string key)
    {
        return key != null && m_Values.ContainsKey(key);
    }

    public void SetValue(string key, T value)
    {
        if (!m_Values.ContainsKey(key))
            m_Keys.Add(key);
        m_Values[key] = value;
    }

    /// <summary>
    /// Sets every pair of values over the ones held; keys not in values stay.
    /// </summary>
    public void SetValues(IEnumerable<KeyValuePair<string, T>> values)
    {
        foreach (var pair in values)
            SetValue(pair.Key, pair.Value);
    }

    public void RemoveKey(string key)
    {
        if (m_Values.Remove(key))
            m_Keys.RemoveAll(_key => m_Values.Comparer.Equals(_key, key));
    }

    public void Clear()
    {
        m_Keys.Clear();
        m_Values.Clear();
    }

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
    {
        return m_Keys.Select(_key => new KeyValuePair<string, T>(_key, m_Values[_key])).ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
