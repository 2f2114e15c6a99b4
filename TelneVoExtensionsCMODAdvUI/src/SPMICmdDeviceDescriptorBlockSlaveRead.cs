/*
 * Defines the slave-side counterpart of the master descriptor block read. Its flow is the same
 * step for step and differs only in the CmodComm method it calls.
 */
using TelneVo.Setup;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdDeviceDescriptorBlockSlaveRead : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIDeviceDescriptorBlockSlaveRead";
            }
        }
        public override string Args
        {
            get
            {
                return null;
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
                return 0;
            }
        }

        public SPMICmdDeviceDescriptorBlockSlaveRead()
            : base()
        {

        }

        public override bool Execute()
        {
            // A false result from the base checks returns before the CmodComm call, and UserOutput
            // is not set here in that case.
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIDeviceDescriptorBlockSlaveRead((ushort)Address, out byte[] data))
            {
                CopyRxData(data, 10);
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
