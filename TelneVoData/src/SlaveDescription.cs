using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// One SLAVE entry of the data file header, written as "KEY=VALUE" pairs joined by ';', e.g.
/// "NAME=FG; ADDR=6C; WORDBYTE=1". Per-bus keys carry the bus name as prefix ("I2CADDR",
/// "SPMIBURSTRD"); the unprefixed key applies to any bus.
/// </summary>
public class SlaveDescription : StringKeyValuePairCollection<string>
{
    public const string NameKey = "NAME";

    public SlaveDescription(string text)
        : base("SLAVE")
    {
        foreach (var pair in (text ?? "").Split(';'))
        {
            var index = pair.IndexOf('=');
            if (index <= 0)
                continue;
            SetValue(pair.Substring(0, index).Trim(), pair.Substring(index + 1).Trim());
        }
    }

    public new string Name { get { return this[NameKey]; } }
    public string Bus { get { return this["BUS"]; } }
    public string WordByte { get { return this["WORDBYTE"]; } }
    public string RegAddrByte { get { return this["REGADDRBYTE"]; } }
    public string RegDataWord { get { return this["REGDATAWORD"]; } }
    public string Endian { get { return this["ENDIAN"]; } }

    /// <summary>
    /// The hex addresses listed under the bus's ADDR key, e.g. "6C, 6E"; none when the key is
    /// missing.
    /// </summary>
    public IEnumerable<string> Addrs(string bus)
    {
        var value = this[bus + "ADDR"];
        if (value.IsNotMeaningful())
            return new string[0];
        return value.Split(',').Select(_addr => _addr.Trim()).Where(_addr => _addr.Length > 0).ToArray();
    }

    public bool? BurstReadSupported(string bus) { return getBool(bus + "BURSTRD"); }
    public bool? BurstWriteSupported(string bus) { return getBool(bus + "BURSTWR"); }
    public bool? SeqMultiReadSupported(string bus) { return getBool(bus + "SEQMULTIRD"); }
    public bool? SeqMultiWriteSupported(string bus) { return getBool(bus + "SEQMULTIWR"); }

    /// <summary>
    /// The bus's read message format; multi picks the one for several registers at once.
    /// </summary>
    public string ReadMessage(string bus, bool multi) { return this[bus + (multi ? "MULTIRDMSG" : "RDMSG")]; }
    public string WriteMessage(string bus, bool multi) { return this[bus + (multi ? "MULTIWRMSG" : "WRMSG")]; }

    private bool? getBool(string key)
    {
        var value = this[key];
        if (value.IsNotMeaningful())
            return null;
        return SyntaxTool.StringToBool(value, false);
    }
}
