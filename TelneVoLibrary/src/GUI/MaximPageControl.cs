using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// How MaximPageControl lets the user pick a page.
/// </summary>
public enum MaximPageNavigationStyle
{
    TabControl,
    TreeView,
}

/// <summary>
/// Shows one of several pages, picked from a tree on the left or from tabs. A page that is an
/// IPage gives its title and, when asked, its sub pages as child nodes of the tree.
/// </summary>
public class MaximPageControl : UserControl
{
    /// <summary>
    /// The page shown after a selection change.
    /// </summary>
    public class SelectedChangedEventArgs : EventArgs
    {
        public Control Page { get; private set; }

        public SelectedChangedEventArgs(Control page)
        {
            Page = page;
        }
    }

    private readonly MaximPageNavigationStyle m_Style;
    private readonly Panel m_PagePanel;
    private readonly TabControl m_TabControl;
    private readonly List<Control> m_Pages = new List<Control>();
    private bool m_Outline;
    private Color m_OutlineColor = MaximColors.Outline;

    public event EventHandler<SelectedChangedEventArgs> SelectedChanged;

    /// <summary>
    /// The page tree. It is shown only in the TreeView style.
    /// </summary>
    public TreeView Navigation { get; private set; }

    /// <summary>
    /// When set, the tree is made as wide as its longest entry.
    /// </summary>
    public bool NavigationAutoWidth
    {
        get { return m_NavigationAutoWidth; }
        set { m_NavigationAutoWidth = value; fitNavigationWidth(); }
    }

    private bool m_NavigationAutoWidth;

    /// <summary>
    /// Draws a frame of OutlineColor around the page area.
    /// </summary>
    public bool Outline
    {
        get { return m_Outline; }
        set { m_Outline = value; m_PagePanel.Invalidate(); }
    }

    public Color OutlineColor
    {
        get { return m_OutlineColor; }
        set { m_OutlineColor = value; m_PagePanel.Invalidate(); }
    }

    /// <summary>
    /// Space between the frame and the page.
    /// </summary>
    public int OutlineMargin
    {
        get { return m_PagePanel.Padding.All; }
        set { m_PagePanel.Padding = new Padding(value); }
    }

    public IEnumerable<Control> Pages => m_Pages;

    public Control SelectedPage { get; private set; }

    /// <summary>
    /// The room a page has: the page area less its padding (the tab's display area in the
    /// TabControl style).
    /// </summary>
    public Size PageSize
    {
        get
        {
            if (m_Style == MaximPageNavigationStyle.TabControl)
            {
                return m_TabControl.DisplayRectangle.Size;
            }

            return new Size(m_PagePanel.ClientSize.Width - m_PagePanel.Padding.Horizontal, m_PagePanel.ClientSize.Height - m_PagePanel.Padding.Vertical);
        }
    }

    public MaximPageControl(MaximPageNavigationStyle style)
    {
        m_Style = style;

        Navigation = new TreeView { Dock = DockStyle.Left, Width = 160, HideSelection = false, Visible = style == MaximPageNavigationStyle.TreeView };
        Navigation.AfterSelect += navigationAfterSelect;

        m_PagePanel = new Panel { Dock = DockStyle.Fill, Visible = style == MaximPageNavigationStyle.TreeView };
        m_PagePanel.Paint += pagePanelPaint;

        m_TabControl = new TabControl { Dock = DockStyle.Fill, Visible = style == MaximPageNavigationStyle.TabControl };
        m_TabControl.SelectedIndexChanged += tabControlSelectedIndexChanged;

        this.Controls.Add(m_PagePanel);
        this.Controls.Add(m_TabControl);
        this.Controls.Add(Navigation);
    }

    /// <summary>
    /// Adds a page; the first one added is shown. With showSubPages, an IPage's sub pages get
    /// child nodes in the tree that select the sub page.
    /// </summary>
    public void AddPage(Control page, bool showSubPages)
    {
        var title = (page is IPage ipage) ? ipage.PageTitle : page.Text;

        m_Pages.Add(page);
        page.Dock = DockStyle.Fill;

        if (m_Style == MaximPageNavigationStyle.TabControl)
        {
            var tab = new TabPage(title) { Tag = page };

            tab.Controls.Add(page);
            m_TabControl.TabPages.Add(tab);

            if (m_Pages.Count == 1) select(page);

            return;
        }

        var node = Navigation.Nodes.Add(title);

        node.Tag = page;

        if (showSubPages && page is IPage subPaged)
        {
            foreach (var key in subPaged.SubPageKeys ?? Enumerable.Empty<string>())
            {
                node.Nodes.Add(new TreeNode(key) { Tag = page, Name = key });
            }
        }

        page.Visible = false;
        m_PagePanel.Controls.Add(page);

        if (m_Pages.Count == 1)
        {
            Navigation.SelectedNode = node;
            select(page);
        }

        fitNavigationWidth();
    }

    private void select(Control page)
    {
        if (SelectedPage == page)
        {
            return;
        }

        if (m_Style == MaximPageNavigationStyle.TreeView)
        {
            foreach (var other in m_Pages) other.Visible = other == page;
        }

        SelectedPage = page;
        SelectedChanged?.Invoke(this, new SelectedChangedEventArgs(page));
    }

    private void navigationAfterSelect(object sender, TreeViewEventArgs e)
    {
        var page = e.Node?.Tag as Control;

        if (page == null) return;

        select(page);

        if (e.Node.Parent != null && page is IPage ipage)
        {
            ipage.SelectSubPage(e.Node.Name);
        }
    }

    private void tabControlSelectedIndexChanged(object sender, EventArgs e)
    {
        if (m_TabControl.SelectedTab?.Tag is Control page)
        {
            select(page);
        }
    }

    private void pagePanelPaint(object sender, PaintEventArgs e)
    {
        if (!m_Outline) return;

        using (var pen = new Pen(m_OutlineColor))
        {
            var rect = m_PagePanel.ClientRectangle;

            e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }
    }

    private void fitNavigationWidth()
    {
        if (!m_NavigationAutoWidth || Navigation.Nodes.Count == 0) return;

        var widest = 0;

        foreach (TreeNode node in allNodes(Navigation.Nodes))
        {
            widest = Math.Max(widest, TextRenderer.MeasureText(node.Text, Navigation.Font).Width + Navigation.Indent * (node.Level + 2));
        }

        Navigation.Width = widest + SystemInformation.VerticalScrollBarWidth;
    }

    private static IEnumerable<TreeNode> allNodes(TreeNodeCollection nodes)
    {
        foreach (TreeNode node in nodes)
        {
            yield return node;

            foreach (var child in allNodes(node.Nodes)) yield return child;
        }
    }
}
