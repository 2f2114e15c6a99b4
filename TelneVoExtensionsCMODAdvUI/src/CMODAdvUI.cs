using System.Drawing;
using System.Windows.Forms;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.CMODAdvUI;

/// <summary>
/// The CMod tool window's client: direct commands to the command module's buses, one page per
/// bus (here SPMIPage), picked from a tree that also lists each page's sub pages.
/// </summary>
public class CMODAdvUI : ExtClient {
    private MaximPageControl m_PageControl;
    private SPMIPage m_SPMIPage;

    public override string ID {
        get { return ExtensionManager.CMODToolModeClientID; }
    }

    /// <summary>
    /// MainForm puts "CMod " before it in the Options menu.
    /// </summary>
    public override string ButtonName {
        get { return "Advanced UI"; }
    }

    public override string WindowsTitle {
        get { return "CMod Advanced UI"; }
    }

    public CMODAdvUI() {
        m_SPMIPage = new SPMIPage();

        m_PageControl = new MaximPageControl(MaximPageNavigationStyle.TreeView);
        m_PageControl.Dock = DockStyle.Fill;
        m_PageControl.NavigationAutoWidth = true;
        m_PageControl.AddPage(m_SPMIPage, true);

        Controls.Add(m_PageControl);

        DesignedMinSize = new Size(800, 560);
    }
}
