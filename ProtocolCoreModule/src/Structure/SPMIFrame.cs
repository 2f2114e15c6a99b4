using ProtocolCoreModule.Interface;

namespace ProtocolCoreModule.Structure
{
    /// <summary>
    /// One decoded bus frame. After construction every array property is an empty array rather than
    /// null. The setters accept any array, including null, so this holds only until a caller
    /// replaces one.
    /// </summary>
    public class SPMIFrame
    {
        private int mID = 0;
        private int mPL = 0;
        /// <summary>
        /// Unlike the other meta fields this starts at 3, so a new frame reports MPL_TBO as 3 until
        /// it is set.
        /// </summary>
        private int mPL_TBO = 3; //default value
        private eCMDTYPE _cmdName;
        /// <summary>
        /// -1 means no slave id has been set. Real ids start at 0 (USIDs 0 to 15 are accepted when
        /// devices are added), so 0 cannot serve as the marker.
        /// </summary>
        private int slaveId = -1;
        private int slaveIdRCS = 0;
        private int mID_TBO = 0;
        /// <summary>
        /// -1 means no byte count has been set, which keeps it apart from a real count of zero.
        /// </summary>
        private int byteCount = -1;
        private bool hasC_bit = false;
        private bool hasA_bit = false;
        private bool hasSr_bit = false;
        private double timestamp = 0;
        private double frequency = 0;
        private int intAddress = 0;
        private eErrorType[] errorType;
        private byte _cmdType;
        private byte cmdparity = 0;
        private byte[] _datavalue = null;
        private byte[] dataparity = null;
        private eAcknowledgeType[] dataackNackType = null;
        private eAcknowledgeType cmdackNackType = eAcknowledgeType.NA;
        private byte[] _addrvalue = null;
        private byte[] addrparity = null;
       

        /// <summary>
        /// Fills every list with an empty array so a fresh frame can be enumerated or its Length
        /// read without a null check.
        /// </summary>
        public SPMIFrame()
        {
            errorType = new eErrorType[0];
            CMDValue = 0;
            DataValueList = new byte[0];
            DataAckNackTypeList = new eAcknowledgeType[0];
            DataParityList = new byte[0];
            AddressValueList = new byte[0];
            AddrParityList = new byte[0];
            ErrorTypeList = new eErrorType[0];
        }


        /// <summary>
        /// The decoded command name. It is stored separately from the raw CMDValue byte, and
        /// nothing here keeps the two consistent.
        /// </summary>
        public eCMDTYPE CMDName
        {
            get { return _cmdName; }
            set { _cmdName = value; }
        }

        /// <summary>
        /// To store metaFrame Id
        /// </summary>
        public int MID
        {
            get { return mID; }
            set { mID = value; }
        }

        /// <summary>
        /// To store metaFrame length
        /// </summary>
        public int MPL
        {
            get { return mPL; }
            set { mPL = value; }
        }
        /// <summary>
        /// To store slave Id RCS
        /// </summary>
        public int SlaveIdRCS
        {
            get { return slaveIdRCS; }
            set { slaveIdRCS = value; }
        }

        /// <summary>
        /// To store Meta Transport Order length
        /// </summary>
        public int MID_TBO
        {
            get { return mID_TBO; }
            set { mID_TBO = value; }
        }

        /// <summary>
        /// To store Meta Payload length
        /// </summary>
        public int MPL_TBO
        {
            get { return mPL_TBO; }
            set { mPL_TBO = value; }
        }

        /// <summary>
        /// To check whether SPMI frame has Control bit or not
        /// </summary>
        public bool HasC_bit
        {
            get { return hasC_bit; }
            set { hasC_bit = value; }
        }

        /// <summary>
        /// To check whether SPMI frame has Auto Read bit or not
        /// </summary>
        public bool HasA_bit
        {
            get { return hasA_bit; }
            set { hasA_bit = value; }
        }

        /// <summary>
        /// To check whether SPMI frame has Status Register bit or not
        /// </summary>
        public bool HasSr_bit
        {
            get { return hasSr_bit; }
            set { hasSr_bit = value; }
        }

        /// <summary>
        /// To get timestamp value of current transaction
        /// </summary>
        public double Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// To get slaveID
        /// </summary>
        public int SlaveId
        {
            get { return slaveId; }
            set { slaveId = value; }
        }

        /// <summary>
        /// To get the Frequency of the Slave at time of the transaction
        /// </summary>
        public double Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        /// <summary>
        /// To get Per Frame Register Address
        /// </summary>
        public int RegAddress
        {
            get { return intAddress; }
            set { intAddress = value; }
        }

        /// <summary>
        /// To get per Frame Byte Count
        /// </summary>
        public int ByteCount
        {
            get { return byteCount; }
            set { byteCount = value; }
        }

        /// <summary>
        /// To get per Frame Error Types
        /// </summary>
        public eErrorType[] ErrorTypeList
        {
            get { return errorType; }
            set { errorType = value; }
        }

        /// <summary>
        /// To store command response of per frame
        /// </summary>
        public eAcknowledgeType CMDAckNackType
        {
            // Stays NA until a decoder sets it.
            get { return cmdackNackType; }
            set { cmdackNackType = value; }
        }

        /// <summary>
        /// To store per frame command id
        /// </summary>
        public byte CMDValue
        {
            // Raw command byte. The constructor sets it to 0, so an unset frame reads as command 0
            // rather than being marked as missing.
            get { return _cmdType; }
            set { _cmdType = value; }
        }

        /// <summary>
        /// To store per frame command partiy bits
        /// </summary>
        public byte CMDParity
        {
            get { return cmdparity; }
            set { cmdparity = value; }
        }

        /// <summary>
        /// To store per frame data value array
        /// </summary>
        public byte[] DataValueList
        {
            get { return _datavalue; }
            set { _datavalue = value; }
        }

        /// <summary>
        /// To store per frame data parity bits
        /// </summary>
        public byte[] DataParityList
        {
            get { return dataparity; }
            set { dataparity = value; }
        }

        /// <summary>
        /// To store per frame acknowledge Response
        /// </summary>
        public eAcknowledgeType[] DataAckNackTypeList
        {
            get { return dataackNackType; }
            set { dataackNackType = value; }
        }

        /// <summary>
        /// To store per frame Slave Adddress 
        /// </summary>
        public byte[] AddressValueList
        {
            get { return _addrvalue; }
            set { _addrvalue = value; }
        }

        /// <summary>
        /// To store per frame slave Address Parity bits
        /// </summary>
        public byte[] AddrParityList
        {
            get { return addrparity; }
            set { addrparity = value; }
        }

    }
}
