using System.Collections.Generic;

namespace TelneVo.Data;

/// <summary>
/// The text attributes of a device element, e.g. ACCESSTYPE or RESETVALUE, as read from the data
/// file. A missing attribute reads as null.
/// </summary>
public class AttrCollection : StringKeyValuePairCollection<string>
{
    public AttrCollection(string name, IEnumerable<KeyValuePair<string, string>> initials = null)
        : base(name, null, initials)
    { }

    /// <summary>
    /// Takes each "NAME=VALUE" text as an attribute; with overwrite an attribute held already gets
    /// the new value, without it the held one stays. Texts without '=' are skipped.
    /// </summary>
    public void ParseNameableValues(IEnumerable<string> texts, bool overwrite)
    {
        foreach (var text in texts)
        {
            var equal = text.IndexOf('=');
            if (equal <= 0) continue;
            var key = text.Substring(0, equal).Trim();
            if (overwrite || !ContainsKey(key))
                SetValue(key, text.Substring(equal + 1).Trim());
        }
    }
}
