namespace TelneVo.Library;

/// <summary>
/// Extension methods for bool.
/// </summary>
public static class BooleanExtension
{
    /// <summary>
    /// The opposite value.
    /// </summary>
    public static bool Toggle(this bool value) => !value;
}
