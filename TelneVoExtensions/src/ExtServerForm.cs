using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Cmod;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.User;

namespace TelneVo.Extensions;

/// <summary>
/// A window that hosts extension clients: it attaches and releases them, shows their tool bar
/// buttons and a status strip, and hears CmodComm's connection events.
/// </summary>
public class ExtServerForm : TelneVoFormBase
{
    private readonly List<ExtClient> m_Clients = new List<ExtClient>();
    private readonly HashSet<ExtClient> m_AttachedClients = new HashSet<ExtClient>();
    private readonly StatusStrip m_StatusStrip;
    private readonly ToolStripStatusLabel m_StatusLabel;
    private int m_WaitCursorCount;

    protected ExtServerForm()
    {
        m_StatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        m_StatusStrip = new StatusStrip { Dock = DockStyle.Bottom, SizingGrip = false };
        m_StatusStrip.Items.Add(m_StatusLabel);

        this.Controls.Add(m_StatusStrip);
    }

    protected Data.ProgramData ProgramData => AppData.ProgramData;

    protected UserConfigCollection UserConfigs => AppData.UserConfigs;

    protected CmodComm CmodComm => AppData.CmodComm;

    /// <summary>
    /// The hosted clients, in the order they were added.
    /// </summary>
    public IEnumerable<ExtClient> Clients => m_Clients;

    /// <summary>
    /// The text in the status strip.
    /// </summary>
    public string StatusMessage => m_StatusLabel.Text;

    public bool StatusStripVisible
    {
        get { return m_StatusStrip.Visible; }
        set { m_StatusStrip.Visible = value; }
    }

    /// <summary>
    /// The room the clients have; subclasses measure it on their own layout.
    /// </summary>
    protected virtual Size RealSizeOfClients => this.ClientSize;

    #region Status

    public void SetStatusMessage(string message)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke((Action<string>)SetStatusMessage, message);
            return;
        }

        m_StatusLabel.Text = message ?? string.Empty;
        m_StatusStrip.Refresh();
    }

    /// <summary>
    /// Nested: the wait cursor stays until every true has had its false.
    /// </summary>
    public void SetWaitCursor(bool wait)
    {
        m_WaitCursorCount = Math.Max(0, m_WaitCursorCount + (wait ? 1 : -1));

        this.UseWaitCursor = m_WaitCursorCount > 0;
        this.Cursor = (m_WaitCursorCount > 0) ? Cursors.WaitCursor : Cursors.Default;
    }

    /// <summary>
    /// Puts the status strip first in the docking order, so it takes the bottom edge under
    /// every other docked control.
    /// </summary>
    protected void SendStatusStripToBack()
    {
        m_StatusStrip.SendToBack();
    }

    /// <summary>
    /// The status strip is shown while the window hosts at least one client.
    /// </summary>
    protected bool IsStatusStripVisible()
    {
        return m_Clients.Count > 0;
    }

    #endregion

    #region Clients

    /// <summary>
    /// Adds clients to the host; null entries (clients that could not be created) are left out.
    /// </summary>
    protected void AddClients(params ExtClient[] clients)
    {
        foreach (var client in clients.Where(_client => _client != null && !m_Clients.Contains(_client)))
        {
            m_Clients.Add(client);
        }
    }

    /// <summary>
    /// Initializes every client not yet attached. A client whose Initialize throws is logged and
    /// dropped; the result is false then.
    /// </summary>
    protected bool AttachClients()
    {
        var ok = true;

        foreach (var client in m_Clients.Where(_client => !m_AttachedClients.Contains(_client)).ToArray())
        {
            try
            {
                client.Initialize();
                m_AttachedClients.Add(client);
            }
            catch (Exception e)
            {
                AppData.DataLoadLog?.ErrorLine(e, "Failed to initialize extension UI \"{0}\".", client.ID);
                m_Clients.Remove(client);
                client.Parent?.Controls.Remove(client);
                client.Dispose();
                ok = false;
            }
        }

        return ok;
    }

    /// <summary>
    /// Brings attached clients in step with the current connection state. It may run more than
    /// once.
    /// </summary>
    protected void GetReadyClients()
    {
        foreach (var client in m_Clients.Where(m_AttachedClients.Contains))
        {
            client.SyncCmodCommConnectionStatus();
        }
    }

    /// <summary>
    /// Tells every client that the window is being hidden.
    /// </summary>
    protected void SuspendClients()
    {
        foreach (var client in m_Clients)
        {
            client.Suspend();
        }
    }

    /// <summary>
    /// Deinitializes and disposes every client and empties the host.
    /// </summary>
    protected void ResetClients()
    {
        foreach (var client in m_Clients)
        {
            try
            {
                if (m_AttachedClients.Contains(client))
                {
                    client.Deinitialize();
                }
            }
            finally
            {
                client.Parent?.Controls.Remove(client);
                client.Dispose();
            }
        }

        m_Clients.Clear();
        m_AttachedClients.Clear();
    }

    /// <summary>
    /// The window size that gives the clients their largest designed minimum size, or empty
    /// when no client has one.
    /// </summary>
    protected Size GetDesignedMinSizeOfClients()
    {
        return windowSizeFor(m_Clients.Select(_client => _client.DesignedMinSize));
    }

    /// <summary>
    /// The window size that gives the clients their largest designed maximum size, or empty
    /// when no client has one.
    /// </summary>
    protected Size GetDesignedMaxSizeOfClients()
    {
        return windowSizeFor(m_Clients.Select(_client => _client.DesignedMaxSize));
    }

    private Size windowSizeFor(IEnumerable<Size> sizes)
    {
        var given = sizes.Where(_size => !_size.IsEmpty).ToArray();

        if (given.Length == 0)
        {
            return Size.Empty;
        }

        var wanted = new Size(given.Max(_size => _size.Width), given.Max(_size => _size.Height));
        var room = RealSizeOfClients;

        return new Size(this.Size.Width + wanted.Width - room.Width, this.Size.Height + wanted.Height - room.Height);
    }

    /// <summary>
    /// When clients offer buttons, puts a tool bar with them at the top of parent.
    /// </summary>
    protected void InstallToolbarIfAvailable(Control parent)
    {
        var buttons = m_Clients.SelectMany(_client => _client.Buttons ?? Enumerable.Empty<ExtClientButton>()).Where(_button => _button != null).ToArray();

        if (buttons.Length == 0)
        {
            return;
        }

        var toolStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };

        foreach (var button in buttons)
        {
            toolStrip.Items.Add(createToolStripItem(button));
        }

        parent.Controls.Add(toolStrip);
        toolStrip.SendToBack();
    }

    private static ToolStripItem createToolStripItem(ExtClientButton button)
    {
        if (button is ExtClientButtonSeparator)
        {
            return new ToolStripSeparator();
        }

        ToolStripItem item;

        if (button.MenuItems.Count == 0)
        {
            item = new ToolStripButton();
            item.Click += (_sender, _e) => button.PerformClick();
        }
        else
        {
            // A click on the button opens its menu.
            var dropDown = new ToolStripDropDownButton();

            dropDown.DropDownOpening += (_sender, _e) => button.MenuItems.ForEach(_menu => _menu.RaiseOpening());

            foreach (var menu in button.MenuItems)
            {
                var menuItem = new ToolStripMenuItem();

                menuItem.Click += (_sender, _e) => menu.PerformClick();

                EventHandler syncMenu = (_sender, _e) =>
                {
                    menuItem.Text = menu.Text;
                    menuItem.Enabled = menu.Enabled;
                    menuItem.Checked = menu.CheckBox && menu.Checked;
                };

                menu.Changed += syncMenu;
                syncMenu(menu, EventArgs.Empty);

                dropDown.DropDownItems.Add(menuItem);
            }

            item = dropDown;
        }

        EventHandler sync = (_sender, _e) =>
        {
            item.Text = button.Text;
            item.Enabled = button.Enabled;
        };

        button.Changed += sync;
        sync(button, EventArgs.Empty);

        return item;
    }

    #endregion

    /// <summary>
    /// The window handle is made before the window is first shown. Under Mono, a handle made while
    /// showing raises Load before the handle's thread is recorded, so Invoke from a worker during
    /// Load (MainForm's startup) would run on the worker and the clients' windows would belong to it.
    /// </summary>
    protected override void SetVisibleCore(bool value)
    {
        if (value && !this.IsHandleCreated)
        {
            this.CreateHandle();
        }

        base.SetVisibleCore(value);
    }

    #region CmodComm events

    protected virtual void HandleCmodCommConnected()
    {
    }

    protected virtual void HandleCmodCommDisconnected()
    {
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        CmodComm.Connected += onCmodCommConnected;
        CmodComm.Disconnected += onCmodCommDisconnected;
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        CmodComm.Connected -= onCmodCommConnected;
        CmodComm.Disconnected -= onCmodCommDisconnected;

        base.OnHandleDestroyed(e);
    }

    private void onCmodCommConnected(object sender, EventArgs e) => invokeOnUI(HandleCmodCommConnected);

    private void onCmodCommDisconnected(object sender, EventArgs e) => invokeOnUI(HandleCmodCommDisconnected);

    private void invokeOnUI(Action action)
    {
        if (this.IsDisposed) return;

        if (this.InvokeRequired)
        {
            this.Invoke(action);
        }
        else
        {
            action();
        }
    }

    #endregion
}
