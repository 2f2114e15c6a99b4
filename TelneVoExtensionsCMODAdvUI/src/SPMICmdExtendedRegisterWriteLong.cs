/*
 * Defines the long extended register write. Once the base Execute succeeds, it sends the address
 * as ushort, Command and TxData to the device in one call. It then reports acceptance or failure
 * through both UserOutput and the return value.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdExtendedRegisterWriteLong : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIExtendedRegisterWriteLong";
            }
        }
        public override string Args
        {
            get
            {
                return "addr,cmd,data8...";
            }
        }
        public override string Output
        {
            get
            {
                // There is no Output text, since a write gives back nothing beyond the success
                // flag.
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

        public SPMICmdExtendedRegisterWriteLong()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIExtendedRegisterWriteLong((ushort)Address, Command, TxData))
            {
                // Unlike reads, writes also set UserOutput on success.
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
