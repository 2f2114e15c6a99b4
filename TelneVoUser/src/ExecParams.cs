using System.Linq;

namespace TelneVo.User;

/// <summary>
/// Settings of this run given on the command line.
/// </summary>
public class ExecParams
{
    /// <summary>Engineer mode: protected memory and engineering menus are open.</summary>
    public bool EngMode { get; set; }

    /// <summary>CMod tool mode: the program shows only the CMod tool as its main window.</summary>
    public bool CmodToolMode { get; set; }

    /// <summary>Register explorer mode: the program shows only the register explorer.</summary>
    public bool RegExplorerMode { get; set; }

    /// <summary>
    /// Sets each mode from the command line: on when it names "EngMode", "CmodToolMode" or
    /// "RegExplorerMode", in any case, with or without a leading '/' or '-', off otherwise. Other
    /// arguments are left alone.
    /// </summary>
    public void ParseExecArgs(string[] args)
    {
        var names = (args ?? new string[0]).Select(_arg => (_arg ?? string.Empty).Trim().TrimStart('/', '-').ToUpperInvariant()).ToArray();

        EngMode = names.Contains("ENGMODE");
        CmodToolMode = names.Contains("CMODTOOLMODE");
        RegExplorerMode = names.Contains("REGEXPLORERMODE");
    }
}
