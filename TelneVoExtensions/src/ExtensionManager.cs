using System;
using System.Linq;
using System.Reflection;

using TelneVo.Library;

namespace TelneVo.Extensions;

/// <summary>
/// Finds and creates extension clients among the ExtClient classes of the program's assembly.
/// </summary>
public static class ExtensionManager
{
    /// <summary>
    /// The client shown alone in CMod tool mode.
    /// </summary>
    public const string CMODToolModeClientID = "CMODADVUI";

    /// <summary>
    /// The client shown alone in register explorer mode.
    /// </summary>
    public const string ExplorerModeClientID = "REGEXPLORER";

    /// <summary>
    /// Creates the client that serves id: each concrete ExtClient class with a public
    /// parameterless constructor is created in turn; the first whose Prereq(id) holds and whose ID
    /// equals id (case-insensitive) is returned. Returns null when none serves id. A candidate
    /// that throws is disposed and skipped; when no client serves id, the first such exception
    /// is rethrown so the caller can report it.
    /// </summary>
    public static ExtClient CreateClient(string id)
    {
        if (id.IsNotMeaningful())
        {
            return null;
        }

        var types = typeof(ExtClient).Assembly.GetTypes()
            .Where(_type => typeof(ExtClient).IsAssignableFrom(_type) && !_type.IsAbstract && _type.GetConstructor(Type.EmptyTypes) != null);

        Exception failure = null;

        foreach (var type in types)
        {
            ExtClient client = null;

            try
            {
                client = (ExtClient)Activator.CreateInstance(type);

                if (client.Prereq(id) && id.InsensitivelyEquals(client.ID))
                {
                    return client;
                }
            }
            catch (Exception e)
            {
                failure = failure ?? ((e is TargetInvocationException && e.InnerException != null) ? e.InnerException : e);
            }

            client?.Dispose();
        }

        if (failure != null)
        {
            throw failure;
        }

        return null;
    }
}
