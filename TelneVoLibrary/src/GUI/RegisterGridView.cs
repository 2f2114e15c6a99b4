using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;

namespace TelneVo.Library.GUI;

/// <summary>
/// A grid of bits, one row each: slave address, register, bit name and position, value,
/// meaning and description, and the register's address in its slave's paged memory. Cells are
/// taken from the bits whenever the grid asks for them, so they always show the bits' current
/// values; a register value change repaints the grid. Its context menu reads and writes the
/// selected rows or all rows.
/// </summary>
public class RegisterGridView : TelneVoUserControlBase
{
    /// <summary>
    /// Keys of the context menu items. Device IO keys have a bit in 0xFF00; AllOnTable widens an
    /// item from the selected rows to all rows.
    /// </summary>
    [Flags]
    public enum ContextMenuKey
    {
        AllOnTable = 0x0001,
        Read = 0x0100,
        Write = 0x0200,
    }

    private const int ColumnSlaveAddr = 0;
    private const int ColumnRegister = 1;
    private const int ColumnName = 2;
    private const int ColumnBits = 3;
    private const int ColumnHex = 4;
    private const int ColumnMeaning = 5;
    private const int ColumnDescription = 6;
    private const int ColumnPageAddrDec = 7;
    private const int ColumnPageAddrHex = 8;

    /// <summary>
    /// The grid; its columns are named dataGridViewColumn + SlaveAddr, Register, Name, Bits, Hex,
    /// Meaning, Description, PageAddr_Dec, PageAddr_Hex, in this index order.
    /// </summary>
    internal DataGridView m_DataGridViewEx;
    private RegisterExplorerView.RegisterGridViewContextMenu m_ContextMenu;
    private ToolStripMenuItem m_MenuItemShowBits;

    private readonly List<ProgramData.Bit> m_Sources = new List<ProgramData.Bit>();
    private ProgramData.Register[] m_ListenedRegisters = new ProgramData.Register[0];
    private int m_DataSourceEditLevel;
    private SortOrder m_RowSortOrder = SortOrder.None;
    private int m_SortColumnIndex;

    /// <summary>
    /// Raised before a context menu item runs, with the item as sender; setting Cancel stops it.
    /// </summary>
    public event EventHandler<CancelEventArgs> ContextMenuItemPrompt;

    public RegisterGridView()
    {
        m_DataGridViewEx = new DataGridView();
        m_DataGridViewEx.Dock = DockStyle.Fill;
        m_DataGridViewEx.VirtualMode = true;
        m_DataGridViewEx.AllowUserToAddRows = false;
        m_DataGridViewEx.AllowUserToDeleteRows = false;
        m_DataGridViewEx.AllowUserToResizeRows = false;
        m_DataGridViewEx.RowHeadersVisible = false;
        m_DataGridViewEx.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        m_DataGridViewEx.BackgroundColor = System.Drawing.Color.White;
        addColumn("dataGridViewColumnSlaveAddr", "Slave");
        addColumn("dataGridViewColumnRegister", "Register");
        addColumn("dataGridViewColumnName", "Name");
        addColumn("dataGridViewColumnBits", "Bits");
        addColumn("dataGridViewColumnHex", "Hex");
        addColumn("dataGridViewColumnMeaning", "Meaning");
        addColumn("dataGridViewColumnDescription", "Description");
        addColumn("dataGridViewColumnPageAddr_Dec", "Address(Dec)");
        addColumn("dataGridViewColumnPageAddr_Hex", "Address(Hex)");
        m_DataGridViewEx.Columns[ColumnHex].ReadOnly = false;
        m_DataGridViewEx.Columns[ColumnDescription].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        m_DataGridViewEx.CellValueNeeded += onCellValueNeeded;
        m_DataGridViewEx.CellValuePushed += onCellValuePushed;

        m_ContextMenu = new RegisterExplorerView.RegisterGridViewContextMenu(this);
        m_ContextMenu.AddItem(ContextMenuKey.Read, "Read").Click += onContextMenuItemClick;
        m_ContextMenu.AddItem(ContextMenuKey.Read | ContextMenuKey.AllOnTable, "Read all in list").Click += onContextMenuItemClick;
        m_ContextMenu.AddItem(ContextMenuKey.Write, "Write").Click += onContextMenuItemClick;
        m_ContextMenu.AddItem(ContextMenuKey.Write | ContextMenuKey.AllOnTable, "Write all in list").Click += onContextMenuItemClick;
        m_MenuItemShowBits = new ToolStripMenuItem("Show bits") { CheckOnClick = true, Checked = true };
        m_MenuItemShowBits.CheckedChanged += (_sender, _e) =>
        {
            m_DataGridViewEx.Columns[ColumnName].Visible = m_MenuItemShowBits.Checked;
            m_DataGridViewEx.Columns[ColumnBits].Visible = m_MenuItemShowBits.Checked;
        };
        m_ContextMenu.Items.Add(m_MenuItemShowBits);
        this.ContextMenuStrip = m_ContextMenu;
        m_DataGridViewEx.ContextMenuStrip = m_ContextMenu;
        this.AllowToggleShowingBits = true;

        this.Controls.Add(m_DataGridViewEx);
    }

    #region Properties

    /// <summary>
    /// Whether the context menu offers "Show bits", which shows or hides the bit name and
    /// position columns.
    /// </summary>
    public bool AllowToggleShowingBits
    {
        get { return m_MenuItemShowBits.Visible; }
        set { m_MenuItemShowBits.Visible = value; }
    }

    /// <summary>
    /// Whether the user may type a value into the Hex column; a typed number goes to the bit's
    /// value (not to the device).
    /// </summary>
    public bool ValueEditable
    {
        get { return !m_DataGridViewEx.Columns[ColumnHex].ReadOnly; }
        set { m_DataGridViewEx.Columns[ColumnHex].ReadOnly = !value; }
    }

    /// <summary>
    /// The order the rows were last sorted in, shown as the sort glyph of column SortColumnIndex.
    /// </summary>
    public SortOrder RowSortOrder
    {
        get { return m_RowSortOrder; }
        set { m_RowSortOrder = value; showSortGlyph(); }
    }

    public int SortColumnIndex
    {
        get { return m_SortColumnIndex; }
        set { m_SortColumnIndex = value; showSortGlyph(); }
    }

    /// <summary>
    /// The bits of the rows, top to bottom.
    /// </summary>
    public IEnumerable<ProgramData.Bit> ShowingRegistersAndBits
    {
        get { return Enumerable.Range(0, m_DataGridViewEx.RowCount).Select(rowBit).ToArray(); }
    }

    /// <summary>
    /// The bits of the selected rows, top to bottom.
    /// </summary>
    public IEnumerable<ProgramData.Bit> SelectedRegistersAndBits
    {
        get { return m_DataGridViewEx.SelectedRows.Cast<DataGridViewRow>().Select(_row => _row.Index).OrderBy(_index => _index).Select(rowBit).ToArray(); }
    }

    #endregion

    #region Data source

    /// <summary>
    /// Until the matching EndDataSourceEdit, AddSource, Clear and SortRowByRegisterAddress change
    /// only the list of bits, and the rows are made once at the end.
    /// </summary>
    public void BeginDataSourceEdit()
    {
        m_DataSourceEditLevel++;
    }

    public void EndDataSourceEdit()
    {
        if (m_DataSourceEditLevel > 0 && --m_DataSourceEditLevel == 0)
            refreshRows();
    }

    public void AddSource(IEnumerable<ProgramData.Bit> bits)
    {
        m_Sources.AddRange(bits);
        refreshRowsOutsideEdit();
    }

    public void Clear()
    {
        m_Sources.Clear();
        refreshRowsOutsideEdit();
    }

    /// <summary>
    /// Sorts the bits by slave, register address and bit position; None leaves them as they are.
    /// </summary>
    public void SortRowByRegisterAddress(SortOrder sortOrder)
    {
        if (sortOrder == SortOrder.None) return;

        var sorted = m_Sources.OrderBy(_bit => _bit.Register.Slave.Address).ThenBy(_bit => _bit.Register.Address).ThenBy(_bit => _bit.BitShift).ToList();
        if (sortOrder == SortOrder.Descending)
            sorted.Reverse();
        m_Sources.Clear();
        m_Sources.AddRange(sorted);
        m_SortColumnIndex = ColumnRegister;
        this.RowSortOrder = sortOrder;
        refreshRowsOutsideEdit();
    }

    private void refreshRowsOutsideEdit()
    {
        if (m_DataSourceEditLevel == 0)
            refreshRows();
    }

    private void refreshRows()
    {
        m_ListenedRegisters.ForEach(_register => _register.ValueChanged -= onRegisterValueChanged);
        m_ListenedRegisters = m_Sources.Select(_bit => _bit.Register).Distinct().ToArray();
        m_ListenedRegisters.ForEach(_register => _register.ValueChanged += onRegisterValueChanged);

        m_DataGridViewEx.RowCount = 0;
        m_DataGridViewEx.RowCount = m_Sources.Count;
        for (int i = 0; i < m_Sources.Count; i++)
            m_DataGridViewEx.Rows[i].Tag = m_Sources[i];
        m_DataGridViewEx.Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_ListenedRegisters.ForEach(_register => _register.ValueChanged -= onRegisterValueChanged);
            m_ListenedRegisters = new ProgramData.Register[0];
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Context menu

    /// <summary>
    /// Asks the user whether to run the item of key; true to run it.
    /// </summary>
    public bool PromptContextMenuItem(ContextMenuKey key)
    {
        var operation = key.HasFlag(ContextMenuKey.Write) ? "Write" : "Read";
        var scope = key.HasFlag(ContextMenuKey.AllOnTable) ? "all registers in the list" : "the selected registers";
        var direction = key.HasFlag(ContextMenuKey.Write) ? "to" : "from";
        return YesNoMsgBox.Show(this.FindForm(), string.Format("{0} {1} {2} the device?", operation, scope, direction), operation);
    }

    private void onContextMenuItemClick(object sender, EventArgs e)
    {
        var item = (ToolStripItem)sender;
        var prompt = new CancelEventArgs();
        ContextMenuItemPrompt?.Invoke(item, prompt);
        if (prompt.Cancel) return;

        var key = m_ContextMenu.GetItemKey(item);
        var bits = key.HasFlag(ContextMenuKey.AllOnTable) ? ShowingRegistersAndBits : SelectedRegistersAndBits;
        try
        {
            if (key.HasFlag(ContextMenuKey.Read))
                bits.BurstReadDev();
            else if (key.HasFlag(ContextMenuKey.Write))
                bits.BurstWriteDev();
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this.FindForm(), ex, item.Text);
        }
        m_DataGridViewEx.Invalidate();
    }

    #endregion

    #region Cells

    private void addColumn(string name, string headerText)
    {
        var column = new DataGridViewTextBoxColumn();
        column.Name = name;
        column.HeaderText = headerText;
        column.ReadOnly = true;
        column.SortMode = DataGridViewColumnSortMode.NotSortable;
        m_DataGridViewEx.Columns.Add(column);
    }

    private ProgramData.Bit rowBit(int rowIndex)
    {
        return (ProgramData.Bit)m_DataGridViewEx.Rows[rowIndex].Tag;
    }

    private void onCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
        var bit = rowBit(e.RowIndex);
        if (bit == null) return;

        var register = bit.Register;
        switch (e.ColumnIndex)
        {
            case ColumnSlaveAddr: e.Value = "0x" + register.Slave.Address.ToString("X2"); break;
            case ColumnRegister: e.Value = register.Name; break;
            case ColumnName: e.Value = bit.Name; break;
            case ColumnBits: e.Value = bit.GetBitIndexString(); break;
            case ColumnHex: e.Value = IBitwiseOperableExtension.GetBitValueHexString(bit, bit.IntValue); break;
            case ColumnMeaning: e.Value = bit.DecodedBitValueToHumanValueString(true) ?? string.Empty; break;
            case ColumnDescription: e.Value = bit.Description ?? string.Empty; break;
            case ColumnPageAddrDec: e.Value = pageAddress(register).ToString(); break;
            case ColumnPageAddrHex: e.Value = "0x" + pageAddress(register).ToString("X3"); break;
        }
    }

    private void onCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
    {
        if (e.ColumnIndex == ColumnHex && (e.Value as string).TryConvertSigned(out int value))
            rowBit(e.RowIndex).IntValue = value;
    }

    /// <summary>
    /// The register's address in its slave's paged memory. A register whose PAGING attribute is
    /// "page register, page size" (e.g. "BVM_PAGE_CTRL, 0x80") sits at page * size + address,
    /// the page being the value of that register of the slave; any other register at its address.
    /// </summary>
    private static int pageAddress(ProgramData.Register register)
    {
        var paging = register.Attrs[ProgramData.Register.AttrKeys.Paging].SplitByComma();
        if (paging.Length == 2 && register.Slave[paging[0]] is ProgramData.Register pageRegister && paging[1].TryConvertSigned(out int pageSize))
            return pageRegister.IntValue * pageSize + register.Address;
        return register.Address;
    }

    private void onRegisterValueChanged(object sender, EventArgs e)
    {
        if (this.IsHandleCreated && !this.IsDisposed)
            this.BeginInvoke(new Action(m_DataGridViewEx.Invalidate));
    }

    private void showSortGlyph()
    {
        foreach (DataGridViewColumn column in m_DataGridViewEx.Columns)
            column.HeaderCell.SortGlyphDirection = (column.Index == m_SortColumnIndex) ? m_RowSortOrder : SortOrder.None;
    }

    #endregion
}
