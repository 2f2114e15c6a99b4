using System.Collections.ObjectModel;

namespace ProdigyFramework.Collections;

/// <summary>
/// Observable list of the configured nodes.
/// </summary>
public class CustomObservableCollection<T> : ObservableCollection<T>
{
}
