namespace ProtocolCoreModule.Structure
{
    /// <summary>
    /// Enum class to declare Device Type
    /// </summary>
    public enum eDeviceType
    {
        /// <summary>
        /// Private device
        /// </summary>
        Internal = 0,
        /// <summary>
        /// External device
        /// </summary>
        External = 1
    }

    /// <summary>
    /// Enum class to declare Register Address Space
    /// </summary>
    public enum eAdressSpace
    {
        /// <summary>
        /// Basic Address space - 4 bits addressing
        /// </summary>
        Basic = 0,
      
        /// <summary>
        /// Extended Address space
        /// </summary>
        Extended,
        /// <summary>
        /// Extended Address space - long addressing
        /// </summary>
        Extended_Long
    }
    

    /// <summary>
    /// Enum class to declare Mode of Master
    /// </summary>
    public enum eMasterMode
    {
        /// <summary>
        /// Sole authority
        /// To be used in single master environment
        /// </summary>
        Sole = 0,
        /// <summary>
        /// More than one masters
        /// To be used in Multiple masters environment
        /// </summary>
        Multiple
    }

    /// <summary>
    /// Enum class to declare Termination
    /// </summary>
    public enum eTerminationType
    {
        /// <summary>
        /// Termination ON
        /// </summary>
        ON = 0,
        /// <summary>
        /// Termination OFF
        /// </summary>
        OFF
    }

    /// <summary>
    /// Enum class for declaring MIPI system voltage
    /// </summary>
    public enum eVoltageLevel
    {
        /// <summary>
        /// 1.8V
        /// </summary>
        one_8,

        /// <summary>
        /// 1.2V
        /// </summary>
        one_2,

        /// <summary>
        /// 2.5V - low speed
        /// </summary>
        low_speed
    }

    /// <summary>
    /// Enum class to declare Readback Capability
    /// </summary>
    public enum eReadBack
    {
        /// <summary>
        /// Readback Capable
        /// </summary>
        Capable = 0,
        /// <summary>
        /// Readback not Capable
        /// </summary>
        Not_Capable

    }

    /// <summary>
    /// Enum class to declare Slave Interrupt capability
    /// </summary>
    public enum eInterrupt
    {
        /// <summary>
        /// Slave interrupt supported
        /// </summary>
        Supported = 0,
        /// <summary>
        /// Slave interrupt not supported
        /// </summary>
        Not_Supported

    }
}
