using System.Collections.Generic;
using TelneVo.Cmod;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Register transfers over one bus. Reads put the device values into the registers' buffers;
/// the pairs' values are the masks of the bits concerned (-1 for all).
/// </summary>
internal interface ITransferPhy
{
    BusType Bus { get; }

    int VolatileReadRegister(CmodComm cmodcomm, Register register);
    void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data);

    bool IsBurstReadSupported(IEnumerable<Register> registers);
    bool IsBurstWriteSupported(IEnumerable<Register> registers);

    void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
    void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
    void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
    void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
}
