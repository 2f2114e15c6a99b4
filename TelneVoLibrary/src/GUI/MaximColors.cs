using System.Drawing;

namespace TelneVo.Library.GUI;

/// <summary>
/// The program's colour palette. BradaTec and WelrevexColors are the same palette under the
/// names other code uses.
/// </summary>
public class MaximColors
{
    protected MaximColors()
    {
    }

    public static readonly Color ADIBlue = Color.FromArgb(0, 103, 185);
    public static readonly Color Outline = Color.FromArgb(180, 180, 180);
    public static readonly Color MainText = Color.FromArgb(32, 32, 32);
    public static readonly Color Background = Color.White;
    public static readonly Color GoOrOkStatus = Color.FromArgb(0, 160, 80);
    public static readonly Color Warning = Color.FromArgb(240, 160, 0);
    public static readonly Color Error = Color.FromArgb(200, 30, 30);
}

/// <summary>
/// Same palette as MaximColors.
/// </summary>
public sealed class BradaTec : MaximColors
{
    private BradaTec()
    {
    }
}

/// <summary>
/// Same palette as MaximColors.
/// </summary>
public sealed class WelrevexColors : MaximColors
{
    private WelrevexColors()
    {
    }
}
