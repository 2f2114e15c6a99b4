using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Asks a yes/no question; true means Yes.
/// </summary>
public static class YesNoMsgBox
{
    public static bool Show(IWin32Window owner, string headline, string title, string detail = null)
    {
        return MsgBoxForm.ShowBox(owner, title, headline, detail, MaximColors.MainText, MsgBoxForm.Yes, MsgBoxForm.No) == DialogResult.Yes;
    }
}
