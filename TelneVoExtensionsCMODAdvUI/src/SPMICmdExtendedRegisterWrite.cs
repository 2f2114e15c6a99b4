/*
 * Sends an SPMI extended register write of address, sized command bytes and Tx bytes, and reports
 * acceptance or failure in UserOutput without reading data back.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    class SPMICmdExtendedRegisterWrite : SPMIGeneralCommand {
        public override string Name {
            get { return "SPMIExtendedRegisterWrite"; }
        }

        public override string Args {
            get { return "addr,cmd,data8..."; }
        }

        public override string Output {
            get { return null; }
        }

        public override int RlenExpected {
            get { return 0; }
        }

        public override bool Execute() {
            // On a false base result the not-connected message stays and no bus call is made.
            if (!base.Execute()) { return false; }

            if (AppData.CmodComm.SPMIExtendedRegisterWrite(Address, Command, TxData)) {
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
