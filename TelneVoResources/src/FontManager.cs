namespace TelneVo.Resources;

/// <summary>
/// The program's fonts. No private font ships with it, so there is no font copyright to show.
/// </summary>
public static class FontManager
{
    /// <summary>Copyright of the private default font; null when none is used.</summary>
    public static string DefaultPrivateFontCopyright { get { return null; } }

    /// <summary>Copyright of the private monospace font; null when none is used.</summary>
    public static string MonospacePrivateFontCopyright { get { return null; } }
}
