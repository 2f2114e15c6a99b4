/*
 * Performs an SPMI master write of address, sized command bytes and Tx data, and reports in
 * UserOutput whether the device accepted it.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    class SPMICmdMasterWrite : SPMIGeneralCommand {
        public override string Name {
            get { return "SPMIMasterWrite"; }
        }

        /// <summary>
        /// Its single data8 token makes ExecutedString show only the first Tx byte, even if more
        /// are set.
        /// </summary>
        public override string Args {
            get { return "addr,cmd,data8"; }
        }

        public override string Output {
            get { return null; }
        }

        public override int RlenExpected {
            get { return 0; }
        }

        public override bool Execute() {
            if (!base.Execute()) { return false; }

            if (AppData.CmodComm.SPMIMasterWrite(Address, Command, TxData)) {
                UserOutput = "Success: Device accepted";
                return true;
            }
            else {
                UserOutput = "Failure: Device may be absent";
                return false;
            }
        }
    }
}
