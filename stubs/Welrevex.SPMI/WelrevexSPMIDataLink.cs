// Stand-in, not the real vendor assembly: stands in for the Welrevex SPMI data link that
// CmodSPMILib_CSharp calls. Its bus holds the emulated SPMI register slaves of the shared
// EmulatedDevice (stubs/DeviceEmulator/EmulatedDevice.cs) instead of a board.
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceEmulator;

namespace Welrevex.SPMI;

/// <summary>
/// An SPMI master on the emulated bus. SPMIConnect loads the device file; slaves are added by
/// address and configured by SPMISysConfig. Register commands reach a present slave that is
/// awake: Sleep and Shutdown suspend its commands until Wakeup, Reset puts its registers back to
/// the device file's contents. Master registers are a 256-byte set per master. The emulated
/// slaves carry no device descriptor block and no authentication, so those commands fail.
/// </summary>
public class WelrevexSPMIDataLink
{
    const string Bus = "SPMI";

    enum SlaveState { Active, Sleep, Shutdown }

    EmulatedDevice m_Device;
    readonly HashSet<int> m_AddedSlaves = new HashSet<int>();
    readonly Dictionary<int, SlaveState> m_States = new Dictionary<int, SlaveState>();
    readonly Dictionary<int, byte[]> m_MasterRegisters = new Dictionary<int, byte[]>();
    bool m_Configured;

    public bool CmodLogCommentToConsole { get; set; }

    public delegate void OnCmodLogCommmentHandler(string strLogLine);
    public event OnCmodLogCommmentHandler OnCmodLogComment;

    public bool SPMIConnect()
    {
        m_Device = EmulatedDevice.Load();
        m_AddedSlaves.Clear();
        m_States.Clear();
        m_MasterRegisters.Clear();
        m_Configured = false;
        log("SPMIConnect, device file " + EmulatedDevice.FilePath);
        return true;
    }

    public void SPMIDisconnect()
    {
        m_Device = null;
        m_Configured = false;
        log("SPMIDisconnect");
    }

    /// <summary>Adds the slave at address to the master's list; true when it answers on the bus.</summary>
    public bool SPMIAddSlave(int address)
    {
        if (!present(address))
            return false;
        m_AddedSlaves.Add(address);
        log("SPMIAddSlave 0x" + address.ToString("X2"));
        return true;
    }

    /// <summary>Configures the master for the added slaves and wakes them; false with none added.</summary>
    public bool SPMISysConfig()
    {
        m_Configured = m_Device != null && m_AddedSlaves.Count > 0;
        foreach (var slave in m_AddedSlaves)
            m_States[slave] = SlaveState.Active;
        return m_Configured;
    }

    /// <summary>True for a configured slave that answers on the bus.</summary>
    public bool SPMICheckSlave(int address) => m_Configured && m_AddedSlaves.Contains(address) && present(address);

    public bool Reset(ushort slave)
    {
        if (!present(slave))
            return false;
        var fresh = new byte[0x10000];
        if (!EmulatedDevice.Load().Read(Bus, slave, 0, fresh, fresh.Length))
            Array.Clear(fresh, 0, fresh.Length);
        m_Device.Write(Bus, slave, 0, fresh, fresh.Length);
        m_States[slave] = SlaveState.Active;
        return logged("Reset", slave, true);
    }

    public bool Sleep(ushort slave) => setState(slave, SlaveState.Sleep, "Sleep");

    public bool Shutdown(ushort slave) => setState(slave, SlaveState.Shutdown, "Shutdown");

    public bool Wakeup(ushort slave) => setState(slave, SlaveState.Active, "Wakeup");

    /// <summary>Register Write: one byte to a register 0x00..0x1F.</summary>
    public bool RegisterWrite(ushort slave, byte register, byte[] data)
        => register <= 0x1F && data.Length == 1 && write(slave, register, data, "RegisterWrite");

    /// <summary>Register Read: one byte from a register 0x00..0x1F.</summary>
    public bool RegisterRead(ushort slave, byte register, out byte[] data)
    {
        data = new byte[0];
        return register <= 0x1F && read(slave, register, 1, out data, "RegisterRead");
    }

    /// <summary>Register 0 Write: the low seven bits of data to register 0.</summary>
    public bool Register0Write(ushort slave, byte data, byte[] more)
        => more.Length == 0 && write(slave, 0, new[] { (byte)(data & 0x7F) }, "Register0Write");

    public bool ExtendedRegisterWrite(ushort slave, byte register, byte[] data)
        => write(slave, register, data, "ExtendedRegisterWrite");

    public bool ExtendedRegisterRead(ushort slave, byte register, byte count, out byte[] data)
        => read(slave, register, count, out data, "ExtendedRegisterRead");

    /// <summary>Writes data from the 16-bit register address given high byte first.</summary>
    public bool ExtendedRegisterWriteLong(ushort slave, byte[] address, byte[] data)
        => address.Length == 2 && write(slave, address[0] << 8 | address[1], data, "ExtendedRegisterWriteLong");

    /// <summary>Reads from the 16-bit register address given high byte first.</summary>
    public bool ExtendedRegisterReadLong(ushort slave, byte[] address, byte count, out byte[] data)
    {
        data = new byte[0];
        return address.Length == 2 && read(slave, address[0] << 8 | address[1], count, out data, "ExtendedRegisterReadLong");
    }

    public bool MasterWrite(ushort master, byte register, byte[] data)
    {
        if (m_Device == null || data.Length == 0)
            return false;
        var registers = masterRegisters(master);
        for (int i = 0; i < data.Length; i++)
            registers[(register + i) & 0xFF] = data[i];
        return logged("MasterWrite", master, true);
    }

    public bool MasterRead(ushort master, byte register, out byte[] data)
    {
        data = new byte[0];
        if (m_Device == null)
            return false;
        data = new[] { masterRegisters(master)[register] };
        return logged("MasterRead", master, true);
    }

    public bool Authenticate(ushort slave, byte[] data, out byte[] rxdata)
    {
        rxdata = new byte[0];
        return logged("Authenticate (not supported by the emulated slave)", slave, false);
    }

    public bool DeviceDescriptorBlockMasterRead(ushort master, out byte[] rxdata)
    {
        rxdata = new byte[0];
        return logged("DeviceDescriptorBlockMasterRead (no descriptor block)", master, false);
    }

    public bool DeviceDescriptorBlockSlaveRead(ushort slave, out byte[] rxdata)
    {
        rxdata = new byte[0];
        return logged("DeviceDescriptorBlockSlaveRead (no descriptor block)", slave, false);
    }

    bool present(int slave) => m_Device != null && m_Device.Exists(Bus, slave);

    bool awake(int slave) => present(slave) && (!m_States.TryGetValue(slave, out var state) || state == SlaveState.Active);

    bool setState(ushort slave, SlaveState state, string command)
    {
        if (!present(slave))
            return logged(command, slave, false);
        m_States[slave] = state;
        return logged(command, slave, true);
    }

    bool write(int slave, int register, byte[] data, string command)
    {
        var ok = data.Length > 0 && awake(slave) && m_Device.Write(Bus, slave, register, data, data.Length);
        return logged(command + " reg 0x" + register.ToString("X2") + " " + string.Join(" ", data.Select(_b => _b.ToString("X2"))), slave, ok);
    }

    bool read(int slave, int register, int count, out byte[] data, string command)
    {
        data = new byte[count];
        var ok = count > 0 && awake(slave) && m_Device.Read(Bus, slave, register, data, count);
        if (!ok)
            data = new byte[0];
        return logged(command + " reg 0x" + register.ToString("X2") + " -> " + string.Join(" ", data.Select(_b => _b.ToString("X2"))), slave, ok);
    }

    byte[] masterRegisters(int master)
    {
        if (!m_MasterRegisters.TryGetValue(master, out var registers))
            m_MasterRegisters[master] = registers = new byte[0x100];
        return registers;
    }

    bool logged(string command, int address, bool ok)
    {
        log(command + " @0x" + address.ToString("X2") + (ok ? "" : " failed"));
        return ok;
    }

    void log(string line)
    {
        if (CmodLogCommentToConsole)
            Console.WriteLine(line);
        OnCmodLogComment?.Invoke(line);
    }
}
