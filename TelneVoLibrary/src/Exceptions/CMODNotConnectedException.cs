using System.IO;

namespace TelneVo.Library.Exceptions;

/// <summary>
/// A bus transfer was asked for while no command module is connected.
/// </summary>
public class CMODNotConnectedException : IOException
{
    public CMODNotConnectedException() : base("Command module is not connected.") { }

    public CMODNotConnectedException(string message) : base(message) { }
}
