/*
 * Static protocol lookup tables. These map a raw command byte to a command type by value range,
 * map a command index to a command byte, name register addresses, and return per-index transfer
 * metadata. The metadata dictionary is filled once by the static constructor, and GetCommandInfo
 * only reads it. The other three methods are self-contained switch or if chains that share no
 * state. For example, GetCmdId(13) gives 0x30 (48), and GetCmdType(48) gives EXT_REG_WRITE_LONG.
 */
using System.Collections.Generic;
using ProtocolCoreModule.Structure;

namespace ProtocolCoreModule.Model
{
    public static class ProtocolInfoRepository
    {
        /// <summary>
        /// Keyed by command index, holding one entry for each index 0 through 17. Entries are added
        /// out of numeric order, which has no effect on lookups.
        /// </summary>
        private static Dictionary<int, CommandInfo> CommandDirectory;

        static ProtocolInfoRepository()
        {
            // The runtime runs the static constructor once, before the first member access.
            // GetCommandInfo can therefore rely on the dictionary already being built. If this
            // call throws, for example on a duplicate key, every later use of the class fails with
            // TypeInitializationException.
            CreateCommandInfo();
        }

        #region Get Command Info Methods

        /// <summary>
        /// Returns Command Type of the command.
        /// </summary>
        /// <param name="Cmd">Command</param>
        /// <returns></returns>
        public static eCMDTYPE GetCmdType(byte Cmd)
        {
            // Values 16 to 31 are matched one by one, while 0 to 15 and 32 to 255 fall into
            // blocks. For example, 0x45 (69) lands in 64 to 95 and gives REG_WRITE, and 200 lands
            // in 128 to 255 and gives REG_ZERO_WRITE.
            if (Cmd >= 0 && Cmd <= 15) { return eCMDTYPE.EXT_REG_WRITE; }
            else if (Cmd == 16) { return eCMDTYPE.RESET; }
            else if (Cmd == 17) { return eCMDTYPE.SLEEP; }
            else if (Cmd == 18) { return eCMDTYPE.SHUTDOWN; }
            else if (Cmd == 19) { return eCMDTYPE.WAKEUP; }
            else if (Cmd == 20) { return eCMDTYPE.AUTHENTICATE; }
            else if (Cmd == 21) { return eCMDTYPE.MASTER_READ; }
            else if (Cmd == 22) { return eCMDTYPE.MASTER_WRITE; }
            else if (Cmd == 23) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd == 24) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd == 25) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd == 26) { return eCMDTYPE.TRFR_BUS_OWNERSHIP; }
            else if (Cmd == 27) { return eCMDTYPE.DDB_MA_R; }
            else if (Cmd == 28) { return eCMDTYPE.DDB_SL_R; }
            else if (Cmd == 29) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd == 30) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd == 31) { return eCMDTYPE.EXT_REG_RESERVED; }
            else if (Cmd >= 32 && Cmd <= 47) { return eCMDTYPE.EXT_REG_READ; }
            else if (Cmd >= 48 && Cmd <= 55) { return eCMDTYPE.EXT_REG_WRITE_LONG; }
            else if (Cmd >= 56 && Cmd <= 63) { return eCMDTYPE.EXT_REG_READ_LONG; }
            else if (Cmd >= 64 && Cmd <= 95) { return eCMDTYPE.REG_WRITE; }
            else if (Cmd >= 96 && Cmd <= 127) { return eCMDTYPE.REG_READ; }
            else if (Cmd >= 128 && Cmd <= 255) { return eCMDTYPE.REG_ZERO_WRITE; }
            else { return eCMDTYPE.EXT_REG_RESERVED; }
        }

        /// <summary>
        /// Returns the Command Id of the command
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <returns></returns>
        public static byte GetCmdId(int cmd)
        {
            // Each case returns the first byte of a range or the single value that GetCmdType
            // recognises. For example, index 8 gives 0x1A (26, TRFR_BUS_OWNERSHIP), and index 16
            // gives 0x60 (96, the start of the REG_READ block).
            switch (cmd)
            {
                case 0: return 0x00;
                case 1: return 0x10;
                case 2: return 0x11;
                case 3: return 0x12;
                case 4: return 0x13;
                case 5: return 0x14;
                case 6: return 0x15;
                case 7: return 0x16;
                case 8: return 0x1A;
                case 9: return 0x1B;
                case 10: return 0x1C;
                // Index 11 has no case and falls to the default. It returns 0x00 even though
                // CommandDirectory does hold an entry for 11.
                case 12: return 0x20;
                case 13: return 0x30;
                case 14: return 0x38;
                case 15: return 0x40;
                case 16: return 0x60;
                case 17: return 0x80;
                // Any unlisted index, including negatives and values above 17, returns the same
                // 0x00 as index 0. A caller therefore cannot tell an unknown index from index 0 by
                // the result.
                default: return 0x00;
            }
        }

        /// <summary>
        /// Returns the Register Type of the register.
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public static string GetRegisterType(int reg)
        {
            // Named addresses are checked first, and only unmatched values reach the range checks
            // in the default branch. 0x1C to 0x2E are all named, so the ranges only need to cover
            // the gaps around them.
            switch (reg)
            {
                case 0x00: return "Register 0";
                case 0x1C: return "PWR Mode Trigger Register";
                case 0x1D: return "PRODUCT ID";
                case 0x1E: return "MFG ID";
                case 0x1F: return "USID Register";
                case 0x20: return "EXT_PRODUCT_ID";
                case 0x21: return "REVISION ID";
                case 0x22: return "GSID";
                case 0x23: return "UDR_RST";
                case 0x24: return "ERR_SUM";
                case 0x25: return "INT_MAP0-1";
                case 0x26: return "INT_MAP2-3";
                case 0x27: return "INT_EN0";
                case 0x28: return "INT_EN1";
                case 0x29: return "INT_CLR0";
                case 0x2A: return "INT_CLR1";
                case 0x2B: return "BUS_LD";
                case 0x2C: return "TEST_PATT";
                case 0x2D: return "Extended Trigger Mask";
                case 0x2E: return "Extended Trigger Register";
                default:
                    {
                        // The ranges are contiguous except where the named cases sit. For example,
                        // 0x05 gives "User Defined", 0x30 gives "Reserved Register", 0x1000 gives
                        // "User Defined" and 0xFE10 gives "Reserved Registers". Both operands of
                        // the non-short-circuit & are evaluated, but with plain comparisons the
                        // outcome matches &&.
                        if (reg >= 0x01 & reg <= 0x1B)
                        { return "User Defined"; }
                        else if (reg >= 0x2F & reg <= 0x3F)
                        { return "Reserved Register"; }
                        else if (reg >= 0x40 & reg <= 0xFDFF)
                        { return "User Defined"; }
                        else if (reg >= 0xFE00 & reg <= 0xFFFF)
                        { return "Reserved Registers"; }
                        // Reached only for negative values or values above 0xFFFF, since every
                        // address from 0x00 to 0xFFFF is covered above.
                        return "Unkown Register";
                    }
            }
        }

        /// <summary>
        /// Returns CommandInfo corresponding to the specified command.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static CommandInfo GetCommandInfo(int command)
        {
            // Keys 0 to 17 are present, so only indices outside that span take the fallback
            // branch.
            if (CommandDirectory.ContainsKey(command))
            {
                return CommandDirectory[command];
            }
            else
            {
                // An unknown index does not throw. Instead it yields a new CommandInfo with
                // default property values, so callers get no signal that the index was missing.
                return new CommandInfo();
            }
        }

        /// <summary>
        /// Creates Command Dictionary
        /// </summary>
        private static void CreateCommandInfo()
        {
            // Dictionary.Add throws ArgumentException on a repeated key. Adding a second entry for
            // an existing index would make the static constructor fail, so edit the existing entry
            // instead. Keys missing from this list make GetCommandInfo return the default object.
            CommandDirectory = new Dictionary<int, CommandInfo>();

            // CMD 0
            CommandDirectory.Add(0, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 2,
                HasByeCount = true
            });

            // CMD 12
            CommandDirectory.Add(12, new CommandInfo
            {
                TransferType = eTransferType.Read,
                HasData = true,
                DataCount = 2,
                HasByeCount = true
            });

            //CMD 13
            CommandDirectory.Add(13, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = true
            });

            //CMD 14
            CommandDirectory.Add(14, new CommandInfo
            {
                TransferType = eTransferType.Read,
                HasData = true,
                DataCount = 1,
                HasByeCount = true
            });

            // CMD 15
            CommandDirectory.Add(15, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 16
            CommandDirectory.Add(16, new CommandInfo
            {
                TransferType = eTransferType.RegisterRead,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 17
            CommandDirectory.Add(17, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = false,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 11
            CommandDirectory.Add(11, new CommandInfo
            {
                TransferType = eTransferType.NA,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 1
            CommandDirectory.Add(1, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 2
            CommandDirectory.Add(2, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 4
            CommandDirectory.Add(4, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 3
            CommandDirectory.Add(3, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 5
            CommandDirectory.Add(5, new CommandInfo
            {
                TransferType = eTransferType.AUTHENTICATE,
                HasData = true,
                DataCount = 1,
                HasByeCount = false
            });

            //CMD 9
            CommandDirectory.Add(9, new CommandInfo
            {
                TransferType = eTransferType.Read,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 10
            CommandDirectory.Add(10, new CommandInfo
            {
                TransferType = eTransferType.RegisterRead,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 8
            CommandDirectory.Add(8, new CommandInfo
            {
                TransferType = eTransferType.MOH,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 6
            CommandDirectory.Add(6, new CommandInfo
            {
                TransferType = eTransferType.Read,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });

            //CMD 7
            CommandDirectory.Add(7, new CommandInfo
            {
                TransferType = eTransferType.Write,
                HasData = true,
                DataCount = 2,
                HasByeCount = false
            });
        }
        #endregion

    }
}
