using System.Collections.Generic;

namespace ProtocolCoreModule.Structure;

/// <summary>
/// One frame as ProtocolDecoder builds it: command, address and data packets, the errors found,
/// timing and the arbitration fields. ResultHolder keeps them; GetResults turns them into SPMIFrame.
/// </summary>
public class FrameStructure
{
    /// <summary>
    /// Place in the result list, given by ResultHolder.AddToResult.
    /// </summary>
    public int Index { get; set; }

    public double TimeStamp { get; set; }
    public double StopTime { get; set; }
    public double ArbitrationTimeStamp { get; set; }
    public double Frequency { get; set; }

    /// <summary>
    /// The 4-bit id of the command field; SlaveIdBind and MIDBind hold it by role, -1 for the other.
    /// </summary>
    public byte SlaveId { get; set; }
    public int SlaveIdBind { get; set; } = -1;
    public int MIDBind { get; set; } = -1;

    public PacketStructure Command { get; set; } = new PacketStructure();
    public PacketStructure[] Address { get; set; }
    public PacketStructure[] Data { get; set; }

    /// <summary>
    /// -1 where the command has no byte-count field.
    /// </summary>
    public int ByteCount { get; set; } = -1;
    public int IntAddress { get; set; }
    public eTransferType TrasnsferType { get; set; }
    public eHostDevice HostDevice { get; set; }
    public List<eErrorType> ErrorType { get; } = new List<eErrorType>();

    public int BusTimeoutPeriod { get; set; }
    public bool HasArbitration { get; set; }
    public bool IsMethod1orRCS { get; set; }
    public bool IsMethod3 { get; set; }
    public bool HasA_bit { get; set; }
    public bool HasC_bit { get; set; }
    public bool HasSr_bit { get; set; }
    public bool HasMPLPrimary { get; set; }
    public bool HasMPLBitsPrimary { get; set; }
    public bool HasMPLSecondary { get; set; }
    public bool HasMPLBitsSecondary { get; set; }
    public bool HasOwnershipTranfer { get; set; }
    public int MID { get; set; }
    public int MPL { get; set; }
    public int SlaveIdRCS { get; set; }
    public int MID_TBO { get; set; }
    public int MPL_TBO { get; set; } = 3;
}
