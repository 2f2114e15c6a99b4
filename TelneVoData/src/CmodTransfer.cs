using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Sends register transfers to the TransferPhy of the register's bus (I2C or SPMI) over CmodComm.
/// Every call needs a connected CmodComm.
/// </summary>
public static class CmodTransfer
{
    private static readonly Dictionary<BusType, ITransferPhy> s_Phys = new Dictionary<BusType, ITransferPhy>();

    /// <summary>
    /// Sets up the transfers of each bus; calling it again changes nothing.
    /// </summary>
    public static void Initialize()
    {
        lock (s_Phys)
        {
            s_Phys[BusType.I2C] = new I2CTransferPhy();
            s_Phys[BusType.SPMI] = new SPMITransferPhy();
        }
    }

    public static int ReadRegister(CmodComm cmodcomm, Register register)
    {
        return phyOf(cmodcomm, register).VolatileReadRegister(cmodcomm, register);
    }

    public static void WriteRegister(CmodComm cmodcomm, Register register, int data)
    {
        phyOf(cmodcomm, register).VolatileWriteRegister(cmodcomm, register, data);
    }

    /// <summary>
    /// Reads the registers under their masks, a burst per slave where its bus and slave allow it,
    /// else one by one.
    /// </summary>
    public static void BurstRead(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        forEachGroup(cmodcomm, registers_masks, progressCallback, (_phy, _group, _callback) =>
        {
            var registers = _group.Select(_pair => _pair.Register).ToArray();
            if (_phy.IsBurstReadSupported(registers))
                _phy.BurstReadRegisters(cmodcomm, _group, _callback);
            else
                registers.NonBurstMaskedReadDev(_group.Select(_pair => _pair.Value), _callback);
        });
    }

    /// <summary>
    /// Writes the registers' user values under their masks, a burst per slave where allowed,
    /// else one by one.
    /// </summary>
    public static void BurstWrite(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback)
    {
        forEachGroup(cmodcomm, registers_masks, progressCallback, (_phy, _group, _callback) =>
        {
            var registers = _group.Select(_pair => _pair.Register).ToArray();
            if (_phy.IsBurstWriteSupported(registers))
                _phy.BurstWriteRegisters(cmodcomm, _group, _callback);
            else
                registers.NonBurstMaskedWriteDev(_group.Select(_pair => _pair.Value), _callback);
        });
    }

    private static void forEachGroup(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback,
                                     Action<ITransferPhy, RegisterValuePair<int>[], IOProgressCallbackType> transfer)
    {
        // One group per slave and bus; progress runs over the groups in turn.
        var groups = registers_masks.GroupBy(_pair => Tuple.Create(_pair.Register.Slave, _pair.Register.Bus)).Select(_group => _group.ToArray()).ToArray();
        var cancelled = false;
        try
        {
            for (var index = 0; index < groups.Length && !cancelled; index++)
            {
                var done = index * 100 / groups.Length;
                var share = 100 / groups.Length;
                IOProgressCallbackType callback = _percentage =>
                {
                    if (!CallbackIOProgress(progressCallback, Math.Min(99, done + _percentage * share / 100)))
                        cancelled = true;
                    return !cancelled;
                };
                transfer(phyOf(cmodcomm, groups[index].First().Register), groups[index], callback);
            }
        }
        finally
        {
            CallbackIOProgress(progressCallback, 100);
        }
    }

    private static ITransferPhy phyOf(CmodComm cmodcomm, Register register)
    {
        if (cmodcomm == null || !cmodcomm.IsConnected)
            throw Exceptions.CMODNotConnException;
        lock (s_Phys)
        {
            if (!s_Phys.TryGetValue(register.Bus, out ITransferPhy phy))
                throw Exceptions.New<NotSupportedException>("\"{0}\" is on the {1} bus, which has no register transfer.", register.FullID, register.Bus);
            return phy;
        }
    }
}
