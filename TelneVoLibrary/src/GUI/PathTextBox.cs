using System.IO;

namespace TelneVo.Library.GUI;

/// <summary>
/// A text box that shows a file path.
/// </summary>
public class PathTextBox : System.Windows.Forms.TextBox
{
    /// <summary>
    /// The shown path made absolute (relative to the working folder); null when no path is shown.
    /// </summary>
    public string FullPath => this.Text.IsMeaningful() ? Path.GetFullPath(this.Text) : null;
}
