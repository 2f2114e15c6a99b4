namespace TelneVo.Library;

/// <summary>
/// Nullable value helpers.
/// </summary>
public static class NullableExtension
{
    /// <summary>The value, or fallback when there is none.</summary>
    public static T SafeCast<T>(this T? value, T fallback) where T : struct => value ?? fallback;
}
