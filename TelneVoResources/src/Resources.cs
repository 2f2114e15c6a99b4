namespace TelneVo.Resources.Properties;

/// <summary>
/// The program's texts: notices shown in the About and Information windows.
/// </summary>
public static class Resources
{
    public const string LEGAL_NOTICE =
        "This program is provided as is, without warranty of any kind. Use it only with the evaluation kits it was made for.";

    public const string LINQTOEXCEL_COPYRIGHT = "LinqToExcel: Copyright (c) Paul Yoder, MIT License.";

    public const string IRONPYTHON_COPYRIGHT = "IronPython: Copyright (c) .NET Foundation and Contributors, Apache License 2.0.";

    public const string FASTCOLOREDTEXTBOX_COPYRIGHT = "FastColoredTextBox: Copyright (c) Pavel Torgashov, LGPLv3.";
}
