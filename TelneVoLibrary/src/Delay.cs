using System.Diagnostics;
using System.Threading;

namespace TelneVo.Library;

/// <summary>
/// Waits of a given length.
/// </summary>
public static class Delay
{
    /// <summary>
    /// Blocks for usec microseconds: sleeps the whole milliseconds, then spins out the rest.
    /// </summary>
    public static void Microseconds(double usec)
    {
        if (usec <= 0)
            return;

        var watch = Stopwatch.StartNew();
        var wholeMsec = (int)(usec / 1000);
        if (wholeMsec > 0)
            Thread.Sleep(wholeMsec);

        var ticks = (long)(usec * Stopwatch.Frequency / 1000000);
        while (watch.ElapsedTicks < ticks)
            Thread.SpinWait(20);
    }

    public static void Milliseconds(int msec)
    {
        if (msec > 0)
            Thread.Sleep(msec);
    }
}
