namespace ProtocolCoreModule
{


    /// <summary>
    /// Enum class to declare ResponseFlag
    /// </summary>
    public enum eResponseFlag : uint
    {
        /// <summary>
        /// Operation Success
        /// </summary>
        [System.ComponentModel.Description("Operation Success")]
        Success = 0,
        /// <summary>
        /// The operation fail
        /// </summary>
        [System.ComponentModel.Description("Operation Fail")]
        Fail = 1,
        /// <summary>
        /// Connection Fail
        /// </summary>
        [System.ComponentModel.Description("Connection not establish with VELLELIN I3C Hardware")]
        Connection_Fail = 2,
        /// <summary>
        /// Device not found
        /// </summary>
        Device_Not_Found = 3,
        /// <summary>
        /// Device Error Maximum
        /// </summary>
        [System.ComponentModel.Description("Reaches the maximum limit")]
        Device_Err_Max = 4,
        /// <summary>
        /// Device Error Conflict
        /// Assumes that no two devices should have same Unique Id
        /// </summary>
        [System.ComponentModel.Description("One or more device having same unique Id (ex: UsID)")]
        Device_Err_Conflict = 5,
        /// <summary>
        /// Invalid data-format
        /// </summary>
        [System.ComponentModel.Description("Input data format is invalid")]
        Invalid_Data = 6,
        /// <summary>
        /// Task is busy
        /// </summary>
        [System.ComponentModel.Description("Task is currently busy, either stop capture or wait until the session")]
        Task_Busy = 7,
        /// <summary>
        /// File not exists
        /// </summary>
        [System.ComponentModel.Description("Given path doesnot exist")]
        File_Not_Exist = 8,
        /// <summary>
        /// Invalid Trace File 
        /// </summary>
        [System.ComponentModel.Description("Invalid Trace File - Either no files or some other file found along with folder")]
        Trace_Invalid = 9,
        /// <summary>
        /// The not implemented
        /// </summary>
        Not_Implemented = 10,
        /// <summary>
        /// No result
        /// </summary>
        [System.ComponentModel.Description("No result found")]
        No_Result = 11,
        /// <summary>
        /// Time Out
        /// </summary>
        [System.ComponentModel.Description("Time Out")]
        TimeOut_Error = 12,
        /// <summary>
        /// USID Error
        /// </summary>
        [System.ComponentModel.Description("Invalid USID")]
        Usid_Error = 13,
        /// <summary>
        /// File_Write_Fail
        /// </summary>
        File_Write_Fail = 14,
        /// <summary>
        /// Directory does not exist
        /// </summary>
        Directory_Not_Exist = 15,
        /// <summary>
        /// The codes are numbered explicitly on a uint base so the values COM clients see stay
        /// fixed. Add a new code after ByteCount_Mismatch with the next number rather than
        /// renumbering the existing ones.
        /// </summary>
        Application_Exception = 16,
        ByteCount_Mismatch=17,
    }

    /// <summary>
    /// Enum class to declare Frequency
    /// </summary>
    public enum efreqTerm
    {
        /// <summary>
        /// Only Hz and KHz are pinned, so MHz is 2 and GHz is 3. Inserting a member before MHz
        /// shifts both of those values.
        /// </summary>
        Hz = 0,
      
        KHz = 1,

        MHz,

        GHz
    }

    /// <summary>
    /// Enum class to declare word command commands/responses
    /// </summary>
    public enum eCMDTYPE
    {
        /// <summary>
        /// Write MID7[4:0]
        /// Data[7:0] to Address
        /// 20000H-203FFH or user-defined location.
        /// </summary>
        EXT_REG_WRITE,
        /// <summary>
        /// Write a pre-defined value to register file
        /// </summary>
        RESET,
        /// <summary>
        /// Write a pre-defined value to register file
        /// </summary>
        SLEEP,
        /// <summary>
        ///  Write a pre-defined value to register file
        /// </summary>
        SHUTDOWN,
        /// <summary>
        ///Write a pre-defined value to register file
        /// </summary>
        WAKEUP,
        /// <summary>
        /// Write a pre-defined value to register file
        /// </summary>
        AUTHENTICATE,
        /// <summary>
        /// Read data at address
        /// 10[1:0]H [A11:A4]
        /// to MID7[4:0].
        /// </summary>
        MASTER_READ,
        /// <summary>
        /// Write data at Address
        /// 20[1:0]H [A11:A4]
        /// to MID7[4:0]
        /// </summary>
        MASTER_WRITE,
        /// <summary>
        /// Trigger Transfer Of Bus Ownership
        /// </summary>
        TRFR_BUS_OWNERSHIP,
        /// <summary>
        /// DDB matry read
        /// </summary>
        DDB_MA_R,
        /// <summary>
        /// DDB slave read
        /// </summary>
        DDB_SL_R,
        /// <summary>
        /// Write/Read from undefined address
        /// </summary>
        EXT_REG_RESERVED,
        /// <summary>
        /// Write byte data at the request address
        /// </summary>
        EXT_REG_READ,
        /// <summary>
        /// eeserved for long read and write commands. Cannot be used with common register set.(!!!)
        /// </summary>
        EXT_REG_WRITE_LONG,
        /// <summary>
        /// eeserved for long read and write commands. Cannot be used with common register set.(!!!)
        /// </summary>
        EXT_REG_READ_LONG,
        /// <summary>
        /// Write byte data at the request address
        /// </summary>
        REG_WRITE,
        /// <summary>
        /// Write byte data at the request address
        /// </summary>
        REG_READ,
        /// <summary>
        /// Write Zero at the request address, write only
        /// </summary>
        REG_ZERO_WRITE,
        /// <summary>
        /// for special cases when Master not required to respond
        /// </summary>
        NO_RESPONSE,  
        /// <summary>
        /// Provide any byte count or address cycle depending on the register type.
        /// </summary>
        DEFAULT
    }

    /// <summary>
    /// Enum class to declare word command response
    /// </summary>
    public enum eSlaveType : byte
    {
        /// <summary>
        /// Flag slave as Parity error.
        /// </summary>
        Parity_Error = 0,
        /// <summary>
        /// Flag slave as Interrrupt.
        /// </summary>
        Interrrupt,
        /// <summary>
        /// Flag slave as Normal with NACK.
        /// </summary>
        Normal_Operation,
        /// <summary>
        /// Initiate request - to trigger Bus Ownership
        /// </summary>
        Request

    }

    /// <summary>
    /// Enum class to modify COM sequence version
    /// </summary>
    public enum eVersion
    {
        /// <summary>
        /// The values come from position, so one is 0 and two is 1. Reordering the members swaps
        /// what a stored or sent number means.
        /// </summary>
        one,
        two
    }

    /// <summary>
    /// Enum class to declare NodeType
    /// </summary>
    public enum eNodeType : byte
    {
        /// <summary>
        /// Primary controller has an unchangeable default physical or virtual Static Address of 0000 000[2].
        /// </summary>
        Master = 0x01,

        /// <summary>
        /// Secondary Bus Controllers have an LSb==1
        /// </summary>
        Sec_Master = 0x02,

        /// <summary>
        /// Indicate that this device should be used as SPMI slave
        /// </summary>
        SPMI_Slave = 0x03,

        /// <summary>
        /// Indicate that this device should be used as I2C Legacy Slave
        /// </summary>
        I2C_Slave
    }


    /// <summary>
    /// Enum class to declare Representation class fo slave channel
    /// </summary>
    public enum eSlaveID
    {
        /// <summary>
        /// always nack
        /// </summary>
        Broadcast_Slave_ID = 0,
        /// <summary>
        /// The values run on from Broadcast_Slave_ID = 0 by position. The Spare members hold their
        /// places in that count, so Spare4 is 4, SpareC is 0xC and SpareD is 0xD. Removing any
        /// member renumbers every member after it.
        /// </summary>
        Spare1,
        Spare2,

        /// <summary>
        ///  VLDO/HFO,...
        /// </summary>
        LNA_Module1,
        Spare4,

        /// <summary>
        /// Power controler
        /// </summary>
        Power_Control,
        Spare6,

        /// <summary>
        /// Antenna Tuning
        /// </summary>
        Antenna_Tuning,
        Spare8,
        Spare9,

        /// <summary>
        /// Antenna Switching Module 
        /// </summary>
        Antenna_Switch_Module2,
        /// <summary>
        /// Module1 comes after Module2, so Antenna_Switch_Module2 is 10 and Antenna_Switch_Module1
        /// is 11.
        /// </summary>
        Antenna_Switch_Module1,
        SpareC,
        SpareD,

        /// <summary>
        /// PA Module 
        /// </summary>
        PA_Module1,
        /// <summary>
        /// PA_Module2 is 15, the largest value, so every member fits in 4 bits.
        /// </summary>
        PA_Module2,

    }

    /// <summary>
    /// Enum class to declare Master Arbitration type
    /// </summary>
    public enum eMasterArbitration : byte
    {
        /// <summary>
        /// No need to attach MID
        /// </summary>
        Method1 = 0,
        /// <summary>
        /// Attach MID only during conflict between masters
        /// </summary>
        Method2,
        /// <summary>
        /// Attach MID all time to establish the communication
        /// </summary>
        Method3
    }

    /// <summary>
    /// Enum class to declare debug trace type
    /// </summary>
    public enum eReportType
    {
        /// <summary>
        /// Generate Debug trace as CSV
        /// </summary>
        CSV = 0,
        /// <summary>
        /// Generate Debug trace as PDF
        /// </summary>
        PDF,
    }

    /// <summary>
    /// Enum class to declare Master Arbitration type
    /// </summary>
    public enum ePriority : byte
    {
        /// <summary>
        /// Primary
        /// </summary>
        Primary = 0,
        /// <summary>
        /// Secondary
        /// </summary>
        Secondary,
    }

    /// <summary>
    /// Enum class to declare DCmpliance status
    /// </summary>
    public enum eCustomStatus
    {
        Success = 0,

        Failure,

        Information,
    }

    /// <summary>
    /// To handle different types of buffers
    /// </summary>
    public enum eBufferTransfer
    {
        /// <summary>
        /// Private is 0, so an unset eBufferTransfer reads as Private.
        /// </summary>
        Private = 0,

        DDR,

        TSP,

        TSL
    }

    /// <summary>
    /// Capture trigger type
    /// </summary>
    public enum eTriggerType
    {
        /// <summary>
        /// Auto is 0, so an unset trigger type reads as Auto.
        /// </summary>
        Auto = 0,

        Simple,

        Advanced
    }

    /// <summary>
    /// Mention the source type to perform cross checking with given result files
    /// </summary>
    public enum eSourceType
    {
        Live = 0,

        Offline
    }

    /// <summary>
    /// Byte-backed with explicit values from 0 to 5. Any byte can still be cast to this type, so a
    /// value read from data may not match a named member.
    /// </summary>
    public enum eType : byte
    {
        Write = 0,      // Master to Slave
        Register_Read_One = 1,	//Slave to Master, no slave MIPI ID
        NonRegister_Read_Two = 2, //Slave to Master, with slave MIPI ID
        Interrupt_Summary_Identification = 3,
        Master_OwnerShip_Handover = 4,
        Reserved = 5,
    }

    public enum eEdgeType : byte
    {
        FALLING_EDGE = 0,

        RISING_EDGE = 1,

        NO_EDGE = 2
    }

    public enum eArbitration : byte
    {
        A_bit,

        Sr_bit,

        False_Arbitration,
    }

    public enum eCurrentState
    {
        Connection_Success,

        Connection_Failed,

        Capture_Started,

        Capture_Stopped,

        Report_Generated,

        Reset_All,

        Clear_All_Results,

        Device_Configured,

        NA
    }

    /// <summary>
    /// The result associated with the tranfer and it may error also
    /// </summary>
    public enum RESULT
    {
        /// <summary>
        /// The operation fail
        /// </summary>
        Fail = 0,
        /// <summary>
        /// Operation Success
        /// </summary>
        Pass = 1,

        /// <summary>
        /// Here Fail is 0 and Pass is 1, the reverse of eResponseFlag where 0 means Success. A
        /// numeric value cannot be carried between the two enums by casting.
        /// </summary>
        NA = 2

    }

    /// <summary>
    /// This is the value IScript.ScriptType reports. Sys is pinned at 0 and the rest count up, so
    /// MasterArbitration is 5 and NA is 7.
    /// </summary>
    public enum eScriptType
    {
        Sys = 0,
        Bus,
        BusExtend,
        Loop,
        BufferAccess,
        MasterArbitration,
        RegisterAccess,
        NA
    }

    /// <summary>
    /// This is the time resolution that ConfigureDutyCycle takes, with us as its default. The
    /// values count from 0, so sec is 0, ms is 1 and us is 2.
    /// </summary>
    public enum eImgRes
    {
        sec,
        ms,
        us,
        res
    }

    public enum eIntType
    {
        Start = 0,
        Idle
    }

    /// <summary>
    /// Generic enum for identifying validity/wake-up command/preambles
    /// Supported commands - Write/Read/Register response
    /// </summary>
    public enum eTransferType
    {
        /// <summary>
        /// Not mentioned
        /// </summary>
        NA = -1,
        /// <summary>
        /// Write (Master to Slave)
        /// </summary>
        Write = 0,

        /// <summary>
        /// Read (Slave to Master)
        /// </summary>
        Read = 1,

        /// <summary>
        /// These continue on from Read, so RegisterRead is 2, AUTHENTICATE is 3, MOH is 4 and
        /// FalseArbitration is 5. Because NA is -1, a field that was never assigned holds 0 and
        /// reads as Write, not NA.
        /// </summary>
        RegisterRead,

        AUTHENTICATE,

        MOH,

        FalseArbitration
    }

    /// <summary>
    /// Generic enum for identifying acknowledge type
    /// NA - not assigned
    /// </summary>
    public enum eAcknowledgeType
    {
        /// <summary>
        /// NA is -1, so an unassigned field holds 0 and reads as NACK rather than NA.
        /// </summary>
        NA = -1,

        NACK = 0,

        ACK = 1
    }

    /// <summary>
    /// Possible set of results
    /// </summary>
    public enum eErrorType : byte
    {
        /// <summary>
        /// Transfer success
        /// </summary>
        [System.ComponentModel.Description("No Error")]
        Pass = 0,

        /// <summary>
        /// Controller cannot match the received command with supported commands in this context
        /// Parity mismatch - odd/even praity
        /// </summary>
        [System.ComponentModel.Description("Command Parity Error")]
        Cp,
        /// <summary>
        /// Parity mismatch - odd/even praity
        /// </summary>
        [System.ComponentModel.Description("Address Parity Error")]

        Ap,

        /// <summary>
        /// Parity mismatch - odd/even praity
        /// </summary>
        [System.ComponentModel.Description("Data Parity Error")]
        Dp,
        /// <summary>
        /// Count mismatch
        /// Applicable to read/write, but not applicable to immediate value (e.g. reset,sleep)
        /// </summary>
        [System.ComponentModel.Description("ByteCount Parity Error")]
        Bp,
       
        /// <summary>
        /// ByteCount error from count and data field
        /// </summary>
        [System.ComponentModel.Description("ByteCount MisMatch Error")]
        Mis,
        
        /// <summary>
        /// Enable NACK Simulation
        /// </summary>
        [System.ComponentModel.Description("Nack Error")]
        Nack
    }

    /// <summary>
    /// NA is 0, so an unassigned value reads as NA.
    /// </summary>
    public enum eHostDevice : byte
    {
        NA = 0,
        Master,
        Slave
    }

    /// <summary>
    /// The numbers line up member for member with eErrorType, from No_Error/Pass at 0 to
    /// Nack_Error/Nack at 6. A value can therefore be cast between the two enums, so keep both in
    /// step when adding an error.
    /// </summary>
    public enum eErrorTypesearch
    {
        /// <summary>
        /// Transfer success
        /// </summary>

        No_Error = 0,

        /// <summary>
        /// Controller cannot match the received command with supported commands in this context
        /// Parity mismatch - odd/even praity
        /// </summary>

        Command_Parity_Error = 1,
        /// <summary>
        /// Parity mismatch - odd/even praity
        /// </summary>

        Address_Parity_Error = 2,

        /// <summary>
        /// Parity mismatch - odd/even praity
        /// </summary>

        Data_Parity_Error = 3,
        /// <summary>
        /// Count mismatch
        /// Applicable to read/write, but not applicable to immediate value (e.g. reset,sleep)
        /// </summary>

        ByteCount_Parity_Error = 4,
        
        /// <summary>
        /// ByteCount error from count and data field
        /// </summary>
     
        ByteCount_MisMatch_Error=5,
        
        /// <summary>
        /// Enable NACK Simulation
        /// </summary>
        Nack_Error=6
    }

    /// <summary>
    /// Kind of annotation shown for a decoded field
    /// </summary>
    public enum AnnotationType
    {
        ADDRESS = 0,
        DATA = 1,
        PARITY = 2,
        COMMAND = 3,
        BUS_PARK = 4,
        /// <summary>
        /// No member has the value 5; the numbering jumps from BUS_PARK at 4 to ADDRESS_WORD at 6.
        /// The values are explicit, so reordering the members does not change them.
        /// </summary>
        ADDRESS_WORD = 6,
        DATA_WORD = 7,
        SSC = 8,
        NONE = 9
    }

    /// <summary>
    /// Error codes of a decoded frame
    /// </summary>
    public enum ERROR_CODE
    {
        Pass = 0,
        /// <summary>
        /// DataParity, CommandParity and BusPark are the distinct bits 1, 2 and 4. The enum has no
        /// [Flags] attribute, so ToString on a combination such as 3 prints the number instead of
        /// the names.
        /// </summary>
        DataParity = 1,
        CommandParity = 2,
        BusPark = 4
    }
}
