/*
 * Defines the master-side device descriptor block read command. The base Execute runs first, then
 * the command asks AppData.CmodComm for the block at Address. On success the returned bytes go to
 * CopyRxData; on failure it sets a message for the user.
 */
using TelneVo.Setup;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdDeviceDescriptorBlockMasterRead : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIDeviceDescriptorBlockMasterRead";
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

        public SPMICmdDeviceDescriptorBlockMasterRead()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIDeviceDescriptorBlockMasterRead((ushort)Address, out byte[] data))
            {
                // Unlike the register reads, which pass data.Length, the count passed here is
                // fixed at 10.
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
