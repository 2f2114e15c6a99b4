using System.Data;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// A named table of UI settings, rows of KEY and VALUE. The name is the data file's table name,
/// e.g. "UI@MAIN", so FindUIData matches it by pattern.
/// </summary>
public class UIData : StringKeyValuePairCollection<string>
{
    public const string KeyColumn = "KEY";
    public const string ValueColumn = "VALUE";

    public UIData(string name)
        : base(name)
    { }

    public UIData(DataTable dataTable)
        : base(dataTable.TableName)
    {
        Import(dataTable);
    }

    /// <summary>
    /// Adds the KEY and VALUE rows of dataTable; a key already held takes the new value.
    /// </summary>
    public void Import(DataTable dataTable)
    {
        foreach (DataRow row in dataTable.Rows)
        {
            var key = row[KeyColumn] as string;
            if (key.IsMeaningful())
                SetValue(key.Trim(), row[ValueColumn] as string);
        }
    }

    public bool MatchNamePattern(string pattern)
    {
        return Name.RegexMatchSuccess(pattern, true);
    }
}
