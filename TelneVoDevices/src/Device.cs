using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Library;

namespace TelneVo.Devices;

/// <summary>
/// Opens and closes the drivers of the devices on the command module's I2C bus.
/// </summary>
public static class Device
{
    /// <summary>
    /// Opens the device that name gives: a slave of the data file by its name, e.g. "MD03", or an
    /// 8-bit I2C address, e.g. "0xAE". Nothing is sent to the bus, so a device may be opened
    /// before the command module connects.
    /// </summary>
    public static Driver Open(CmodComm cmodComm, string name)
    {
        name = name.Trim();
        var slave = ProgramData.Current.Device.Slave(name);
        return new Driver(cmodComm, name, slave != null ? slave.Address : name.ConvertSigned());
    }

    /// <summary>
    /// Closes driver: from then on it fails its connection assertion.
    /// </summary>
    public static void Close(Driver driver)
    {
        driver.Close();
    }
}
