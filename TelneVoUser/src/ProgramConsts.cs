using System.Collections.Generic;

namespace TelneVo.User;

/// <summary>
/// Program constants, section [PROGRAM CONSTS] of the user config file.
/// </summary>
public class ProgramConsts : UserConfigSection
{
    public ProgramConsts(IDictionary<string, string> values) : base(values) { }

    /// <summary>Most bytes read in one burst transfer (BURST READ BUFFER SIZE, default 16).</summary>
    public int BurstReadBufferSize => GetInt("BURST READ BUFFER SIZE", 16);

    /// <summary>Most bytes written in one burst transfer (BURST WRITE BUFFER SIZE, default 16).</summary>
    public int BurstWriteBufferSize => GetInt("BURST WRITE BUFFER SIZE", 16);

    /// <summary>Tools &gt; Firmware Update is offered (SHOW FIRMWARE UPDATE, default no).</summary>
    public bool ShowFirmwareUpdate => GetBool("SHOW FIRMWARE UPDATE", false);

    /// <summary>Device &gt; Connect via SPMI is offered (SHOW SPMI INTERFACE, default no).</summary>
    public bool ShowSPMIInterface => GetBool("SHOW SPMI INTERFACE", false);

    /// <summary>ModelGauge leaves out its Smart Charging and JEITA tabs and SMARTCHG registers (DISABLE SMART CHARGING, default no).</summary>
    public bool DisableSmartCharging => GetBool("DISABLE SMART CHARGING", false);

    /// <summary>Main pages are picked from a tree rather than tabs (USE PAGE NAVIGATION, default no).</summary>
    public bool UsePageNavigation => GetBool("USE PAGE NAVIGATION", false);

    /// <summary>The page tree also lists sub pages (SHOW SUB PAGE IN NAVIGATION, default no).</summary>
    public bool ShowSubPageInNavigation => GetBool("SHOW SUB PAGE IN NAVIGATION", false);

    /// <summary>The legacy CMod library may be chosen (SUPPORT LEGACY CMODCOMM DLL, default no).</summary>
    public bool SupportLegacyCmodCommDll => GetBool("SUPPORT LEGACY CMODCOMM DLL", false);

    /// <summary>The legacy library check box is shown (SHOW LEGACY CMODCOMM DLL CHECKBOX, default no).</summary>
    public bool ShowLegacyCmodCommDllCheckBox => GetBool("SHOW LEGACY CMODCOMM DLL CHECKBOX", false);

    /// <summary>
    /// Overrides constants for this run, e.g. with the data file header's USRCFGOVR entries;
    /// the file keeps its own values.
    /// </summary>
    public void Override(IEnumerable<KeyValuePair<string, string>> overrides)
    {
        foreach (var pair in overrides ?? new KeyValuePair<string, string>[0])
            m_Overrides[pair.Key] = pair.Value;
    }
}
