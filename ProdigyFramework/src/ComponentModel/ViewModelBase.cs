using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ProdigyFramework.ComponentModel;

/// <summary>
/// Base of the view models: raises PropertyChanged by name or by a property expression.
/// </summary>
public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void NotifyPropertyChanged(string propertyName)
    {
        RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// Takes the name from an expression such as () => this.Title.
    /// </summary>
    public void NotifyPropertyChanged<T>(Expression<Func<T>> property)
    {
        RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
    }
}
