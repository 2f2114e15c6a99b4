using System;
using System.Collections.Generic;
using System.Linq;

using TelneVo.Data;
using TelneVo.Library;

namespace TelneVo.Extensions.UIC_MICOM;

/// <summary>
/// An op code of the UIC MICOM and the layout of its request and response arguments, from an
/// "OPCODE" item of the client's ext-UI table:
/// "[OPCODE=0x41, NAME=..., REQ=[[SOP=1:0]], RESP=[[Result=2:0, ...], [VDMHeader=31:0], ...]]".
/// Argument values are passed as one int per argument.
/// </summary>
public class UICOpCode : INameable
{
    public const string Key = "OPCODE";

    public int OpCode { get; private set; }

    public string Name { get; private set; }

    public IEnumerable<UICOpCodeArg> Reqs { get; private set; }

    public IEnumerable<UICOpCodeArg> Resps { get; private set; }

    public UICOpCode(ExtUIDataItem item)
    {
        OpCode = childOf(item, Key).Value.ConvertSigned();
        Name = childOf(item, "NAME")?.Value ?? OpCode.HexStringPrefixed0x(8);
        Reqs = argsOf(childOf(item, "REQ"));
        Resps = argsOf(childOf(item, "RESP"));
    }

    /// <summary>
    /// The value of the field bitInfo in argVals.
    /// </summary>
    public static int InterpretBitValFromArgVals(UICOpCodeArgBitInfo bitInfo, int[] argVals)
    {
        return ((int)((uint)argVals[bitInfo.ArgIndex] >> bitInfo.BitOffset)).GetMasked(bitInfo.BitLength);
    }

    /// <summary>
    /// Puts value into the field bitInfo of argVals.
    /// </summary>
    public static void InterpretBitValToArgVals(UICOpCodeArgBitInfo bitInfo, int[] argVals, int value)
    {
        var mask = (int)BitTool.UIntMaskOf(bitInfo.BitLength) << bitInfo.BitOffset;
        argVals[bitInfo.ArgIndex] = argVals[bitInfo.ArgIndex].UpdateBits(mask, value << bitInfo.BitOffset);
    }

    private static ExtUIDataItem childOf(ExtUIDataItem item, string key)
    {
        return item.Children.FirstOrDefault(_child => _child.Key.InsensitivelyEquals(key));
    }

    private static UICOpCodeArg[] argsOf(ExtUIDataItem item)
    {
        return (item == null) ? new UICOpCodeArg[0] : item.Children.Select((_arg, _index) => new UICOpCodeArg(_index, _arg)).ToArray();
    }
}
