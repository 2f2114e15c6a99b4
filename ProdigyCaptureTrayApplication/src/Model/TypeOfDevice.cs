namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// How the analyser is attached.
/// </summary>
public enum TypeOfDevice
{
    USB,
    ETH
}

/// <summary>
/// Acquisition mode of a capture.
/// </summary>
public enum eAcqMode
{
    NormalMode,
    FastMode
}

/// <summary>
/// State the analyser reports in byte 62 of its status block.
/// </summary>
public enum CaptureState
{
    ACQDONE,
    HWDONE
}
