using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A page that MaximPageControl can show: a title, the control to show and optional sub pages.
/// </summary>
public interface IPage
{
    event EventHandler SelectedSubPageChanged;

    string PageTitle { get; }

    Control PageControl { get; }

    IEnumerable<string> SubPageKeys { get; }

    string SelectedSubPageKey { get; }

    void SelectSubPage(string key);
}
