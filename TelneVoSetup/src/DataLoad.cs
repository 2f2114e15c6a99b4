using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TelneVo.Data;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Setup;

/// <summary>
/// Reads a device data file into DataTables and builds the device model from them. Tables: HEADER
/// (KEY, VALUE); per slave REG@slave (a register a row: NAME, ADDRESS and attributes), BIT@slave
/// (a bit a row: REGISTER or ADDRESS, BIT as "7:4" or "3", NAME and attributes), ANNEXE@slave and
/// ENVVARS@slave (KEY, VALUE); BATCH@name (COMMAND), UI@name and EXTUI@id (KEY, VALUE). What is
/// loaded, and every fault, goes to AppData.DataLoadLog.
/// </summary>
public sealed class DataLoad : IDisposable
{
    public const string HeaderTableName = "HEADER";
    public const string RegisterTablePrefix = "REG@";
    public const string BitTablePrefix = "BIT@";
    public const string AnnexeTablePrefix = "ANNEXE@";
    public const string EnvVarsTablePrefix = "ENVVARS@";
    public const string BatchCmdTablePrefix = "BATCH@";
    public const string UIDataTablePrefix = "UI@";
    public const string ExtUIDataTablePrefix = "EXTUI@";
    public const string DeprecatedType = "DEPRECATED";

    private DataSet m_DataSet = new DataSet();

    private static DataLoadLog Log { get { return AppData.DataLoadLog ?? s_SpareLog; } }
    private static readonly DataLoadLog s_SpareLog = new DataLoadLog();

    /// <summary>
    /// The header table; an empty one while no file is open.
    /// </summary>
    public DataTable HeaderTable { get { return m_DataSet.Tables[HeaderTableName] ?? newKeyValueTable(HeaderTableName); } }
    public IEnumerable<DataTable> BatchCmdTables { get { return tablesPrefixed(BatchCmdTablePrefix); } }
    public IEnumerable<DataTable> UIDataTables { get { return tablesPrefixed(UIDataTablePrefix); } }
    public IEnumerable<DataTable> ExtUIDataTables { get { return tablesPrefixed(ExtUIDataTablePrefix); } }

    /// <summary>
    /// Reads the file at path; a file that is missing or not of the descriptor's kind is logged
    /// and throws.
    /// </summary>
    public void OpenDataFile(DataFileDescriptor descriptor, string path)
    {
        try
        {
            if (descriptor == null)
                throw Exceptions.New<ArgumentNullException>("descriptor");
            if (!File.Exists(path))
                throw Exceptions.New<FileNotFoundException>("Could not find data file \"{0}\".", path);
            m_DataSet = readDataSet(path);
            if (m_DataSet.Tables[HeaderTableName] == null)
                throw Exceptions.New<FormatException>("\"{0}\" has no {1} table.", path, HeaderTableName);
        }
        catch (Exception ex)
        {
            m_DataSet = new DataSet();
            Log.ErrorLine(ex, "Data file \"{0}\" was not loaded.", path);
            throw;
        }
        Log.InfoLine("Data file \"{0}\" ({1}): {2} tables.", path, descriptor, m_DataSet.Tables.Count);
    }

    /// <summary>
    /// True when the file at path is of the descriptor's kind and holds a header table.
    /// </summary>
    public static bool ContainsHeaderTable(DataFileDescriptor descriptor, string path)
    {
        if (descriptor == null || !File.Exists(path))
            return false;
        try
        {
            return readDataSet(path).Tables[HeaderTableName] != null;
        }
        catch (Exception ex) when (ex is System.Xml.XmlException || ex is InvalidOperationException || ex is DataException)
        {
            return false;
        }
    }

    /// <summary>
    /// One slave per description. A description the slave cannot be made from (no NAME, no
    /// address) is logged and throws, which stops the load.
    /// </summary>
    public Slave[] CreateSlaves(IEnumerable<SlaveDescription> descriptions)
    {
        var slaves = new List<Slave>();
        foreach (var description in descriptions)
        {
            try
            {
                slaves.Add(new Slave(description));
            }
            catch (Exception ex)
            {
                Log.ErrorLine(ex, "Slave \"{0}\" was not created.", description.HasName() ? description.Name : "(no name)");
                throw;
            }
            Log.InfoLine("Slave {0} created.", slaves.Last().ID);
        }
        return slaves.ToArray();
    }

    /// <summary>
    /// Adds the slave's registers from its REG table; a row without NAME or a numeric ADDRESS,
    /// or at an address already taken, is logged and left out.
    /// </summary>
    public void ImportRegisters(Slave slave)
    {
        var table = m_DataSet.Tables[RegisterTablePrefix + slave.Name];
        if (table == null)
        {
            Log.WarningLine("Slave {0} has no {1} table.", slave.Name, RegisterTablePrefix + slave.Name);
            return;
        }
        foreach (DataRow row in table.Rows)
        {
            var attrs = attrsOf(row, Register.AttrListName);
            try
            {
                var name = attrs[Register.AttrKeys.Name];
                if (name.IsNotMeaningful())
                    throw Exceptions.New<FormatException>("NAME key is not found.");
                slave.AddRegister(new Register(slave, name.Trim(), attrs[Register.AttrKeys.Address].ConvertSigned(), attrs));
            }
            catch (Exception ex)
            {
                Log.ErrorLine(ex, "{0} row {1} was not loaded.", table.TableName, table.Rows.IndexOf(row) + 1);
            }
        }
        Log.InfoLine("Slave {0}: {1} registers.", slave.Name, slave.Registers.Count());
    }

    /// <summary>
    /// Adds the bits from the slave's BIT table to their registers; a row whose register is not
    /// found or whose BIT is not "n" or "m:n" is logged and left out.
    /// </summary>
    public void ImportRegisterDescriptions(Slave slave)
    {
        var table = m_DataSet.Tables[BitTablePrefix + slave.Name];
        if (table == null)
        {
            Log.WarningLine("Slave {0} has no {1} table.", slave.Name, BitTablePrefix + slave.Name);
            return;
        }
        var count = 0;
        foreach (DataRow row in table.Rows)
        {
            var attrs = attrsOf(row, Bit.AttrListName);
            try
            {
                var register = attrs[Bit.AttrKeys.RegisterName].IsMeaningful()
                    ? slave[attrs[Bit.AttrKeys.RegisterName].Trim()]
                    : slave[attrs[Bit.AttrKeys.RegisterAddress].ConvertSigned()];
                if (register == null)
                    throw Exceptions.New<KeyNotFoundException>("Register \"{0}\" is not found.", attrs[Bit.AttrKeys.RegisterName] ?? attrs[Bit.AttrKeys.RegisterAddress]);
                var span = (attrs[Bit.AttrKeys.Bit] ?? "").Split(':').Select(_index => _index.ConvertSigned()).ToArray();
                if (span.Length < 1 || span.Length > 2)
                    throw Exceptions.New<FormatException>("BIT \"{0}\" is not \"n\" or \"m:n\".", attrs[Bit.AttrKeys.Bit]);
                var low = span.Min();
                var bit = new Bit(register, low, span.Max() - low + 1, attrs[Bit.AttrKeys.Name]);
                bit.Attrs.SetValues(attrs);
                if (attrs["VALUES"].IsMeaningful())
                    bit.ValueDescriptor = new ValueDescriptor(attrs["VALUES"]);
                register.AddBit(bit);
                count++;
            }
            catch (Exception ex)
            {
                Log.ErrorLine(ex, "{0} row {1} was not loaded.", table.TableName, table.Rows.IndexOf(row) + 1);
            }
        }
        Log.InfoLine("Slave {0}: {1} bits.", slave.Name, count);
    }

    /// <summary>
    /// Takes the slave's ANNEXE table into Slave.Annexe and its ENVVARS table into
    /// Slave.EnvVars, where present.
    /// </summary>
    public void ImportUIData(Slave slave)
    {
        var annexe = m_DataSet.Tables[AnnexeTablePrefix + slave.Name];
        if (annexe != null)
            slave.Annexe.Import(annexe);
        var envVars = m_DataSet.Tables[EnvVarsTablePrefix + slave.Name];
        if (envVars != null)
        {
            foreach (DataRow row in envVars.Rows)
            {
                var key = row[UIData.KeyColumn] as string;
                if (key.IsMeaningful())
                    slave.EnvVars.SetValue(key.Trim(), row[UIData.ValueColumn] as string);
            }
        }
    }

    /// <summary>
    /// Drops the slave's registers and bits whose TYPE is DEPRECATED.
    /// </summary>
    public void RemoveDeprecated(Slave slave)
    {
        var registers = slave.Registers.Where(_register => isDeprecated(_register.Attrs)).ToArray();
        slave.RemoveRegister(registers);
        foreach (var register in slave.Registers)
            register.RemoveBit(register.Bits.Where(_bit => isDeprecated(_bit.Attrs)).ToArray());
        if (registers.Any())
            Log.DebugLine("Slave {0}: deprecated {1} removed.", slave.Name, registers.Select(_register => _register.Name).JoinWithComma());
    }

    public void Dispose()
    {
        m_DataSet.Dispose();
    }

    private static bool isDeprecated(AttrCollection attrs)
    {
        return (attrs["TYPE"] ?? "").Trim().InsensitivelyEquals(DeprecatedType);
    }

    private static AttrCollection attrsOf(DataRow row, string name)
    {
        var attrs = new AttrCollection(name);
        foreach (DataColumn column in row.Table.Columns)
        {
            var value = row[column] as string;
            if (value.IsMeaningful())
                attrs.SetValue(column.ColumnName, value.Trim());
        }
        return attrs;
    }

    private IEnumerable<DataTable> tablesPrefixed(string prefix)
    {
        return m_DataSet.Tables.Cast<DataTable>().Where(_table => _table.TableName.InsensitivelyPrefixed(prefix)).ToArray();
    }

    private static DataSet readDataSet(string path)
    {
        var dataSet = new DataSet();
        dataSet.ReadXml(path, XmlReadMode.ReadSchema);
        return dataSet;
    }

    private static DataTable newKeyValueTable(string name)
    {
        var table = new DataTable(name);
        table.Columns.Add(HeaderDictionary.KeyColumn);
        table.Columns.Add(HeaderDictionary.ValueColumn);
        return table;
    }
}
