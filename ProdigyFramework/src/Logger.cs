using System.Diagnostics;

namespace ProdigyFramework;

/// <summary>
/// The application's log, written through the trace listeners.
/// </summary>
public sealed class Logger
{
    private static readonly Logger m_Instance = new Logger();

    public static Logger Instance => m_Instance;

    /// <summary>
    /// Flushes what the trace listeners hold.
    /// </summary>
    public void Close()
    {
        Trace.Flush();
    }
}
