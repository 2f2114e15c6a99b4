using System;

namespace TelneVo.Library;

/// <summary>
/// A flag held until disposed; disposing runs the release action once.
/// </summary>
public sealed class DisposableFlag : IDisposable
{
    Action m_Release;

    public DisposableFlag(Action release)
    {
        m_Release = release;
    }

    /// <summary>
    /// A flag that raises disposed (with the flag as sender) when disposed; Tag keeps tag for the
    /// handler.
    /// </summary>
    public DisposableFlag(object owner, object tag, EventHandler disposed)
    {
        Tag = tag;
        m_Release = () => disposed?.Invoke(this, EventArgs.Empty);
    }

    public object Tag { get; private set; }

    public void Dispose()
    {
        var release = m_Release;
        m_Release = null;
        release?.Invoke();
    }
}
