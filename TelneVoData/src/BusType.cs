namespace TelneVo.Data;

/// <summary>
/// The bus a slave or register is reached on. Its name also prefixes the per-bus keys of the data
/// file, e.g. "I2CADDR" or "SPMIRDMSG".
/// </summary>
public enum BusType
{
    NOTSET,
    I2C,
    SPI,
    SPMI,
}
