/*
 * Defines the long form of the extended register read. Apart from calling
 * SPMIExtendedRegisterReadLong, it matches the plain extended read: base checks, then a call with
 * the address as ushort, Command and the expected length, then a copy of every returned byte.
 */
using TelneVo.Setup;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI
{
    internal class SPMICmdExtendedRegisterReadLong : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIExtendedRegisterReadLong";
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
                // Reports -1 like the plain extended read, not the 0 of the fixed-size reads.
                return -1;
            }
        }

        public SPMICmdExtendedRegisterReadLong()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            if (AppData.CmodComm.SPMIExtendedRegisterReadLong((ushort)Address, Command, (int)RxLenExpected, out byte[] data))
            {
                CopyRxData(data, data.Length);
                return true;
            }
            else
            {
                // Reads set UserOutput only on failure; on success the copied data stands as the
                // result.
                UserOutput = "Failure: Device may be absent";
                return false;
            }
        }
    }
}
