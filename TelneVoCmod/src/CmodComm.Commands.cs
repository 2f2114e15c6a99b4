namespace TelneVo.Cmod;

/// <summary>
/// Codes of the command module's low-level commands, as LowLevelCommand and the libraries'
/// SendCommand and PinWrite carry them.
/// </summary>
public partial class CmodComm
{
    /// <summary>
    /// First byte of a bit-level I2C command sent through SendCommand.
    /// </summary>
    public enum CommandByte : byte
    {
        I2C_START = 0x01,
        I2C_WRITEDATA = 0x02,
        I2C_READDATA = 0x03,
        I2C_STOP = 0x04,
        I2C_HSMCODE0X8X = 0x05,
    }

    /// <summary>
    /// First byte of a pulse-script command: record one script step, or run the recorded script.
    /// </summary>
    public enum Command : byte
    {
        ScriptRecord = 0x30,
        ScriptExec = 0x31,
    }

    /// <summary>
    /// Response byte that acknowledges the pulse-script command of the same name.
    /// </summary>
    public enum ACK : byte
    {
        ScriptRecord = 0xB0,
        ScriptExec = 0xB1,
    }

    /// <summary>
    /// PinWrite operands: OP_SETPINBANK in place of a pin selects the GPIO bank given as the
    /// value; OP_GPIO_CLR and OP_GPIO_SET as the value drive the pin low or high.
    /// </summary>
    public enum CmodPinWriteRead
    {
        OP_GPIO_CLR = 0,
        OP_GPIO_SET = 1,
        OP_SETPINBANK = 0xFF,
    }
}
