using System.Collections.Generic;

namespace ProtocolCoreModule.Interface
{
    /// <summary>
    /// Convert the given commands to actual queue
    /// </summary>
    public interface IScriptTranslator
    {
        /// <summary>
        /// Parse the from a given file or text to generate packet queue
        /// </summary>
        /// <param name="text">One line data at a time</param>         
        /// <returns>
        /// Return list of any scripts - Bus Scripts/BufferAccess/sys...
        /// </returns>
        List<IScript> GetPacketsFromText(string text);
    }
}
