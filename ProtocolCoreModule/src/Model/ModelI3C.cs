using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;

namespace ProtocolCoreModule.Model
{
    /// <summary>
    /// Different Header Type support
    /// </summary>
    enum HeaderType
    {
        /// <summary>
        /// The enum has no access modifier, so it is internal and usable only within this assembly.
        /// </summary>
        MasterScript,

        SlaveScript,

        DeviceConfigure,

        StartStop,

        BufferWrite,

        BufferRead
    }

    /// <summary>
    /// State of the script to be enabled/disabled
    /// </summary>
    public enum CaptureState
    {
        RUN,

        STOPACQ,

        STOP
    }
}
