using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Waits that do not freeze the UI, and running code on a control's UI thread.
/// </summary>
public static class GUIThreading
{
    /// <summary>
    /// Runs action on control's UI thread: queued when called from another thread, at once on the
    /// UI thread or while control has no window handle yet; nothing once control is disposed.
    /// </summary>
    public static void BestInvokeAsync(Control control, Action action)
    {
        if (control.IsDisposed || control.Disposing)
        {
            return;
        }

        if (control.IsHandleCreated && control.InvokeRequired)
        {
            control.BeginInvoke(new Action(() =>
            {
                if (!control.IsDisposed) action();
            }));
            return;
        }

        action();
    }

    /// <summary>
    /// Raises handler for the property the expression names, on sender's UI thread when sender is
    /// a control.
    /// </summary>
    public static void RaisePropertyChangedEvent<T>(object sender, PropertyChangedEventHandler handler, Expression<Func<T>> property)
    {
        if (handler == null)
        {
            return;
        }

        var e = new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name);

        if (sender is Control control)
        {
            BestInvokeAsync(control, () => handler(sender, e));
        }
        else
        {
            handler(sender, e);
        }
    }

    /// <summary>
    /// Waits the given milliseconds. On a thread with a message loop the loop keeps pumping
    /// during the wait; on a worker thread this is a plain sleep.
    /// </summary>
    public static void Sleep(double milliseconds)
    {
        if (milliseconds <= 0)
        {
            return;
        }

        if (!Application.MessageLoop)
        {
            Thread.Sleep(TimeSpan.FromMilliseconds(milliseconds));
            return;
        }

        var stopwatch = Stopwatch.StartNew();

        while (stopwatch.Elapsed.TotalMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Runs action(arg) on control's UI thread and returns when it has run.
    /// </summary>
    public static void BestInvokeSync<T>(Control control, Action<T> action, T arg)
    {
        if (control.IsDisposed || control.Disposing)
            return;

        if (control.IsHandleCreated && control.InvokeRequired)
            control.Invoke(action, arg);
        else
            action(arg);
    }
}
