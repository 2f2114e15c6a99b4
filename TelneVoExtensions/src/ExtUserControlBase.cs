using System;
using System.ComponentModel;

using TelneVo.Cmod;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.User;

namespace TelneVo.Extensions;

/// <summary>
/// A user control of an extension: it reaches the program's data, user configs and CmodComm,
/// and hears CmodComm's connection events while it has a window handle.
/// </summary>
[ToolboxItem(false)]
public class ExtUserControlBase : TelneVoUserControlBase
{
    protected Data.ProgramData ProgramData => AppData.ProgramData;

    protected UserConfigCollection UserConfigs => AppData.UserConfigs;

    protected CmodComm CmodComm => AppData.CmodComm;

    protected bool IsCmodConnected => AppData.IsCmodConnected;

    /// <summary>
    /// Shows message in the status strip of the host window, if the control is in one.
    /// </summary>
    protected void SetServerStatusMessage(string message)
    {
        (this.FindForm() as ExtServerForm)?.SetStatusMessage(message);
    }

    protected void ClearServerStatusMessage()
    {
        SetServerStatusMessage(null);
    }

    /// <summary>
    /// Shows the host window's wait cursor until the flag is disposed.
    /// </summary>
    protected TelneVo.Library.DisposableFlag GetServerBusyOneTimeFlag()
    {
        var server = this.FindForm() as ExtServerForm;
        server?.SetWaitCursor(true);
        return new TelneVo.Library.DisposableFlag(() => server?.SetWaitCursor(false));
    }

    protected virtual void HandleCmodCommConnected()
    {
    }

    protected virtual void HandleCmodCommDisconnecting()
    {
    }

    protected virtual void HandleCmodCommDisconnected()
    {
    }

    /// <summary>
    /// Runs the connected or the disconnected handler, whichever matches CmodComm now.
    /// </summary>
    internal void SyncCmodCommConnectionStatus()
    {
        if (CmodComm.IsConnected)
        {
            HandleCmodCommConnected();
        }
        else
        {
            HandleCmodCommDisconnected();
        }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        CmodComm.Connected += onCmodCommConnected;
        CmodComm.Disconnecting += onCmodCommDisconnecting;
        CmodComm.Disconnected += onCmodCommDisconnected;
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        CmodComm.Connected -= onCmodCommConnected;
        CmodComm.Disconnecting -= onCmodCommDisconnecting;
        CmodComm.Disconnected -= onCmodCommDisconnected;

        base.OnHandleDestroyed(e);
    }

    private void onCmodCommConnected(object sender, EventArgs e) => invokeOnUI(HandleCmodCommConnected);

    private void onCmodCommDisconnecting(object sender, EventArgs e) => invokeOnUI(HandleCmodCommDisconnecting);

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
}
