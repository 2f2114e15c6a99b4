/*
 * Bindable model of one packet field: a byte value, its parity, a flag named HasBP, an acknowledge
 * type and a command type. Setters store the value and most also raise PropertyChanged; the
 * AckNackType setter only stores.
 */
using DorvedexFramework.ComponentModel;

namespace ProtocolCoreModule.Structure
{
    public class PacketStructure : ViewModelBase
    {
        #region Privates
        private byte _value;
        private byte parity;
        private bool hasBP;
        private eAcknowledgeType ackNackType;
        private eCMDTYPE _cmdType;
        #endregion Privates

        #region Constructors
        /// <summary>
        /// AckNackType starts as NA; the other fields keep their type defaults, so Value and Parity
        /// are 0 and HasBP is false.
        /// </summary>
        public PacketStructure()
        {
            AckNackType = eAcknowledgeType.NA;
        }
        #endregion Constructors

        #region Properties
        public byte Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;

                RaisePropertyChanged("Value");
            }
        }
        /// <summary>
        /// Parity is stored as a full byte and is not computed from Value, so callers set both.
        /// </summary>
        public byte Parity
        {
            get
            {
                return parity;
            }

            set
            {
                parity = value;
                RaisePropertyChanged("Parity");
            }
        }
        public bool HasBP
        {
            get { return hasBP; }
            set
            {
                hasBP = value;
                RaisePropertyChanged("HasBP");
            }
        }
        public eAcknowledgeType AckNackType
        {
            get
            {
                return ackNackType;
            }

            set
            {
                ackNackType = value;
            }
        }
        public eCMDTYPE CmdType
        {
            get
            {
                return _cmdType;
            }
            set
            {
                _cmdType = value;
                RaisePropertyChanged("CmdName");
            }
        }
        #endregion Properties
    }
}
