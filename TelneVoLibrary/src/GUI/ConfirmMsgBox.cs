using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Tells the user something that needs only an OK.
/// </summary>
public static class ConfirmMsgBox
{
    public static void Show(IWin32Window owner, string headline, string title, string detail = null)
    {
        MsgBoxForm.ShowBox(owner, title, headline, detail, MaximColors.MainText, MsgBoxForm.OK);
    }
}
