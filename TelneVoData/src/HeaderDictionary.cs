using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// The header table of the data file: rows of KEY and VALUE. SLAVE rows describe one slave each
/// and USRCFGOVR rows ("KEY=VALUE") override user config constants; every other key holds one
/// value.
/// </summary>
public class HeaderDictionary : StringKeyValuePairCollection<string>
{
    public const string KeyColumn = "KEY";
    public const string ValueColumn = "VALUE";

    public struct HeaderKeys
    {
        public const string ProductName = "PRODUCT";
        public const string ProductDescription = "DESCRIPTION";
        public const string DataVersion = "DATAVERSION";
        public const string ChipID = "CHIPID";
        public const string ChipRevision = "CHIPREV";
        public const string Slave = "SLAVE";
        public const string UsrCfgOvr = "USRCFGOVR";
    }

    private readonly List<SlaveDescription> m_SlaveDescriptions = new List<SlaveDescription>();
    private readonly List<KeyValuePair<string, string>> m_UsrCfgOvrs = new List<KeyValuePair<string, string>>();

    public HeaderDictionary()
        : base("HEADER")
    { }

    public bool IsEmpty { get { return Count == 0 && m_SlaveDescriptions.Count == 0; } }
    public IEnumerable<SlaveDescription> SlaveDescriptions { get { return m_SlaveDescriptions; } }
    public IEnumerable<KeyValuePair<string, string>> UsrCfgOvrs { get { return m_UsrCfgOvrs; } }
    public string MaximProductName { get { return this[HeaderKeys.ProductName]; } }
    public string ProductDescription { get { return this[HeaderKeys.ProductDescription]; } }
    public string DataVersion { get { return this[HeaderKeys.DataVersion]; } }
    public string ChipIDReference { get { return this[HeaderKeys.ChipID]; } }
    public string ChipRevisionReference { get { return this[HeaderKeys.ChipRevision]; } }
    /// <summary>The release the data file describes: product and data version, e.g. "TVX1000 1.0".</summary>
    public string GardaRel { get { return (MaximProductName + " " + DataVersion).Trim(); } }

    /// <summary>
    /// Replaces what is held with the rows of header; a null table leaves the header empty.
    /// </summary>
    public void Initialize(DataTable header)
    {
        Clear();
        if (header == null)
            return;
        foreach (DataRow row in header.Rows)
        {
            var key = (row[KeyColumn] as string ?? "").Trim();
            var value = row[ValueColumn] as string;
            if (key.Length == 0)
                continue;
            if (key.InsensitivelyEquals(HeaderKeys.Slave))
            {
                m_SlaveDescriptions.Add(new SlaveDescription(value));
            }
            else if (key.InsensitivelyEquals(HeaderKeys.UsrCfgOvr))
            {
                var index = (value ?? "").IndexOf('=');
                if (index > 0)
                    m_UsrCfgOvrs.Add(new KeyValuePair<string, string>(value.Substring(0, index).Trim(), value.Substring(index + 1).Trim()));
            }
            else
            {
                SetValue(key, value);
            }
        }
    }

    public new void Clear()
    {
        base.Clear();
        m_SlaveDescriptions.Clear();
        m_UsrCfgOvrs.Clear();
    }
}
