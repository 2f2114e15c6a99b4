using System.Collections.Generic;
using System.Drawing;

namespace LookAndFeel;

/// <summary>
/// The program's fonts. Fonts are cached per size and style, so callers never dispose them.
/// </summary>
public static class CommonFont
{
    private static readonly Dictionary<string, Font> s_Fonts = new Dictionary<string, Font>();

    /// <summary>
    /// The font for menus, labels and body text.
    /// </summary>
    public static Font Context(float size, FontStyle style)
    {
        return get(FontFamily.GenericSansSerif, size, style);
    }

    /// <summary>
    /// The font for titles and group headings.
    /// </summary>
    public static Font Headline(float size, FontStyle style)
    {
        return get(FontFamily.GenericSansSerif, size, style);
    }

    /// <summary>
    /// The fixed-width font for logs and code.
    /// </summary>
    public static Font Monospace(float size, FontStyle style)
    {
        return get(FontFamily.GenericMonospace, size, style);
    }

    private static Font get(FontFamily family, float size, FontStyle style)
    {
        var key = family.Name + "|" + size + "|" + style;

        lock (s_Fonts)
        {
            if (!s_Fonts.TryGetValue(key, out var font))
            {
                font = new Font(family, size, style);
                s_Fonts.Add(key, font);
            }

            return font;
        }
    }
}
