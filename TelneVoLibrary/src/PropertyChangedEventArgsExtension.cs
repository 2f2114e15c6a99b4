using System.ComponentModel;
using System.Linq;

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
