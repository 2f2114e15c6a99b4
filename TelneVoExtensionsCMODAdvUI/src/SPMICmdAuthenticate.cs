/*
 * Runs an SPMI authenticate exchange: after the base connection check it sends address and Tx
 * bytes and keeps the reply as the read buffer, else reports failure.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    class SPMICmdAuthenticate : SPMIGeneralCommand {
        public override string Name {
            get { return "SPMIAuthenticate"; }
        }

        public override string Args {
            get { return "addr,data8..."; }
        }

        public override string Output {
            get { return "data8..."; }
        }

        public override int RlenExpected {
            get { return 0; }
        }

        public override bool Execute() {
            if (!base.Execute()) { return false; }

            byte[] RxData;
            if (AppData.CmodComm.SPMIAuthenticate(Address, TxData, out RxData)) {
                // A length of 4 takes the Resize branch of CopyRxData, which also sets UserOutput
                // to the shown bytes.
                CopyRxData(RxData, 4);
                return true;
            }
            else {
                UserOutput = "Failure: Device may be absent";
                return false;
            }
        }
    }
}
