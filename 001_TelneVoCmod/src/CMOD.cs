namespace TelneVo.Cmod
{
    /// <summary>
    /// UNKNOWN, value zero, is reported whenever an adapter holds no link.
    /// </summary>
    public enum CMOD
    {
        UNKNOWN = 0,
        FTDIMPSSE = 1,
        SOCKET = 2,
        SPMI = 3,
    }
}
