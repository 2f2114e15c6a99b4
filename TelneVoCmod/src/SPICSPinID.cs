namespace TelneVo.Cmod
{
    /// <summary>
    /// Values are fixed, not positional: 10 to 12 have no unprimed member, and KnPRIME is n + 15,
    /// e.g. K10PRIME = 25. The GPIOxPiny names are the same pins by GPIO bank and pin: bank 0
    /// pin n is K(n+1) and bank 1 pin n is K(n+1)PRIME, e.g. GPIO1Pin2 = K3PRIME.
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

        GPIO0Pin7 = K8, // bonded to GPIO bank 0 pin 7 - [K8 = 0xFF]
        GPIO0Pin6 = K7, // bonded to GPIO bank 0 pin 6 - [K7 = 0xFE]
        GPIO0Pin5 = K6, // bonded to GPIO bank 0 pin 5 - [K6 = 0xFD]
        GPIO0Pin4 = K5, // bonded to GPIO bank 0 pin 4 - [K5 = 0xFC]
        GPIO0Pin3 = K4, // bonded to GPIO bank 0 pin 3 - [K4 = 0xFB]
        GPIO0Pin2 = K3, // bonded to GPIO bank 0 pin 2 - [K3 = 0xFA]
        GPIO0Pin1 = K2, // bonded to GPIO bank 0 pin 1 - [K2 = 0xF9]
        GPIO0Pin0 = K1, // bonded to GPIO bank 0 pin 0 - [K1 = 0xF8]
        GPIO1Pin7 = K8PRIME, // bonded to GPIO bank 1 pin 7 - [K8PRIME = 0xEF]
        GPIO1Pin6 = K7PRIME, // bonded to GPIO bank 1 pin 6 - [K7PRIME = 0xEE]
        GPIO1Pin5 = K6PRIME, // bonded to GPIO bank 1 pin 5 - [K6PRIME = 0xED]
        GPIO1Pin4 = K5PRIME, // bonded to GPIO bank 1 pin 4 - [K5PRIME = 0xEC]
        GPIO1Pin3 = K4PRIME, // bonded to GPIO bank 1 pin 3 - [K4PRIME = 0xEB]
        GPIO1Pin2 = K3PRIME, // bonded to GPIO bank 1 pin 2 - [K3PRIME = 0xEA]
        GPIO1Pin1 = K2PRIME, // bonded to GPIO bank 1 pin 1 - [K2PRIME = 0xE9]
        GPIO1Pin0 = K1PRIME, // bonded to GPIO bank 1 pin 0 - [K1PRIME = 0xE8]
    }
}
