/*
 * Defines an extended register read that takes a device address and a command. The base Execute
 * runs first. Then the address, cast to ushort, is sent with Command and the expected length, and
 * every byte that comes back is copied out.
 */
using TelneVo.Setup;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdExtendedRegisterRead : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIExtendedRegisterRead";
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
                return "data8...";
            }
        }

        public override int RlenExpected
        {
            get
            {
                // This returns -1, while the fixed-size reads in this set report 0.
                return -1;
            }
        }

        public SPMICmdExtendedRegisterRead()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIExtendedRegisterRead((ushort)Address, Command, (int)RxLenExpected, out byte[] data))
            {
                // The whole reply is passed on, so the copied length follows what the device
                // returned.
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
