/*
 * Turns single lines of a keyword:value script into a Pointer record and tells a caller which
 * keyword should come next. A line is split into space-separated token:value pieces, and each
 * token is matched case-insensitively to an eKeywords name. StructuralAnalysis then walks the
 * pairs as a small state machine driven by Pointer.LastKeyword and Pointer.ScriptType.
 * GetNextKeyword runs that analysis and maps the resulting state to the following keyword,
 * consulting the master device list for Sys scripts, while GetAvailableOptionFromKeyWord supplies
 * the values offered for a keyword. Each successfully parsed line starts from a fresh Pointer, so
 * every line has to begin with its Script pair before anything else is accepted.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ProtocolCoreModule.Model
{
    /// <summary>
    /// Class to Parse each line given and get information such as pulse count, frequency, SCLK extend counter..etc
    /// </summary>
    public class MasterScriptInterpreter : IScriptInterpreter
    {
        /// <summary>
        /// List variable to keep track of keyword strings
        /// </summary>
        private List<String> keywordStringList;

        /// <summary>
        /// List variable to keep track of keywords
        /// </summary>
        private List<eKeywords> keywordList;

        /// <summary>
        /// List variable to keep track of resolutions
        /// </summary>
        private List<eImgRes> resList;

        /// <summary>
        /// List variable to keep track of commands
        /// </summary>
        private List<eCMDTYPE> commandList;

        /// <summary>
        /// Backing field for LastKeyword; StructuralAnalysis sets it to the key of the last parsed
        /// pair, whether or not that pair was accepted into the Pointer.
        /// </summary>
        public eKeywords _lastKeyword = eKeywords.NA;

        /// <summary>
        /// Constructor to init values
        /// </summary>
        public MasterScriptInterpreter()
        {
            // Lower-cased names in the same order as keywordList, so index i of both lists refers
            // to the same keyword; GetKeywordFromToken depends on this pairing.
            keywordStringList = (
                Enum.GetValues(typeof(eKeywords))
                    .Cast<eKeywords>()
                    .Select(obj => obj.ToString().ToLower())
            ).ToList();

            keywordList = (Enum.GetValues(typeof(eKeywords)).Cast<eKeywords>()).ToList();
            resList = (Enum.GetValues(typeof(eImgRes)).Cast<eImgRes>()).ToList();
            // EXT_REG_RESERVED and DDB_MA_R are left out, so they can neither be matched by name
            // in a Bus script nor offered as options.
            commandList = ((Enum.GetValues(typeof(eCMDTYPE)).Cast<eCMDTYPE>())
                        .Where(x => x != eCMDTYPE.EXT_REG_RESERVED)
                        .Where(x => x != eCMDTYPE.DDB_MA_R)
                        .ToList());
        }

        /// <summary>
        /// Returns the accepted command names as their enum names, in enum declaration order.
        /// </summary>
        public List<string> GetCommandlist()
        {
            return commandList.Select(a => a.ToString()).ToList();
        }

        /// <summary>
        /// Exposes the key of the last pair seen in the most recent line that parsed, which is
        /// separate from the Pointer's own LastKeyword.
        /// </summary>
        public eKeywords LastKeyword
        {
            get => _lastKeyword;
            set => _lastKeyword = value;
        }

        /// <summary>
        /// Method to analyze line and store information based on keywords given
        /// </summary>
        /// <param name="line"> Line to analyze </param>
        public void StructuralAnalysis(string line, ref Pointer pointer)
        {
            // Filled by GetKeyValuePair; an unknown or case-duplicated token makes that call fail,
            // and the pointer is then left untouched.
            Dictionary<eKeywords, String> keyValuePair = new Dictionary<eKeywords, string>();

            //Get keyword and value in a dictionary
            if (GetKeyValuePair(line, ref keyValuePair))
            {
                // A blank line still parses as success with zero pairs; LastKeyword is not
                // changed, but the pointer below is still reset.
                if (keyValuePair.Count > 0)
                {
                    // Takes the key that Last() yields from the dictionary's enumeration, so it
                    // reflects the final pair rather than the final accepted state.
                    LastKeyword = keyValuePair.Last().Key;
                }

                // Replaces the caller's pointer with a new one, so nothing from earlier lines
                // survives. The early returns further down leave it holding only the fields filled
                // before the failing pair.
                pointer = new Pointer();

                // Each pair is routed by the pointer's current state. Pairs that do not fit the
                // expected position are skipped silently, and a return ends the line.
                foreach (KeyValuePair<eKeywords, String> pair in keyValuePair)
                {
                    //Store in structure if data is either SCRIPT, STATE, RES AND FRAMERATE
                    if (pointer.LastKeyword == eKeywords.NA)
                    {
                        // While nothing has been accepted yet (LastKeyword still NA), only a
                        // Script pair with one of the four script types is allowed; anything else
                        // aborts the line.
                        if (pair.Key == eKeywords.Script)
                        {
                            // Script type values are compared case-insensitively, so "bus", "BUS"
                            // and "Bus" all select Bus.
                            if (pair.Value.ToLower() == eScriptType.Bus.ToString().ToLower())
                            {
                                pointer.ScriptType = eScriptType.Bus;
                                pointer.LastKeyword = eKeywords.Script;
                            }
                            else if (pair.Value.ToLower() == eScriptType.Sys.ToString().ToLower())
                            {
                                pointer.ScriptType = eScriptType.Sys;
                                pointer.LastKeyword = eKeywords.Script;
                            }
                            else if (pair.Value.ToLower() == eScriptType.MasterArbitration.ToString().ToLower())
                            {
                                pointer.ScriptType = eScriptType.MasterArbitration;
                                pointer.LastKeyword = eKeywords.Script;
                            }
                            else if (pair.Value.ToLower() == eScriptType.Loop.ToString().ToLower())
                            {
                                pointer.ScriptType = eScriptType.Loop;
                                pointer.LastKeyword = eKeywords.Script;
                            }
                            else
                                return;
                        }
                        else
                            return;
                    }
                    else if (pointer.ScriptType == eScriptType.Loop)
                    {
                        // Loop keys must arrive in the order Script, LoopCount, Freq, Factor,
                        // because each check requires the previous keyword. A pair out of that
                        // order is ignored without aborting.
                        if (pair.Key == eKeywords.LoopCount && pointer.LastKeyword == eKeywords.Script)
                        {
                            int loopCount;
                            if (int.TryParse(pair.Value, out loopCount) == false)
                                return;

                            // Counts outside 1..255 fall back to 1; for example LoopCount:300 or
                            // LoopCount:0 gives DataCount 1, while LoopCount:12 gives 12.
                            if (loopCount >= 1 && loopCount <= 255)
                                pointer.DataCount = loopCount;
                            else
                                pointer.DataCount = 1;

                            pointer.LastKeyword = eKeywords.LoopCount;
                        }
                        else if (pair.Key == eKeywords.Freq && pointer.LastKeyword == eKeywords.LoopCount)
                        {
                            // Parses straight into the pointer field, so a non-numeric Freq leaves
                            // 0 there and ends the line.
                            if (int.TryParse(pair.Value, out pointer.Freq) == false)
                                return;

                            pointer.LastKeyword = eKeywords.Freq;
                        }
                        else if (pair.Key == eKeywords.Factor && pointer.LastKeyword == eKeywords.Freq)
                        {
                            if (int.TryParse(pair.Value, out pointer.Factor) == false)
                                return;

                            pointer.LastKeyword = eKeywords.Factor;
                        }
                    }
                    else if (pointer.LastKeyword == eKeywords.Script &&
                            pointer.ScriptType == eScriptType.Bus && pair.Key == eKeywords.Command)
                    {
                        // Values of one or two characters are taken as a hex command code, e.g.
                        // "0C" gives 12 and "11" gives 17. Longer values are matched by command
                        // name instead.
                        if (pair.Value.Length <= 2)
                        {
                            // Parsing uses the current culture with HexNumber; a failure such as
                            // "ZZ" aborts the line with LastKeyword still Script.
                            if (!int.TryParse(
                                pair.Value, NumberStyles.HexNumber,
                                CultureInfo.CurrentCulture, out pointer.Command))
                                return;

                            // The transfer type and data flag come from ProtocolInfoRepository
                            // keyed by the numeric command. CommandType is not set on this path,
                            // only on the named path below.
                            pointer.TransferType = 
                                ProtocolInfoRepository.GetCommandInfo(
                                    pointer.Command
                                    ).TransferType;

                            pointer.hasData =
                                ProtocolInfoRepository.GetCommandInfo(
                                    pointer.Command
                                    ).HasData;

                            pointer.LastKeyword = eKeywords.Command;
                        }
                        else
                        {
                            // Case-insensitive name match against the filtered command list. If no
                            // name matches, LastKeyword stays Script and the following Bus pairs
                            // fall through to the Error branch at the end.
                            foreach (eCMDTYPE cmd in commandList)
                            {
                                if (cmd.ToString().ToLower() == pair.Value.ToLower())
                                {
                                    pointer.Command = (int)cmd;
                                    pointer.CommandType = cmd;
                                    pointer.TransferType = 
                                        ProtocolInfoRepository.GetCommandInfo(
                                            pointer.Command
                                            ).TransferType;
                                    pointer.hasData =
                                        ProtocolInfoRepository.GetCommandInfo(
                                            pointer.Command
                                            ).HasData;
                                    pointer.LastKeyword = eKeywords.Command;
                                }
                            }
                        }
                    }
                    else if (pointer.ScriptType == eScriptType.Sys)
                    {
                        // This check is a separate if, not part of the chain below, so Sys keys
                        // are accepted in any order. LastKeyword becomes whichever Sys key came
                        // last.
                        if (pair.Key == eKeywords.tCO)
                        {
                            if (double.TryParse(pair.Value, out pointer.tCO) == false)
                                return;

                            pointer.LastKeyword = eKeywords.tCO;
                        }

                        if (pair.Key == eKeywords.Freq)
                        {
                            if (int.TryParse(pair.Value, out pointer.Freq) == false)
                                return;

                            pointer.LastKeyword = eKeywords.Freq;
                        }
                        else if (pair.Key == eKeywords.Volt)
                        {
                            // Volt is parsed as a double, e.g. "1.8", using the current culture's
                            // number format.
                            if (double.TryParse(pair.Value, out pointer.volt) == false)
                                return;

                            pointer.LastKeyword = eKeywords.Volt;
                        }
                        else if (pair.Key == eKeywords.tDC)
                        {
                            if (int.TryParse(pair.Value, out pointer.tDC) == false)
                                return;

                            pointer.LastKeyword = eKeywords.tDC;
                        }
                        else if (pair.Key == eKeywords.tIMG)
                        {
                            // Splits a value such as "100us" into digits "100" and unit letters
                            // "us". A value with no letters fails to match, leaving empty groups
                            // that make the TryParse below fail.
                            Regex rx = new Regex(@"(\d+)([a-zA-Z]+)");
                            Match ma = rx.Match(pair.Value.Trim());

                            String strTimg = ma.Groups[1].Value;
                            String strRes = ma.Groups[2].Value;

                            if (int.TryParse(strTimg, out pointer.tIMG) == false)
                                return;

                            // The unit must name an eImgRes member; on a mismatch, GetResFromVal
                            // sets res to eImgRes.res and the line ends.
                            if (GetResFromVal(strRes, ref pointer.res) == false)
                                return;

                            pointer.LastKeyword = eKeywords.tIMG;
                        }
                    }
                    else if (pointer.ScriptType == eScriptType.MasterArbitration)
                    {
                        // Master arbitration keys are accepted in any order; Priority,
                        // MasterArbitrationType and EnableMasterArbitration are stored as raw
                        // strings without validation.
                        if (pair.Key == eKeywords.Priority)
                        {
                            pointer.Priority = pair.Value.ToString();
                            pointer.LastKeyword = eKeywords.Priority;
                        }
                        else if (pair.Key == eKeywords.MasterArbitrationType)
                        {
                            pointer.MasterArbitrationType = pair.Value.ToString();
                            pointer.LastKeyword = eKeywords.MasterArbitrationType;
                        }
                        else if (pair.Key == eKeywords.NonBOMReqTime)
                        {
                            // Same digits-plus-unit split as tIMG, e.g. "20us" gives NonBOMReqTime
                            // 20 and resolves "us" into pointer.res.
                            Regex rx = new Regex(@"(\d+)([a-zA-Z]+)");
                            Match ma = rx.Match(pair.Value.Trim());

                            String strNonBOMReqTime = ma.Groups[1].Value;
                            String strRes = ma.Groups[2].Value;

                            if (int.TryParse(strNonBOMReqTime, out pointer.NonBOMReqTime) == false)
                                return;

                            if (GetResFromVal(strRes, ref pointer.res) == false)
                                return;

                            pointer.LastKeyword = eKeywords.NonBOMReqTime;
                        }
                        else if (pair.Key == eKeywords.SClkReleaseTime)
                        {
                            // Same split as above; a recognised unit is written into the shared
                            // pointer.res field.
                            Regex rx = new Regex(@"(\d+)([a-zA-Z]+)");
                            Match ma = rx.Match(pair.Value.Trim());

                            String strSClkReleaseTime = ma.Groups[1].Value;
                            String strRes = ma.Groups[2].Value;

                            if (int.TryParse(strSClkReleaseTime, out pointer.SClkReleaseTime) == false)
                                return;

                            if (GetResFromVal(strRes, ref pointer.res) == false)
                                return;

                            pointer.LastKeyword = eKeywords.SClkReleaseTime;
                        }
                        else if (pair.Key == eKeywords.EnableMasterArbitration)
                        {
                            pointer.EnableMasterArbitration = pair.Value.ToString();
                            pointer.LastKeyword = eKeywords.EnableMasterArbitration;
                        }
                        else if (pair.Key == eKeywords.ArbitrationReqTime)
                        {
                            // Only the digit group is parsed here, e.g. "12us" gives ArbReqTime
                            // 12; pointer.res is not touched.
                            Regex rx = new Regex(@"(\d+)([a-zA-Z]+)");
                            Match ma = rx.Match(pair.Value.Trim());

                            String strArbReqTime = ma.Groups[1].Value;
                            String strRes = ma.Groups[2].Value;

                            if (int.TryParse(strArbReqTime, out pointer.ArbReqTime) == false)
                                return;
                            pointer.LastKeyword = eKeywords.ArbitrationReqTime;
                        }
                        else if (pair.Key == eKeywords.ReadLatency)
                        {
                            // ReadLatency takes a plain integer with no unit suffix.
                            if (int.TryParse(pair.Value, out pointer.ReadLatency) == false)
                                return;

                            pointer.LastKeyword = eKeywords.ReadLatency;
                        }
                    }
                    else if (pointer.LastKeyword == eKeywords.Command)
                    {
                        // The pair right after Command is stored by position and its key is
                        // ignored. Commands 9, 6 and 7 take it as a MID, all others as a slave
                        // address.
                        if (pointer.Command == 9 || pointer.Command == 6 || pointer.Command == 7)
                        {
                            pointer.Mid = pair.Value;
                            pointer.LastKeyword = eKeywords.MID;
                        }
                        else
                        {
                            pointer.SlaveAddress = pair.Value;
                            pointer.LastKeyword = eKeywords.Slave;
                        }
                    }
                    else if (pointer.LastKeyword == eKeywords.Slave || pointer.LastKeyword == eKeywords.MID)
                    {
                        // Commands 0, 12, 13 and 14 expect a byte count next. Commands 17 and 5
                        // expect data, and commands 6, 7, 15 and 16 expect a register address. For
                        // any other command except 9 and 10, only an Error key is accepted here.
                        if (pointer.Command == 0 || pointer.Command == 12 || pointer.Command == 13 || pointer.Command == 14)
                        {
                            //If ByteCount is found in protocol language when command is read..,
                            //                                       write..,              Extended Read.., Extended Write 
                            //then increment data count accordingly;
                            pointer.ByteCount = pair.Value;

                            // For read transfers that carry data, DataCount is the byte count plus
                            // one; ByteCount:3 gives 4, and an unparsable value gives 0 + 1 = 1.
                            if (pointer.TransferType == eTransferType.Read || pointer.TransferType == eTransferType.RegisterRead)
                            {
                                if (pointer.hasData)
                                {
                                    int count = 0;
                                    int.TryParse(pair.Value, out count);
                                    pointer.DataCount = count + 1;
                                }
                            }
                            pointer.LastKeyword = eKeywords.ByteCount;
                        }
                        else if (pointer.Command == 17 || pointer.Command == 5)
                        {
                            pointer.Data = pair.Value;
                            pointer.LastKeyword = eKeywords.Data;
                        }
                        else if (pointer.Command == 6 || pointer.Command == 7 || pointer.Command == 15 || pointer.Command == 16)
                        {                            
                            pointer.RegAddress = pair.Value;
                            pointer.LastKeyword = eKeywords.Register;
                        }
                        else if (pointer.Command != 10 && pointer.Command != 9)
                        {
                            if (pair.Key == eKeywords.Error)
                            {
                                pointer.Error = pair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                    }
                    else if (pointer.LastKeyword == eKeywords.ByteCount)
                    {
                        // The pair after ByteCount is taken as the register address whatever its
                        // key is.
                        pointer.RegAddress = pair.Value;
                        pointer.LastKeyword = eKeywords.Register;
                    }
                    else if (pointer.LastKeyword == eKeywords.Register && pair.Key == eKeywords.Data)
                    {                        
                        pointer.Data = pair.Value;
                        pointer.LastKeyword = eKeywords.Data;
                    }
                    else if (pointer.LastKeyword == eKeywords.Register && pair.Key == eKeywords.DataCount)
                    {
                        // A non-numeric DataCount leaves 0 in the field and keeps LastKeyword at
                        // Register, so a later Error pair is still accepted.
                        if (int.TryParse(pair.Value, out pointer.DataCount))
                            pointer.LastKeyword = eKeywords.DataCount;                        
                    }
                    else if (pointer.LastKeyword == eKeywords.Register && pair.Key == eKeywords.Error)
                    {
                        pointer.Error = pair.Value;
                        pointer.LastKeyword = eKeywords.Error;
                    }
                    else if(pointer.LastKeyword == eKeywords.DataCount)
                    {
                        if (pair.Key == eKeywords.Error)
                        {
                            pointer.Error = pair.Value;
                            pointer.LastKeyword = eKeywords.Error;
                        }
                    }
                    else if (pointer.LastKeyword == eKeywords.Data)
                    {
                        if (pair.Key == eKeywords.Error)
                        {
                            pointer.Error = pair.Value;
                            pointer.LastKeyword = eKeywords.Error;
                        }
                    }
                    else if (pair.Key == eKeywords.Error)
                    {
                        // Fallback for any other state: only an Error key is stored and everything
                        // else is ignored.
                        pointer.Error = pair.Value;
                        pointer.LastKeyword = eKeywords.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Method to get next keyword to request
        /// </summary>
        /// <returns>Keyword that user should enter next</returns>
        public eKeywords GetNextKeyword(string line, ref Pointer pointer)
        {
            // The pointer is rebuilt from this line first, so the answer depends only on this
            // line's content.
            StructuralAnalysis(line, ref pointer);

            // For Bus scripts the next keyword follows the same command groupings used by
            // StructuralAnalysis for storing values.
            if (pointer.ScriptType == eScriptType.Bus)
            {
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.Command;
                }
                else if (pointer.LastKeyword == eKeywords.Command)
                {
                    if ((pointer.Command == 9) || (pointer.Command == 6) || (pointer.Command == 7))
                    {
                        return eKeywords.MID;
                    }
                    else if (pointer.Command == 8)
                    {
                        // Command 8 takes no further keywords after the command itself.
                        return eKeywords.NA;
                    }
                    else
                    {
                        return eKeywords.Slave;
                    }
                }
                else if (pointer.LastKeyword == eKeywords.Slave || pointer.LastKeyword == eKeywords.MID)
                {
                    if (pointer.Command == 0 || pointer.Command == 12 || pointer.Command == 13 || pointer.Command == 14)
                    {
                        return eKeywords.ByteCount;
                    }
                    else if (pointer.Command == 17 || pointer.Command == 5)
                    {
                        return eKeywords.Data;
                    }
                    else if (pointer.Command == 7 || pointer.Command == 6 || pointer.Command == 15 || pointer.Command == 16)
                    {
                        return eKeywords.Register;
                    }
                    else
                    {
                        return eKeywords.Error;
                    }
                }
                else if (pointer.LastKeyword == eKeywords.ByteCount)
                {
                    return eKeywords.Register;
                }
                else if (pointer.LastKeyword == eKeywords.Register)
                {
                    // Command 6 goes straight to Error after its register. Reads with data also go
                    // to Error, and writes with data go to Data. Cases not covered here drop to
                    // the final NA.
                    if (pointer.Command == 6)
                    {
                        return eKeywords.Error;
                    }
                    else if (pointer.TransferType == eTransferType.Read || pointer.TransferType == eTransferType.RegisterRead)
                    {
                        if (pointer.hasData == true)
                        {
                            return eKeywords.Error;
                        }
                    }
                    else if (pointer.TransferType == eTransferType.Write)
                    {
                        if (pointer.hasData == true)
                        {
                            return eKeywords.Data;
                        }
                    }
                    else if (pointer.TransferType == eTransferType.AUTHENTICATE || pointer.TransferType == eTransferType.MOH)
                    {
                        return eKeywords.Error;
                    }
                }
                else if (pointer.LastKeyword == eKeywords.DataCount)
                {
                    return eKeywords.Error;
                }
                else if (pointer.LastKeyword == eKeywords.Data)
                {
                    return eKeywords.Error;
                }
            }

            //Voltage
            else if (pointer.ScriptType == eScriptType.Sys)
            {
                var hasSlowDevice = false;

                // Any External master at low_speed voltage adds a Volt step to the Sys sequence;
                // the search stops at the first such master.
                foreach (NodeStructure master in SPMIHostInterface.GetDeviceList(eNodeType.Master))
                {
                    if (master.DeviceType == eDeviceType.External && master.VoltLevel == eVoltageLevel.low_speed)
                    {
                        hasSlowDevice = true;
                        break;
                    }
                }

                // A low-speed External master adds Volt between Freq and tCO.
                if (hasSlowDevice)
                {
                    // Freq is checked by value before LastKeyword, so a line whose Freq is missing
                    // or 0 always asks for Freq again.
                    if (pointer.Freq == 0)
                    {
                        return eKeywords.Freq;
                    }
                    else if (pointer.LastKeyword == eKeywords.Freq)
                    {
                        return eKeywords.Volt;
                    }
                    else if (pointer.LastKeyword == eKeywords.Volt)
                    {
                        return eKeywords.tCO;
                    }
                    else if (pointer.LastKeyword == eKeywords.tCO)
                    {
                        return eKeywords.tDC;
                    }
                    else if (pointer.LastKeyword == eKeywords.tDC)
                    {
                        return eKeywords.tIMG;
                    }
                }
                else
                {
                    if (pointer.Freq == 0)
                    {
                        return eKeywords.Freq;
                    }
                    else if (pointer.LastKeyword == eKeywords.Freq)
                    {
                        return eKeywords.tCO;
                    }
                    else if (pointer.LastKeyword == eKeywords.tCO)
                    {
                        return eKeywords.tDC;
                    }
                    else if (pointer.LastKeyword == eKeywords.tDC)
                    {
                        return eKeywords.tIMG;
                    }
                }
            }
            else if (pointer.ScriptType == eScriptType.MasterArbitration)
            {
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.Priority;
                }
                else if (pointer.LastKeyword == eKeywords.Priority)
                {
                    return eKeywords.MasterArbitrationType;
                }
                else if (pointer.LastKeyword == eKeywords.MasterArbitrationType)
                {
                    // Compared case-insensitively. Method1 skips the timing keywords, Method2 asks
                    // for NonBOMReqTime and Method3 for SClkReleaseTime; any other value drops to
                    // NA.
                    if(pointer.MasterArbitrationType.ToLower() == "method1")
                        return eKeywords.EnableMasterArbitration;
                    else if(pointer.MasterArbitrationType.ToLower() == "method2")
                        return eKeywords.NonBOMReqTime;
                    else if(pointer.MasterArbitrationType.ToLower() == "method3")
                        return eKeywords.SClkReleaseTime;
                }
                else if (pointer.LastKeyword == eKeywords.NonBOMReqTime)
                {
                    return eKeywords.EnableMasterArbitration;
                }
                else if (pointer.LastKeyword == eKeywords.SClkReleaseTime)
                {
                    return eKeywords.EnableMasterArbitration;
                }
                else if (pointer.LastKeyword == eKeywords.EnableMasterArbitration)
                {
                    return eKeywords.ArbitrationReqTime;
                }
                else if (pointer.LastKeyword == eKeywords.ArbitrationReqTime)
                {
                    // After ReadLatency no case matches, so the sequence ends with NA.
                    return eKeywords.ReadLatency;
                }
            }
            else if (pointer.ScriptType == eScriptType.Loop)
            {
                // Loop scripts ask for LoopCount, Freq, then Factor, and return NA once Factor is
                // given.
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.LoopCount;
                }
                else if (pointer.LastKeyword == eKeywords.LoopCount)
                {
                    return eKeywords.Freq;
                }
                else if (pointer.LastKeyword == eKeywords.Freq)
                {
                    return eKeywords.Factor;
                }
            }

            // Reached when the state has no follow-up keyword, including an unparsed line where
            // ScriptType matches none of the branches above.
            return eKeywords.NA;
        }

        /// <summary>
        /// Builds the list of values to offer for a keyword; keywords without a case here get an
        /// empty list.
        /// </summary>
        public List<string> GetAvailableOptionFromKeyWord(eKeywords keyword, Pointer pointer)
        {
            List<String> list = new List<String>();
            if (keyword == eKeywords.Script)
            {
                list.Add("BUS");
                list.Add("SYS");
                list.Add("MasterArbitration");
                list.Add("Loop");
            }
            else if (keyword == eKeywords.Volt)
            {
                list.Add("1.2");
                list.Add("1.8");
            }
            else if (keyword == eKeywords.Command)
            {
                // Offers every filtered command name except DEFAULT.
                list = (commandList.Where(obj => obj != eCMDTYPE.DEFAULT).Select(obj => obj.ToString())).ToList();
            }
            else if (keyword == eKeywords.Error)
            {
                // "D" is offered only for Write transfers, "C" always, "A" for the listed command
                // types, and "S" when the first master runs in Multiple mode. CommandType is only
                // set when the command was given by name.
                if (pointer.TransferType == eTransferType.Write)
                {
                    list.Add("D");
                }
                list.Add("C");

                if (pointer.CommandType == eCMDTYPE.DEFAULT ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_READ ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_WRITE_LONG ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_READ_LONG ||
                    pointer.CommandType == eCMDTYPE.MASTER_WRITE ||
                    pointer.CommandType == eCMDTYPE.MASTER_READ)
                {
                    list.Add("A");
                }

                // Only the first master in the returned list decides whether "S" is offered; an
                // empty list adds nothing.
                NodeStructure[] master = SPMIHostInterface.GetDeviceList(eNodeType.Master);
                if (master.Length > 0)
                {
                    if (master[0].MasterMode == eMasterMode.Multiple)
                    {
                        list.Add("S");
                    }
                }
            }
            else if (keyword == eKeywords.Priority)
            {
                list.Add("Primary");
                list.Add("Secondary");
            }
            else if (keyword == eKeywords.MasterArbitrationType)
            {
                list.Add("Method1");
                list.Add("Method2");
                list.Add("Method3");
            }
            else if (keyword == eKeywords.EnableMasterArbitration)
            {
                list.Add("True");
                list.Add("False");
            }
            else if (keyword == eKeywords.ArbitrationReqTime)
            {
                // Produces 64 entries, "1us" through "64us".
                for (int i = 1; i <= 64; i++)
                {
                    list.Add(i + "us");
                }
            }
            return list;
        }

        /// <summary>
        /// Method to extract key/value pairs in the given line
        /// </summary>
        /// <param name="line"> Line to analyze </param>
        /// <param name="keyValuePair"> Dictionary variable </param>
        /// <returns> Success of failure </returns>
        private bool GetKeyValuePair(string line, ref Dictionary<eKeywords, String> keyValuePair)
        {
            // Filled by GetTokenValuePair; it stays null if that call fails.
            Dictionary<string, string> tokenValuePair = null;

            if (GetTokenValuePair(line, ref tokenValuePair))
            {
                keyValuePair = new Dictionary<eKeywords, string>();

                foreach (KeyValuePair<string, string> pair in tokenValuePair)
                {
                    // Node is only an initial value for the ref argument and is overwritten when
                    // the token matches.
                    eKeywords keyword = eKeywords.Node;
                    if (GetKeywordFromToken(pair.Key, ref keyword))
                    {
                        // Two tokens that differ only in case, such as "freq:1 FREQ:2", map to the
                        // same keyword and fail the whole line.
                        if (keyValuePair.ContainsKey(keyword))
                            return false;
                        keyValuePair.Add(keyword, pair.Value);
                    }
                    else
                    {
                        // One unknown token rejects the whole line, so a line like "Script:BUS
                        // Foo:1" yields no pairs.
                        return false;
                    }
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Method to get key/value pair string from a line
        /// </summary>
        /// <param name="line"> Line to analyze </param>
        /// <param name="tokenValuePair"> Dictionary variable </param>
        /// <returns> Success of failure </returns>
        private bool GetTokenValuePair(string line, ref Dictionary<string, string> tokenValuePair)
        {
            try
            {
                if (line != null)
                {
                    // Tabs are removed rather than replaced with spaces, so "Script:\tBUS" becomes
                    // "Script:BUS".
                    line = Regex.Replace(line, @"\t", ""); // remove tab character

                    //Put key/value in a specific class
                    tokenValuePair = line.Split(' ')
                     .Select(x => x.Split(':'))
                     .Where(x => x.Length == 2)
                     .ToDictionary(x => x.First(), x => x.Last());
                    // Pieces without exactly one colon are dropped, e.g. "a:b:c" or "word".
                    // Repeating the exact same token makes ToDictionary throw, which the catch
                    // turns into false.
                    return true;
                }
                // A null line counts as a failure, while an empty string gives an empty dictionary
                // and true.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Method to get eKeyword class value from string
        /// </summary>
        /// <param name="token"> Word to analyze </param>
        /// <param name="keyword"> eKeyword class variable </param>
        /// <returns> Success or failure </returns>
        private bool GetKeywordFromToken(string token, ref eKeywords keyword)
        {
            // Linear search over the parallel lists; the token is lower-cased and compared with
            // the pre-lowered names.
            for (int i = 0; i < keywordList.Count; i++)
            {
                if (token.ToLower() == keywordStringList[i])
                {
                    keyword = keywordList[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches a unit string to an eImgRes name case-insensitively, writing the match into res.
        /// </summary>
        private bool GetResFromVal(string strRes, ref eImgRes res)
        {
            for (int i = 0; i < resList.Count; i++)
            {
                if (strRes.ToLower() == resList[i].ToString().ToLower())
                {
                    res = resList[i];
                    return true;
                }
            }

            // On failure res is still overwritten with eImgRes.res, so the caller's previous
            // resolution is lost.
            res = eImgRes.res;
            return false;
        }
    }
}
