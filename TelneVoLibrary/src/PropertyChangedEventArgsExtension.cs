using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace TelneVo.Library;

/// <summary>
/// Reads the names a PropertyChanged event carries.
/// </summary>
public static class PropertyChangedEventArgsExtension
{
    /// <summary>
    /// The names in e.PropertyName, which may list several joined by ','; none when it is null or
    /// empty, which means every property changed.
    /// </summary>
    public static string[] PropertyNames(this PropertyChangedEventArgs e)
    {
        if (e == null || string.IsNullOrEmpty(e.PropertyName))
            return new string[0];
        return e.PropertyName.Split(',').Select(_name => _name.Trim()).Where(_name => _name.Length > 0).ToArray();
    }
}

/// <summary>
/// Listening to PropertyChanged of objects and telling which property a change names.
/// </summary>
public static class NotifyPropertyChangedExtension
{
    /// <summary>
    /// True when names, from PropertyNames(), include the property the expression names, or are
    /// empty, meaning every property of source changed.
    /// </summary>
    public static bool CheckPropertyChanged<T>(this INotifyPropertyChanged source, string[] names, Expression<Func<T>> property)
    {
        return names.NullOrEmpty() || names.Contains(((MemberExpression)property.Body).Member.Name);
    }

    /// <summary>
    /// Adds handler to PropertyChanged of every source.
    /// </summary>
    public static void AddPropertyChangedEventListener<T>(this IEnumerable<T> sources, PropertyChangedEventHandler handler) where T : INotifyPropertyChanged
    {
        foreach (var source in sources)
            source.PropertyChanged += handler;
    }
}
