/*
 * Lists the chip-select shapes accepted by the SPIConfigCSShape setting.
 */
namespace TelneVo.Cmod
{
    public enum SPICSShape
    {
        /// <summary>
        /// Zero, so this is the default for an unset field.
        /// </summary>
        Unchanged,
        PostPulse,
        PrePulse,
        Frame
    }
}
