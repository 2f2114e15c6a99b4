/*
 * Abstract descriptors every command supplies: name, argument pattern, output pattern and expected
 * read length.
 */
using TelneVo.Library;

namespace TelneVo.Extensions.CMODAdvUI {
    abstract partial class SPMIGeneralCommand {
        public abstract string Name { get; }
        public abstract string Args { get; }
        public abstract string Output { get; }
        public abstract int RlenExpected { get; }
    }
}
