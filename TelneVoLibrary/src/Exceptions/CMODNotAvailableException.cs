using System.IO;

namespace TelneVo.Library.Exceptions;

/// <summary>
/// The command module (or its data link) could not be opened.
/// </summary>
public class CMODNotAvailableException : IOException
{
    public CMODNotAvailableException() : base("Command module is not available.") { }

    public CMODNotAvailableException(string message) : base(message) { }
}
