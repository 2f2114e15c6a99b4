using System.Collections.Generic;

namespace TelneVo.Library;

/// <summary>
/// Something that shows it is busy, e.g. by disabling its buttons while an operation runs.
/// </summary>
public interface IBusyFlagContainer
{
    bool Busy { get; set; }
}

public static class BusyFlagContainerExtension
{
    /// <summary>
    /// Sets Busy on every container; null entries are skipped.
    /// </summary>
    public static void SetBusy(this IEnumerable<IBusyFlagContainer> containers, bool busy)
    {
        if (containers == null) return;

        foreach (var container in containers)
        {
            if (container != null) container.Busy = busy;
        }
    }
}
