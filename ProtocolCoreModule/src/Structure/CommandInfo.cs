/*
 * Mutable record of a command's transfer type and data count plus three flags; DataCount starts at
 * zero and the booleans start false.
 */
using System;

namespace ProtocolCoreModule.Structure
{
    public class CommandInfo
    {
        public Boolean IsDataLimited;
        public eTransferType TransferType;
        public byte DataCount = 0x00;
        public bool HasData;
        public bool HasByeCount;

        public CommandInfo()
        {
        }
    }
}
