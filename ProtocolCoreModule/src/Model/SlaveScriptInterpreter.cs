/*
 * Parses one line of slave-script text made of space-separated key:value tokens, walks the
 * recognized keywords through a state machine for each script type to fill a Pointer, and reports
 * which keyword and which option strings may come next. StructuralAnalysis uses the private
 * helpers to turn the line into tokens and then into eKeywords, and it rebuilds the pointer from
 * scratch on each successful parse. GetNextKeyword calls it and maps the pointer's final step to
 * the keyword that follows, and GetAvailableOptionFromKeyWord supplies candidate values for that
 * keyword. The enum-derived lists built in the constructor are shared by all of these, and the
 * option lookup for Response can later narrow SlaveTypeList. Three Script values are handled: Bus,
 * Sys and RegisterAccess.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProtocolCoreModule.Model
{
    public class SlaveScriptInterpreter : IScriptInterpreter
    {
        #region Private Field
        /// <summary>
        /// Lowercased names of every eKeywords value, kept index-aligned with keywordList so
        /// GetKeywordFromToken can match a lowercased token by position and return the enum value
        /// at the same index.
        /// </summary>
        private List<string> keywordStringList;
        private List<eKeywords> keywordList;
        /// <summary>
        /// Values of eImgRes, read in this file only by GetResFromVal.
        /// </summary>
        private List<eImgRes> resList;
        /// <summary>
        /// Response values that StructuralAnalysis accepts and that are offered for Response; this
        /// list starts without Interrrupt and may later be replaced by one that also lacks Request.
        /// </summary>
        private List<eSlaveType> SlaveTypeList;
        /// <summary>
        /// Commands that can be matched by name and offered as options; built without
        /// EXT_REG_RESERVED, DDB_MA_R and TRFR_BUS_OWNERSHIP.
        /// </summary>
        private List<eCMDTYPE> commandList;
        private List<eArbitration> arbitrationList;
        #endregion
        #region Public Field
        /// <summary>
        /// Keyword of the last pair on the most recently parsed line, set even when the pointer's
        /// state machine did not accept that pair, so it can differ from pointer.LastKeyword.
        /// </summary>
        public eKeywords _lastKeyword = eKeywords.NA;
        #endregion
        #region ######  CONSTRUCTOR  ######
        public SlaveScriptInterpreter()
        {
            // Both lists come from Enum.GetValues in the same order, which keeps their indexes
            // paired.
            keywordStringList = Enum.GetValues(typeof(eKeywords)).Cast<eKeywords>().Select(obj => obj.ToString().ToLower()).ToList();
            keywordList = Enum.GetValues(typeof(eKeywords)).Cast<eKeywords>().ToList();

            #region init res Element
            resList = Enum.GetValues(typeof(eImgRes)).Cast<eImgRes>().ToList();
            #endregion

            #region init command Element
            commandList = Enum.GetValues(typeof(eCMDTYPE)).Cast<eCMDTYPE>().Where(x => x != eCMDTYPE.EXT_REG_RESERVED).Where(x => x != eCMDTYPE.DDB_MA_R).ToList();
            // Walks backward so that removing an entry does not shift the items still to be
            // checked.
            for (int j = commandList.Count - 1; j >= 0; j--)
            {
                if (commandList[j] == eCMDTYPE.TRFR_BUS_OWNERSHIP)
                    commandList.Remove(commandList[j]);
            }
            #endregion

            #region init SlaveType Element
            // Interrrupt is left out, so a Response value cannot be matched to it by name.
            SlaveTypeList = Enum.GetValues(typeof(eSlaveType)).Cast<eSlaveType>().Where(x => x != eSlaveType.Interrrupt).ToList();
            #endregion

            #region init Arbitration Element
            arbitrationList = Enum.GetValues(typeof(eArbitration)).Cast<eArbitration>().ToList();
            #endregion
        }
        #endregion
        #region ######  Public Function  ######
        /// <summary>
        /// Builds a new list of command names on each call, so changes to it do not reach
        /// commandList.
        /// </summary>
        public List<string> GetCommandlist()
        {
            var list = commandList.Select(a => a.ToString()).ToList();
            return list;
        }
        /// <summary>
        /// Returns the field itself rather than a copy; if GetAvailableOptionFromKeyWord later
        /// replaces the field, a list obtained earlier keeps its old contents.
        /// </summary>
        public List<eSlaveType> GetSlaveTypeList()
        {
            return SlaveTypeList;
        }
        public eKeywords LastKeyword
        {
            get
            {
                return _lastKeyword;
            }
            set
            {
                _lastKeyword = value;
            }
        }
        /// <summary>
        /// If the line cannot be tokenized or holds an unknown or repeated keyword, pointer is left
        /// exactly as passed in; otherwise it is replaced by a new Pointer, so no state carries
        /// over from the previous line. Pairs are processed in order, and each can advance
        /// pointer.LastKeyword by one step. A pair that does not fit the current step is either
        /// ignored or ends the walk, and any fields already set stay.
        /// </summary>
        public void StructuralAnalysis(string line, ref Pointer pointer)
        {
            #region Line Parsing
            Dictionary<eKeywords, string> keyValuePair = new Dictionary<eKeywords, string>();

            if (GetKeyValuePair(line, ref keyValuePair))
            {
                #region Get Last Keyword

                // An empty line parses to zero pairs, which leaves LastKeyword unchanged but still
                // resets pointer to a new instance below.
                if (keyValuePair.Count > 0)
                {
                    // Last() takes the final pair in the dictionary's enumeration order.
                    LastKeyword = keyValuePair.Last().Key;

                }
                #endregion

                #region Construct Pointer
                pointer = new Pointer();

                foreach (var kvPair in keyValuePair)
                {
                    // Only the first pair reaches this branch, as long as a new Pointer starts at
                    // NA. It must be Script with bus, sys or registeraccess in any case; anything
                    // else ends the walk with an empty pointer.
                    if (pointer.LastKeyword == eKeywords.NA)
                    {
                        if (kvPair.Key != eKeywords.Script)
                            break;
                        if (kvPair.Value.ToLower() == "bus")
                        {
                            pointer.ScriptType = eScriptType.Bus;
                            pointer.LastKeyword = eKeywords.Script;
                            pointer.IsRegAccess = false;
                        }
                        else if (kvPair.Value.ToLower() == "sys")
                        {
                            pointer.ScriptType = eScriptType.Sys;
                            pointer.LastKeyword = eKeywords.Script;
                        }
                        else if (kvPair.Value.ToLower() == "registeraccess")
                        {
                            pointer.ScriptType = eScriptType.RegisterAccess;
                            pointer.IsRegAccess = true;
                            pointer.LastKeyword = eKeywords.Script;
                        }
                        else
                            break;
                    }

                    #region CASE_NODE BASIC INST
                    else if (pointer.ScriptType == eScriptType.Sys)
                    {

                        // Sys pairs are taken in any order, and keys other than Volt and tCO are
                        // ignored.
                        if (kvPair.Key == eKeywords.Volt)
                        {
                            // TryParse writes 0 into volt on failure, and the return then leaves
                            // the whole method with the partly filled pointer.
                            if (!double.TryParse(kvPair.Value, out pointer.volt))
                                return;
                            pointer.LastKeyword = eKeywords.Volt;
                        }
                        else if (kvPair.Key == eKeywords.tCO)
                        {
                            if (!double.TryParse(kvPair.Value, out pointer.tCO))
                                return;
                            pointer.LastKeyword = eKeywords.tCO;
                        }
                    }
                    #endregion

                    #region CASE_REGISTER ACCESS INST
                    else if (pointer.ScriptType == eScriptType.RegisterAccess)
                    {
                        // Register may come at any point, but Data is taken only once a Register
                        // has been seen.
                        if (kvPair.Key == eKeywords.Register)
                        {
                            pointer.RegAddress = kvPair.Value;
                            pointer.LastKeyword = eKeywords.Register;
                        }
                        else if ((pointer.LastKeyword == eKeywords.Register) && (kvPair.Key == eKeywords.Data))
                        {
                            pointer.Data = kvPair.Value;
                            pointer.LastKeyword = eKeywords.tCO;
                        }
                    }
                    #endregion

                    #region CASE_BUS INST
                    else
                    {
                        #region Response
                        // From here each step is chosen by pointer.LastKeyword and not by the
                        // pair's key, so several steps take the value of whatever key arrives in
                        // that position.
                        if ((pointer.LastKeyword == eKeywords.Script) && (pointer.ScriptType == eScriptType.Bus))
                        {
                            // Response must come right after Script. If its value names no entry
                            // of SlaveTypeList (compared case-insensitively), the state stays at
                            // Script, and the next pair cannot be another Response, so the walk
                            // stops.
                            if (kvPair.Key != eKeywords.Response)
                                break;

                            foreach (var obj in SlaveTypeList)
                            {
                                if (obj.ToString().ToLower() == kvPair.Value.ToLower())
                                {
                                    pointer.Response = (byte)obj;
                                    pointer.ResponseType = obj;
                                    pointer.LastKeyword = eKeywords.Response;
                                }
                            }
                        }
                        #endregion

                        #region Arbitration
                        else if (pointer.LastKeyword == eKeywords.Response)
                        {
                            // Keys other than DataParity and Arbitration leave the state at
                            // Response, so later pairs are tested against this step again.
                            if (kvPair.Key == eKeywords.DataParity)
                            {
                                // Matches "true" in any case; any other text gives false.
                                pointer.hadDataParity = kvPair.Value.ToLower() == bool.TrueString.ToLower() ? true : false;
                                pointer.LastKeyword = eKeywords.DataParity;
                            }
                            else if (kvPair.Key == eKeywords.Arbitration)
                            {
                                // At most one of the three flags becomes true; a value matching
                                // none of them leaves all three false but still advances to
                                // Arbitration.
                                pointer.A_bit = kvPair.Value.ToLower() == "a_bit" ? true : false;
                                pointer.Sr_bit = kvPair.Value.ToLower() == "sr_bit" ? true : false;
                                pointer.FalseArbitration = kvPair.Value.ToLower() == "false_arbitration" ? true : false;
                                pointer.LastKeyword = eKeywords.Arbitration;
                            }
                        }
                        #endregion

                        #region Command
                        else if (pointer.LastKeyword == eKeywords.Arbitration)
                        {
                            // A value of one or two characters is read as a hex command code, e.g.
                            // "0C" gives 12 and "11" gives 17, and text that is not hex ends the
                            // walk. Longer values are matched by name against commandList, and
                            // CommandType is set only on that name path.
                            if (kvPair.Value.Length <= 2)
                            {
                                if (!int.TryParse(kvPair.Value, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out int cmdCode))
                                    break;

                                pointer.Command = cmdCode;
                                // TransferType and hasData both come from the command info for
                                // this code, and the later ByteCount, Register and Data steps
                                // branch on them.
                                pointer.TransferType = ProtocolInfoRepository.GetCommandInfo(pointer.Command).TransferType;
                                pointer.hasData = ProtocolInfoRepository.GetCommandInfo(pointer.Command).HasData;
                                pointer.LastKeyword = eKeywords.Command;
                            }
                            else
                            {
                                // When no name matches, the state stays at Arbitration, so the
                                // next pair is tried as the command again.
                                foreach (var obj in commandList)
                                {
                                    if (obj.ToString().ToLower() == kvPair.Value.ToLower())
                                    {
                                        pointer.Command = (int)obj;
                                        pointer.CommandType = obj;
                                        pointer.TransferType = ProtocolInfoRepository.GetCommandInfo(pointer.Command).TransferType;
                                        pointer.hasData = ProtocolInfoRepository.GetCommandInfo(pointer.Command).HasData;
                                        pointer.LastKeyword = eKeywords.Command;
                                    }
                                }
                            }
                        }
                        #endregion

                        #region Slave Address or MID
                        else if (pointer.LastKeyword == eKeywords.Command)
                        {
                            // Commands 6, 7 and 9 take a MID in this position, and every other
                            // command takes a slave address; GetNextKeyword uses the same split.
                            if (pointer.Command == 9 || pointer.Command == 6 || pointer.Command == 7)
                            {
                                pointer.Mid = kvPair.Value;
                                pointer.LastKeyword = eKeywords.MID;
                            }
                            else
                            {
                                pointer.SlaveAddress = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Slave;
                            }

                        }
                        #endregion

                        #region ByteCount or Register or Data or Error
                        else if (pointer.LastKeyword == eKeywords.Slave || pointer.LastKeyword == eKeywords.MID)
                        {
                            // Commands 0, 12, 13 and 14 take a byte count here, stored as text;
                            // for a read transfer with data, DataCount is also derived from it,
                            // e.g. "3" gives 4.
                            if ((pointer.Command == 0) || (pointer.Command == 12 || pointer.Command == 13) || pointer.Command == 14)
                            {
                                pointer.ByteCount = kvPair.Value;
                              
                                if (pointer.TransferType == eTransferType.Read || pointer.TransferType == eTransferType.RegisterRead)
                                {
                                    if (pointer.hasData)
                                    {
                                        // A count that does not parse as decimal leaves
                                        // readByteCount at 0, which gives a DataCount of 1.
                                        int readByteCount = 0;
                                        int.TryParse(kvPair.Value, out readByteCount);
                                        pointer.DataCount = readByteCount + 1; /* +1 => Parity byte */
                                    }
                                }
                                pointer.LastKeyword = eKeywords.ByteCount;
                            }
                            else if (pointer.Command == 17 || pointer.Command == 5) // Shutdown, wakeUp
                            {
                                pointer.Data = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Data;
                            }
                            else if (pointer.Command == 6 || pointer.Command == 7 || pointer.Command == 15 || pointer.Command == 16)
                            {
                                // Commands 6, 7, 15 and 16 skip the byte count and take the
                                // register address directly.
                                pointer.RegAddress = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Register;
                            }
                            else if (pointer.Command == 10 || pointer.Command == 9) //CMD type 싱글로 일 때
                            {
                                // For commands 9 and 10 only an Error key is accepted here; any
                                // other key leaves the state unchanged.
                                if (kvPair.Key == eKeywords.Error)
                                {
                                    pointer.Error = kvPair.Value;
                                    pointer.LastKeyword = eKeywords.Error;
                                }
                            }
                            else if (kvPair.Key == eKeywords.Error) // 잘못된 String값일 때
                            {
                                pointer.Error = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                        else if (pointer.LastKeyword == eKeywords.ByteCount)
                        {
                            // The value after a byte count is taken as the register address,
                            // whatever its key.
                            pointer.RegAddress = kvPair.Value;
                            pointer.LastKeyword = eKeywords.Register;
                        }
                        #endregion

                        #region Data or DataCount or Error
                        else if (pointer.LastKeyword == eKeywords.Register)
                        {
                            if (kvPair.Key == eKeywords.Data)
                            {
                                pointer.Data = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Data;
                            }
                            else if (kvPair.Key == eKeywords.DataCount)
                            {
                                // On failure TryParse writes 0 into DataCount, and the state stays
                                // at Register.
                                if (int.TryParse(kvPair.Value, out pointer.DataCount))
                                {
                                    pointer.LastKeyword = eKeywords.DataCount;
                                }
                            }
                            else if (kvPair.Key == eKeywords.Error)
                            {
                                pointer.Error = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                        #endregion

                        #region Postfix TCO or Error
                        else if (pointer.LastKeyword == eKeywords.DataCount)
                        {
                            if (kvPair.Key == eKeywords.Error)
                            {
                                pointer.Error = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                        else if (pointer.LastKeyword == eKeywords.Data)
                        {
                            if (kvPair.Key == eKeywords.Error)
                            {
                                pointer.Error = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                        #endregion
                        else
                        {
                            // States not handled above, such as DataParity, accept only an Error
                            // key.
                            if (kvPair.Key == eKeywords.Error) // 잘못된 String값일 때
                            {
                                pointer.Error = kvPair.Value;
                                pointer.LastKeyword = eKeywords.Error;
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Parses line into pointer through StructuralAnalysis, then returns the keyword expected
        /// after the pointer's current step. NA means nothing more is expected or the state is not
        /// recognized. Because a rejected line leaves pointer untouched, the answer then describes
        /// the pointer that was passed in.
        /// </summary>
        public eKeywords GetNextKeyword(string line, ref Pointer pointer)
        {
            StructuralAnalysis(line, ref pointer);
            // Bus walks Response, then DataParity, the Int chain, or Arbitration, Command, Slave
            // or MID, ByteCount or Register, and then Data or Error. A branch that returns nothing
            // falls through to the NA at the end.
            if (pointer.ScriptType == eScriptType.Bus)
            {
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.Response;
                }

                #region Response 단계
                else if (pointer.LastKeyword == eKeywords.Response)
                {
                    // Request has no further fields. Interrrupt goes on to the Int1 to Int4 chain,
                    // Parity_Error to the parity flag and Normal_Operation to the arbitration flags.
                    if (pointer.Response == (byte)eSlaveType.Parity_Error)
                        return eKeywords.DataParity;
                    else if (pointer.Response == (byte)eSlaveType.Interrrupt)
                        return eKeywords.Int1;
                    else if (pointer.Response == (byte)eSlaveType.Request)
                        return eKeywords.NA;
                    else if (pointer.Response == (byte)eSlaveType.Normal_Operation)
                        return eKeywords.Arbitration;
                }
                #endregion 

                #region Command 단계
                else if (pointer.LastKeyword == eKeywords.Arbitration)
                {
                    // A false arbitration falls through to NA, so no command is asked for.
                    if (pointer.FalseArbitration == false)
                        return eKeywords.Command;
                }
                #endregion

                #region Slave Or MID 단계
                else if (pointer.LastKeyword == eKeywords.Command)
                {
                    if (pointer.Command == 7 || pointer.Command == 6 || pointer.Command == 9)
                        return eKeywords.MID;
                    else
                        return eKeywords.Slave;
                }
                #endregion

                #region ByteCount/Error/Data 단계
                else if (pointer.LastKeyword == eKeywords.Slave || pointer.LastKeyword == eKeywords.MID)
                {
                    // Mirrors the byte-count, data and register groups in StructuralAnalysis;
                    // every other command goes straight to Error.
                    if (pointer.Command == 0 || pointer.Command == 12 || pointer.Command == 13 || pointer.Command == 14)
                    {
                        return eKeywords.ByteCount;
                    }

                    else if (pointer.Command == 17 || pointer.Command == 5)//Shutdown, Wakeup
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
                #endregion

                #region Data or Error 단계
                else if (pointer.LastKeyword == eKeywords.Register)
                {
                    // Command 6 goes to Error. A read transfer with data goes to Error, its
                    // DataCount having been set from the byte count, and a write transfer with
                    // data asks for Data. Any other combination not listed falls through to NA.
                    if (pointer.Command == 6)
                        return eKeywords.Error;
                    if (pointer.TransferType == eTransferType.Read || pointer.TransferType == eTransferType.RegisterRead)
                    {
                        if (pointer.hasData)
                            return eKeywords.Error;
                    }
                    if (pointer.TransferType == eTransferType.Write)
                        if (pointer.hasData)
                            return eKeywords.Data;
                    if (pointer.TransferType == eTransferType.AUTHENTICATE || pointer.TransferType == eTransferType.MOH)
                    {
                        return eKeywords.Error;
                    }
                }
                else if (pointer.LastKeyword == eKeywords.DataCount)
                {
                    return eKeywords.Error;
                }
                else if (pointer.LastKeyword == eKeywords.DataParity)
                {
                    return eKeywords.NA;
                }
                else if (pointer.LastKeyword == eKeywords.Data)
                {
                    return eKeywords.Error;
                }
                #endregion

                #region NA 단계
                else if (pointer.LastKeyword == eKeywords.Int1)
                {
                    // Interrupt fields run Int1 to Int4 in fixed order; after Int4, and for Error
                    // or any other state, the result is NA.
                    return eKeywords.Int2;
                }
                else if (pointer.LastKeyword == eKeywords.Int2)
                {
                    return eKeywords.Int3;
                }
                else if (pointer.LastKeyword == eKeywords.Int3)
                {
                    return eKeywords.Int4;
                }
                else
                {
                    return eKeywords.NA;
                }
                #endregion
            }

            #region Sys 단계
            else if (pointer.ScriptType == eScriptType.Sys)
            {
                // Sys asks for Volt and then tCO; once tCO is set, the result is NA.
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.Volt;
                }
                else if (pointer.LastKeyword == eKeywords.Volt)
                {
                    return eKeywords.tCO;
                }

            }
            #endregion

            #region RegisterAccess
            else if (pointer.ScriptType == eScriptType.RegisterAccess)
            {
                // RegisterAccess asks for Register and then Data; any later state returns NA.
                if (pointer.LastKeyword == eKeywords.Script)
                {
                    return eKeywords.Register;
                }
                else if (pointer.LastKeyword == eKeywords.Register)
                {
                    return eKeywords.Data;
                }
            }
            #endregion

            return eKeywords.NA;
        }
        /// <summary>
        /// Returns the display strings a caller can offer for keyword, and a keyword with no case
        /// here gives an empty list. The pointer is read only for Error.
        /// </summary>
        public List<string> GetAvailableOptionFromKeyWord(eKeywords keyword, Pointer pointer)
        {
            List<string> availableOptionList = new List<string>();

            if (keyword == eKeywords.Script)
            {
                availableOptionList.Add(eScriptType.Bus.ToString());
                availableOptionList.Add(eScriptType.Sys.ToString());
                availableOptionList.Add(eScriptType.RegisterAccess.ToString());
            }
            else if (keyword == eKeywords.Volt)
            {
                // Fixed voltage choices, while StructuralAnalysis accepts any number for Volt.
                availableOptionList.Add("1.2");
                availableOptionList.Add("1.8");
            }
            else if (keyword == eKeywords.Response)
            {
                // Queries the host for master nodes and looks only at the first one; an empty
                // result keeps the current list.
                NodeStructure[] deviceInfo = SPMIHostInterface.GetDeviceList(eNodeType.Master);

                if (deviceInfo.Length != 0 && deviceInfo[0].MasterMode == eMasterMode.Multiple)
                {
                    // This replaces the shared field, not just the returned options. Once a
                    // Multiple-mode master is seen, Request stays out of the list for later
                    // StructuralAnalysis matching and for GetSlaveTypeList until a new interpreter
                    // is built.
                    SlaveTypeList = Enum.GetValues(typeof(eSlaveType)).Cast<eSlaveType>().Where(x => x != eSlaveType.Interrrupt).Where(x => x != eSlaveType.Request).ToList();
                }
                availableOptionList = SlaveTypeList.Select(obj => obj.ToString()).ToList(); ;
            }
            else if (keyword == eKeywords.Arbitration)
            {
                availableOptionList = arbitrationList.Select(obj => obj.ToString()).ToList();
            }

            else if (keyword == eKeywords.Command)
            {
                // DEFAULT can still be matched by name in StructuralAnalysis but is not offered
                // here.
                availableOptionList = commandList.Where(obj => obj != eCMDTYPE.DEFAULT).Select(obj => obj.ToString()).ToList();

            }
            else if (keyword == eKeywords.DataParity)
            {
                // These yield "False" and "True", which the DataParity step compares
                // case-insensitively with bool.TrueString.
                availableOptionList = new List<string>() { bool.FalseString, bool.TrueString };
            }
            else if (keyword == eKeywords.Int1 || keyword == eKeywords.Int2 || keyword == eKeywords.Int3 || keyword == eKeywords.Int4)
            {
                availableOptionList = new List<string>() { bool.FalseString, bool.TrueString };
            }
            else if (keyword == eKeywords.Error)
            {
                // Error options are single letters: D only for write transfers, C always, and A
                // for the listed command types. Since CommandType is set only when the command was
                // given by name, a command given as a hex code does not add A.
                if (pointer.TransferType == eTransferType.Write)
                {
                    availableOptionList.Add("D");
                }

                availableOptionList.Add("C"); // NACK

                if (pointer.CommandType == eCMDTYPE.REG_READ ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_READ ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_WRITE_LONG ||
                    pointer.CommandType == eCMDTYPE.EXT_REG_READ_LONG ||
                    pointer.CommandType == eCMDTYPE.MASTER_WRITE ||
                    pointer.CommandType == eCMDTYPE.MASTER_READ)
                {
                    availableOptionList.Add("A"); // Abort
                }
            }
            return availableOptionList;
        }
        #endregion
        #region ######  Private Function  ######
        /// <summary>
        /// Replaces keyValuePair with a new dictionary that maps each keyword to its raw value. On
        /// failure the dictionary may hold the pairs added so far, but StructuralAnalysis ignores
        /// it in that case.
        /// </summary>
        private bool GetKeyValuePair(string line, ref Dictionary<eKeywords, string> keyValuePair)
        {
            Dictionary<string, string> tokenValuePair = null;
            if (GetTokenValuePair(line, ref tokenValuePair))
            {
                keyValuePair = new Dictionary<eKeywords, string>();
                foreach (var pair in tokenValuePair)
                {
                    // This starting value is overwritten on a match and unused otherwise.
                    eKeywords keyword = eKeywords.Node;
                    if (GetKeywordFromToken(pair.Key, ref keyword))
                    {
                        // A token that maps to no keyword rejects the whole line. Tokens are
                        // matched case-insensitively, so "Script" and "script" map to the same
                        // keyword, and a keyword given twice rejects the line too.
                        if (keyValuePair.ContainsKey(keyword))
                            return false;
                        keyValuePair.Add(keyword, pair.Value);
                    }
                    else
                        return false;
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Strips every tab, splits on single spaces and keeps only pieces with exactly one colon;
        /// e.g. "Script:Bus  Response:Normal_Operation foo a:b:c" gives Script to Bus and Response
        /// to Normal_Operation. Tabs therefore join their neighbours instead of separating them.
        /// ToDictionary throws when the same token text appears twice, which is caught and returned
        /// as false, and an empty line yields an empty dictionary and true.
        /// </summary>
        private bool GetTokenValuePair(string line, ref Dictionary<string, string> tokenValuePair)
        {
            try
            {
                line = System.Text.RegularExpressions.Regex.Replace(line, "\t", "");
                tokenValuePair = line.Split(' ').Select(x => x.Split(':')).Where(x => x.Length == 2).ToDictionary(x => x.First(), x => x.Last());
                return true;
            }
            catch
            {
                return false;
            }
        }
        private bool GetKeywordFromToken(string token, ref eKeywords keyword)
        {
            // Linear search over the paired lists; the token is lowercased, while the stored names
            // already are.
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
        /// Compares strRes case-insensitively with the eImgRes names; when none matches, res is set
        /// to eImgRes.res and false is returned.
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
            res = eImgRes.res;
            return false;
        }

        #endregion
    }
}
