namespace ProtocolCoreModule;

/// <summary>
/// Command codes of the script Pointer: the eCMDTYPE index that ProtocolInfoRepository.GetCmdId
/// turns into the command byte.
/// </summary>
public static class eCommandCodes
{
    public const int SPMI_EXT_REG_WRITE = (int)eCMDTYPE.EXT_REG_WRITE;
    public const int SPMI_EXT_REG_READ = (int)eCMDTYPE.EXT_REG_READ;
    public const int SPMI_EXT_REG_WRITE_LONG = (int)eCMDTYPE.EXT_REG_WRITE_LONG;
    public const int SPMI_EXT_REG_READ_LONG = (int)eCMDTYPE.EXT_REG_READ_LONG;
    public const int SPMI_REG_WRITE = (int)eCMDTYPE.REG_WRITE;
    public const int SPMI_REG_READ = (int)eCMDTYPE.REG_READ;
    public const int SPMI_REG_0_WRITE = (int)eCMDTYPE.REG_ZERO_WRITE;
    public const int SPMI_REG_1_08_WRITE = (int)eCMDTYPE.MASTER_READ;
    public const int SPMI_REG_1_8_16_WRITE = (int)eCMDTYPE.MASTER_WRITE;
    public const int SPMI_REG_0_16_WRITE = (int)eCMDTYPE.DDB_MA_R;
}
