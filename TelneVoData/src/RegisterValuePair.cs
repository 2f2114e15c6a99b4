using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// A register with a value of type T, e.g. a mask or the bytes to write.
/// </summary>
public class RegisterValuePair<T>
{
    public Register Register { get; private set; }
    public T Value { get; set; }

    public RegisterValuePair(Register register, T value)
    {
        Register = register;
        Value = value;
    }
}
