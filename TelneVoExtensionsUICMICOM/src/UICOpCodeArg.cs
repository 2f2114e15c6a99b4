using System;
using System.Collections.Generic;
using System.Linq;

using TelneVo.Data;
using TelneVo.Library;

namespace TelneVo.Extensions.UIC_MICOM;

/// <summary>
/// One request or response argument of an op code: a value of one or more bytes, sent low byte
/// first, holding named bit fields. Written in the data file as "[NAME=m:n, NAME=m:n ...]"; its
/// byte length is what its highest field needs.
/// </summary>
public class UICOpCodeArg
{
    private readonly Dictionary<string, UICOpCodeArgBitInfo> m_BitInfos = new Dictionary<string, UICOpCodeArgBitInfo>(StringComparer.InvariantCultureIgnoreCase);

    public int Index { get; private set; }

    public int ByteLength { get; private set; }

    public IEnumerable<UICOpCodeArgBitInfo> BitInfos { get { return m_BitInfos.Values; } }

    /// <summary>
    /// The field named name; throws KeyNotFoundException when the argument has none.
    /// </summary>
    public UICOpCodeArgBitInfo this[string name] { get { return m_BitInfos[name]; } }

    public UICOpCodeArg(int index, ExtUIDataItem item)
    {
        Index = index;
        foreach (var child in item.Children)
            m_BitInfos.Add(child.Key, new UICOpCodeArgBitInfo(index, child.Key, child.Value));
        ByteLength = BitInfos.Max(_bitInfo => _bitInfo.BitOffset + _bitInfo.BitLength).DivRoundUp(8);
    }
}
