using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// The shortcut bar under the main menu: titled groups side by side, each holding columns of
/// shortcut controls, with separators between groups.
/// </summary>
public class MenuShortcut : FlowLayoutPanel
{
    public MenuShortcut()
    {
        this.FlowDirection = FlowDirection.LeftToRight;
        this.WrapContents = false;
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }

    /// <summary>
    /// Adds a group with one empty column at the right end of the bar.
    /// </summary>
    public MenuShortcutGroup AddGroup(string title)
    {
        var group = new MenuShortcutGroup(title);

        this.Controls.Add(group);

        return group;
    }

    /// <summary>
    /// Adds a vertical line at the right end of the bar.
    /// </summary>
    public void AddSeparator()
    {
        this.Controls.Add(MenuShortcutGroup.CreateSeparator());
    }

    /// <summary>
    /// Adds control under the last column of group.
    /// </summary>
    public void AddGroupControl(MenuShortcutGroup group, Control control)
    {
        group.AddControl(control);
    }
}

/// <summary>
/// One titled group of the shortcut bar.
/// </summary>
public class MenuShortcutGroup : TableLayoutPanel
{
    private readonly FlowLayoutPanel m_Columns;
    private FlowLayoutPanel m_Column;

    public string Title { get; private set; }

    public MenuShortcutGroup(string title)
    {
        Title = title;

        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.ColumnCount = 1;
        this.RowCount = 2;
        this.Margin = new Padding(3, 0, 3, 0);

        var label = new Label
        {
            Text = title,
            AutoSize = true,
            ForeColor = MaximColors.ADIBlue,
            Margin = new Padding(0, 0, 0, 2),
            Font = LookAndFeel.CommonFont.Context(8, FontStyle.Bold),
        };

        m_Columns = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = Padding.Empty,
        };

        this.Controls.Add(label, 0, 0);
        this.Controls.Add(m_Columns, 0, 1);

        AddColumn();
    }

    /// <summary>
    /// Starts a new column; later controls go under it.
    /// </summary>
    public void AddColumn()
    {
        m_Column = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = new Padding(0, 0, 3, 0),
        };

        m_Columns.Controls.Add(m_Column);
    }

    /// <summary>
    /// Adds a vertical line between the columns of this group.
    /// </summary>
    public void AddSeparator()
    {
        m_Columns.Controls.Add(CreateSeparator());
    }

    internal void AddControl(Control control)
    {
        m_Column.Controls.Add(control);
    }

    internal static Control CreateSeparator()
    {
        return new Label
        {
            AutoSize = false,
            Width = 2,
            Height = 64,
            BorderStyle = BorderStyle.Fixed3D,
            Margin = new Padding(3, 2, 3, 2),
        };
    }
}

/// <summary>
/// A button of the shortcut bar.
/// </summary>
public class MenuShortcutButton : LookAndFeel.ADIButton
{
    public MenuShortcutButton(string text)
    {
        this.Text = text;
        this.MinimumSize = new Size(110, 0);
    }
}
