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
}
