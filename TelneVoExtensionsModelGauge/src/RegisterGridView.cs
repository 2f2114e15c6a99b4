using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelneVo.Data;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The general register grid with ModelGauge's edit notice: a Hex cell the user edits and confirms
/// raises HexColumnChanged with the bit's value before and after the edit, so the page's owner
/// can ask before writing the new value to the device.
/// </summary>
internal class RegisterGridView : TelneVo.Library.GUI.RegisterGridView
{
    /// <summary>
    /// An edited Hex cell: Target is the row's bit, which already holds NewValue.
    /// </summary>
    public class HexColumnChangedEventArgs : EventArgs
    {
        public ProgramData.Bit Target { get; private set; }
        public int OriginalValue { get; private set; }
        public int NewValue { get; private set; }

        public HexColumnChangedEventArgs(ProgramData.Bit target, int originalValue, int newValue)
        {
            Target = target;
            OriginalValue = originalValue;
            NewValue = newValue;
        }
    }

    private const string HexColumnName = "dataGridViewColumnHex";

    private ProgramData.Bit m_EditingBit;
    private int m_EditingOriginalValue;

    public event EventHandler<HexColumnChangedEventArgs> HexColumnChanged;

    public RegisterGridView()
    {
        m_DataGridViewEx.CellBeginEdit += onCellBeginEdit;
        // Added after the base grid's own handler, which puts the typed value into the bit.
        m_DataGridViewEx.CellValuePushed += onCellValuePushed;
    }

    /// <summary>
    /// Adds a row for each bit of register.
    /// </summary>
    public void AddSource(ProgramData.Register register)
    {
        AddSource((IEnumerable<ProgramData.Bit>)register.Bits);
    }

    private void onCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
        m_EditingBit = (ProgramData.Bit)m_DataGridViewEx.Rows[e.RowIndex].Tag;
        m_EditingOriginalValue = m_EditingBit.IntValue;
    }

    private void onCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
    {
        var bit = (ProgramData.Bit)m_DataGridViewEx.Rows[e.RowIndex].Tag;
        if (m_DataGridViewEx.Columns[e.ColumnIndex].Name != HexColumnName || bit != m_EditingBit)
            return;

        m_EditingBit = null;
        if (bit.IntValue != m_EditingOriginalValue)
            HexColumnChanged?.Invoke(this, new HexColumnChangedEventArgs(bit, m_EditingOriginalValue, bit.IntValue));
    }
}
