// Stand-in, not the real chip: the part of the FTD2XX_NET stand-in that plays the FT2232H MPSSE
// command processor. Pin writes (0x80) on ADBUS0 = SCL and ADBUS1 = SDA give I2C start and stop
// conditions; clock commands (0x10-0x3F) clock bits through an I2C slave on EmulatedDevice.
using System;
using System.Collections.Generic;
using DeviceEmulator;

namespace FTD2XX_NET;

/// <summary>
/// Runs MPSSE command bytes. SDA is an open-drain line: it is low when the master drives a 0
/// (ADBUS1 an output) or the slave pulls it low. Bytes the commands read back are queued in
/// Received; an opcode the processor does not know is answered with 0xFA and the opcode.
/// </summary>
internal sealed class MpsseI2CBus
{
    const byte Scl = 0x01;
    const byte Sda = 0x02;
    const byte BadCommand = 0xFA;

    readonly EmulatedDevice m_Device;
    readonly List<byte> m_Pending = new List<byte>();

    // low-byte pins as the master last set them
    byte m_PinValue;
    byte m_PinDirection;
    bool m_SclHigh = true;
    bool m_SdaHigh = true;

    // the slave's side of the current frame (8 data bits and an acknowledge)
    bool m_Active;
    bool m_AddressFrame;
    bool m_SlaveSends;
    bool m_SlaveAck;
    int m_Bit;
    byte m_Shift;
    byte m_SlaveByte;

    public MpsseI2CBus(EmulatedDevice device)
    {
        m_Device = device;
    }

    public Queue<byte> Received { get; } = new Queue<byte>();

    public void DropPending()
    {
        m_Pending.Clear();
    }

    public void ResetPins()
    {
        m_Pending.Clear();
        SetPins(0, 0);
    }

    /// <summary>Runs every whole command; a command cut off at the end waits for the next write.</summary>
    public void Run(byte[] data, int count)
    {
        for (int i = 0; i < count; i++)
            m_Pending.Add(data[i]);
        int done = 0, used;
        while (done < m_Pending.Count && (used = RunCommand(done)) > 0)
            done += used;
        m_Pending.RemoveRange(0, done);
    }

    /// <summary>Returns the length of the command at index, or 0 if it is not complete yet.</summary>
    int RunCommand(int index)
    {
        byte op = m_Pending[index];
        int left = m_Pending.Count - index;
        switch (op)
        {
            case 0x80: // set low-byte pins: value, direction
                if (left < 3)
                    return 0;
                SetPins(m_Pending[index + 1], m_Pending[index + 2]);
                return 3;
            case 0x82: // set high-byte pins
            case 0x86: // clock divisor
                return left < 3 ? 0 : 3;
            case 0x84: case 0x85: // loopback on/off
            case 0x87: // send immediate: read-back bytes are queued at once anyway
            case 0x8A: case 0x8B: // divide-by-5 off/on
            case 0x8C: case 0x8D: // three-phase clocking on/off
            case 0x96: case 0x97: // adaptive clocking on/off
                return 1;
        }
        if (op >= 0x10 && op < 0x40)
            return Clock(op, index, left);
        Received.Enqueue(BadCommand);
        Received.Enqueue(op);
        return 1;
    }

    /// <summary>
    /// A data clocking command: bit 1 = lengths in bits (else bytes), bit 3 = LSB first,
    /// bit 4 = write data out, bit 5 = read data in.
    /// </summary>
    int Clock(byte op, int index, int left)
    {
        bool bitMode = (op & 0x02) != 0, lsbFirst = (op & 0x08) != 0;
        bool write = (op & 0x10) != 0, read = (op & 0x20) != 0;
        int lengthSize = bitMode ? 1 : 2;
        if (left < 1 + lengthSize)
            return 0;
        int length = bitMode ? m_Pending[index + 1] + 1 : (m_Pending[index + 1] | m_Pending[index + 2] << 8) + 1;
        int units = bitMode ? 1 : length;
        int size = 1 + lengthSize + (write ? units : 0);
        if (left < size)
            return 0;
        for (int unit = 0; unit < units; unit++)
        {
            byte output = write ? m_Pending[index + 1 + lengthSize + unit] : (byte)0;
            int bits = bitMode ? Math.Min(length, 8) : 8;
            int input = 0;
            for (int bit = 0; bit < bits; bit++)
            {
                bool masterBit = write
                    ? ((lsbFirst ? output >> bit : output >> (7 - bit)) & 1) != 0
                    : (m_PinValue & Sda) != 0;
                bool line = ClockBit((m_PinDirection & Sda) == 0 || masterBit);
                input = lsbFirst ? input >> 1 | (line ? 0x80 : 0) : input << 1 | (line ? 1 : 0);
            }
            if (read)
                Received.Enqueue((byte)input);
        }
        return size;
    }

    /// <summary>A start or stop is SDA changing while SCL stays high.</summary>
    void SetPins(byte value, byte direction)
    {
        bool scl = (direction & Scl) == 0 || (value & Scl) != 0;
        bool sda = (direction & Sda) == 0 || (value & Sda) != 0;
        if (m_SclHigh && scl && sda != m_SdaHigh)
        {
            if (sda)
                Stop();
            else
                Start();
        }
        m_PinValue = value;
        m_PinDirection = direction;
        m_SclHigh = scl;
        m_SdaHigh = sda;
    }

    void Start()
    {
        m_Device.I2CStart();
        m_Active = true;
        m_AddressFrame = true;
        m_SlaveSends = false;
        m_Bit = 0;
    }

    void Stop()
    {
        m_Device.I2CStop();
        m_Active = false;
    }

    /// <summary>One SCL pulse; returns the SDA level both sides leave on the line.</summary>
    bool ClockBit(bool masterSda)
    {
        bool slaveSda = !m_Active
            || (m_Bit < 8 ? !m_SlaveSends || (m_SlaveByte >> (7 - m_Bit) & 1) != 0 : m_SlaveSends || !m_SlaveAck);
        bool line = masterSda && slaveSda;
        if (!m_Active)
            return line;
        if (m_Bit < 8)
        {
            m_Shift = (byte)(m_Shift << 1 | (line ? 1 : 0));
            if (++m_Bit == 8 && !m_SlaveSends)
                m_SlaveAck = m_Device.I2CWriteByte(m_Shift);
            return line;
        }
        // the acknowledge bit ends the frame
        m_Bit = 0;
        if (m_SlaveSends ? line : !m_SlaveAck)
            m_Active = false; // a NAK: the slave lets go of the bus until the next start
        else if (m_SlaveSends || m_AddressFrame && (m_Shift & 1) != 0)
        {
            m_SlaveSends = true;
            m_SlaveByte = m_Device.I2CReadByte();
        }
        m_AddressFrame = false;
        return line;
    }
}
