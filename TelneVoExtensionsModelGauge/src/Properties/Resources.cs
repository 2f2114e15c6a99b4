namespace TelneVo.Extensions.ModelGauge.Properties;

/// <summary>
/// The ModelGauge client's text resources, shown by BottomControl's configured-message label.
/// </summary>
internal static class Resources
{
    /// <summary>
    /// Shown on connection, until a custom model has been loaded.
    /// </summary>
    internal static string CONFIGURED_MESSAGE_START => "The gauge runs its default model. Load a custom model (.ini) on the Custom Model tab.";

    /// <summary>
    /// Shown after a custom model has been loaded and verified.
    /// </summary>
    internal static string CONFIGURED_MESSAGE_LDMDL => "The custom model is loaded.";
}
