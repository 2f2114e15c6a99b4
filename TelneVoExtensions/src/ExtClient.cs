using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Library.GUI;

namespace TelneVo.Extensions;

/// <summary>
/// An extension client: a page that ExtensionManager creates by ID and an ExtServerForm hosts.
/// Prereq decides whether the client can serve an ID; Initialize and Deinitialize bracket its
/// time in a host.
/// </summary>
[ToolboxItem(false)]
public class ExtClient : ExtUserControlBase, IPage
{
    protected ExtClient()
    {
    }

    public virtual string ID => GetType().Name.ToUpperInvariant();

    public virtual string Version => "1.0";

    /// <summary>
    /// Caption of the client's menu entry and shortcut.
    /// </summary>
    public virtual string ButtonName => ID;

    public virtual string WindowsTitle => ButtonName;

    /// <summary>
    /// A non-modal client's window does not block the main window.
    /// </summary>
    public virtual bool NonModal => true;

    /// <summary>
    /// The smallest size the client is designed for; empty means any.
    /// </summary>
    public Size DesignedMinSize { get; set; }

    /// <summary>
    /// The largest size the client is designed for; empty means no limit.
    /// </summary>
    public Size DesignedMaxSize { get; set; }

    /// <summary>
    /// Buttons the host shows in a tool bar above the client.
    /// </summary>
    public virtual IEnumerable<ExtClientButton> Buttons => Enumerable.Empty<ExtClientButton>();

    /// <summary>
    /// Whether the client can serve id in the current program state.
    /// </summary>
    public virtual bool Prereq(string id)
    {
        return true;
    }

    /// <summary>
    /// Called once by the host when it attaches the client.
    /// </summary>
    public virtual void Initialize()
    {
        this.Text = ButtonName;
    }

    /// <summary>
    /// Called by the host when its window is hidden; a client stops its periodic work here.
    /// </summary>
    public virtual void Suspend()
    {
    }

    /// <summary>
    /// Called once by the host when it lets the client go.
    /// </summary>
    public virtual void Deinitialize()
    {
    }

    /// <summary>
    /// Raised when another tab of TabControlOfSubPages is selected.
    /// </summary>
    public event EventHandler SelectedSubPageChanged;

    public string PageTitle => ButtonName;

    public Control PageControl => this;

    /// <summary>
    /// The tab control whose tabs are the client's sub pages; null when it has none.
    /// </summary>
    protected virtual LookAndFeel.ADITabControl TabControlOfSubPages => null;

    public IEnumerable<string> SubPageKeys => TabControlOfSubPages == null ? Enumerable.Empty<string>() : TabControlOfSubPages.TabPages.Cast<TabPage>().Select(_tabPage => _tabPage.Text).ToArray();

    public string SelectedSubPageKey => TabControlOfSubPages?.SelectedTab?.Text;

    /// <summary>
    /// Selects the sub page whose tab text is key; an unknown key changes nothing.
    /// </summary>
    public void SelectSubPage(string key)
    {
        var tabPage = TabControlOfSubPages?.TabPages.Cast<TabPage>().FirstOrDefault(_tabPage => _tabPage.Text == key);
        if (tabPage != null)
        {
            TabControlOfSubPages.SelectedTab = tabPage;
        }
    }

    /// <summary>
    /// Raises SelectedSubPageChanged whenever tabControl selects another tab.
    /// </summary>
    protected void AddSelectedSubPageChangedListener(System.Windows.Forms.TabControl tabControl)
    {
        tabControl.SelectedIndexChanged += (_sender, _e) => SelectedSubPageChanged?.Invoke(this, EventArgs.Empty);
    }
}
