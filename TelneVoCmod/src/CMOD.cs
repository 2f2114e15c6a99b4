namespace TelneVo.Cmod
{
    /// <summary>
    /// UNKNOWN, value zero, is reported whenever an adapter holds no link. CMOD, CMOD2 and
    /// CMODSPMI name command module boards, whose bus the data model fixes; AUTO asks for the
    /// adapter to be detected and FTDILEGACY for the legacy FTDI library.
    /// </summary>
    public enum CMOD
    {
        UNKNOWN = 0,
        FTDIMPSSE = 1,
        SOCKET = 2,
        SPMI = 3,
        CMOD = 4,
        CMOD2 = 5,
        CMODSPMI = 6,
        AUTO = 7,
        FTDILEGACY = 8,
    }
}
