/*
 * Named collection of string keys to object values, optionally filled from initial pairs when
 * built.
 */
using System.Collections.Generic;

namespace TelneVo.Data
{
    public class EnvVarCollection : StringKeyValuePairCollection<object>
    {
        public EnvVarCollection(string name, IEnumerable<KeyValuePair<string, object>> initials = null)
            : base(name, null, initials)
        { }
    }
}
