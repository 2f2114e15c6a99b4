using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// While hooked, the mouse wheel scrolls the scrollable panel under the pointer in the hooked
/// form, rather than the control that has the focus.
/// </summary>
public static class GlobalMouseWheelHook
{
    const int WM_MOUSEWHEEL = 0x020A;

    private static Filter s_Filter;

    public static void Hook(Form form)
    {
        Unhook();

        s_Filter = new Filter(form);
        Application.AddMessageFilter(s_Filter);
    }

    public static void Unhook()
    {
        if (s_Filter != null)
        {
            Application.RemoveMessageFilter(s_Filter);
            s_Filter = null;
        }
    }

    private class Filter : IMessageFilter
    {
        private readonly Form m_Form;

        public Filter(Form form)
        {
            m_Form = form;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_MOUSEWHEEL || m_Form.IsDisposed || !m_Form.Visible)
            {
                return false;
            }

            var target = scrollableAt(m_Form, m_Form.PointToClient(Cursor.Position));

            // Only a panel that does not have the focus needs the help; the focused one scrolls anyway.
            if (target == null || target.ContainsFocus)
            {
                return false;
            }

            var delta = (short)((((long)m.WParam) >> 16) & 0xFFFF);
            var step = SystemInformation.MouseWheelScrollLines * target.Font.Height * delta / 120;
            var y = Math.Max(0, -target.AutoScrollPosition.Y - step);

            target.AutoScrollPosition = new Point(-target.AutoScrollPosition.X, y);

            return true;
        }

        private static ScrollableControl scrollableAt(Control parent, Point point)
        {
            ScrollableControl found = null;

            for (var child = parent.GetChildAtPoint(point); child != null; child = child.GetChildAtPoint(point))
            {
                if (child is ScrollableControl scrollable && scrollable.AutoScroll && scrollable.VerticalScroll.Visible)
                {
                    found = scrollable;
                }

                point = child.PointToClient(parent.PointToScreen(point));
                parent = child;
            }

            return found;
        }
    }
}
