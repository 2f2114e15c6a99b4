/*
 * Describes one slave-side bus message for a script: transfer and response types, addressing, data
 * bytes, parity and error flags, burst bits and interrupt enables, with ScriptType reported as
 * Bus. No member is derived from another.
 */
using System.Collections.Generic;

using ProtocolCoreModule.Interface;

namespace ProtocolCoreModule.Structure
{
    public class SlaveMessageCreator : IPacket, IScript
    {
        #region Privates
        private List<byte> data;
        #endregion Privates
        /// <summary>
        /// Data starts as an empty list; its setter replaces the list by reference, so later
        /// changes the caller makes to that list show up here.
        /// </summary>
        public SlaveMessageCreator()
        {
            data = new List<byte>();
        }
        #region Properties
        #region IScript
        public eScriptType ScriptType { get { return eScriptType.Bus; } }
        #endregion IScript
        /// <summary>
        /// Index, Command, Has7ENack, HasSlaveNack, HasDataParity and the four Int*Enable members
        /// are public fields, not properties, so binding or reflection code that reads only
        /// properties skips them.
        /// </summary>
        public int Index;

        public int Command;

        public eIntType InterruptCondtion { get; set; }

        public bool HasHsdr { get; set; }

        public bool Has7ENack;

        public bool HasSlaveNack;

        public bool HasDataParity;
        public eTransferType TransferType { get; set; }

        public eSlaveType ResponseType { get; set; }

        public byte DataCount { get; set; }
        public int Address { get; set; }


        public List<byte> Data
        {
            get { return data; }
            set
            {
                data = value;
            }
        }
        public int RegAddress { get; set; }


        public bool HasStop { get; set; }
        public bool HasError { get; set; }

        public byte DataWriteCount { get; set; }

        public eCMDTYPE CommandType { get; set; }

        public byte ByteCount { get; set; }


        public bool A_bit { get; set; }

        public bool Sr_bit { get; set; }

        public bool FalseArbitration { get; set; }

        public bool CommandParity { get; set; }

        public bool DataParity { get; set; }

        public bool AddressParity { get; set; }

        public bool SSCError { get; set; }

        public bool Int1Enable;
        public bool Int2Enable;
        public bool Int3Enable;
        public bool Int4Enable;

        public bool HasRegAddrAccess { get; set; }

        #endregion Properties
    }
}
