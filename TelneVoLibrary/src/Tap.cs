using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Library;

/// <summary>
/// Suspends something while any of its one-time flags is held: IsSuspended is true from the
/// first GetOneTimeFlag until the last flag is disposed, which raises Resumed.
/// </summary>
public class Tap
{
    readonly object m_Lock = new object();
    int m_Holders;

    public event EventHandler Suspended;
    public event EventHandler Resumed;

    public bool IsSuspended
    {
        get { lock (m_Lock) return m_Holders > 0; }
    }

    public DisposableFlag GetOneTimeFlag()
    {
        Suspend();

        return new DisposableFlag(Resume);
    }

    /// <summary>
    /// The same as GetOneTimeFlag(); tag is the caller's own mark and is not kept.
    /// </summary>
    public DisposableFlag GetOneTimeFlag(object tag) => GetOneTimeFlag();

    /// <summary>
    /// A tap that runs suspended when it first becomes suspended and resumed when it resumes, and
    /// suspends and resumes each of children with itself; any of them may be null.
    /// </summary>
    public Tap(Action suspended, Action resumed, IEnumerable<Tap> children)
    {
        m_Suspended = suspended;
        m_Resumed = resumed;
        m_Children = (children == null) ? new Tap[0] : children.Where(_child => _child != null).ToArray();
    }

    public Tap()
        : this(null, null, null)
    { }

    /// <summary>
    /// Holds the tap suspended until a matching Resume.
    /// </summary>
    public void Suspend()
    {
        lock (m_Lock)
        {
            if (m_Holders++ > 0)
                return;
        }

        foreach (var child in m_Children)
            child.Suspend();
        m_Suspended?.Invoke();
        Suspended.SafeInvoke(this);
    }

    /// <summary>
    /// Releases one hold; the last one resumes the children and raises Resumed.
    /// </summary>
    public void Resume()
    {
        lock (m_Lock)
        {
            if (m_Holders <= 0 || --m_Holders > 0)
                return;
        }

        foreach (var child in m_Children)
            child.Resume();
        m_Resumed?.Invoke();
        Resumed.SafeInvoke(this);
    }

    readonly Action m_Suspended;
    readonly Action m_Resumed;
    readonly Tap[] m_Children;
}
