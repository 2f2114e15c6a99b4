/*
 * Script item of type Loop that holds a repeat count, a frequency and a factor; all three are
 * plain auto-properties starting at 0, unlike Pointer.Factor, which starts at 100.
 */
using ProtocolCoreModule.Interface;

namespace ProtocolCoreModule.Structure
{
    public class LoopCreator : IScript
    {
        #region Properties
        #region IScript

        public eScriptType ScriptType { get { return eScriptType.Loop; } }
        public int LoopCount { get; set; }
        public int Freq { get; set; }
        public int Factor { get; set; }
        #endregion IScript

        #endregion Properties

        #region Interface Implementation
        #endregion Interface Implementation
    }
}
