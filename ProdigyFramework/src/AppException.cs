using System;
using ProdigyFramework.Enums;

namespace ProdigyFramework;

/// <summary>
/// An application error with the kind of message it is shown as.
/// </summary>
public class AppException : Exception
{
    public AppException(string message, Exception innerException, TypeOfMessage level = TypeOfMessage.Error)
        : base(message, innerException)
    {
        ExceptionLevel = level;
    }

    public TypeOfMessage ExceptionLevel { get; }
}
