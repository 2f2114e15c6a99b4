/*
 * Performs an SPMI master read of the address and sized command bytes and stores the whole reply
 * as the read buffer and shown output.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    class SPMICmdMasterRead : SPMIGeneralCommand {
        public override string Name {
            get { return "SPMIMasterRead"; }
        }

        public override string Args {
            get { return "addr,cmd"; }
        }

        public override string Output {
            get { return "data8"; }
        }

        public override int RlenExpected {
            get { return 0; }
        }

        public override bool Execute() {
            if (!base.Execute()) { return false; }

            byte[] RxData;
            if (AppData.CmodComm.SPMIMasterRead(Address, Command, out RxData)) {
                // Passing the reply's own length keeps all of it; an empty reply takes the ToArray
                // branch instead.
                CopyRxData(RxData, RxData.Length);
                return true;
            }
            else {
                UserOutput = "Failure: Device may be absent";
                return false;
            }
        }
    }
}
