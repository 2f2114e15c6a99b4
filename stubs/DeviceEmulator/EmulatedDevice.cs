// Stand-in, not the real hardware: the emulated register device that the stand-ins in stubs/
// (FTD2XX_NET, Welrevex.SOCKET through DeviceEmulator, Welrevex.SPMI) serve instead of a board.
// Linked into each of them as source, so it is internal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DeviceEmulator;

/// <summary>
/// A set of register slaves on two buses. An I2C slave answers at its 8-bit address (the R/W bit is
/// ignored), takes a one-byte register pointer after its write address, stores the bytes written and
/// returns the stored bytes on reads, the pointer advancing after each byte. An I2C slave marked
/// ADDR16 (e.g. an EEPROM) is a 64 KiB memory that takes a two-byte pointer, high byte first. An
/// SPMI slave is a 16-bit addressed register memory. Which slaves are present and their first
/// register contents come from the device file: one slave a line,
/// "I2C|SPMI address [ADDR16] [register=value ...]", hex numbers, '#' starts a comment. Its path
/// is the environment variable TELNEVO_DEVICE_FILE, else device.txt beside this assembly; the file
/// is read again at every open.
/// </summary>
internal sealed class EmulatedDevice
{
    public const string FileVariable = "TELNEVO_DEVICE_FILE";

    readonly Dictionary<string, byte[]> m_Slaves = new Dictionary<string, byte[]>();
    readonly object m_Lock = new object();

    // I2C bus state between start and stop
    byte[] m_I2CSlave;
    bool m_I2CRead;
    bool m_I2CAddressed;
    bool m_I2CPointerSet;
    int m_I2CPointerBytes;
    int m_I2CPointer;

    public static string FilePath
    {
        get
        {
            var path = Environment.GetEnvironmentVariable(FileVariable);
            return string.IsNullOrEmpty(path)
                ? Path.Combine(Path.GetDirectoryName(typeof(EmulatedDevice).Assembly.Location), "device.txt")
                : path;
        }
    }

    /// <summary>Reads the device file; a missing file gives a device with no slaves.</summary>
    public static EmulatedDevice Load()
    {
        var device = new EmulatedDevice();
        if (!File.Exists(FilePath))
            return device;
        foreach (var raw in File.ReadAllLines(FilePath))
        {
            var line = raw.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var wide = parts.Length > 2 && parts[2].Equals("ADDR16", StringComparison.OrdinalIgnoreCase);
            var memory = device.AddSlave(parts[0], ParseHex(parts[1]), wide);
            for (int i = wide ? 3 : 2; i < parts.Length; i++)
            {
                var pair = parts[i].Split('=');
                memory[ParseHex(pair[0]) % memory.Length] = (byte)ParseHex(pair[1]);
            }
        }
        return device;
    }

    static int ParseHex(string text)
    {
        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            text = text.Substring(2);
        return int.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }

    static string Key(string bus, int address)
    {
        return bus.ToUpperInvariant() + ":" + (bus.Equals("I2C", StringComparison.OrdinalIgnoreCase) ? address & 0xFE : address);
    }

    /// <summary>Adds an empty slave; a wide I2C slave takes a two-byte register pointer.</summary>
    public byte[] AddSlave(string bus, int address, bool wide = false)
    {
        var memory = new byte[bus.Equals("I2C", StringComparison.OrdinalIgnoreCase) && !wide ? 0x100 : 0x10000];
        lock (m_Lock)
            m_Slaves[Key(bus, address)] = memory;
        return memory;
    }

    byte[] Slave(string bus, int address)
    {
        lock (m_Lock)
            return m_Slaves.TryGetValue(Key(bus, address), out var memory) ? memory : null;
    }

    public bool Exists(string bus, int address)
    {
        return Slave(bus, address) != null;
    }

    /// <summary>Reads count registers from register on; false when the slave is absent.</summary>
    public bool Read(string bus, int address, int register, byte[] buffer, int count)
    {
        var memory = Slave(bus, address);
        if (memory == null)
            return false;
        lock (m_Lock)
            for (int i = 0; i < count; i++)
                buffer[i] = memory[(register + i) % memory.Length];
        return true;
    }

    /// <summary>Writes count bytes to the registers from register on; false when the slave is absent.</summary>
    public bool Write(string bus, int address, int register, byte[] buffer, int count)
    {
        var memory = Slave(bus, address);
        if (memory == null)
            return false;
        lock (m_Lock)
            for (int i = 0; i < count; i++)
                memory[(register + i) % memory.Length] = buffer[i];
        return true;
    }

    /// <summary>An I2C start or repeated start: the next byte is an address.</summary>
    public void I2CStart()
    {
        m_I2CAddressed = false;
    }

    public void I2CStop()
    {
        m_I2CSlave = null;
        m_I2CAddressed = false;
        m_I2CPointerSet = false;
    }

    /// <summary>A byte the master sends; returns the slave's ACK.</summary>
    public bool I2CWriteByte(byte value)
    {
        if (!m_I2CAddressed)
        {
            m_I2CAddressed = true;
            m_I2CSlave = Slave("I2C", value);
            m_I2CRead = (value & 1) != 0;
            if (!m_I2CRead)
            {
                m_I2CPointerSet = false;
                m_I2CPointerBytes = 0;
            }
            return m_I2CSlave != null;
        }
        if (m_I2CSlave == null || m_I2CRead)
            return false;
        lock (m_Lock)
        {
            if (!m_I2CPointerSet)
            {
                m_I2CPointer = (m_I2CPointerBytes == 0 ? 0 : m_I2CPointer << 8) | value;
                m_I2CPointerBytes++;
                m_I2CPointerSet = m_I2CPointerBytes == (m_I2CSlave.Length > 0x100 ? 2 : 1);
            }
            else
            {
                m_I2CSlave[m_I2CPointer] = value;
                m_I2CPointer = (m_I2CPointer + 1) % m_I2CSlave.Length;
            }
        }
        return true;
    }

    /// <summary>A byte the master reads; an absent or unaddressed slave leaves the bus high.</summary>
    public byte I2CReadByte()
    {
        if (m_I2CSlave == null || !m_I2CRead)
            return 0xFF;
        lock (m_Lock)
        {
            var value = m_I2CSlave[m_I2CPointer];
            m_I2CPointer = (m_I2CPointer + 1) % m_I2CSlave.Length;
            return value;
        }
    }
}
