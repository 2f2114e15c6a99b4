using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// A named list of commands from a "BATCH@name" table, one COMMAND a row, in file order.
/// </summary>
public class BatchCmd : INameable
{
    public const string CommandColumn = "COMMAND";

    public string Name { get; private set; }
    public IEnumerable<string> Commands { get; private set; }

    public BatchCmd(DataTable dataTable)
    {
        var tableName = dataTable.TableName;
        Name = tableName.Substring(tableName.IndexOf('@') + 1);
        Commands = dataTable.Rows.Cast<DataRow>().Select(_row => _row[CommandColumn] as string).Where(_cmd => _cmd != null).ToArray();
    }
}
