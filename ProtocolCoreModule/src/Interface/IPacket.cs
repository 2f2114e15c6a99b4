using ProtocolCoreModule.Structure;
using System.Collections.Generic;

namespace ProtocolCoreModule.Interface
{

    /// <summary>
    /// Interface implements methods for setup scripts
    /// </summary>
    public interface IScript
    {
        /// <summary>
        /// This is the only member every script shares. In a mixed list, such as the one
        /// GetPacketsFromText returns or the one SendMasterScript takes, it is what separates
        /// bus-command packets (IPacket) from the other script kinds.
        /// </summary>
        eScriptType ScriptType { get; }
    }


    /// <summary>
    /// Interface implements methods for each command packets
    /// </summary>
    public interface IPacket : IScript
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance has the HSDR command type.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has hsdr; otherwise, <c>false</c>.
        /// </value>
        bool HasHsdr { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        bool HasError { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has stop.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has stop; otherwise, <c>false</c>.
        /// </value>
        bool HasStop { get; set; }

        /// <summary>
        /// Gets or sets the type of the command.
        /// </summary>
        /// <value>
        /// The type of the command.
        /// </value>
        eCMDTYPE CommandType { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the response.
        /// </summary>
        /// <value>
        /// The type of the response.
        /// </value>
        eSlaveType ResponseType { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the transfer.
        /// </summary>
        /// <value>
        /// The type of the transfer.
        /// </value>
        eTransferType TransferType { get; set; }

        /// <summary>
        /// Gets or sets the data count.
        /// </summary>
        /// <value>
        /// The data count.
        /// </value>
        byte DataCount { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        List<byte> Data { get; set; }

        /// <summary>
        /// Gets or sets the register address.
        /// </summary>
        /// <value>
        /// The register address.
        /// </value>
        int RegAddress { get; set; }

        /// <summary>
        /// Gets or sets the data write count.
        /// </summary>
        /// <value>
        /// The data write count.
        /// </value>
        byte DataWriteCount { get; set; }

        /// <summary>
        /// Gets or sets the bytes used (count)
        /// </summary>
        /// <value>
        /// The byte count(like tx page).
        /// </value>
        byte ByteCount { get; set; }

    }
}
