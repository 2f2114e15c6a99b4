using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Views of the device's registers; holds the context menus their grids share.
/// </summary>
public static class RegisterExplorerView
{
    /// <summary>
    /// A context menu whose items are known by a key, so a caller can find an item or click it
    /// without knowing its text.
    /// </summary>
    public class ContextMenu<TKey> : ContextMenuStrip
    {
        private readonly Dictionary<ToolStripItem, TKey> m_ItemKeys = new Dictionary<ToolStripItem, TKey>();

        /// <summary>
        /// Adds an item with text under key.
        /// </summary>
        public ToolStripMenuItem AddItem(TKey key, string text)
        {
            var item = new ToolStripMenuItem(text);
            m_ItemKeys.Add(item, key);
            this.Items.Add(item);
            return item;
        }

        public TKey GetItemKey(ToolStripItem item)
        {
            return m_ItemKeys[item];
        }

        /// <summary>
        /// Clicks the item added under key, as the user would.
        /// </summary>
        public void PerformClick(TKey key)
        {
            m_ItemKeys.First(_pair => EqualityComparer<TKey>.Default.Equals(_pair.Value, key)).Key.PerformClick();
        }
    }

    /// <summary>
    /// The context menu of a RegisterGridView.
    /// </summary>
    public class RegisterGridViewContextMenu : ContextMenu<RegisterGridView.ContextMenuKey>
    {
        public RegisterGridView RegisterGridView { get; private set; }

        public RegisterGridViewContextMenu(RegisterGridView registerGridView)
        {
            this.RegisterGridView = registerGridView;
        }
    }
}
