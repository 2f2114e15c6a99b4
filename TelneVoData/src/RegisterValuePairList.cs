using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Registers each with a value of type T, in the order they were added.
/// </summary>
public class RegisterValuePairList<T> : List<RegisterValuePair<T>>
{
    public RegisterValuePairList()
    {
    }

    public RegisterValuePairList(IEnumerable<RegisterValuePair<T>> pairs)
        : base(pairs)
    {
    }

    public IEnumerable<Register> Registers => this.Select(_pair => _pair.Register);

    public void Add(Register register, T value)
    {
        Add(new RegisterValuePair<T>(register, value));
    }
}

/// <summary>
/// Device IO of register-value pairs: the registers take the values and are written, or are read.
/// </summary>
public static class RegisterValuePairListExtension
{
    public static IEnumerable<Register> Registers<T>(this IEnumerable<RegisterValuePair<T>> pairs)
        => pairs.Select(_pair => _pair.Register);

    /// <summary>
    /// Puts each value into its register and writes them, in bursts of sequential registers with
    /// burst, else one by one.
    /// </summary>
    public static void WriteDev(this RegisterValuePairList<int> pairs, bool burst)
    {
        pairs.ForEach(_pair => _pair.Register.IntValue = _pair.Value);
        if (burst)
            pairs.Registers().BurstWriteDev();
        else
            pairs.Registers().ForEach(_register => _register.WriteDev());
    }

    public static void ReadDev<T>(this RegisterValuePairList<T> pairs)
    {
        pairs.Registers().ForEach(_register => _register.ReadDev());
    }
}
