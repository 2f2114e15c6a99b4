using System;

namespace TelneVo.Library;

/// <summary>
/// A nesting boolean: each true set adds a level, each false set removes one, and BoolValue is
/// true while any level is held. StatusChanged is raised when BoolValue flips.
/// </summary>
public class BoolCounter
{
    int m_Count;

    public event EventHandler StatusChanged;

    public bool BoolValue
    {
        get { return m_Count > 0; }
        set
        {
            var old = BoolValue;
            m_Count = value ? m_Count + 1 : Math.Max(0, m_Count - 1);
            notifyIfChanged(old);
        }
    }

    /// <summary>
    /// Drops every level.
    /// </summary>
    /// <summary>
    /// Counts true until the flag is disposed.
    /// </summary>
    public DisposableFlag GetOneTimeFlag()
    {
        BoolValue = true;
        return new DisposableFlag(() => BoolValue = false);
    }

    public void Reset()
    {
        var old = BoolValue;
        m_Count = 0;
        notifyIfChanged(old);
    }

    public void ClearStatusChangedListener()
    {
        StatusChanged = null;
    }

    void notifyIfChanged(bool old)
    {
        if (old != BoolValue)
            StatusChanged.SafeInvoke(this);
    }
}
