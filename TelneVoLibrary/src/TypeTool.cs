using System;
using System.Reflection;

namespace TelneVo.Library;

/// <summary>
/// Reflection helpers.
/// </summary>
public static class TypeTool
{
    /// <summary>
    /// A delegate of type T bound to target's instance method methodName, public or not; null when
    /// target's type has no such method matching T.
    /// </summary>
    public static T CreateNonPublicDelegate<T>(object target, string methodName) where T : class
    {
        return Delegate.CreateDelegate(typeof(T), target, methodName, false, false) as T;
    }
}
