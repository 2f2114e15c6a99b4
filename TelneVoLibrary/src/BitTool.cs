namespace TelneVo.Library;

/// <summary>
/// Bit mask helpers.
/// </summary>
public static class BitTool
{
    /// <summary>A mask of the low bits bits, e.g. 12 gives 0xFFF; 32 or more gives all ones.</summary>
    public static uint UIntMaskOf(int bits) => (bits >= 32) ? uint.MaxValue : (bits <= 0 ? 0u : (1u << bits) - 1);
}
