using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;

namespace TelneVo.Library;

/// <summary>
/// Base of objects whose properties are kept as named observable values. A key added with
/// notification raises PropertyChanged when its value changes; while a PropertyChangedEventTap
/// flag is held the changed names are collected and raised once when the last flag is released.
/// </summary>
public class ObservableContainer : INotifyPropertyChanged
{
    readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
    readonly HashSet<string> m_NotifyingKeys = new HashSet<string>();
    readonly List<string> m_HeldChanges = new List<string>();
    readonly bool m_NotifyWhenPropertyChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Holds PropertyChanged back while a flag from it is held.
    /// </summary>
    public Tap PropertyChangedEventTap { get; } = new Tap();

    public ObservableContainer(bool notifyWhenPropertyChanged)
    {
        m_NotifyWhenPropertyChanged = notifyWhenPropertyChanged;
        PropertyChangedEventTap.Resumed += (_sender, _e) => raiseHeldChanges();
    }

    protected void AddKey<T>(string key, T value, bool notifyWhenChanged)
    {
        m_Values[key] = value;
        if (notifyWhenChanged)
            m_NotifyingKeys.Add(key);
    }

    protected T GetObservable<T>(string key)
    {
        return (T)m_Values[key];
    }

    protected void SetObservable<T>(string key, T value)
    {
        if (EqualityComparer<T>.Default.Equals(GetObservable<T>(key), value))
            return;

        m_Values[key] = value;

        if (!m_NotifyWhenPropertyChanged || !m_NotifyingKeys.Contains(key))
            return;

        if (PropertyChangedEventTap.IsSuspended)
        {
            if (!m_HeldChanges.Contains(key))
                m_HeldChanges.Add(key);
            return;
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
    }

    void raiseHeldChanges()
    {
        var held = m_HeldChanges.ToArray();
        m_HeldChanges.Clear();
        foreach (var key in held)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
    }

    /// <summary>
    /// A container holding initials as notifying keys, with propertyChanged attached; both may be
    /// null. With notifyWhenSameValueSet, setting a property through its expression notifies
    /// even when the value does not change.
    /// </summary>
    public ObservableContainer(IEnumerable<KeyValuePair<string, object>> initials, PropertyChangedEventHandler propertyChanged,
                               bool notifyWhenPropertyChanged, bool notifyWhenSameValueSet)
        : this(notifyWhenPropertyChanged)
    {
        m_NotifyWhenSameValueSet = notifyWhenSameValueSet;
        foreach (var pair in initials ?? new KeyValuePair<string, object>[0])
            AddKey(pair.Key, pair.Value, true);
        if (propertyChanged != null)
            PropertyChanged += propertyChanged;
    }

    readonly bool m_NotifyWhenSameValueSet;

    /// <summary>
    /// True while changes are held back by PropertyChangedEventTap.
    /// </summary>
    public bool IsPropertyChangedPended => m_HeldChanges.Count > 0;

    /// <summary>
    /// The value of the property the expression names, e.g. () => this.Value; default(T) until it
    /// is first set.
    /// </summary>
    public T GetObservable<T>(Expression<Func<T>> property)
    {
        return m_Values.TryGetValue(nameOf(property), out var value) ? (T)value : default(T);
    }

    /// <summary>
    /// Sets the property the expression names, adding it as a notifying key the first time.
    /// </summary>
    public void SetObservable<T>(Expression<Func<T>> property, T value)
    {
        var key = nameOf(property);
        if (!m_Values.ContainsKey(key))
            AddKey(key, default(T), true);
        if (m_NotifyWhenSameValueSet && EqualityComparer<T>.Default.Equals(GetObservable<T>(key), value))
        {
            NotifyPropertyChanged(key);
            return;
        }
        SetObservable(key, value);
    }

    /// <summary>
    /// True when names, from PropertyNames(), include the property the expression names, or are
    /// empty, meaning every property changed.
    /// </summary>
    public bool CheckPropertyChanged<T>(string[] names, Expression<Func<T>> property)
    {
        return names.NullOrEmpty() || names.Contains(nameOf(property));
    }

    /// <summary>
    /// Raises PropertyChanged for key, or for every property when key is empty; held while the
    /// tap is suspended.
    /// </summary>
    public void NotifyPropertyChanged(string key = "")
    {
        if (PropertyChangedEventTap.IsSuspended)
        {
            if (!m_HeldChanges.Contains(key))
                m_HeldChanges.Add(key);
            return;
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
    }

    /// <summary>
    /// Drops the changes held back so far; they are not raised on resume.
    /// </summary>
    public void DiscardPendingPropertyChanged()
    {
        m_HeldChanges.Clear();
    }

    static string nameOf<T>(Expression<Func<T>> property)
    {
        return ((MemberExpression)property.Body).Member.Name;
    }
}
