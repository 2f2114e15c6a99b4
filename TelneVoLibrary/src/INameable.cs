namespace TelneVo.Library;

/// <summary>
/// Something known by a name.
/// </summary>
public interface INameable
{
    string Name { get; }
}
