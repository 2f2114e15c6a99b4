using System.Collections.Generic;
using System.Linq;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data;

/// <summary>
/// Registers of one slave, in address order, each with the data bytes to write to it. Buffer is
/// all the data in a row, as one sequential write sends it; a column is one register's data.
/// </summary>
public class RegisterDataPairCollection
{
    private readonly RegisterValuePair<byte[]>[] m_Pairs;

    public RegisterDataPairCollection(IEnumerable<RegisterValuePair<byte[]>> pairs)
    {
        m_Pairs = pairs.OrderBy(_pair => _pair.Register.Address).ToArray();
    }

    public Slave Slave { get { return m_Pairs.First().Register.Slave; } }
    public IEnumerable<Register> Registers { get { return m_Pairs.Select(_pair => _pair.Register); } }
    public Register LastRegister { get { return m_Pairs.Last().Register; } }
    public byte[] Buffer { get { return m_Pairs.SelectMany(_pair => _pair.Value).ToArray(); } }
    public int BufferLength { get { return m_Pairs.Sum(_pair => _pair.Value.Length); } }
    public int BufferColumnByteWidth { get { return Slave.RegisterDataByteLength; } }

    public byte[] BufferColumn(Register register)
    {
        return m_Pairs.Single(_pair => _pair.Register == register).Value;
    }
}
