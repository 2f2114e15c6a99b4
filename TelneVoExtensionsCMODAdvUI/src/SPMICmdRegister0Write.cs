/*
 * Holds the register 0 write command. It runs the base checks, then passes only the address, as
 * ushort, and TxData to SPMIRegister0Write, and turns the boolean result into a success or failure
 * message.
 */
using TelneVo.Setup;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI
{
    /// <summary>
    /// Writes register 0 of the device at Address. Args take addr and the data to write; the
    /// register itself is fixed.
    /// </summary>
    internal class SPMICmdRegister0Write : SPMIGeneralCommand
    {
        public override string Name
        {
            get
            {
                return "SPMIRegister0Write";
            }
        }
        public override string Args
        {
            get
            {
                // Unlike the other writes, Args names data7 and no cmd, and Execute passes no
                // Command.
                return "addr,data7";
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

        public SPMICmdRegister0Write()
            : base()
        {

        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;

            // The same failure message covers every false return from CmodComm, whatever its
            // cause.
            if (AppData.CmodComm.SPMIRegister0Write((ushort)Address, TxData))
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
