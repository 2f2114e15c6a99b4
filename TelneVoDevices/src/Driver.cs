using TelneVo.Cmod;
using TelneVo.Library;
using TelneVo.Library.Exceptions;

namespace TelneVo.Devices;

/// <summary>
/// A word-addressed device on the command module's I2C bus, such as a calibration EEPROM. Each
/// read or write goes to CommandAddress, sent as two bytes high first; words go high byte first.
/// </summary>
public class Driver
{
    private CmodComm m_CmodComm;
    private readonly int m_Address;

    internal Driver(CmodComm cmodComm, string name, int address)
    {
        m_CmodComm = cmodComm;
        Name = name;
        m_Address = address;
    }

    public string Name { get; private set; }

    /// <summary>
    /// The device address the next ReadWord or WriteWord goes to.
    /// </summary>
    public int CommandAddress { get; set; }

    /// <summary>
    /// A random read: the command address goes out as a write of its own, then the word is read
    /// from the device's current address (a write-read would carry one address byte only).
    /// </summary>
    public int ReadWord()
    {
        m_CmodComm.I2CWriteBytes(m_Address, commandAddressBytes());
        var data = m_CmodComm.I2CReadBytes(m_Address, 2);
        return (data[0] << 8) | data[1];
    }

    public void WriteWord(ushort word)
    {
        var command = commandAddressBytes();
        m_CmodComm.I2CWriteBytes(m_Address, new byte[] { command[0], command[1], (byte)(word >> 8), (byte)word });
    }

    /// <summary>
    /// Throws unless driver is open on a connected command module; what names the device in the
    /// message and hint, when given, follows it.
    /// </summary>
    public static void AssertConnected(Driver driver, string what, string hint)
    {
        string message = null;

        if (driver == null || driver.m_CmodComm == null)
            message = MyString.Format("{0} device is not open.", what);
        else if (!driver.m_CmodComm.IsConnected)
            message = MyString.Format("{0} is not connected.", what);

        if (message == null)
            return;

        if (hint.IsMeaningful())
            message += " " + hint;

        throw new CMODNotConnectedException(message);
    }

    internal void Close()
    {
        m_CmodComm = null;
    }

    private byte[] commandAddressBytes()
    {
        return new byte[] { (byte)(CommandAddress >> 8), (byte)CommandAddress };
    }
}
