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

    public void Dispose()
    {
        var release = m_Release;
        m_Release = null;
        release?.Invoke();
    }
}
