/*
 * Defines the single register read. After the base Execute passes, it reads the register named by
 * Command from the device at Address and copies every returned byte. It sets UserOutput only when
 * the read fails.
 */
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdRegisterRead : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIRegisterRead";
            }
        }
        public override string Args
        {
            get
            {
                return "addr,cmd";
            }
        }
        public override string Output
        {
            get
            {
                // Output names a single data8, where the block and extended reads show data8...
                return "data8";
            }
        }

        public override int RlenExpected
        {
            get
            {
                // This is 0, as for the descriptor block reads, not the -1 of the extended reads.
                return 0;
            }
        }

        public SPMICmdRegisterRead()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIRegisterRead((ushort)Address, Command, out byte[] data))
            {
                CopyRxData(data, data.Length);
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
