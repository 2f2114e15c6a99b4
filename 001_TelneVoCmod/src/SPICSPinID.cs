namespace TelneVo.Cmod
{
    /// <summary>
    /// Values are fixed, not positional: 10 to 12 have no unprimed member, and KnPRIME is n + 15,
    /// e.g. K10PRIME = 25.
    /// </summary>
    public enum SPICSPinID
    {
        K1 = 1,
        K2 = 2,
        K3 = 3,
        K4 = 4,
        K5 = 5,
        K6 = 6,
        K7 = 7,
        K8 = 8,
        K9 = 9,
        K13 = 13,
        K14 = 14,
        K15 = 15,
        K1PRIME = 16,
        K2PRIME = 17,
        K3PRIME = 18,
        K4PRIME = 19,
        K5PRIME = 20,
        K6PRIME = 21,
        K7PRIME = 22,
        K8PRIME = 23,
        K9PRIME = 24,
        K10PRIME = 25,
        K11PRIME = 26,
        K12PRIME = 27,
        K13PRIME = 28,
        K14PRIME = 29,
        K15PRIME = 30,
    }
}
