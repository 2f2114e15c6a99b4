// Stand-in, not the real library: replaces FTDI's D2XX .NET wrapper (FTD2XX_NET.dll) with the members
// that MeldaVia calls. It lists one FT2232H and runs the MPSSE commands written to it on an
// emulated I2C bus (MpsseI2CBus) whose slaves come from DeviceEmulator.EmulatedDevice.
using DeviceEmulator;

namespace FTD2XX_NET;

/// <summary>
/// One handle to the emulated adapter. Every call but the listing ones needs an open handle and
/// otherwise returns FT_DEVICE_NOT_OPENED.
/// </summary>
public class FTDI
{
    public enum FT_STATUS
    {
        FT_OK = 0,
        FT_INVALID_HANDLE,
        FT_DEVICE_NOT_FOUND,
        FT_DEVICE_NOT_OPENED,
        FT_IO_ERROR,
        FT_INSUFFICIENT_RESOURCES,
        FT_INVALID_PARAMETER,
    }

    public class FT_DEVICE_INFO_NODE
    {
        public uint ID;
        public string SerialNumber;
        public string Description;
    }

    const uint DeviceID = 0x04036010;
    const string DeviceSerial = "TV0001A";
    const string DeviceDescription = "Dual RS232-HS A";
    const byte BitModeMpsse = 0x02;
    const uint PurgeRx = 0x01;
    const uint PurgeTx = 0x02;

    MpsseI2CBus m_Bus;
    bool m_Mpsse;

    public bool IsOpen
    {
        get { return m_Bus != null; }
    }

    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
        devcount = 1;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
    {
        if (devicelist == null || devicelist.Length < 1)
            return FT_STATUS.FT_INVALID_PARAMETER;
        devicelist[0] = new FT_DEVICE_INFO_NODE { ID = DeviceID, SerialNumber = DeviceSerial, Description = DeviceDescription };
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS OpenByIndex(uint index)
    {
        if (index != 0)
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        m_Bus = new MpsseI2CBus(EmulatedDevice.Load());
        m_Mpsse = false;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS Close()
    {
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        m_Bus = null;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS ResetDevice()
    {
        return Purge(PurgeRx | PurgeTx);
    }

    public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
    {
        return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    public FT_STATUS SetLatency(byte latency)
    {
        return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    public FT_STATUS SetBaudRate(uint baudRate)
    {
        return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    /// <summary>Mode 0 resets the pins to inputs; mode 2 turns the MPSSE command processor on.</summary>
    public FT_STATUS SetBitMode(byte mask, byte bitMode)
    {
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        m_Mpsse = bitMode == BitModeMpsse;
        if (bitMode == 0)
            m_Bus.ResetPins();
        return FT_STATUS.FT_OK;
    }

    /// <summary>Bit 0 empties the receive queue, bit 1 drops a partly written command.</summary>
    public FT_STATUS Purge(uint purgemask)
    {
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        if ((purgemask & PurgeRx) != 0)
            m_Bus.Received.Clear();
        if ((purgemask & PurgeTx) != 0)
            m_Bus.DropPending();
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
    {
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        rxQueue = (uint)m_Bus.Received.Count;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
        numBytesRead = 0;
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        var queue = m_Bus.Received;
        while (numBytesRead < numBytesToRead && numBytesRead < dataBuffer.Length && queue.Count > 0)
            dataBuffer[numBytesRead++] = queue.Dequeue();
        return FT_STATUS.FT_OK;
    }

    /// <summary>In MPSSE mode the bytes are run as commands; before it they are taken and dropped.</summary>
    public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
    {
        numBytesWritten = 0;
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        if (numBytesToWrite < 0 || numBytesToWrite > dataBuffer.Length)
            return FT_STATUS.FT_INVALID_PARAMETER;
        if (m_Mpsse)
            m_Bus.Run(dataBuffer, numBytesToWrite);
        numBytesWritten = (uint)numBytesToWrite;
        return FT_STATUS.FT_OK;
    }
}
