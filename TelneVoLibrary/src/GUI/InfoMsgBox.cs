using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Reports a completed job, headline in the "go" colour.
/// </summary>
public static class InfoMsgBox
{
    public static void Show(IWin32Window owner, string headline, string title, string detail = null)
    {
        MsgBoxForm.ShowBox(owner, title, headline, detail, MaximColors.ADIBlue, MsgBoxForm.OK);
    }

    public static void Show(IWin32Window owner, string headline, string title, Resources.TelneVoFontType fontType)
    {
        MsgBoxForm.ShowBox(owner, title, headline, null, fontType, MaximColors.ADIBlue, MsgBoxForm.OK);
    }
}
