using System;
using System.ComponentModel;

namespace TelneVo.Library;

/// <summary>
/// Raising events safely from any thread.
/// </summary>
public static class ThreadTool
{
    /// <summary>
    /// Raises handler if it has listeners. A listener living on another thread's message loop
    /// (a control) is called on that thread.
    /// </summary>
    public static void SafeInvoke(this EventHandler handler, object sender)
    {
        if (handler == null)
            return;

        foreach (EventHandler listener in handler.GetInvocationList())
        {
            if (ownerThreadOf(listener) is ISynchronizeInvoke target)
                target.Invoke(listener, new object[] { sender, EventArgs.Empty });
            else
                listener(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises handler with e if it has listeners, as SafeInvoke(EventHandler, object) does.
    /// </summary>
    public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T e)
    {
        if (handler == null)
            return;

        foreach (EventHandler<T> listener in handler.GetInvocationList())
        {
            if (ownerThreadOf(listener) is ISynchronizeInvoke target)
                target.Invoke(listener, new object[] { sender, e });
            else
                listener(sender, e);
        }
    }

    /// <summary>
    /// The listener's target when it must be called on its own thread; null otherwise.
    /// </summary>
    static ISynchronizeInvoke ownerThreadOf(Delegate listener)
        => listener.Target is ISynchronizeInvoke target && target.InvokeRequired ? target : null;

    /// <summary>
    /// Raises handler with no sender (a static event).
    /// </summary>
    public static void SafeInvoke(EventHandler handler)
        => handler.SafeInvoke(null);
}
