namespace TelneVo.Resources;

/// <summary>
/// The kinds of text a message box shows its detail in; a monospace kind gives the monospace font.
/// </summary>
public enum TelneVoFontType
{
    WelrevexDefault,
    Dialog,
    Label,
    ErrorMessage,
    ERRMSG_SUBJECT_ACTION,
    ResultsSmall,
    RegularMonospace,
}
