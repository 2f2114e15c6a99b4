/*
 * Turns script text into a list of IScript items for the protocol core. Each text line is parsed
 * separately by a new MasterScriptInterpreter into a Pointer, and the Pointer's script type
 * chooses the builder: a SysCreator for system or master-arbitration lines, a MasterMessageCreator
 * for bus lines, or a LoopCreator for loop lines. Bus messages get a packed command frame and a
 * write-data count, both derived from the numeric command code. When a system item is built, the
 * master device list from SPMIHostInterface is read to decide whether the voltage setting is
 * copied.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ProtocolCoreModule.Model
{
    public class MasterScriptTranslator : IScriptTranslator
    {
        public List<IScript> GetPacketsFromText(String text)
        {
            // Carriage returns and tabs are stripped before splitting on newlines. SkipWhile drops
            // only the leading run of lines that are a bare brace after trimming; later brace
            // lines are caught by the exact comparison below.
            var lines = text.Replace("\r", "").Replace("\t", "")
                         .Split(new string[] { "\n" }, StringSplitOptions.None)
                         .SkipWhile(obj =>
                         {
                             return obj.Trim() == "{" || obj.Trim() == "}";
                         });
            List<IScript> line_package = new List<IScript>();

            foreach (var line in lines)
            {
                if (line == "{" || line == "}")
                {
                    continue;
                }
                else
                {
                    var package = GetPacketFromScripLine(line);
                    // A null result comes from an unhandled script type or a failed bus-message
                    // conversion, so the returned list can have fewer items than the text has
                    // lines.
                    if (package != null)
                        line_package.Add(package);
                }
            }
            return line_package;
        }

        private IScript GetPacketFromScripLine(String line)
        {
            // A fresh interpreter and Pointer per line means nothing parsed on one line carries
            // over to the next.
            MasterScriptInterpreter interpreter = new MasterScriptInterpreter();
            IScript script;
            Pointer pointer = new Pointer();
            interpreter.StructuralAnalysis(line, ref pointer);

            // Sys lines, like master arbitration lines, become a system item carrying the timing values.
            if (pointer.ScriptType == eScriptType.Sys ||
                pointer.ScriptType == eScriptType.MasterArbitration)
            {
                script = GetSystemInfo(pointer);
            }
            else if (pointer.ScriptType == eScriptType.Bus)
            {
                script = GetSPMIMessage(pointer);
            }
            else if (pointer.ScriptType == eScriptType.Loop)
            {
                script = GetLoopInfo(pointer);
            }
            else
            {
                // Any other script type yields null, which the caller skips.
                script = null;
            }

            return script;
        }

        private LoopCreator GetLoopInfo(Pointer pointer)
        {
            LoopCreator loop = new LoopCreator();

            // A loop's repeat count comes from the Pointer's DataCount field.
            loop.LoopCount = pointer.DataCount;
            loop.Freq = pointer.Freq;
            loop.Factor = pointer.Factor;

            return loop;
        }
        private MasterMessageCreator GetSPMIMessage(Pointer pointer)
        {
            MasterMessageCreator spmi_message = new MasterMessageCreator();

            // Any conversion exception below, such as a ByteCount above 255 or a data token that
            // is not hex, turns the whole message into null, and the line is dropped.
            try
            {
                spmi_message.TransferType = pointer.TransferType;
                spmi_message.Command = GetCommandFrame(pointer);
                spmi_message.CommandType = pointer.CommandType;
                spmi_message.ByteCount = Convert.ToByte(pointer.ByteCount);
                Int32 _nTemp = 0;
                // TryParse leaves 0 when the register text is not valid hex, so a bad address
                // becomes 0 instead of failing the line.
                Int32.TryParse(pointer.RegAddress, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out _nTemp);
                spmi_message.RegAddress = _nTemp;
                if (pointer.TransferType == eTransferType.Write
                    || pointer.TransferType == eTransferType.AUTHENTICATE)
                {
                    spmi_message.DataWriteCount = GetWriteDataCount(pointer);
                    if (pointer.Data != null)
                        spmi_message.Data.AddRange(pointer.Data.Trim().Split('-').Select(obj =>
                        {
                            return Convert.ToByte(obj, 16);
                        }).ToList());
                }
                else
                {
                    // A DataCount of -1 means none was given and is written as 0.
                    if (pointer.DataCount != -1)
                        spmi_message.DataCount = Convert.ToByte(pointer.DataCount);
                    else
                        spmi_message.DataCount = 0;
                }

                if (pointer.Error != null && pointer.Error.Trim().Length > 0)
                {
                    // Error is a hyphen-separated list of flag letters, compared in lower case: d
                    // sets data parity, c command parity, a address parity and s an SSC error. For
                    // example "D-A" sets DataParity and AddressParity. HasError is set for any
                    // non-blank field, even if no letter matches.
                    var error_datas = pointer.Error.Trim().ToLower().Split('-');

                    if (error_datas.Count() > 0)
                    {
                        if (error_datas.Contains("d"))
                            spmi_message.DataParity = true;
                        if (error_datas.Contains("c"))
                            spmi_message.CommandParity = true;
                        if (error_datas.Contains("a"))
                            spmi_message.AddressParity = true;

                        if (error_datas.Contains("s"))
                            spmi_message.SSCError = true;
                        spmi_message.HasError = true;
                    }
                }
                spmi_message.HasHsdr = pointer.Hsdr;
            }
            catch
            {
                spmi_message = null;
            }
            return spmi_message;
        }

        /// <summary>
        /// Packs the command into an integer: bits 8 and up hold an address-like field and the low
        /// byte is the command id from ProtocolInfoRepository OR'd with a value chosen by the
        /// command code. For example, command 0 with slave "3" and ByteCount 2 gives 0x300 |
        /// commandId | 2.
        /// </summary>
        private Int32 GetCommandFrame(Pointer pointer)
        {
            Int32 command = 0;
            byte commandId = ProtocolInfoRepository.GetCmdId(pointer.Command);
            Int32 slaveAddress = 0;
            Int32.TryParse(pointer.SlaveAddress, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out slaveAddress);
            // Codes 0 and 12 put the byte count in the low 4 bits, and codes 13 and 14 use only
            // its low 3 bits.
            if (pointer.Command == 0 || pointer.Command == 12)
            {
                command = (((slaveAddress & 0xF) << 0x8)
                    | (commandId | (Convert.ToByte(pointer.ByteCount) & 0xF)));
            }
            else if (pointer.Command == 13 || pointer.Command == 14)
            {
                command = (((slaveAddress & 0xF) << 0x8)
                    | (commandId | (Convert.ToByte(pointer.ByteCount) & 7)));
            }
            else if (pointer.Command == 16 || pointer.Command == 15)
            {
                // Codes 15 and 16 put the low 5 bits of the register address into the frame
                // instead of a byte count.
                Int32 nTemp = 0;
                Int32.TryParse(pointer.RegAddress, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out nTemp);
                command = (((slaveAddress & 0xF) << 0x8)
                       | (commandId | (nTemp & 0x1F)));
            }
            else if (pointer.Command == 17)
            {
                Int32 nAssignVal = 0;

                // Code 17 takes the first data byte's low 7 bits, and here the slave address is
                // shifted without the 4-bit mask.
                if (pointer.Data != null)
                {
                    var datas = pointer.Data.Trim().Split('-').Select(obj =>
                    {
                        return Convert.ToByte(obj, 16);
                    }).ToList();

                    if (datas.Count > 0)
                        nAssignVal = datas[0];
                }

                command = ((slaveAddress) << 0x8) | (commandId | (nAssignVal & 0x7F));
            }
            else if (pointer.Command == 6 ||
                pointer.Command == 7 ||
                pointer.Command == 9)
            {
                Int32 nMid = 0;
                // Codes 6, 7 and 9 put the low 2 bits of Mid in bits 8 and 9, with no slave
                // address; Mid "2" gives 0x200 | commandId.
                Int32.TryParse(pointer.Mid, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out nMid);

                command = ((0 | (nMid & 0x3)) & 0xF) << 8 | (commandId & 0xFF);
            }
            else if (pointer.Command == 8)
            {
                // Code 8 is the command id alone.
                command = commandId;
            }
            else
            {
                command = ((slaveAddress) << 0x8)
                    | (commandId);
            }
            return command;
        }

        /// <summary>
        /// Counts the hyphen-separated data bytes and adjusts by command code: code 0 adds one,
        /// code 13 adds two, so "01-02-03" with code 13 gives 5. Codes 15, 5 and 7 return fixed
        /// values, and missing data returns 0. A malformed byte throws, which GetSPMIMessage
        /// catches.
        /// </summary>
        private Byte GetWriteDataCount(Pointer pointer)
        {
            if (pointer.Data != null)
            {
                Int32 nDataCount = pointer.Data.Trim().Split('-').Select(obj => Convert.ToByte(obj, 16)).ToList().Count;

                switch (pointer.Command)
                {
                    case 0:
                        return (Byte)(nDataCount + 1);
                    case 13:
                        return (Byte)(nDataCount + 2);
                    case 15:
                        return 0x01;
                    case 17:
                        return 0x00;
                    case 5:
                        return 0x04;
                    case 7:
                        return 0x02;
                    default:
                        return 0x00;
                }
            }
            return 0x00;
        }


        /// <summary>
        /// Copies frequency and timing fields from the Pointer into a new system item.
        /// </summary>
        private SysCreator GetSystemInfo(Pointer pointer)
        {
            SysCreator sys_info = new SysCreator();

            sys_info.Freq = pointer.Freq;
            sys_info.TCO = pointer.tCO;
            sys_info.tDC = pointer.tDC;
            sys_info.tIMG = pointer.tIMG;
            sys_info.ResImg = pointer.res;

            if (pointer.ScriptType == eScriptType.MasterArbitration)
            {
                sys_info.HasMasterArbitration = true;
                #region Master Arbitration 관련 정보 추가
                // Priority is compared case-insensitively; any value but "primary" marks the
                // master as not primary.
                if (pointer.Priority.ToLower() == "primary")
                    sys_info.IsPrimary = true;
                else
                    sys_info.IsPrimary = false;

                // The arbitration type decides which method flag may be set, and that flag is set
                // only when the enable text is "true". Method2 and method3 also copy their own
                // timing value, whether or not the method is enabled.
                if (pointer.MasterArbitrationType.ToLower() == "method1")
                {
                    if (pointer.EnableMasterArbitration.ToLower() == "true")
                        sys_info.IsMethod1 = true;
                }
                else if(pointer.MasterArbitrationType.ToLower() == "method2")
                {
                    if (pointer.EnableMasterArbitration.ToLower() == "true")
                        sys_info.IsMethod2 = true;

                    sys_info.NonBOMReqTime = pointer.NonBOMReqTime;
                }
                else if (pointer.MasterArbitrationType.ToLower() == "method3")
                {
                    if (pointer.EnableMasterArbitration.ToLower() == "true")
                        sys_info.IsMethod3 = true;
                    
                    sys_info.SClkReleaseTime = pointer.SClkReleaseTime;
                }

                // The arbitration request time and read latency are copied for every arbitration
                // type, including unrecognised ones.
                sys_info.ArbReqTime = pointer.ArbReqTime;

                sys_info.ReadLatency = pointer.ReadLatency;

                #endregion
            }


            Boolean LowVoltage = false;
            // Volt is taken from the script only when some External master is at the low_speed level.
            // Otherwise it keeps its default.
            foreach (Structure.NodeStructure node in SPMIHostInterface.GetDeviceList(eNodeType.Master))
            {
                if (node.DeviceType == eDeviceType.External && node.VoltLevel == Structure.eVoltageLevel.low_speed)
                {
                    LowVoltage = true;
                    // One matching External low-speed master is enough, so the search stops at the
                    // first match.
                    break;
                }
            }

            if (LowVoltage) sys_info.Volt = pointer.volt;


            return sys_info;
        }
    }
}
