/*
 * Moves register values over an SPMI bus, one register at a time or in bursts. The slave's
 * register address width picks the command form. Single reads and writes convert between an int
 * and the slave's data bytes. Burst calls key the registers by mask and hand them to
 * SPMIBurstRegistersTransfer with a byte limit and a rule for splitting at a gap. For each ordered
 * group, the group action reads or writes once at the group's first register, then folds the
 * device values into every register under its mask. The unmasked overloads pass mask -1, meaning
 * the whole register.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Register transfers on SPMI with the extended register commands: one-byte register addresses
/// use Extended Register Read/Write (up to 16 bytes), wider ones the Long forms (up to 8 bytes).
/// </summary>
internal class SPMITransferPhy : TransferPhy
{
    private const int ExtendedMaxBytes = 16;
    private const int ExtendedLongMaxBytes = 8;

    public override BusType Bus { get { return BusType.SPMI; } }

    public override int VolatileReadRegister(CmodComm cmodcomm, Register register)
    {
        var slave = SelectSlave(cmodcomm, register);
        return slave.DevToInt32(read(cmodcomm, slave, register, slave.RegisterDataByteLength));
    }

    public override void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data)
    {
        var slave = SelectSlave(cmodcomm, register);
        write(cmodcomm, slave, register, slave.GetRegisterDataBytes(data));
    }

    public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        // ToDictionary throws ArgumentException if a register appears twice.
        var masks = registers_masks.ToDictionary(_pair => _pair.Register, _pair => _pair.Value);
        var slave = SelectSlave(cmodcomm, masks.Keys);

        // The limit is the smaller of the burst buffer and the command cap. The read's split rule
        // is always false because a read can span gaps: each register then picks its own bytes out
        // of the reply.
        SPMIBurstRegistersTransfer(cmodcomm, _slave => Math.Min(GetBurstReadBufferSize(_slave), maxBytes(_slave)), masks.Keys, (_current, _next) => false,
            _ordered =>
            {
                var first = _ordered.First();
                var data = read(cmodcomm, slave, first, _ordered.SequentialMemorySize());
                // Example with one-byte words and data, registers 0x10 and 0x12: the read is 2 + 1
                // = 3 bytes, and 0x12 takes the byte at offset 2.
                foreach (var register in _ordered)
                    register.ApplyDevValue(slave.DevToInt32(data.Skip(first.ByteDistanceTo(register)).Take(register.ByteLength())), masks[register]);
            },
            progressCallback);
    }

    public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback)
    {
        BurstReadRegisters(cmodcomm, registers.Select(_register => new RegisterValuePair<int>(_register, -1)), progressCallback);
    }

    public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        var masks = registers_masks.ToDictionary(_pair => _pair.Register, _pair => _pair.Value);
        // All merged values are computed before any transfer, so the device reads that partial
        // masks need happen first. A register whose device value is known (BufferXOR not all ones)
        // reuses it without a read.
        var values = masks.ToDictionary(_pair => _pair.Key, _pair => _pair.Key.MergeForWrite(_pair.Key.IntValue, _pair.Value, () => VolatileReadRegister(cmodcomm, _pair.Key)));
        var slave = SelectSlave(cmodcomm, masks.Keys);

        // A burst write covers every byte from its first register to its last, so it stops at a
        // gap between registers.
        SPMIBurstRegistersTransfer(cmodcomm, _slave => Math.Min(GetBurstWriteBufferSize(_slave), maxBytes(_slave)), masks.Keys,
            (_current, _next) => _current.ByteDistanceTo(_next) != _current.ByteLength(),
            _ordered =>
            {
                // The data bytes lie end to end from the first register, which only fits the
                // gap-free groups the split rule leaves.
                write(cmodcomm, slave, _ordered.First(), _ordered.SelectMany(_register => slave.GetRegisterDataBytes(values[_register])).ToArray());
                foreach (var register in _ordered)
                    register.ApplyDevValue(values[register], masks[register]);
            },
            progressCallback);
    }

    public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback)
    {
        BurstWriteRegisters(cmodcomm, registers.Select(_register => new RegisterValuePair<int>(_register, -1)), progressCallback);
    }

    private static int maxBytes(Slave slave)
    {
        // Example: a two-byte address width caps each burst at 8 bytes.
        return (slave.RegisterAddressByteWidth <= 1) ? ExtendedMaxBytes : ExtendedLongMaxBytes;
    }

    private static byte[] read(CmodComm cmodcomm, Slave slave, Register register, int length)
    {
        byte[] data;
        var done = (slave.RegisterAddressByteWidth <= 1)
            ? cmodcomm.SPMIExtendedRegisterRead((ushort)slave.Address, register.GetAddressBytes(), length, out data)
            : cmodcomm.SPMIExtendedRegisterReadLong((ushort)slave.Address, register.GetAddressBytes(), length, out data);
        // A reply shorter than length throws IOException, so the burst read can slice each
        // register's bytes by offset without a bounds check.
        if (!done || data == null || data.Length < length)
            throw Exceptions.New<IOException>("Can't read {0} bytes at \"{1}\" on SPMI bus.", length, register.FullID);
        return data;
    }

    private static void write(CmodComm cmodcomm, Slave slave, Register register, byte[] data)
    {
        var done = (slave.RegisterAddressByteWidth <= 1)
            ? cmodcomm.SPMIExtendedRegisterWrite((ushort)slave.Address, register.GetAddressBytes(), data)
            : cmodcomm.SPMIExtendedRegisterWriteLong((ushort)slave.Address, register.GetAddressBytes(), data);
        // A failed write throws before the caller applies any device value, so registers are not
        // updated after a failed write.
        if (!done)
            throw Exceptions.New<IOException>("Can't write {0} bytes at \"{1}\" on SPMI bus.", data.Length, register.FullID);
    }
}
