/*
 * Turns a multi-line slave script into a list of script objects, one for each line that parses.
 * GetPacketsFromText splits the text into lines, and GetPacketFromScripLine runs the interpreter
 * on each line to fill a Pointer. The line's script type then picks the builder: GetSystemInfo for
 * system lines, GetSPMIMessage for bus lines, or an inline register-access builder. GetSPMIMessage
 * uses GetCommandFrame and GetWriteDataCount to pack the command word and the write length from
 * the same Pointer. Lines that give no object are dropped.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProtocolCoreModule.Model
{

    public class SlaveScriptTranslator : IScriptTranslator
    {
        #region Public Methods

        /// <summary>
        /// Carriage returns are removed before splitting on "\n", so both CRLF and LF input work.
        /// SkipWhile drops only the lines at the start that are exactly "{" or "}" after trimming;
        /// later brace lines still reach the parser. Empty lines stay in the sequence too. Order is
        /// kept, so the result follows the script's line order.
        /// </summary>
        public List<IScript> GetPacketsFromText(string text)
        {
            IEnumerable<string> linesOfText = text.Replace("\r", "").Split(new string[] { "\n" }, StringSplitOptions.None).SkipWhile(obj => (obj.Trim() == "{" || obj.Trim() == "}"));
            var items = new List<IScript>();

            foreach (var line in linesOfText)
            {
                IScript packet = GetPacketFromScripLine(line);
                // A null result means the line had no recognised script type or failed while
                // building a bus message, so it is skipped instead of stored.
                if (packet != null)
                {
                    items.Add(packet);
                }
            }
            return items;
        }

        #endregion

        #region Private Methods

        private IScript GetPacketFromScripLine(string line)
        {
            // A new interpreter and Pointer are made for each line, so no parse state carries over
            // from one line to the next. StructuralAnalysis fills the Pointer through the ref
            // argument.
            SlaveScriptInterpreter interpreter = new SlaveScriptInterpreter();
            Pointer pointer = new Pointer();
            interpreter.StructuralAnalysis(line, ref pointer);

            if (pointer.ScriptType == eScriptType.Sys)
            {
                return GetSystemInfo(pointer);
            }
            else if (pointer.ScriptType == eScriptType.Bus)
            {
                return GetSPMIMessage(pointer);
            }
            else if (pointer.ScriptType == eScriptType.RegisterAccess)
            {
                SlaveMessageCreator creator = new SlaveMessageCreator();
                int register = 0;
                // The register is hex text; if TryParse fails, the out value is 0, so register 0
                // is used.
                int.TryParse(pointer.RegAddress, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out register);
                creator.RegAddress = register;

                if (pointer.Data != null)
                {
                    // Data is dash-separated hex, e.g. "0A-FF" becomes bytes 0x0A, 0xFF. This path
                    // has no try/catch, so a token that is not valid hex throws out of the method.
                    creator.Data.AddRange(pointer.Data.Trim().Split(new char[] { '-' }).Select(obj => Convert.ToByte(obj, 16)).ToList());
                }
                
                creator.HasRegAddrAccess = pointer.IsRegAccess;
                return creator;
            }
            else
            {
                return null;
            }
        }//end method

        /// <summary>
        /// The result depends on both the data and the command. For data "01-02-03" (3 bytes),
        /// SPMI_EXT_REG_WRITE gives 4, SPMI_EXT_REG_WRITE_LONG gives 5, SPMI_REG_WRITE always gives
        /// 1, and SPMI_REG_1_8_16_WRITE always gives 2. Any other command, or null data, gives 0.
        /// </summary>
        private byte GetWriteDataCount(Pointer pointer)
        {
            if (pointer.Data != null)
            {
                int count = pointer.Data.Trim().Split(new char[] { '-' }).Select(obj => Convert.ToByte(obj, 16)).ToList().Count;
                switch (pointer.Command)
                {
                    case eCommandCodes.SPMI_EXT_REG_WRITE:
                        return (byte)(count + 1);
                    case eCommandCodes.SPMI_EXT_REG_WRITE_LONG:
                        return (byte)(count + 2);
                    case eCommandCodes.SPMI_REG_WRITE:
                        return (byte)(1);
                    case eCommandCodes.SPMI_REG_0_WRITE:
                        return (byte)(0);
                    case eCommandCodes.SPMI_REG_1_8_16_WRITE:
                        return 2;
                    default:
                        return 0;
                }
            }
            else
            {
                return 0;
            }
        }//end method

        /// <summary>
        /// Packs a command word with the command code in the low byte, combined by OR with a field
        /// that depends on the command, and an address field from bit 8 up. Slave and register
        /// addresses are hex strings; when parsing fails they count as 0.
        /// </summary>
        private int GetCommandFrame(Pointer pointer)
        {
            int commandFrame = default(int);
            byte commandCode = ProtocolInfoRepository.GetCmdId(pointer.Command);
            int slaveAddress = 0;
            int.TryParse(pointer.SlaveAddress, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out slaveAddress);
            
            if (pointer.Command == eCommandCodes.SPMI_EXT_REG_WRITE || pointer.Command == eCommandCodes.SPMI_EXT_REG_READ)
            {
                // The low 4 bits of the slave address go into bits 8–11, and the low 4 bits of the
                // byte count are combined by OR into the command byte. Example: slave "A" and byte
                // count 2 give 0x0A00 | (code | 0x02).
                commandFrame = (slaveAddress & 0x0f) << 8 | (commandCode | (Convert.ToByte(pointer.ByteCount) & 0x0f));
            }
            else if(pointer.Command == eCommandCodes.SPMI_EXT_REG_WRITE_LONG || pointer.Command == eCommandCodes.SPMI_EXT_REG_READ_LONG)
            {
                // The long forms keep only 3 bits of the byte count, so a count of 9 adds only 1.
                commandFrame = (slaveAddress & 0x0f) << 8 | (commandCode | (Convert.ToByte(pointer.ByteCount) & 0x07));
            }
            else if (pointer.Command == eCommandCodes.SPMI_REG_WRITE || pointer.Command == eCommandCodes.SPMI_REG_READ)
            {
                int register = 0;
                int.TryParse(pointer.RegAddress, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out register);
                // The register address fills the low 5 bits, so register "25" (0x25) gives 0x05.
                commandFrame = (slaveAddress & 0x0f) << 8 | (commandCode | (register & 0x1F));
            }
            else if(pointer.Command == eCommandCodes.SPMI_REG_0_WRITE)
            {
                int tempdataval = 0;
                if (pointer.Data != null)
                {
                    var data = pointer.Data.Trim().Split(new char[] { '-' }).Select(obj => Convert.ToByte(obj, 16)).ToList();
                    if (data.Count > 0)
                    {
                        tempdataval = data[0];
                    }
                }
                // Only the first data byte is used, masked to 7 bits (0x85 becomes 0x05). The
                // slave address is not masked here, unlike the extended forms.
                commandFrame = (slaveAddress << 8) | (commandCode | (tempdataval & 0x7F));                
            } 
            else if (pointer.Command == eCommandCodes.SPMI_REG_1_08_WRITE || pointer.Command == eCommandCodes.SPMI_REG_1_8_16_WRITE || pointer.Command == eCommandCodes.SPMI_REG_0_16_WRITE)
            {
                int mslaveaddr = 0;
                int.TryParse(pointer.Mid, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out mslaveaddr);
                // These commands take their address field from Mid, limited to 2 bits in bits 8–9.
                // The slave address is not used at all.
                commandFrame = ((0x00 | (mslaveaddr & 0x03)) & 0x0f) << 8 | (commandCode & 0xff);
            }
            else
            {
                commandFrame = (slaveAddress << 8) | (commandCode);
            }
            return commandFrame;
        }//end method

        /// <summary>
        /// Only Request responses get the command, address, data and error fields. For other
        /// response types, only the transfer type, parity and interrupt flags are copied. Any
        /// exception during the build, such as bad hex data, gives null, so the caller drops the
        /// line.
        /// </summary>
        private SlaveMessageCreator GetSPMIMessage(Pointer pointer)
        {
            SlaveMessageCreator creator = new SlaveMessageCreator();
            
            try
            {
                creator.ResponseType = pointer.ResponseType;
                creator.HasDataParity = pointer.hadDataParity;
                creator.TransferType = pointer.TransferType;                
                creator.Int1Enable = pointer.Int1Enable;
                creator.Int2Enable = pointer.Int2Enable;
                creator.Int3Enable = pointer.Int3Enable;
                creator.Int4Enable = pointer.Int4Enable;

                if (pointer.ResponseType == eSlaveType.Request)
                {
                    // A_bit wins when both bits are set; in that case Sr_bit is left unset on the
                    // creator.
                    if (pointer.A_bit)
                    {
                        creator.A_bit = pointer.A_bit;
                    }
                    else if (pointer.Sr_bit)
                    {
                        creator.Sr_bit = pointer.Sr_bit;
                    }
                    creator.FalseArbitration = pointer.FalseArbitration;
                    creator.Command = GetCommandFrame(pointer);
                    creator.CommandType = pointer.CommandType;
                    creator.ByteCount = Convert.ToByte(pointer.ByteCount);
                    int register = 0;
                    int.TryParse(pointer.RegAddress, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out register);
                    creator.RegAddress = register;

                    // Write and authenticate transfers carry data bytes and a write length. Other
                    // transfers carry only a requested count, and -1 in the Pointer means "not
                    // given", which becomes 0.
                    if ((pointer.TransferType == eTransferType.Write) || (pointer.TransferType == eTransferType.AUTHENTICATE))
                    {
                        creator.DataWriteCount = GetWriteDataCount(pointer);                        
                        if (pointer.Data != null)
                        {
                            creator.Data.AddRange(pointer.Data.Trim().Split(new char[] { '-' }).Select(obj => Convert.ToByte(obj, 16)).ToList());
                        }
                    }
                    else if (pointer.DataCount != -1)
                    {
                        creator.DataCount = Convert.ToByte(pointer.DataCount);
                    }
                    else
                    {
                        creator.DataCount = 0;
                    }
                    if (pointer.Error != null && pointer.Error.Trim().Length > 0)
                    {
                        // The error text is a list of dash-separated letters that is not
                        // case-sensitive: d sets data parity, c command parity, a address parity,
                        // and s the SSC error. For example, "D-S" sets DataParity and SSCError.
                        string[] errors = pointer.Error.Trim().ToLower().Split(new char[] { '-' });
                        if (errors.Count() > 0)
                        {
                            foreach (var item in errors)
                            {
                                if(item == "d")
                                {
                                    creator.DataParity = true;
                                }
                                if (item == "c")
                                {
                                    creator.CommandParity = true;
                                }
                                if (item == "a")
                                {
                                    creator.AddressParity = true;
                                }
                                if (item == "s")
                                {
                                    creator.SSCError = true;
                                }                                
                            }
                            // Split always returns at least one element, so HasError is set for
                            // any non-blank error text, even when none of its letters is
                            // recognised.
                            creator.HasError = true;
                        }
                    }
                }
                return creator;
            }
            catch (Exception)
            {
                return null;
            }
        }//end method

        /// <summary>
        /// Looks for an external low-speed device in the master list first. The SPMI slave list is
        /// checked only when there are no masters at all.
        /// </summary>
        private SysCreator GetSystemInfo(Pointer pointer)
        {
            SysCreator syscreator = new SysCreator();

            bool islowspeedslave = false;
            //get low bus speed slave            

            NodeStructure[] master = SPMIHostInterface.GetDeviceList(eNodeType.Master);
            if (master.Count() > 0)
            {
                foreach (var node in master)
                {
                    if (node.DeviceType == eDeviceType.External && node.VoltLevel == eVoltageLevel.low_speed)
                    {
                        islowspeedslave = true;
                        break;
                    }
                }  
            }
            else
            {
                NodeStructure[] slave = SPMIHostInterface.GetDeviceList(eNodeType.SPMI_Slave);
                if (slave.Count() != 0)
                {
                    foreach (var node in slave)
                    {
                        if (node.DeviceType == eDeviceType.External && node.VoltLevel == eVoltageLevel.low_speed)
                        {
                            islowspeedslave = true;
                            break;
                        }
                    }
                }
            }
          
            // The voltage is copied only when such a device was found; otherwise Volt keeps the
            // SysCreator's default value. The TCO value is always copied.
            if (islowspeedslave)
            {
                syscreator.Volt = pointer.volt;
            }

            syscreator.TCO = pointer.tCO;

            return syscreator;
        }//end method
        #endregion
    }
}
