/*
 * Carries out register reads and writes on I2C for CmodTransfer. Each method first picks the
 * register's slave with SelectSlave, then either builds plain address-then-data messages or lets
 * the register's or slave's message format produce them. Every path turns its byte transfers into
 * messages with toMessages and sends them through transferAll, which also gathers the bytes read.
 * Burst methods hand the grouping of registers to BurstRegistersTransfer and give it a builder and
 * a handler per transfer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;
using I2CMsg = TelneVo.Cmod.CmodComm.I2CMsg;

namespace TelneVo.Data;

/// <summary>
/// Register transfers on I2C. Without a message format a read writes the register address and
/// reads the data in one write-read, and a write sends the address followed by the data; a
/// register's or slave's message format replaces that with its own messages.
/// </summary>
internal class I2CTransferPhy : TransferPhy
{
    public override BusType Bus { get { return BusType.I2C; } }

    public override int VolatileReadRegister(CmodComm cmodcomm, Register register)
    {
        var slave = SelectSlave(cmodcomm, register);
        var format = register.ReadMessageFormat(Bus);
        var data = format.IsMeaningful()
            ? transferAll(cmodcomm, ProcessRdMessageFormat(format, new[] { register }.OrderByAddress(), (_tx, _rxLen) => toMessages(slave, _tx, _rxLen)))
            : cmodcomm.I2CReadBytes(slave.Address, register.GetAddressBytes(), slave.RegisterDataByteLength);
        // Bytes past the register's data length are dropped; a format may read more than one
        // register's data.
        return slave.DevToInt32(data.Take(slave.RegisterDataByteLength));
    }

    public override void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data)
    {
        var slave = SelectSlave(cmodcomm, register);
        var bytes = slave.GetRegisterDataBytes(data);
        var format = register.WriteMessageFormat(Bus);
        if (format.IsMeaningful())
        {
            var pairs = new RegisterDataPairCollection(new[] { new RegisterValuePair<byte[]>(register, bytes) });
            transferAll(cmodcomm, ProcessWrMessageFormat(format, pairs, _tx => toMessages(slave, _tx, 0)));
        }
        else
        {
            // The address bytes go first, so the data follows them in the same write message.
            cmodcomm.I2CWriteBytes(slave.Address, register.GetAddressBytes().Concat(bytes).ToArray());
        }
    }

    public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        // ToDictionary throws on a register given twice, so each register may appear once.
        var masks = registers_masks.ToDictionary(_pair => _pair.Register, _pair => _pair.Value);
        var slave = SelectSlave(cmodcomm, masks.Keys);
        var format = slave.ReadMessageFormat(Bus, true);
        // Plain reads fetch one contiguous block, so data sits at the register's byte distance
        // from the first; a format without sequential multi-read returns the registers' data back
        // to back.
        var sequential = !format.IsMeaningful() || IsSequentialMultiReadSupported(slave);

        // The split test always returns false, so reads never break at gaps: the block spans them
        // and unused bytes are skipped.
        BurstRegistersTransfer<I2CMsg[]>(cmodcomm, GetBurstReadBufferSize, masks.Keys, (_current, _next) => false,
            _ordered => format.IsMeaningful()
                ? ProcessRdMessageFormat(format, _ordered, (_tx, _rxLen) => toMessages(slave, _tx, _rxLen))
                : new[] { toMessages(slave, _ordered.First().GetAddressBytes(), _ordered.SequentialMemorySize()) },
            (_ordered, _transfer) =>
            {
                var data = transferAll(cmodcomm, _transfer);
                var first = _ordered.First();
                var index = 0;
                foreach (var register in _ordered)
                {
                    // For example, with 1-byte registers at 0x10 and 0x12 the second sits at
                    // offset 2 when sequential, but at 1 when it is the second of a back-to-back
                    // reply.
                    var offset = sequential ? first.ByteDistanceTo(register) : (index++ * register.ByteLength());
                    register.ApplyDevValue(slave.DevToInt32(data.Skip(offset).Take(register.ByteLength())), masks[register]);
                }
            },
            progressCallback);
    }

    public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback)
    {
        // A mask of -1 covers every bit of each register.
        BurstReadRegisters(cmodcomm, registers.Select(_register => new RegisterValuePair<int>(_register, -1)), progressCallback);
    }

    public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        var masks = registers_masks.ToDictionary(_pair => _pair.Register, _pair => _pair.Value);
        // The values are merged before any transfer, with the user value, the mask, and a device
        // read for MergeForWrite to use for bits outside the mask.
        var values = masks.ToDictionary(_pair => _pair.Key, _pair => _pair.Key.MergeForWrite(_pair.Key.IntValue, _pair.Value, () => VolatileReadRegister(cmodcomm, _pair.Key)));
        var slave = SelectSlave(cmodcomm, masks.Keys);
        var format = slave.WriteMessageFormat(Bus, true);

        // A burst write covers every byte from its first register to its last, so it stops at a
        // gap between registers.
        BurstRegistersTransfer<I2CMsg[]>(cmodcomm, GetBurstWriteBufferSize, masks.Keys,
            (_current, _next) => _current.ByteDistanceTo(_next) != _current.ByteLength(),
            _ordered =>
            {
                var pairs = new RegisterDataPairCollection(_ordered.Select(_register => new RegisterValuePair<byte[]>(_register, slave.GetRegisterDataBytes(values[_register]))));
                return format.IsMeaningful()
                    ? ProcessWrMessageFormat(format, pairs, _tx => toMessages(slave, _tx, 0))
                    : new[] { toMessages(slave, _ordered.First().GetAddressBytes().Concat(pairs.Buffer).ToArray(), 0) };
            },
            (_ordered, _transfer) =>
            {
                transferAll(cmodcomm, _transfer);
                // Applied only after the transfer succeeded; transferAll throws on failure, so
                // buffers stay as they were.
                foreach (var register in _ordered)
                    register.ApplyDevValue(values[register], masks[register]);
            },
            progressCallback);
    }

    public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback)
    {
        BurstWriteRegisters(cmodcomm, registers.Select(_register => new RegisterValuePair<int>(_register, -1)), progressCallback);
    }

    /// <summary>
    /// One bus message: the bytes to write, then rxLen bytes to read, to the slave's address.
    /// </summary>
    private static I2CMsg[] toMessages(Slave slave, byte[] tx, int rxLen)
    {
        var messages = new List<I2CMsg>();
        // An empty tx or a zero rxLen leaves out that message, so both give an empty array, which
        // transferAll skips.
        if (tx.NotEmpty())
            messages.Add(I2CMsg.WrMsg(slave.Address, tx));
        if (rxLen > 0)
            messages.Add(I2CMsg.RdMsg(slave.Address, rxLen));
        return messages.ToArray();
    }

    /// <summary>
    /// Sends each message in turn and returns all bytes read, in order.
    /// </summary>
    private static byte[] transferAll(CmodComm cmodcomm, IEnumerable<I2CMsg[]> transfer)
    {
        var data = new List<byte>();
        foreach (var messages in transfer)
        {
            if (messages.NullOrEmpty())
                continue;
            if (!cmodcomm.I2CTransfer(messages))
                throw Exceptions.New<IOException>("Can't transfer with slave 0x{0:X2} on I2C bus.", messages.First().Addr8 & 0xFE);
            // Only read messages add bytes, kept in message order across all transfers.
            data.AddRange(messages.Where(_message => _message.Rd).SelectMany(_message => _message.RdBuf));
        }
        return data.ToArray();
    }
}
