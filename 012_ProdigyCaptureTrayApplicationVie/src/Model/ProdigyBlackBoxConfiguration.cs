using ProdigyCaptureTrayApplication.Interfaces;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// What the connected analyser reports about itself. No board is read yet: no link, no licence.
/// </summary>
public class ProdigyBlackBoxConfiguration
{
    public bool LinkEstablishedCheck(ICaptureDevice device, TypeOfDevice deviceType) => false;

    public bool DeviceProgBoard() => false;

    public bool PICSEnableBoard() => false;

    public string HardwareVersion() => string.Empty;
}
