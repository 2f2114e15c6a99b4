namespace TelneVo.Library.GUI;

/// <summary>
/// The library's tab control: the look and feel tab control, double-buffered.
/// </summary>
public class TabControl : LookAndFeel.ADITabControl
{
    public TabControl()
    {
        this.DoubleBuffered = true;
    }
}
