using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// The settings of one extension client, from an "EXTUI@id" table of KEY and VALUE rows. ID,
/// NAME, VERSION, SLAVE, NVSLAVE and INVISIBLE describe the client; the other rows are its items.
/// Enumerated, each row is a section: its key with the items its bracketed value holds, e.g.
/// "STATUS_BIT_1" with "[PROP=[NAME=Status, TAB=Main], [STATUS.POR]]".
/// </summary>
public class ExtUIData : INameable, IHideable, IEnumerable<KeyValuePair<string, List<ExtUIDataItem>>>
{
    public const string KeyColumn = "KEY";
    public const string ValueColumn = "VALUE";

    private readonly List<ExtUIDataItem> m_Items = new List<ExtUIDataItem>();

    public string TableName { get; private set; }
    public IEnumerable<ExtUIDataItem> Items { get { return m_Items; } }
    public string ID { get { return ValueOf("ID"); } }
    public string Name { get { return ValueOf("NAME"); } }
    public string Version { get { return ValueOf("VERSION"); } }
    public bool Secret { get { return SyntaxTool.StringToBool(ValueOf("INVISIBLE"), false); } }

    /// <summary>
    /// The slave named (or addressed) by SLAVE; null when there is none.
    /// </summary>
    public Slave DefaultSlave { get { return lookupSlave(ValueOf("SLAVE")); } }
    public Slave DefaultNVSlave { get { return lookupSlave(ValueOf("NVSLAVE")); } }

    public ExtUIDataItem this[string key] { get { return m_Items.FirstOrDefault(_item => _item.Key.InsensitivelyEquals(key)); } }

    public ExtUIData(DataTable dataTable)
    {
        TableName = dataTable.TableName;
        foreach (DataRow row in dataTable.Rows)
        {
            var key = row[KeyColumn] as string;
            if (key.IsMeaningful())
                m_Items.Add(new ExtUIDataItem(this, key.Trim(), row[ValueColumn] as string ?? ""));
        }
    }

    public string ValueOf(string key)
    {
        var item = this[key];
        return (item == null) ? null : item.Value;
    }

    public IEnumerator<KeyValuePair<string, List<ExtUIDataItem>>> GetEnumerator()
    {
        return m_Items.Select(_item => new KeyValuePair<string, List<ExtUIDataItem>>(_item.Key, _item.Children.ToList())).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    private static Slave lookupSlave(string hint)
    {
        return hint.IsNotMeaningful() ? null : ProgramData.Current.Device.LookupSlave(hint.Trim());
    }
}
