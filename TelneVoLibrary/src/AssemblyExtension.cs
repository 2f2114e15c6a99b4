using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TelneVo.Library;

/// <summary>
/// Helpers for assemblies.
/// </summary>
public static class AssemblyExtension
{
    /// <summary>
    /// Loads every assembly that assembly references, and theirs in turn. Loaded ones are added
    /// to loaded by full name; names that cannot be loaded are added to missing. A null assembly
    /// loads nothing.
    /// </summary>
    public static void LoadDependentAssemblies(this Assembly assembly, ref Dictionary<string, Assembly> loaded, ref List<AssemblyName> missing)
    {
        if (assembly == null || loaded.ContainsKey(assembly.FullName))
        {
            return;
        }

        loaded.Add(assembly.FullName, assembly);

        foreach (var name in assembly.GetReferencedAssemblies())
        {
            if (loaded.ContainsKey(name.FullName) || missing.Exists(_name => _name.FullName == name.FullName))
            {
                continue;
            }

            Assembly reference;

            try
            {
                reference = Assembly.Load(name);
            }
            catch (FileNotFoundException)
            {
                missing.Add(name);
                continue;
            }
            catch (FileLoadException)
            {
                missing.Add(name);
                continue;
            }

            LoadDependentAssemblies(reference, ref loaded, ref missing);
        }
    }

    /// <summary>
    /// The simple name, e.g. "TelneVo".
    /// </summary>
    public static string ShortName(this Assembly assembly) => assembly.GetName().Name;

    public static string ShortName(this AssemblyName name) => name.Name;

    /// <summary>
    /// The assembly version.
    /// </summary>
    public static System.Version GetVersion(this Assembly assembly) => assembly.GetName().Version;
}
