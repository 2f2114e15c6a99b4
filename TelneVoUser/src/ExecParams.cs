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
    /// Sets the modes named on the command line: "EngMode", "CmodToolMode" and "RegExplorerMode",
    /// in any case, with or without a leading '/' or '-'. Other arguments are left alone.
    /// </summary>
    public void ParseExecArgs(string[] args)
    {
        foreach (var arg in args ?? new string[0])
        {
            var name = (arg ?? string.Empty).Trim().TrimStart('/', '-');

            if (string.Equals(name, "EngMode", System.StringComparison.OrdinalIgnoreCase))
                EngMode = true;
            else if (string.Equals(name, "CmodToolMode", System.StringComparison.OrdinalIgnoreCase))
                CmodToolMode = true;
            else if (string.Equals(name, "RegExplorerMode", System.StringComparison.OrdinalIgnoreCase))
                RegExplorerMode = true;
        }
    }
}
