namespace TelneVo.Library.GUI;

/// <summary>
/// Combo box in the program's look (flat style).
/// </summary>
public class ComboBox : System.Windows.Forms.ComboBox
{
    public ComboBox()
    {
        this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
    }
}
