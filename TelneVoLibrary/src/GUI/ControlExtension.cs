using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Extension methods for controls and dialogs.
/// </summary>
public static class ControlExtension
{
    /// <summary>
    /// The program's default font, scaled by scale (1 is the common 9 pt size).
    /// </summary>
    public static void SetMaximDefaultFont(this Control control, float scale = 1F, FontStyle style = FontStyle.Regular)
    {
        control.Font = LookAndFeel.CommonFont.Context(9F * scale, style);
    }

    /// <summary>
    /// The program's monospace font, scaled by scale (1 is 9 pt).
    /// </summary>
    public static void SetMaximMonospaceFont(this Control control, float scale = 1F, FontStyle style = FontStyle.Regular)
    {
        control.Font = LookAndFeel.CommonFont.Monospace(9F * scale, style);
    }

    /// <summary>
    /// The monospace font of the program's own font set, scaled by scale (1 is 9 pt).
    /// </summary>
    public static void SetPrivateMonospaceFont(this Control control, float scale = 1F)
    {
        control.SetMaximMonospaceFont(scale);
    }

    /// <summary>
    /// Fits every column to the wider of its header and its contents.
    /// </summary>
    public static void AutoResizeColumns(this ListView listView)
    {
        listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
    }

    /// <summary>
    /// Sorts the rows by the text of column; sorting the same column again reverses the order.
    /// </summary>
    public static void Sort(this ListView listView, int column)
    {
        var previous = listView.ListViewItemSorter as ColumnTextComparer;
        var descending = previous != null && previous.Column == column && !previous.Descending;

        listView.ListViewItemSorter = new ColumnTextComparer(column, descending);
        listView.Sort();
    }

    private class ColumnTextComparer : System.Collections.IComparer
    {
        public int Column { get; }

        public bool Descending { get; }

        public ColumnTextComparer(int column, bool descending)
        {
            Column = column;
            Descending = descending;
        }

        public int Compare(object x, object y)
        {
            var result = string.Compare(text(x), text(y), System.StringComparison.CurrentCultureIgnoreCase);

            return Descending ? -result : result;
        }

        private string text(object item)
        {
            var subItems = ((ListViewItem)item).SubItems;

            return (Column < subItems.Count) ? subItems[Column].Text : string.Empty;
        }
    }

    /// <summary>
    /// Gives the focus to the nearest parent that can take it, so the control itself loses it.
    /// </summary>
    public static void MoveFocusToParent(this Control control)
    {
        for (var parent = control.Parent; parent != null; parent = parent.Parent)
        {
            if (parent.CanFocus && parent.Focus())
            {
                return;
            }
        }
    }

    /// <summary>
    /// Shows the folder browser over owner, or over the active window when owner is null.
    /// </summary>
    public static DialogResult ShowDialogEx(this FolderBrowserDialog dialog, IWin32Window owner)
    {
        return (owner == null) ? dialog.ShowDialog() : dialog.ShowDialog(owner);
    }

    /// <summary>
    /// Runs method with args on control's UI thread (queued from another thread).
    /// </summary>
    public static void BestInvokeAsync(this Control control, Delegate method, params object[] args)
        => GUIThreading.BestInvokeAsync(control, () => method.DynamicInvoke(args));

    public static void Visible<T>(this IEnumerable<T> controls, bool visible) where T : Control
    {
        foreach (var control in controls)
            control.Visible = visible;
    }

    public static void Text<T>(this IEnumerable<T> controls, string text) where T : Control
    {
        foreach (var control in controls)
            control.Text = text;
    }

    public static void SetPrivateMonospaceFont<T>(this IEnumerable<T> controls, float scale, FontStyle style) where T : Control
    {
        foreach (var control in controls)
        {
            control.SetPrivateMonospaceFont(scale);
            control.Font = new Font(control.Font, style);
        }
    }
}
