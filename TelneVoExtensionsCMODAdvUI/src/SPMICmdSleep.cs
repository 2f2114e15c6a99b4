/*
 * Sends an SPMI sleep command to the address and sets UserOutput to an acceptance or failure
 * message; no bytes are read back.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    class SPMICmdSleep : SPMIGeneralCommand {
        public override string Name {
            get { return "SPMISleep"; }
        }

        public override string Args {
            get { return "addr"; }
        }

        public override string Output {
            get { return null; }
        }

        public override int RlenExpected {
            get { return 0; }
        }

        public override bool Execute() {
            if (!base.Execute()) { return false; }

            // A false result here covers any failure of the module call, reported generically as a
            // possibly absent device.
            if (AppData.CmodComm.SPMISleep(Address)) {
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
