using System;
using System.Collections.Generic;

namespace TelneVo.Library;

/// <summary>
/// A value that raises ValueChanged when it is set to something different.
/// </summary>
public class Observable<T>
{
    T m_Value;

    public event EventHandler ValueChanged;

    public Observable(T value, EventHandler valueChanged = null)
    {
        m_Value = value;
        ValueChanged += valueChanged;
    }

    public T Value
    {
        get { return m_Value; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(m_Value, value))
                return;

            m_Value = value;
            ValueChanged.SafeInvoke(this);
        }
    }
}
