using System.Collections.Generic;

namespace TelneVo.Library;

/// <summary>
/// Extension methods for dictionaries.
/// </summary>
public static class DictionaryExtension
{
    /// <summary>
    /// Adds every pair of others; a key already present throws, as Dictionary.Add does.
    /// </summary>
    public static void Add<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> others)
    {
        foreach (var pair in others)
        {
            dictionary.Add(pair.Key, pair.Value);
        }
    }
}
