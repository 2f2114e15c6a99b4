using System.Collections.Generic;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Registers each with a value of type T, in the order they were added.
/// </summary>
public class RegisterValuePairList<T> : List<RegisterValuePair<T>>
{
    public void Add(Register register, T value)
    {
        Add(new RegisterValuePair<T>(register, value));
    }
}
