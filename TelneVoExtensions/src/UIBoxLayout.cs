using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library;

namespace TelneVo.Extensions;

/// <summary>
/// Places UI boxes on tabs and rows from their properties: TAB names the tab (tabs keep the order
/// in which their first box came), CELL "row" or "row:column" places the box (rows by number, boxes
/// in a row by column, then by arrival); a box without CELL starts a new row below the others.
/// TABATTR of any box on a tab sets the tab's attributes, e.g. HIDEAUTOREAD=TRUE.
/// </summary>
public class UIBoxLayout<TTab, TRow, TUIBox>
    where TTab : UIBoxLayout<TTab, TRow, TUIBox>.Tab, new()
    where TRow : UIBoxLayout<TTab, TRow, TUIBox>.Row, new()
    where TUIBox : Control
{
    private List<TTab> m_Tabs = new List<TTab>();

    public IEnumerable<TTab> Tabs { get { return m_Tabs; } }

    public void AddUIBox(UIBoxProperty property, TUIBox uiBox)
    {
        var tabName = property.Tab.IsMeaningful() ? property.Tab.Trim() : "Main";

        var tab = m_Tabs.FirstOrDefault(_tab => _tab.Name == tabName);
        if (tab == null)
        {
            tab = new TTab();
            tab.Name = tabName;
            m_Tabs.Add(tab);
        }

        foreach (var attr in property.TabAttrs)
        {
            tab.Attrs[attr.Key] = attr.Value;
        }

        int rowNumber;
        int column = int.MaxValue;
        var cell = property.Cell.IsMeaningful() ? property.Cell.Split(':') : new string[0];
        if (cell.Length == 0 || !cell[0].Trim().TryConvertSigned(out rowNumber))
        {
            rowNumber = tab.RowList.Count == 0 ? 0 : tab.RowList.Max(_row => _row.Number) + 1;
        }
        if (cell.Length > 1)
        {
            cell[1].Trim().TryConvertSigned(out column);
        }

        var row = tab.RowList.FirstOrDefault(_row => _row.Number == rowNumber);
        if (row == null)
        {
            row = new TRow();
            row.Number = rowNumber;
            tab.RowList.Add(row);
            tab.RowList.Sort((_a, _b) => _a.Number.CompareTo(_b.Number));
        }

        row.Add(uiBox, column);
    }

    /// <summary>
    /// One tab: its rows of boxes, top to bottom.
    /// </summary>
    public abstract class Tab
    {
        internal List<TRow> RowList = new List<TRow>();

        public string Name { get; internal set; }

        public IEnumerable<TRow> Rows { get { return RowList; } }

        public Data.AttrCollection Attrs { get; } = new Data.AttrCollection("TABATTR");

        /// <summary>
        /// Set by the tab attribute HIDEAUTOREAD: the page header shows no auto-read controls.
        /// </summary>
        public bool HideAutoReadUI { get { return SyntaxTool.StringToBool(Attrs["HIDEAUTOREAD"], false); } }

        protected Tab(string name)
        {
            Name = name;
        }

        /// <summary>
        /// A new panel that shows the tab's rows.
        /// </summary>
        public TabPanel CreateTabPanel()
        {
            return new TabPanel((TTab)this);
        }
    }

    /// <summary>
    /// One row of a tab: its boxes, left to right.
    /// </summary>
    public abstract class Row
    {
        private List<KeyValuePair<int, TUIBox>> m_UIBoxes = new List<KeyValuePair<int, TUIBox>>();

        public int Number { get; internal set; }

        public IEnumerable<TUIBox> UIBoxes { get { return m_UIBoxes.Select(_pair => _pair.Value); } }

        protected Row()
        {
        }

        internal void Add(TUIBox uiBox, int column)
        {
            // Inserted after every box of the same or a lower column, so equal columns keep their
            // arrival order.
            var index = m_UIBoxes.FindIndex(_pair => _pair.Key > column);
            m_UIBoxes.Insert(index < 0 ? m_UIBoxes.Count : index, new KeyValuePair<int, TUIBox>(column, uiBox));
        }
    }

    /// <summary>
    /// The panel of one tab: a column of rows, each row a line of its boxes.
    /// </summary>
    public class TabPanel : Panel
    {
        public TTab Tab { get; private set; }

        internal TabPanel(TTab tab)
        {
            Tab = tab;

            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            this.BackColor = System.Drawing.Color.White;

            var table = new Library.GUI.TableLayoutPanel();
            table.SuspendLayout();
            table.AutoSize = true;
            table.Dock = DockStyle.Top;
            table.ColumnCount = 1;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            foreach (var row in tab.Rows)
            {
                var line = new FlowLayoutPanel();
                line.SuspendLayout();
                line.AutoSize = true;
                line.Dock = DockStyle.Fill;
                line.WrapContents = false;
                line.Margin = Padding.Empty;
                foreach (var uiBox in row.UIBoxes)
                {
                    uiBox.AutoSize = true;
                    line.Controls.Add(uiBox);
                }
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                table.Controls.Add(line, 0, table.RowCount++);
                line.ResumeLayout(false);
                line.PerformLayout();
            }

            this.Controls.Add(table);
            table.ResumeLayout(false);
            table.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
