/*
 * Describes one master-side bus message for a script: addressing, command, counts, data bytes and
 * parity or error flags, with ScriptType reported as Bus. Every member is a plain property, and
 * none is checked against another.
 */
using System.Collections.Generic;

using ProtocolCoreModule.Interface;

namespace ProtocolCoreModule.Structure
{
    public class MasterMessageCreator : IPacket, IScript
    {
        #region Privates
        #endregion Privates
        /// <summary>
        /// Data starts as an empty list, so callers can Add to it without a null check; the Data
        /// setter swaps in the caller's list by reference and accepts null.
        /// </summary>
        public MasterMessageCreator()
        {
            data = new List<byte>();
        }
        #region Properties

        #region IPacket
        public bool HasHsdr { get; set; }

        public bool HasError { get; set; }
        #endregion IPacket
        #region IScript

        public eScriptType ScriptType { get { return eScriptType.Bus; } }
        #endregion IScript
        public eTransferType TransferType { get; set; }

        /// <summary>
        /// DataCount, ByteCount and DataWriteCount are set independently and are not tied to
        /// Data.Count.
        /// </summary>
        public byte DataCount { get; set; }

        private List<byte> data;
        public List<byte> Data
        {
            get { return data; }
            set
            {
                data = value;
            }
        }

        public int RegAddress { get; set; }


        public byte ByteCount { get; set; }

        public byte DataWriteCount { get; set; }
        public bool HasStop { get; set; }

        public int Address { get; set; }
        public int Command { get; set; }

        public eCMDTYPE CommandType { get; set; }

        public eSlaveType ResponseType { get; set; }

        public eBufferTransfer Mode { get; set; }
        public bool BufferAccess { get; set; }
        public bool CommandParity { get; set; }
        public bool DataParity { get; set; }
        public bool AddressParity { get; set; }
        public bool SSCError { get; set; }
        #endregion Properties
    }
}
