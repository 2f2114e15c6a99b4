using System.ComponentModel;

namespace TelneVo.Library.GUI;

/// <summary>
/// A double-buffered table layout panel; designers create it with or without a container.
/// </summary>
public class TableLayoutPanel : System.Windows.Forms.TableLayoutPanel
{
    public TableLayoutPanel()
    {
        this.DoubleBuffered = true;
    }

    public TableLayoutPanel(IContainer container)
        : this()
    {
        container?.Add(this);
    }
}
