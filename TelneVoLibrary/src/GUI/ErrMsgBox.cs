using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// Shows an exception: a title made from its type as headline and its message as detail.
/// </summary>
public static class ErrMsgBox
{
    /// <summary>
    /// Headlines for exceptions.
    /// </summary>
    public static class ExceptionTitles
    {
        /// <summary>
        /// A readable headline from the exception type, e.g. FileNotFoundException gives
        /// "File Not Found". A plain Exception gives "Error".
        /// </summary>
        public static string Title(Exception e)
        {
            if (e == null || e.GetType() == typeof(Exception))
            {
                return "Error";
            }

            var name = e.GetType().Name;

            if (name.EndsWith("Exception")) name = name.Substring(0, name.Length - "Exception".Length);

            var sb = new StringBuilder();

            for (var i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append(' ');
                sb.Append(name[i]);
            }

            return sb.Length == 0 ? "Error" : sb.ToString();
        }
    }

    /// <summary>
    /// The box for a job that needs a connected command module.
    /// </summary>
    public static class NotConnException
    {
        public static void Show(IWin32Window owner, string title)
        {
            ErrMsgBox.Show(owner, TelneVo.Exceptions.CMODNotConnException, title);
        }
    }

    public static void Show(IWin32Window owner, Exception e, string title)
    {
        Show(owner, e, title, null);
    }

    /// <summary>
    /// Shows the exception with an extra hint line under its message.
    /// </summary>
    public static void Show(IWin32Window owner, Exception e, string title, string hint)
    {
        Show(owner, e, title, hint, null);
    }

    public static void Show(IWin32Window owner, Exception e, string title, Resources.TelneVoFontType fontType)
    {
        Show(owner, e, title, null, fontType);
    }

    /// <summary>
    /// Shows the exception with a hint line, the detail in the font fontType names.
    /// </summary>
    public static void Show(IWin32Window owner, Exception e, string title, string hint, Resources.TelneVoFontType? fontType)
    {
        var detail = (e == null) ? string.Empty : e.Message;

        if (hint.IsMeaningful())
        {
            detail += Environment.NewLine + Environment.NewLine + hint;
        }

        MsgBoxForm.ShowBox(owner, title, ExceptionTitles.Title(e), detail, fontType, MaximColors.Error, MsgBoxForm.OK);
    }
}
