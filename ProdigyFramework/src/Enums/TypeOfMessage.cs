namespace ProdigyFramework.Enums;

/// <summary>
/// Kind of a notification shown to the user.
/// </summary>
public enum TypeOfMessage
{
    Success,
    Information,
    Warning,
    Error
}
