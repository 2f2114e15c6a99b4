using ProtocolCoreModule.Structure;
using System.Collections.Generic;

namespace ProtocolCoreModule.Interface
{
    /// <summary>
    /// To validate the script or post sequence data by matching list of commands
    /// </summary>
    public interface IScriptInterpreter
    {

        /// <summary>
        /// Gets or sets the last keyword.
        /// </summary>
        /// <value>
        /// The last keyword.
        /// </value>
        eKeywords LastKeyword { get; set; }

        /// <summary>
        /// Performs Structural Analysis
        /// Verify whether supported Keyword or not
        /// Assign pointer value
        /// </summary>
        /// <param name="line">Single line of a command</param>
        /// <param name="pointer">Structure to hold start/end/current pointer values</param>
        void StructuralAnalysis(string line, ref Pointer pointer);

        /// <summary>
        /// Gets the next keyword.
        /// </summary>
        /// <param name="line">Single line of a command</param>
        /// <param name="pointer">Structure to hold start/end/current pointer values</param>
        /// <returns></returns>
        eKeywords GetNextKeyword(string line, ref Pointer pointer);

        /// <summary>
        /// Gets the command list.
        /// </summary>
        /// <returns></returns>
        List<string> GetCommandlist();

        /// <summary>
        /// Gets the available options from key word.
        /// </summary>
        /// <param name="keyword">The keyword.</param>
        /// <param name="pointer">The pointer.</param>
        /// <returns></returns>
        List<string> GetAvailableOptionFromKeyWord(eKeywords keyword, Pointer pointer);
    }

    /// <summary>
    /// Script Commands
    /// </summary>  
    public enum eKeywords
    {
        /// <summary>
        /// These are the keywords a script line may use, and their values come from position
        /// starting with Script at 0. Inserting a keyword shifts every member after it, including
        /// any value that has been stored or compared numerically.
        /// </summary>
        Script,
        Frame,
        Command,
        Response,
        Transfer,
        Freq,
        Factor,
        Data,
        DataMask,
        DataCount,
        Mode,
        LoopCount,
        Node,
        Condition,
        /// <summary>
        /// NA is 14 and sits between Condition and tCO rather than at the end. A range check such
        /// as "value &lt; NA" therefore does not separate real keywords from unknown ones.
        /// </summary>
        NA,
        tCO,
        tSU,
        tHIGH,
        tLOW,
        tDC,
        Volt,
        Error,
        HDRCommand,
        HDRData,
        HDRCrc,
        Stop,
        tIMG,
        ByteCount,
        Register,
        Slave,
        Hsdr,
        MID,
        DataParity,
        Int1,
        Int2,
        Int3,
        Int4,
        Arbitration,
        MasterArbitrationType,
        EnableMasterArbitration,
        NonBOMReqTime,
        SClkReleaseTime,
        Priority,
        ArbitrationReqTime,
        ReadLatency,
        RegisterAccess
    }
}
