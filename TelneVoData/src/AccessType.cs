using System;

namespace TelneVo.Data;

/// <summary>
/// Access rights of a register or bit, read from letters of its ACCESSTYPE attribute: R read,
/// W write, C clear, RB burst read, WB burst write.
/// </summary>
[Flags]
public enum AccessType
{
    NotSet = 0,
    R = 1,
    W = 2,
    C = 4,
    RB = 8,
    WB = 16,
}
