using System;
using System.Linq;

using TelneVo.Library;

namespace TelneVo.Extensions.UIC_MICOM;

/// <summary>
/// A named bit field of one op-code argument, written in the data file as "NAME=m:n" or "NAME=n"
/// (most and least significant bit, like the BIT column of a register description).
/// </summary>
public class UICOpCodeArgBitInfo : INameable
{
    public string Name { get; private set; }

    /// <summary>
    /// Position of the field's argument among the op code's request or response arguments.
    /// </summary>
    public int ArgIndex { get; private set; }

    public int BitOffset { get; private set; }

    public int BitLength { get; private set; }

    public UICOpCodeArgBitInfo(int argIndex, string name, string bits)
    {
        var span = bits.Split(':').Select(_index => _index.ConvertSigned()).ToArray();
        if (span.Length < 1 || span.Length > 2)
            throw Exceptions.New<FormatException>("Bits \"{0}\" of {1} are not \"n\" or \"m:n\".", bits, name);

        Name = name;
        ArgIndex = argIndex;
        BitOffset = span.Min();
        BitLength = span.Max() - BitOffset + 1;
    }
}
