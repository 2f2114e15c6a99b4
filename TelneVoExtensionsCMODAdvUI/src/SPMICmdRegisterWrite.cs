/*
 * Defines the single register write. After the base checks pass, it sends the address as ushort,
 * Command and TxData to SPMIRegisterWrite. It reports the outcome both in UserOutput and in the
 * returned bool.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdRegisterWrite : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIRegisterWrite";
            }
        }
        public override string Args
        {
            get
            {
                // Args takes one data8 value, unlike the data8... list of the long extended write.
                return "addr,cmd,data8";
            }
        }
        public override string Output
        {
            get
            {
                return null;
            }
        }

        public override int RlenExpected
        {
            get
            {
                return 0;
            }
        }

        public SPMICmdRegisterWrite()
            : base()
        {

        }

        public override bool Execute()
        {
            // Stopping here when the base fails keeps the write from reaching CmodComm.
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIRegisterWrite((ushort)Address, Command, TxData))
            {
                UserOutput = "Success: Device accepted";
                return true;
            }
            else
            {
                UserOutput = "Failure: Device may be absent";
                return false;
            }
        }
    }
}
