using System.Linq;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// While hooked, a key pressed in any window the hooked form owns (tool windows included) that
/// matches a menu shortcut of the hooked form clicks that menu item, as if the form had the focus.
/// </summary>
public static class GlobalKeyHook
{
    const int WM_KEYDOWN = 0x0100;
    const int WM_SYSKEYDOWN = 0x0104;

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
            if ((m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) || m_Form.IsDisposed)
            {
                return false;
            }

            var source = Control.FromHandle(m.HWnd);
            var form = source?.FindForm();

            // Keys inside the hooked form reach its menu anyway; only owned windows are forwarded.
            if (form == null || form == m_Form || form.Owner != m_Form)
            {
                return false;
            }

            var keys = (Keys)(int)m.WParam | Control.ModifierKeys;
            var menu = m_Form.Controls.OfType<MenuStrip>().FirstOrDefault();

            var item = (menu == null) ? null : menuItems(menu.Items).FirstOrDefault(_item => _item.ShortcutKeys == keys && _item.Enabled);

            if (item == null)
            {
                return false;
            }

            item.PerformClick();

            return true;
        }

        private static System.Collections.Generic.IEnumerable<ToolStripMenuItem> menuItems(ToolStripItemCollection items)
        {
            foreach (var item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;

                foreach (var child in menuItems(item.DropDownItems))
                {
                    yield return child;
                }
            }
        }
    }
}
