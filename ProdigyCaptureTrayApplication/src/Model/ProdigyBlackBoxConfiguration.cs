using ProdigyCaptureTrayApplication.Interfaces;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// What the connected analyser reports about itself in its status block: byte 0 is 0x01 once it
/// answered the link packet, bytes 1-2 its hardware version, byte 3 its licence flags (1 device
/// programming, 2 PICS).
/// </summary>
public class ProdigyBlackBoxConfiguration
{
    private byte[] m_Status = new byte[64];

    /// <summary>
    /// Reads the status block and tells whether the analyser answered the link.
    /// </summary>
    public bool LinkEstablishedCheck(ICaptureDevice device, TypeOfDevice deviceType)
    {
        m_Status = device.Read();
        return m_Status[0] == 0x01;
    }

    public bool DeviceProgBoard() => (m_Status[3] & 1) == 1;

    public bool PICSEnableBoard() => (m_Status[3] & 2) == 2;

    public string HardwareVersion() => m_Status[1] + "." + m_Status[2];
}
