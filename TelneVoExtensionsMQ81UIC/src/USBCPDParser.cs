/*
 * Checks and decodes replies to USB Power Delivery role-swap and VDM discover requests carried in
 * UIC op-code responses. Each parser reads fields of the response arguments through
 * UICOpCode.InterpretBitValFromArgVals, throws IOException for error results, and passes decoded
 * values to an optional callback. VDM discover replies are further split into data objects, whose
 * field names come from a static per-op-code table, and turned into strings. Nothing is stored
 * between calls; the class holds only constants and that fixed table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelneVo.Extensions.UIC_MICOM;
using TelneVo.Library;

namespace TelneVo.Extensions.MQ81_UIC {
    internal class USBCPDParser {
        public enum DataRole : int {
            UFP = 0,
            DFP,
        }

        public enum SOPs : int {
            SOP = 0,
            SOP_P,
            SOP_PP,
        }

        public delegate void ParseRespCallback(UICOpCode uicOpCode, params object[] parsedObjs);

        /// <summary>
        /// Op-code values compared against uicOpCode.OpCode; the three VDM discover values are also
        /// the keys of s_VDMDiscoverDataObjNames.
        /// </summary>
        public const int OpCodeDRSwap = 0b110101;          // 53
        public const int OpCodePRSwap = 0b110110;          // 54
        public const int OpCodeVCONNSwap = 0b110111;       // 55
        public const int OpCodeVDMDiscoverID = 0b1000001;    // 65
        public const int OpCodeVDMDiscoverSVIDs = 0b1000011; // 67
        public const int OpCodeVDMDiscoverModes = 0b1000101; // 69

        /// <summary>
        /// Field names are looked up in successive response arguments, in order. When a reply holds
        /// more objects than names, the last name is reused for every further argument, so SVID and
        /// MODE repeat.
        /// </summary>
        private static Dictionary<int, string[]> s_VDMDiscoverDataObjNames = new Dictionary<int, string[]>() {
            { OpCodeVDMDiscoverID, new string[] { "VDMHeader", "IDHeader", "CertStatVDO", "ProductVDO", "ProductTypeVDO" } },
            { OpCodeVDMDiscoverSVIDs, new string[] { "VDMHeader", "SVID" } },
            { OpCodeVDMDiscoverModes, new string[] { "VDMHeader", "MODE" } },
        };

        /// <summary>
        /// Result 0 and 2 throw; every other Result value, including 1, counts as success and
        /// invokes the callback with no parsed objects.
        /// </summary>
        public static void ParseSwapResp(UICOpCode uicOpCode, int[] respArgVals, ParseRespCallback parseRespCallback) {
            UICOpCodeArg resp = uicOpCode.Resps.ElementAt(0) as UICOpCodeArg;

            switch (UICOpCode.InterpretBitValFromArgVals(resp["Result"], respArgVals)) {
                case 0: throw Exceptions.New<System.IO.IOException>("Request was deferred.");

                case 2: throw Exceptions.New<System.IO.IOException>("Request was rejected from port partner.");
            }

            parseRespCallback?.Invoke(uicOpCode);
        }

        /// <summary>
        /// myDataRole decides which ID-header bits hold the partner's type, and reqSOP decides
        /// whether that type is read as a cable plug.
        /// </summary>
        public static void ParseVDMDiscoverResp(UICOpCode uicOpCode, int[] respArgVals, DataRole myDataRole, SOPs reqSOP, ParseRespCallback parseRespCallback) {
            UICOpCodeArg resp = uicOpCode.Resps.ElementAt(0) as UICOpCodeArg;

            int result = UICOpCode.InterpretBitValFromArgVals(resp["Result"], respArgVals);
            // Only 0 is success; 7 gets its own message, and any other value throws a generic
            // error.
            if (result != 0) {
                if (result == 7) {
                    throw Exceptions.New<System.IO.IOException>("Port partner not responding.");
                }
                throw Exceptions.New<System.IO.IOException>("Unexpected result ({0}) received.", result);
            }

            int cmdType = UICOpCode.InterpretBitValFromArgVals(resp["CMDType"], respArgVals);
            // Only CMDType 1 lets parsing continue; 2 and 3 are refusals from the partner and
            // anything else is treated as illegal.
            switch (cmdType) {
                case 1: break;

                case 2: throw Exceptions.New<System.IO.IOException>("Port partner sent NACK.");

                case 3: throw Exceptions.New<System.IO.IOException>("Port partner sent BUSY.");

                default: throw Exceptions.New<System.IO.IOException>("Illegal response ({0}) received.", cmdType);
            }

            int noDataObj = UICOpCode.InterpretBitValFromArgVals(resp["NoDataObj"], respArgVals);
            // An op code missing from the table throws KeyNotFoundException here, before the
            // switch below is reached.
            string[] dataObjNames = s_VDMDiscoverDataObjNames[uicOpCode.OpCode];
            int i = 1;
            int j = 0;
            List<int> dataObjs = new List<int>();
            UICOpCodeArgBitInfo respInfo;
            int dataObj;

            // NoDataObj becomes a bit budget of 32 bits per object, and each argument read
            // subtracts its BitLength. E.g. NoDataObj 3 gives 96 bits; with 32-bit fields the loop
            // reads VDMHeader, SVID, SVID from arguments 1 to 3 and stops. It also stops when
            // arguments run out, so fewer objects than announced may be collected.
            noDataObj *= 32;
            while (noDataObj > 0) {
                if (i >= uicOpCode.Resps.SafeCount()) break;
                respInfo = (uicOpCode.Resps.ElementAt(i++) as UICOpCodeArg)[dataObjNames[j]];
                dataObj = UICOpCode.InterpretBitValFromArgVals(respInfo, respArgVals);
                dataObjs.Add(dataObj);
                if (j < dataObjNames.Length - 1) j++;
                noDataObj -= respInfo.BitLength;
            }

            if (dataObjs.NullOrEmpty()) {
                throw Exceptions.New<System.IO.IOException>("No data object received.");
            }

            // The first object is the VDM header; dropping it makes index 0 the first payload
            // object.
            dataObjs.RemoveAt(0);
            switch (uicOpCode.OpCode) {
                case OpCodeVDMDiscoverID:
                    DataRole portPartnerRole;
                    int conn;
                    int vendorID;
                    int productID;

                    // Index 2 is read below for the product ID, so at least three objects must
                    // remain after the header.
                    if (dataObjs.Count < 3) {
                        throw Exceptions.New<System.IO.IOException>("Data objects corrupted.");
                    }

                    // The partner always holds the opposite data role to ours.
                    portPartnerRole = (myDataRole == DataRole.UFP) ? DataRole.DFP : DataRole.UFP;
                    // The type field starts at bit 23 when the partner is DFP and at bit 27 when
                    // it is UFP, then goes through GetMasked(3). E.g. a UFP partner whose masked
                    // value is 2 yields "2 = UFP / PDUSB Peripheral".
                    conn = (portPartnerRole == DataRole.DFP) ? (dataObjs[0] >> 23).GetMasked(3) : (dataObjs[0] >> 27).GetMasked(3);
                    vendorID = dataObjs[0].GetMasked(16);
                    // The product ID is the upper 16 bits of the third payload object.
                    productID = (dataObjs[2] >> 16).GetMasked(16);
                    string connStr = $"{conn} = ";
                    // Any reqSOP other than SOP is treated as a cable plug, so the cable table
                    // applies whatever the data role.
                    if (reqSOP != SOPs.SOP) {
                        connStr += "Cable Plug / ";
                        switch (conn) {
                            case 0: connStr += "Undefined"; break;
                            case 3: connStr += "Passive Cable"; break;
                            case 4: connStr += "Active Cable"; break;
                            default: connStr += "Reserved"; break;
                        }
                    } else if (portPartnerRole == DataRole.UFP) {
                        connStr += "UFP / ";
                        switch (conn) {
                            case 0: connStr += "Undefined"; break;
                            case 1: connStr += "PDUSB Hub"; break;
                            case 2: connStr += "PDUSB Peripheral"; break;
                            case 5: connStr += "AMA"; break;
                            default: connStr += "Reserved"; break;
                        }
                    } else {  // DFP
                        connStr += "DFP / ";
                        switch (conn) {
                            case 0: connStr += "Undefined"; break;
                            case 1: connStr += "PDUSB Hub"; break;
                            case 2: connStr += "PDUSB Host"; break;
                            case 3: connStr += "Power Brick"; break;
                            case 4: connStr += "AMC"; break;
                            default: connStr += "Reserved"; break;
                        }
                    }
                    string vendorIDStr = vendorID.HexStringPrefixed0x(16);
                    string productIDStr = productID.HexStringPrefixed0x(16);

                    // The callback receives three strings in this order: type, vendor ID, product
                    // ID.
                    parseRespCallback?.Invoke(uicOpCode, connStr, vendorIDStr, productIDStr);
                    break;

                case OpCodeVDMDiscoverSVIDs:
                    // Each object holds two SVIDs, the first in its upper 16 bits. A zero SVID
                    // only pads the last object, so it is left out.
                    string[] svidStrList =
                        (from _dataObj in dataObjs
                         from _svid in new[] { (_dataObj >> 16).GetMasked(16), _dataObj.GetMasked(16) }
                         where _svid != 0
                         select _svid.HexStringPrefixed0x(16)).ToArray();

                    parseRespCallback?.Invoke(uicOpCode, svidStrList);
                    break;

                case OpCodeVDMDiscoverModes:
                    // Each object after the header is passed whole as one hex string, one string
                    // per mode.
                    string[] modeStrList =
                        (from _dataObj in dataObjs
                         select _dataObj.HexStringPrefixed0x(32)).ToArray();

                    parseRespCallback?.Invoke(uicOpCode, modeStrList);
                    break;

                default:
                    throw Exceptions.Unreachable;
            }
        }
    }
}
