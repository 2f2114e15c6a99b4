/*
 * Encodes host commands as raw byte packets: node descriptors, script uploads, buffer reads and
 * writes, voltage settings and a license block. Each packet starts with 22 header bytes, built by
 * GetHeaderPacket or inline, where byte 0 is the command and bytes 1 and 2 usually hold a
 * little-endian count of the bytes after the header. The script builders walk IScript steps in
 * order and write an index byte before each step record from GetSysBytes, GetSlaveSysBytes or the
 * packet encoders. They then patch the length and add a StartStop packet. Output depends on the
 * voltage code table and on SPMIHostInterface.Version, its master list and
 * SessionConfiguration.Deviceprog at call time.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ProtocolCoreModule.Model
{
    internal static class HardwareFactoryConverter
    {
        private static int seqNum;
        private static byte[] lastSysConfig;
        private static byte[] tempBytes;

        /// <summary>
        /// Maps a voltage, held as a double, to the one-byte code used in descriptors and Sys
        /// steps. A lookup matches only an exact double, so a key has to come from a literal or a
        /// parsed string such as "1.2". An arithmetic result like 1.1 + 0.1 evaluates to
        /// 1.2000000000000002 and misses the 1.2 key. The indexer throws KeyNotFoundException on a
        /// miss, which is why several callers check first or fall back to the 1.8 entry.
        /// </summary>
        private static Dictionary<double, byte> voltageLookup = new Dictionary<double, byte>();

        private static byte slaveNode = 1;

        private static double prevHighTime = 0;

        /// <summary>
        /// Fills 24 entries, 1.0 to 3.3 in steps of 0.1, each with a fixed code byte, and the codes
        /// rise with the voltage. Callers that fall back on a miss read the 1.8 entry, so that key
        /// has to stay in the table.
        /// </summary>
        static HardwareFactoryConverter()
        {
            voltageLookup.Add(1d, 0x49);
            voltageLookup.Add(1.1, 0x5D);
            voltageLookup.Add(1.2, 0x71);
            voltageLookup.Add(1.3, 0x83);
            voltageLookup.Add(1.4, 0x8D);
            voltageLookup.Add(1.5, 0x97);
            voltageLookup.Add(1.6, 0xA1);
            voltageLookup.Add(1.7, 0xAB);
            voltageLookup.Add(1.8, 0xB5);
            voltageLookup.Add(1.9, 0xBF);
            voltageLookup.Add(2.0, 0xC5);
            voltageLookup.Add(2.1, 0xC9);
            voltageLookup.Add(2.2, 0xCC);
            voltageLookup.Add(2.3, 0xCF);
            voltageLookup.Add(2.4, 0xD3);
            voltageLookup.Add(2.5, 0xD6);
            voltageLookup.Add(2.6, 0xD9);
            voltageLookup.Add(2.7, 0xDD);
            voltageLookup.Add(2.8, 0xE0);
            voltageLookup.Add(2.9, 0xE4);
            voltageLookup.Add(3.0, 0xE7);
            voltageLookup.Add(3.1, 0xEA);
            voltageLookup.Add(3.2, 0xEE);
            voltageLookup.Add(3.3, 0xF1);
        }

        /// <summary>
        /// Builds a 24-byte command-0x05 packet: the command byte, twenty zeros, a flag byte at
        /// index 21 (0x02 when isEnabled, else 0x00) and two trailing zeros.
        /// </summary>
        public static byte[] GetHardwareResetPacket(bool isEnabled)
        {
            List<byte> data = new List<byte>();
            data.Add(0x05);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (isEnabled)
            {
                data.Add(0x02);
            }
            else
            {
                data.Add(0x00);
            }
            data.Add(0x00);
            data.Add(0x00);

            // Byte 1 is patched last with the count of bytes beyond the first 22, here 24 - 22 =
            // 2, and byte 2 stays 0.
            data[1] = Convert.ToByte(data.Count() - 22);

            return data.ToArray();
        }

        /// <summary>
        /// Builds the master script as one or more packets, each a MasterScript header plus step
        /// records and each followed by its own StartStop packet. Steps before a Loop collect in
        /// scriptBytes and the Loop copies them into the packet. Steps after the last Loop are
        /// flushed at the end. Returns an empty list when no step bytes were produced.
        /// </summary>
        public static List<byte[]> GetMasterScriptBytes(IScript[] scriptList)
        {
            List<byte[]> result = new List<byte[]>();
            List<byte> temp = new List<byte>();
            List<byte> scriptBytes = new List<byte>();
            // Numbers the records and keeps counting across the chunks a frequency loop produces.
            // Convert.ToByte throws OverflowException once it passes 255.
            int index = 0;
            // The header's bytes 1 and 2 stay zero until the packet is sealed with its length.
            temp.AddRange(GetHeaderPacket(HeaderType.MasterScript, 0x00));

            foreach (IScript script in scriptList)
            {
                if (script.ScriptType == eScriptType.Sys)
                {
                    // Each Sys record is one index byte plus the 22 bytes from GetSysBytes, 23
                    // bytes per step.
                    scriptBytes.Add(Convert.ToByte(index));
                    scriptBytes.AddRange(GetSysBytes(script));
                    index++;
                }
                else if (script.ScriptType == eScriptType.MasterArbitration)
                {
                    // Master arbitration records carry index 0 and do not advance the counter, so
                    // the next numbered step reuses the current index.
                    scriptBytes.Add(0x00);
                    scriptBytes.AddRange(GetSysBytes(script));
                }
                else if (script.ScriptType == eScriptType.Bus)
                {
                    // A Bus step that is not a MasterMessageCreator gets no bytes from
                    // GetMasterPacketBytes, which leaves a bare index byte in the script.
                    scriptBytes.Add(Convert.ToByte(index));
                    scriptBytes.AddRange(GetMasterPacketBytes(script as IPacket));
                    index++;
                }
                else if (script.ScriptType == eScriptType.Loop)
                {
                    // A Loop step that is not a LoopCreator gives null here, and reading LoopCount
                    // then throws NullReferenceException.
                    LoopCreator loop = script as LoopCreator;
                    int loopCount = loop.LoopCount;

                    // With no frequency, the Loop repeats the pending steps verbatim, index bytes
                    // included. Example: two pending Sys records (46 bytes) and LoopCount 3 add
                    // 138 bytes. A LoopCount of 0 or less copies nothing, and the pending steps
                    // are still cleared below.
                    if (loop.Freq == 0)
                    {
                        for (int i = 0; i < loopCount; i++)
                        {
                            //if the loop count is greater then 255 you will get unexpected operation
                            if (i >= 0xFF)
                            {
                                break;
                            }
                            temp.AddRange(scriptBytes);
                        }
                    }
                    else
                    {
                        // With a frequency, one SysCreator is reused for every pass as the
                        // frequency record: LowTime and HighTime 50, TCO and tSU 0, tIMG 17 in us.
                        // Only Freq changes from pass to pass.
                        SysCreator sys = new SysCreator();

                        sys.LowTime = 50;
                        sys.HighTime = 50;
                        sys.TCO = 0;
                        sys.tSU = 0;
                        sys.tIMG = 300 - 283;
                        sys.ResImg = eImgRes.us;

                        // Each pass emits one Sys record at Freq + Factor * i and then a copy of
                        // the pending steps. The 26000 test reads sys.Freq before this pass
                        // assigns it, so it sees the previous pass's value, and the first pass
                        // sees the SysCreator's starting Freq. Example: Freq 25000 and Factor 600
                        // emit 25000, 25600 and 26200, then stop before the fourth pass.
                        for (int i = 0; i < loopCount; i++)
                        {
                            //if the loop count is greater then 255 you will get unexpected operation
                            if (i >= 0xFF || sys.Freq > 26000)
                            {
                                break;
                            }

                            sys.Freq = loop.Freq + (loop.Factor * i);
                            temp.Add(Convert.ToByte(index));
                            temp.AddRange(GetSysBytes(sys));
                            index++;
                            temp.AddRange(scriptBytes);
                            // Once the packet passes 4000 bytes it is sealed and a new
                            // MasterScript header is started, so a long sweep becomes several
                            // packets, each followed by StartStop. The check runs after a whole
                            // pass, so a packet can exceed 4000 by up to one pass of records.
                            // Example: 4010 bytes give length 3988, stored as 0x94, 0x0F.
                            if (temp.Count > 4000)
                            {
                                int length = temp.Count - 22;
                                temp[1] = Convert.ToByte(length & 0xFF);
                                temp[2] = Convert.ToByte((length >> 8) & 0xFF);
                                result.Add(temp.ToArray());
                                result.Add(GetHeaderPacket(HeaderType.StartStop, 0x00).ToArray());
                                temp.Clear();
                                temp.AddRange(GetHeaderPacket(HeaderType.MasterScript, 0x00));
                            }
                        }
                    }
                    // Both Loop branches consume the pending steps, so steps after this Loop start
                    // a new group.
                    scriptBytes.Clear();
                }
            }

            // Steps after the last Loop, or all steps when there is no Loop, are appended once.
            if (scriptBytes.Count > 0)
            {
                temp.AddRange(scriptBytes);
                scriptBytes.Clear();
            }

            // A packet is emitted only if it holds bytes past its header. Example: a header plus
            // one Sys record is 45 bytes, length 23, stored as 0x17, 0x00. If a sweep sealed its
            // last chunk exactly at the end, the fresh header left behind is dropped here.
            if (temp.Count > 22)
            {
                int length = temp.Count - 22;
                temp[1] = Convert.ToByte(length & 0xFF);
                temp[2] = Convert.ToByte((length >> 8) & 0xFF);
                result.Add(temp.ToArray());
                result.Add(GetHeaderPacket(HeaderType.StartStop, 0x00).ToArray());
                temp.Clear();
            }
            return result;
        }

        /// <summary>
        /// Builds one SlaveScript packet for nodeID plus its StartStop packet. Sys steps use the
        /// 6-byte slave timing form, and Bus and RegisterAccess steps use their response form.
        /// Other step types, Loop included, are skipped. Returns an empty list when nothing was
        /// added.
        /// </summary>
        public static List<byte[]> GetSlaveScriptBytes(IScript[] scriptList, byte nodeID)
        {
            List<byte[]> result = new List<byte[]>();
            List<byte> temp = new List<byte>();
            // Numbers slave records from 0, and Convert.ToByte throws past 255.
            int index = 0;
            temp.AddRange(GetHeaderPacket(HeaderType.SlaveScript, nodeID));

            foreach (IScript script in scriptList)
            {
                if (script.ScriptType == eScriptType.Sys)
                {
                    temp.Add(Convert.ToByte(index));
                    // A slave Sys record is one index byte plus the 6-byte form, or the index
                    // alone when the step sets neither voltage nor TCO.
                    temp.AddRange(GetSlaveSysBytes(script));
                    index++;
                }
                else if (script.ScriptType == eScriptType.Bus || script.ScriptType == eScriptType.RegisterAccess)
                {
                    temp.Add(Convert.ToByte(index));
                    // GetSlavePacketBytes returns nothing for a step that is not a
                    // SlaveMessageCreator, so such a step leaves a bare index byte.
                    temp.AddRange(GetSlavePacketBytes(script));
                    index++;
                }
            }
            // There is no 4000-byte split here, so every record lands in one packet whose length
            // goes to bytes 1 and 2 little-endian.
            if (temp.Count > 22)
            {
                int length = temp.Count - 22;
                temp[1] = Convert.ToByte(length & 0xFF);
                temp[2] = Convert.ToByte((length >> 8) & 0xFF);
                result.Add(temp.ToArray());
                // The StartStop header does not use nodeID, so this trailer has the same bytes as
                // the master one.
                result.Add(GetHeaderPacket(HeaderType.StartStop, nodeID).ToArray());
                temp.Clear();
            }
            return result;
        }

        /// <summary>
        /// Builds a single BufferWrite packet: the header for nodeID followed by data. Bytes 1 and
        /// 2 carry data.Length little-endian, the packet size minus 22. Example: 300 data bytes
        /// give 0x2C, 0x01.
        /// </summary>
        public static List<byte[]> GetWriteByte(byte nodeID, byte[] data)
        {
            List<byte[]> result = new List<byte[]>();
            List<byte> temp = new List<byte>();
            temp.AddRange(GetHeaderPacket(HeaderType.BufferWrite, nodeID));
            temp.AddRange(data);

            int length = data.Count();
            temp[1] = Convert.ToByte(length & 0xFF);
            temp[2] = Convert.ToByte((length >> 8) & 0xFF);
            result.Add(temp.ToArray());
            return result;
        }

        /// <summary>
        /// Builds a header-only BufferRead packet. Here bytes 1 and 2 hold the number of bytes
        /// requested, not a payload size, since nothing follows the header. Example: dataLength
        /// 1024 gives 0x00, 0x04.
        /// </summary>
        public static List<byte[]> GetReadByte(byte nodeID, int dataLength)
        {
            List<byte[]> result = new List<byte[]>();
            List<byte> temp = new List<byte>();
            temp.AddRange(GetHeaderPacket(HeaderType.BufferRead, nodeID));

            temp[1] = Convert.ToByte(dataLength & 0xFF);
            temp[2] = Convert.ToByte((dataLength >> 8) & 0xFF);
            result.Add(temp.ToArray());
            return result;
        }

        /// <summary>
        /// Builds the node-add descriptor. It is 22 bytes for every node type except SPMI_Slave,
        /// which gets a 19-byte identity tail for 41 bytes. Byte 1 records that tail length (0x13)
        /// and is 0 otherwise, which matches the count-past-22 rule of the other packets.
        /// </summary>
        public static byte[] GetAddNodeBytes(NodeStructure node)
        {
            List<byte> data = new List<byte>();
            data.Add(0x11);
            if (node.NodeType == eNodeType.SPMI_Slave)
            {
                data.Add(0x13);
            }
            else
            {
                data.Add(0x00);
            }
            data.Add(0x00);
            // Byte 3 packs the descriptor: the node type code in bits 5-7, bit 3 for an add, the
            // MID shifted left one and termination in bit 0. Multiple-master nodes parse node.MID
            // as hex, and int.Parse throws FormatException on text that is not hex; other nodes
            // use GetMIDValue. Example: an SPMI_Slave in Multiple mode with MID "3" and
            // termination on gives 0x40 | 0x08 | 0x06 | 1 = 0x4F.
            if (node.Termination == eTerminationType.OFF)
            {
                if (node.MasterMode == eMasterMode.Multiple)
                {
                    data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 8 | (int.Parse(node.MID, NumberStyles.HexNumber, CultureInfo.CurrentCulture) << 1) | 0));
                }
                else
                {
                    data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 8 | (GetMIDValue() << 1) | 0));
                }
            }
            else
            {
                if (node.MasterMode == eMasterMode.Multiple)
                {
                    data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 8 | (int.Parse(node.MID, NumberStyles.HexNumber, CultureInfo.CurrentCulture) << 1) | 1));
                }
                else
                {
                    data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 8 | (GetMIDValue() << 1) | 1));
                }
            }
            data.Add(node.NodeId);
            // Byte 5 holds flags: bit 0 only under protocol version two, bit 1 for a Master in
            // Multiple mode, bit 2 for the low_speed level. Example: version two and a
            // multi-master Master at low_speed give 3 | 4 = 7.
            bool isTLow = false;
            if (node.VoltLevel == eVoltageLevel.low_speed)
            {
                isTLow = true;
            }

            if (SPMIHostInterface.Version == eVersion.two)
            {
                if (node.MasterMode == eMasterMode.Multiple && node.NodeType == eNodeType.Master)
                {
                    data.Add(Convert.ToByte(3 | (isTLow ? 1 << 2 : 0)));
                }
                else
                {
                    data.Add(Convert.ToByte(1 | (isTLow ? 1 << 2 : 0)));
                }
            }
            else
            {
                if (node.MasterMode == eMasterMode.Multiple && node.NodeType == eNodeType.Master)
                {
                    data.Add(Convert.ToByte(2 | (isTLow ? 1 << 2 : 0)));
                }
                else
                {
                    data.Add(Convert.ToByte(0 | (isTLow ? 1 << 2 : 0)));
                }
            }

            // Byte 6 is 1 only for an SPMI_Slave in Multiple mode.
            if (node.NodeType == eNodeType.SPMI_Slave)
            {
                if (node.MasterMode == eMasterMode.Multiple)
                {
                    data.Add(0x01);
                }
                else
                {
                    data.Add(0x00);
                }
            }
            else
            {
                data.Add(0x00);
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            // Byte 11 is zero for masters. Other nodes pack the address space in bits 2-3,
            // read-back in bit 1 and interrupt in bit 0, and each helper returns 1 for the
            // not-capable or unsupported case. Example: Extended, not Capable and Supported give
            // (1 << 2) + (1 << 1) + 0 = 6.
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
            }
            else
            {
                data.Add(Convert.ToByte(((GetAddressSpaceValue(node.AddresSpace)) << 2) + ((GetReadBackValue(node.ReadBack)) << 1) + GetInterruptValue(node.Interrupt)));
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            // Bytes 16 and 17 are 0x00, 0x1C for every non-master node and zero for masters.
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
                data.Add(0x00);
            }
            else
            {
                data.Add(0x00);
                data.Add(0x1C);
            }
            // Byte 18 is the voltage level code: one_8 0, one_2 1, low_speed 2, anything else 0.
            if (node.VoltLevel == eVoltageLevel.one_8)
            {
                data.Add(0x00);
            }
            else if (node.VoltLevel == eVoltageLevel.one_2)
            {
                data.Add(0x01);
            }
            else if (node.VoltLevel == eVoltageLevel.low_speed)
            {
                data.Add(0x02);
            }
            else
            {
                data.Add(0x00);
            }
            double vol;
            // Byte 19 is the voltage code. node.Volt is parsed with the current culture: text that
            // does not parse gives 0, and a number that is not a table key makes the indexer throw
            // KeyNotFoundException. So "1.8" gives the 1.8 code, "abc" gives 0 and "1.85" throws.
            if (!double.TryParse(node.Volt, out vol))
            {
                data.Add(0x00);
            }
            else
            {
                data.Add(Convert.ToByte(voltageLookup[vol]));
            }
            data.Add(0x00);
            data.Add(0x00);
            // The SPMI_Slave tail: a zero byte, PID, the MID low byte, a byte mixing the upper MID
            // bits with UsId, ExtPID, RevID, the two group IDs, then twelve zeros. All ID strings
            // are parsed as hex, and int.Parse throws FormatException on text that is not hex.
            if (node.NodeType == eNodeType.SPMI_Slave)
            {
                data.Add(0x00);
                data.Add((byte)int.Parse(node.PID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture));
                data.Add((byte)(int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 0xFF));
                // Byte 25 puts MID bits 8 and up in the high nibble and the UsId low nibble below
                // them. Example: MID "1A5" and UsId "3" give byte 24 = 0xA5 and byte 25 = 0x13.
                data.Add((byte)(((int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) >> 8) << 4) + ((byte)int.Parse(node.UsId, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 0x0F)));
                data.Add((byte)node.ExtPID);
                data.Add((byte)node.RevID);
                // GsId_0 fills the high nibble and GsId_1's low nibble the low one, and the byte
                // cast drops anything above 8 bits. Example: "2" and "B" give 0x2B.
                data.Add((byte)((int.Parse(node.GsId_0, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) << 4) + ((int.Parse(node.GsId_1, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture)) & 0x0F)));
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Builds the node-remove descriptor. It shares the add layout for bytes 0, 3, 4, 11, 16
        /// and 17 and for the SPMI_Slave tail. Bytes 5, 6 and 18 to 21 are zero, and byte 1 stays 0
        /// even when the tail is present.
        /// </summary>
        public static byte[] GetRemoveNodeBytes(NodeStructure node)
        {
            List<byte> data = new List<byte>();
            data.Add(0x11);
            data.Add(0x00);
            data.Add(0x00);
            if (node.Termination == eTerminationType.OFF)
            {
                // Byte 3 sets bit 4 (16) in place of the add bit 3 and takes the MID from
                // GetMIDValue in every master mode, so the MID field is 0. Example: a Master with
                // termination on gives 0x20 | 0x10 | 1 = 0x31.
                data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 16 | (GetMIDValue() << 1) | 0));
            }
            else
            {
                data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 16 | (GetMIDValue() << 1) | 1));
            }
            data.Add(node.NodeId);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
            }
            else
            {
                data.Add(Convert.ToByte(((GetAddressSpaceValue(node.AddresSpace)) << 2) + ((GetReadBackValue(node.ReadBack)) << 1) + GetInterruptValue(node.Interrupt)));
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
                data.Add(0x00);
            }
            else
            {
                data.Add(0x00);
                data.Add(0x1C);
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.SPMI_Slave)
            {
                data.Add(0x00);
                data.Add((byte)int.Parse(node.PID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture));
                data.Add((byte)(int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 255));
                data.Add((byte)(((int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) >> 8) << 4) + ((byte)int.Parse(node.UsId, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 0x0F)));
                data.Add((byte)node.ExtPID);
                data.Add((byte)node.RevID);
                data.Add((byte)((int.Parse(node.GsId_0, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) << 4) + ((int.Parse(node.GsId_1, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture)) & 0x0F)));
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Builds the node-reset descriptor with the same bytes as the remove layout, except that
        /// byte 3 sets neither bit 3 nor bit 4.
        /// </summary>
        public static byte[] GetResetNodeBytes(NodeStructure node)
        {
            List<byte> data = new List<byte>();
            data.Add(0x11);
            data.Add(0x00);
            data.Add(0x00);
            if (node.Termination == eTerminationType.OFF)
            {
                // Example: an I2C_Slave with termination off gives 3 << 5 = 0x60.
                data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 0 | (GetMIDValue() << 1) | 0));
            }
            else
            {
                data.Add((byte)((Getnodevalue(node.NodeType) << 5) | 0 | (GetMIDValue() << 1) | 1));
            }
            data.Add(node.NodeId);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
            }
            else
            {
                data.Add(Convert.ToByte(((GetAddressSpaceValue(node.AddresSpace)) << 2) + ((GetReadBackValue(node.ReadBack)) << 1) + GetInterruptValue(node.Interrupt)));
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.Master)
            {
                data.Add(0x00);
                data.Add(0x00);
            }
            else
            {
                data.Add(0x00);
                data.Add(0x1C);
            }
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            data.Add(0x00);
            if (node.NodeType == eNodeType.SPMI_Slave)
            {
                data.Add(0x00);
                data.Add((byte)int.Parse(node.PID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture));
                data.Add((byte)(int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 255));
                data.Add((byte)(((int.Parse(node.MID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) >> 8) << 4) + ((byte)int.Parse(node.UsId, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) & 0x0F)));
                data.Add((byte)node.ExtPID);
                data.Add((byte)node.RevID);
                data.Add((byte)((int.Parse(node.GsId_0, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture) << 4) + ((int.Parse(node.GsId_1, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture)) & 0x0F)));
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
                data.Add(0x00);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Returns a new 22-byte header for the requested command, with bytes 1 and 2 left zero for
        /// the caller to patch. A HeaderType with no case returns an empty list, and a caller that
        /// then writes index 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public static List<byte> GetHeaderPacket(HeaderType headerType, byte nodeID)
        {
            List<byte> result = new List<byte>();
            switch (headerType)
            {
                case HeaderType.MasterScript:
                    result.Add(0x12);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    break;
                // DeviceConfigure and StartStop produce the same bytes: 0x10 with 0x0F in the last
                // header byte.
                case HeaderType.DeviceConfigure:
                    result.Add(0x10);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x0F);
                    break;
                // SlaveScript carries 0x80 in byte 3 and the target nodeID in byte 4.
                case HeaderType.SlaveScript:
                    result.Add(0x13);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x80);
                    result.Add(nodeID);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    break;
                case HeaderType.StartStop:
                    result.Add(0x10);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x0F);
                    break;
                case HeaderType.BufferWrite:
                    result.Add(0x17);
                    result.Add(0x00);
                    result.Add(0x00);
                    // BufferWrite stores nodeID + 1 in byte 3 but keeps 0 for node 0. Example:
                    // node 5 gives 6. Node 255 makes Convert.ToByte(256) throw OverflowException.
                    if (nodeID == 0x00)
                    {
                        result.Add(0x00);
                    }
                    else
                    {
                        result.Add(Convert.ToByte(nodeID + 1));
                    }
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    break;
                // BufferRead stores nodeID unchanged in byte 3, unlike BufferWrite.
                case HeaderType.BufferRead:
                    result.Add(0x15);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(nodeID);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Encodes a Sys step for a slave script as 6 bytes: a flag byte, a zero, the voltage code,
        /// TCO as a big-endian 16-bit count and a zero. 0xE0 marks voltage and TCO, 0xA0 voltage
        /// only, 0xC0 TCO only. A value of -1 means unset, and with both unset the result is empty.
        /// A step that is not a SysCreator makes sc null, and the first property read throws
        /// NullReferenceException.
        /// </summary>
        private static byte[] GetSlaveSysBytes(IScript script)
        {
            SysCreator sc = script as SysCreator;
            List<byte> result = new List<byte>();

            if (sc.Volt != -1 && sc.TCO != -1)
            {
                // TCO is counted in 2.5 units, rounded half away from zero, and values of 2.5 or
                // less send 0. Example: TCO 10 gives 4, 6.25 gives 3 and 2.5 gives 0. The voltage
                // has to be a table key or the indexer throws.
                int TCO = sc.TCO > 2.5 ? Convert.ToInt32(Math.Round(sc.TCO / 2.5, 0, MidpointRounding.AwayFromZero)) : 0;
                result.Add(0xE0);
                result.Add(0x00);
                result.Add(Convert.ToByte(voltageLookup[sc.Volt]));
                result.Add(Convert.ToByte((TCO >> 8) & 0xFF));
                result.Add(Convert.ToByte(TCO & 0xFF));
                result.Add(0x00);
            }
            else if (sc.Volt != -1)
            {
                result.Add(0xA0);
                result.Add(0x00);
                result.Add(Convert.ToByte(voltageLookup[sc.Volt]));
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
            }
            else if (sc.TCO != -1)
            {
                int TCO = sc.TCO > 2.5 ? Convert.ToInt32(Math.Round(sc.TCO / 2.5, 0, MidpointRounding.AwayFromZero)) : 0;
                result.Add(0xC0);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(Convert.ToByte((TCO >> 8) & 0xFF));
                result.Add(Convert.ToByte(TCO & 0xFF));
                result.Add(0x00);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Encodes a Sys step for the master script as exactly 22 bytes; every branch below yields
        /// that length, so each master record is an index byte plus 22. The arbitration form comes
        /// first. Otherwise the fields that are set, with -1 or a Freq of 0 meaning unset, choose
        /// one form: full timing, timing without tIMG, tIMG alone, a voltage record, or a record of
        /// zeros.
        /// </summary>
        private static byte[] GetSysBytes(IScript script)
        {
            SysCreator sc = script as SysCreator;
            List<byte> result = new List<byte>();
            bool hasTCO = true;
            bool hasMstArbit = sc.HasMasterArbitration;

            // The arbitration record is 0x81, eleven zeros, the method 1 flag (0x80) at byte 12, a
            // zero, the method 2 and 3 bytes, ArbReqTime, ReadLatency, a zero, 0x04 at byte 19 for
            // a primary, then two zeros.
            if (hasMstArbit)
            {
                result.Add(0x81);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                result.Add(0x00);
                if (sc.IsMethod1)
                {
                    result.Add(0x80);
                }
                else
                {
                    result.Add(0x00);
                }
                result.Add(0x00);
                // Methods 2 and 3 set bit 7 as an enable flag and keep the time's low 7 bits.
                // Example: NonBOMReqTime 5 gives 0x85, and 130 gives 0x82 because the time's own
                // bit 7 is masked off.
                if (sc.IsMethod2)
                {
                    result.Add(Convert.ToByte(0x80 | (Convert.ToInt32(sc.NonBOMReqTime) & 0x7F)));
                }
                else
                {
                    result.Add(0x00);
                }
                if (sc.IsMethod3)
                {
                    result.Add(Convert.ToByte(0x80 | (Convert.ToInt32(sc.SClkReleaseTime) & 0x7F)));
                }
                else
                {
                    result.Add(0x00);
                }
                // Convert.ToByte throws OverflowException when ArbReqTime or ReadLatency falls
                // outside 0 to 255.
                result.Add(Convert.ToByte(sc.ArbReqTime));
                result.Add(Convert.ToByte(sc.ReadLatency));
                result.Add(0x00);
                if (sc.IsPrimary)
                {
                    result.Add(Convert.ToByte(0x04));
                }
                else
                {
                    result.Add(0x00);
                }
                result.Add(0x00);
                result.Add(0x00);
            }
            else
            {
                // The full timing record is a flag byte, a duty-cycle byte, four zeros, six clock
                // bytes, two TCO bytes, four zeros, the voltage code, ResImg and tIMG big-endian.
                // The flag is 0xE4, or 0xC4 when Volt is 0.
                if (sc.tIMG != -1 && sc.TCO != -1 && sc.Freq != 0 && sc.tDC != -1)//all 
                {
                    if (sc.Volt != 0)
                    {
                        result.Add(0xE4);
                    }
                    else
                    {
                        result.Add(0xC4);
                    }
                    // Bit 2 of the duty-cycle byte marks the fast clock path, taken when Freq * 4
                    // exceeds 60000, the same test that picks the clock encoding below.
                    if (sc.Freq * 4 > 60000)
                    {
                        result.Add(Convert.ToByte(GetDutyCycle(sc.tDC) | 4));
                    }
                    else
                    {
                        result.Add(Convert.ToByte(GetDutyCycle(sc.tDC)));
                    }
                    result.Add(00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    if (sc.Freq != 0)
                    {
                        if (sc.Freq * 4 > 60000)
                        {
                            double dSourceFrequency = 13000000; //Source Frequency
                            double dSpmiFrequency = (double)sc.Freq * (double)1000 * 4;
                            double dClockDiv = 16;  //Clock Div by
                            int iClockDivRate = 0;
                            // The rate Freq * 4000 picks a divider and rate code by range:
                            // [187.5M, 375M) gives 16 and 4, [93.75M, 187.5M) gives 32 and 5, and
                            // [46.875M, 93.75M) gives 64 and 6. Any other rate keeps 16 and 0. The
                            // rate times the divider over the 13 MHz source is then split into an
                            // integer part and a fraction scaled by 3900.
                            if (dSpmiFrequency >= 187500000 && dSpmiFrequency < 375000000)
                            {
                                dClockDiv = 16;
                                iClockDivRate = 4;
                            }
                            else if (dSpmiFrequency >= 93750000 && dSpmiFrequency < 187500000)
                            {
                                dClockDiv = 32;
                                iClockDivRate = 5;
                            }
                            else if (dSpmiFrequency >= 46875000 && dSpmiFrequency < 93750000)
                            {
                                dClockDiv = 64;
                                iClockDivRate = 6;
                            }

                            double iIntegral;
                            double iFraction;

                            // Example: Freq 26000 gives 104,000,000, in the divide-by-32 band.
                            // 104,000,000 * 32 / 13,000,000 is exactly 256, so the bytes are 0x01,
                            // 0x00, 0x00, 0x50, then two zeros.
                            double dCalulatedValue = (dSpmiFrequency * dClockDiv) / dSourceFrequency;

                            iIntegral = Math.Floor(dCalulatedValue);
                            iFraction = (dCalulatedValue - iIntegral) * 3900;

                            // The integer part goes out big-endian in two bytes, then the
                            // fraction's bits 4-11, then its low nibble with the rate code in the
                            // high nibble.
                            result.Add(Convert.ToByte(((int)iIntegral) >> 8));
                            result.Add(Convert.ToByte(((int)iIntegral) & 0xFF));
                            result.Add(Convert.ToByte((((int)iFraction) >> 4) & 0xFF));
                            result.Add(Convert.ToByte((((int)iFraction) & 0x0F) | (iClockDivRate << 4)));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                        }
                        else
                        {
                            // The slow path, for Freq * 4 of 60000 or less, sends four zero bytes
                            // and then two computed values packed into two bytes. Example: Freq
                            // 1039 gives Freq * 4000 / 1039 = 4000, dTMG1 = floor(3.322 * 3.602) =
                            // 11 and dTMG2 = round(2048 - 2078 * 2^21 / 4,156,000) = 999, packed
                            // as 0xFB and 0x27.
                            double dTMG1Value = Math.Floor(3.322 * Math.Log10(sc.Freq * 4 * 1000 / 1039));
                            double dTMG2Value = Math.Round(2048 - (2078 * Math.Pow(2, 10 + dTMG1Value)) / (sc.Freq * 4 * 1000));

                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));

                            // The first byte holds dTMG2 bits 6 and up in its high nibble and
                            // dTMG1 in its low nibble, and the second byte holds dTMG2's low six
                            // bits.
                            result.Add(Convert.ToByte((((int)dTMG2Value >> 6) << 4) | ((int)dTMG1Value & 0x0F)));
                            result.Add(Convert.ToByte((int)dTMG2Value & 0x3F));
                        }


                        if (hasTCO)
                        {
                            // TCO goes out in 2.5 units (half away from zero, 0 for values up to
                            // 2.5) behind a 0x40 flag, with bits 8-13 of the count in the first
                            // byte. Example: TCO 1000 gives 400 = 0x190, sent as 0x41, 0x90.
                            int TCO = sc.TCO > 2.5 ? Convert.ToInt32(Math.Round(sc.TCO / 2.5, 0, MidpointRounding.AwayFromZero)) : 0;
                            result.Add(Convert.ToByte(0x40 | ((TCO >> 8) & 0x3F)));
                            result.Add(Convert.ToByte(TCO & 0xFF));
                        }
                        else
                        {
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                        }
                        result.Add(0x00);
                        result.Add(0x00);
                    }
                    result.Add(0x00);
                    result.Add(0x00);
                    bool isVDDIOMicro = false;
                    // The step's own voltage is sent only when some master node is External at
                    // low_speed. Otherwise, or when the value is not a table key, the 1.8 V code
                    // is sent. The master list is read from SPMIHostInterface on every call, so
                    // node changes affect scripts built later.
                    foreach (var master in SPMIHostInterface.GetDeviceList(eNodeType.Master))
                    {
                        if ((master as NodeStructure).DeviceType == eDeviceType.External && (master as NodeStructure).VoltLevel == eVoltageLevel.low_speed)
                        {
                            isVDDIOMicro = true;
                            break;
                        }
                    }

                    if (isVDDIOMicro)
                    {
                        if (!voltageLookup.ContainsKey(sc.Volt))
                            result.Add(Convert.ToByte(voltageLookup[1.8]));
                        else
                            result.Add(Convert.ToByte(voltageLookup[sc.Volt]));
                    }
                    else
                        result.Add(voltageLookup[1.8]);

                    // ResImg is written as its numeric enum value, then tIMG's high and low bytes.
                    // Example: tIMG 17 gives 0x00, 0x11.
                    result.Add(Convert.ToByte(sc.ResImg));
                    result.Add(Convert.ToByte((sc.tIMG >> 8) & 0xFF));
                    result.Add(Convert.ToByte(sc.tIMG & 0xFF));
                }
                else if (sc.Freq != 0 && sc.TCO != -1 && sc.tDC != -1)//missing tIMG TRES Volt
                {
                    // The timing record without tIMG has the full layout, but the flag is 0xE0, or
                    // 0xC0 when Volt is 0, and the last three bytes are zero in place of ResImg
                    // and tIMG.
                    if (result.Count > 0)
                    {
                        result.Add(0x00);
                    }
                    if (sc.Volt != 0)
                    {
                        result.Add(0xE0);
                    }
                    else
                    {
                        result.Add(0xC0);
                    }
                    if (sc.Freq * 4 > 60000)
                    {
                        result.Add(Convert.ToByte(GetDutyCycle(sc.tDC) | 4));
                    }
                    else
                    {
                        result.Add(Convert.ToByte(GetDutyCycle(sc.tDC)));
                    }
                    result.Add(00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    if (sc.Freq != 0)
                    {
                        if (sc.Freq * 4 > 60000)
                        {
                            double dSourceFrequency = 13000000; //Source Frequency
                            double dSpmiFrequency = (double)sc.Freq * (double)1000 * 4;
                            double dClockDiv = 16;  //Clock Div by
                            int iClockDivRate = 0;
                            if (dSpmiFrequency >= 187500000 && dSpmiFrequency < 375000000)
                            {
                                dClockDiv = 16;
                                iClockDivRate = 4;
                            }
                            else if (dSpmiFrequency >= 93750000 && dSpmiFrequency < 187500000)
                            {
                                dClockDiv = 32;
                                iClockDivRate = 5;
                            }
                            else if (dSpmiFrequency >= 46875000 && dSpmiFrequency < 93750000)
                            {
                                dClockDiv = 64;
                                iClockDivRate = 6;
                            }

                            double iIntegral;
                            double iFraction;

                            double dCalulatedValue = (dSpmiFrequency * dClockDiv) / dSourceFrequency;

                            iIntegral = Math.Floor(dCalulatedValue);
                            iFraction = (dCalulatedValue - iIntegral) * 3900;

                            result.Add(Convert.ToByte(((int)iIntegral) >> 8));
                            result.Add(Convert.ToByte(((int)iIntegral) & 0xFF));
                            result.Add(Convert.ToByte((((int)iFraction) >> 4) & 0xFF));
                            result.Add(Convert.ToByte((((int)iFraction) & 0x0F) | (iClockDivRate << 4)));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                        }
                        else
                        {
                            double dTMG1Value = Math.Floor(3.322 * Math.Log10(sc.Freq * 4 * 1000 / 1039));
                            double dTMG2Value = Math.Round(2048 - (2078 * Math.Pow(2, 10 + dTMG1Value)) / (sc.Freq * 4 * 1000));

                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));

                            result.Add(Convert.ToByte((((int)dTMG2Value >> 6) << 4) | ((int)dTMG1Value & 0x0F)));
                            result.Add(Convert.ToByte((int)dTMG2Value & 0x3F));
                        }


                        if (hasTCO)
                        {
                            int TCO = sc.TCO > 2.5 ? Convert.ToInt32(Math.Round(sc.TCO / 2.5, 0, MidpointRounding.AwayFromZero)) : 0;
                            result.Add(Convert.ToByte(0x40 | ((TCO >> 8) & 0x3F)));
                            result.Add(Convert.ToByte(TCO & 0xFF));
                        }
                        else
                        {
                            result.Add(Convert.ToByte(0x00));
                            result.Add(Convert.ToByte(0x00));
                        }
                        result.Add(0x00);
                        result.Add(0x00);
                    }
                    result.Add(0x00);
                    result.Add(0x00);
                    // The voltage byte follows the same master-list rule as the full timing
                    // record.
                    bool isVDDIOMicro = false;
                    foreach (var master in SPMIHostInterface.GetDeviceList(eNodeType.Master))
                    {
                        if ((master as NodeStructure).DeviceType == eDeviceType.External && (master as NodeStructure).VoltLevel == eVoltageLevel.low_speed)
                        {
                            isVDDIOMicro = true;
                            break;
                        }
                    }

                    if (isVDDIOMicro)
                    {
                        if (!voltageLookup.ContainsKey(sc.Volt))
                            result.Add(Convert.ToByte(voltageLookup[1.8]));
                        else
                            result.Add(Convert.ToByte(voltageLookup[sc.Volt]));
                    }
                    else
                        result.Add(voltageLookup[1.8]);

                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                }
                else if (sc.tIMG != -1)
                {
                    // The tIMG-only record is 0x84, eighteen zeros, then ResImg and tIMG
                    // big-endian.
                    if (result.Count > 0)
                    {
                        result.Add(0x00);
                    }
                    result.Add(0x84);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(Convert.ToByte(sc.ResImg));
                    result.Add(Convert.ToByte((sc.tIMG >> 8) & 0xFF));
                    result.Add(Convert.ToByte(sc.tIMG & 0xFF));
                }
                else if (sc.Volt != 0)
                {
                    // The voltage record is 0xA0, seventeen zeros, the voltage code at byte 18,
                    // then three zeros. A Volt that is not a key gets the 1.8 code, and a Volt of
                    // -1 also lands here and gets that code. Unlike the timing records, this
                    // choice does not look at the master list.
                    if (result.Count > 0)
                    {
                        result.Add(0x00);
                    }
                    result.Add(0xA0);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    if (voltageLookup.ContainsKey(sc.Volt))
                    {
                        result.Add(Convert.ToByte(voltageLookup[sc.Volt]));
                    }
                    else
                    {
                        result.Add(Convert.ToByte(voltageLookup[1.8]));
                    }
                    result.Add(Convert.ToByte(0x00));
                    result.Add(Convert.ToByte(0x00));
                    result.Add(Convert.ToByte(0x00));
                }
                else
                {
                    // Reached only when Volt is exactly 0 and neither timing nor tIMG is set,
                    // giving 0xA0 followed by 21 zeros.
                    if (result.Count > 0)
                    {
                        result.Add(0x00);
                    }
                    result.Add(0xA0);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Maps 25, 50 and 75 percent to codes 1, 2 and 3; any other value, 0 included, gets code
        /// 2.
        /// </summary>
        private static byte GetDutyCycle(int percent)
        {
            byte dutyCycle = 0x02;
            if (percent == 25)
            {
                dutyCycle = 0x01;
            }
            else if (percent == 50)
            {
                dutyCycle = 0x02;
            }
            else if (percent == 75)
            {
                dutyCycle = 0x03;
            }
            return dutyCycle;
        }

        /// <summary>
        /// Builds the control byte for a slave response, 0 for anything that is not a
        /// SlaveMessageCreator. HasError sets bit 1 (0x02) in each case. Base values: Parity_Error
        /// 0x10, Interrrupt 0x30, Normal_Operation 0x00, and for Request by transfer type, Write
        /// 0x41, Read 0x31, RegisterRead 0x21, AUTHENTICATE 0x51.
        /// </summary>
        private static byte GetSlaveControlWord(IScript packet)
        {
            int controlWord = 0;
            if (packet is SlaveMessageCreator)
            {
                SlaveMessageCreator sc = packet as SlaveMessageCreator;
                switch (sc.ResponseType)
                {
                    case eSlaveType.Parity_Error:
                        controlWord = 0x10;
                        if (sc.HasError)
                        {
                            controlWord = 0x12;
                        }
                        break;
                    case eSlaveType.Interrrupt:
                        controlWord = 0x30;
                        if (sc.HasError)
                        {
                            controlWord = 0x32;
                        }
                        break;
                    case eSlaveType.Normal_Operation:
                        controlWord = 0x00;
                        if (sc.HasError)
                        {
                            controlWord = 0x02;
                        }
                        break;
                    case eSlaveType.Request:
                        if (sc.TransferType == eTransferType.Write)
                        {
                            controlWord = 0x41;
                            if (sc.HasError)
                            {
                                controlWord = 0x43;
                            }
                        }
                        if (sc.TransferType == eTransferType.Read)
                        {
                            controlWord = 0x31;
                            if (sc.HasError)
                            {
                                controlWord = 0x33;
                            }
                        }
                        if (sc.TransferType == eTransferType.RegisterRead)
                        {
                            controlWord = 0x21;
                            if (sc.HasError)
                            {
                                controlWord = 0x23;
                            }
                        }
                        if (sc.TransferType == eTransferType.AUTHENTICATE)
                        {
                            controlWord = 0x51;
                            if (sc.HasError)
                            {
                                controlWord = 0x53;
                            }
                        }

                        // FalseArbitration replaces the whole word with 0x61, error bit included.
                        // A Request of another transfer type without false arbitration keeps 0.
                        if (sc.FalseArbitration)
                        {
                            controlWord = 0x61;
                        }
                        break;
                }

            }
            return Convert.ToByte(controlWord);
        }

        /// <summary>
        /// Builds the control byte for a master packet. The base is 0x00 for Write, 0x10
        /// RegisterRead, 0x20 Read, 0x30 AUTHENTICATE and 0x40 for MOH or a bus-ownership transfer.
        /// HasHsdr adds 0x08 and HasError adds 0x02. The bus-ownership test runs first and does not
        /// add HasHsdr. Example: a Read with both flags gives 0x2A. Other transfer types and
        /// packets that are not MasterMessageCreator give 0.
        /// </summary>
        private static byte GetControlWord(IPacket packet)
        {
            int controlWord = 0;

            if (packet is MasterMessageCreator)
            {
                if (packet.CommandType == eCMDTYPE.TRFR_BUS_OWNERSHIP)
                {
                    controlWord = 0x40;
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }
                else if (packet.TransferType == eTransferType.Write)
                {
                    controlWord = 0;
                    if (packet.HasHsdr)
                    {
                        controlWord = controlWord | 8;
                    }
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }
                else if (packet.TransferType == eTransferType.RegisterRead)
                {
                    controlWord = 0x10;
                    if (packet.HasHsdr)
                    {
                        controlWord = controlWord | 8;
                    }
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }
                else if (packet.TransferType == eTransferType.Read)
                {
                    controlWord = 0x20;
                    if (packet.HasHsdr)
                    {
                        controlWord = controlWord | 8;
                    }
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }
                else if (packet.TransferType == eTransferType.AUTHENTICATE)
                {
                    controlWord = 0x30;
                    if (packet.HasHsdr)
                    {
                        controlWord = controlWord | 8;
                    }
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }
                else if (packet.TransferType == eTransferType.MOH)
                {
                    controlWord = 0x40;
                    if (packet.HasHsdr)
                    {
                        controlWord = controlWord | 8;
                    }
                    if (packet.HasError)
                    {
                        controlWord = controlWord | 2;
                    }
                }

            }
            return Convert.ToByte(controlWord);
        }

        /// <summary>
        /// Builds the error byte for a master packet. The low nibble carries Command bits 8-11. For
        /// Write, Read, RegisterRead, AUTHENTICATE and MOH transfers, command, address and data
        /// parity and SSCError add 0x10, 0x20, 0x40 and 0x80. Example: Command 0x3A5 with
        /// CommandParity set gives 0x13.
        /// </summary>
        private static byte GetMasterErrorWord(IPacket packet)
        {
            byte errorWord = 0;
            if (packet is MasterMessageCreator)
            {
                MasterMessageCreator mc = packet as MasterMessageCreator;
                // The mask keeps the command bits inside the low nibble, clear of the flag bits
                // set below.
                errorWord = Convert.ToByte((mc.Command >> 8) & 0x0F);

                if (packet.TransferType == eTransferType.Write)
                {
                    if (mc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (mc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (mc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                    if (mc.SSCError)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x80);
                    }
                }
                else if (mc.TransferType == eTransferType.Read)
                {
                    if (mc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (mc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (mc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                    if (mc.SSCError)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x80);
                    }
                }
                else if (mc.TransferType == eTransferType.RegisterRead)
                {
                    if (mc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (mc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (mc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                    if (mc.SSCError)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x80);
                    }
                }
                else if (mc.TransferType == eTransferType.AUTHENTICATE)
                {
                    if (mc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (mc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (mc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                    if (mc.SSCError)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x80);
                    }
                }
                else if (mc.TransferType == eTransferType.MOH)
                {
                    if (mc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (mc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (mc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                    if (mc.SSCError)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x80);
                    }
                }
            }
            return Convert.ToByte(errorWord);
        }

        /// <summary>
        /// Builds the error byte for a slave response. Command bits 8-11 go in the low nibble, and
        /// the parity flags 0x10, 0x20 and 0x40 apply only to Write, Read and RegisterRead. A_bit
        /// then adds 0x80 and HasDataParity adds 0x40 for any transfer type. Steps that are not
        /// SlaveMessageCreator give 0.
        /// </summary>
        private static byte GetSlaveErrorWord(IScript packet)
        {
            int errorWord = 0;
            if (packet is SlaveMessageCreator)
            {
                SlaveMessageCreator sc = packet as SlaveMessageCreator;
                errorWord = Convert.ToByte((sc.Command >> 8) & 0x0F);
                if (sc.TransferType == eTransferType.Write || sc.TransferType == eTransferType.Read || sc.TransferType == eTransferType.RegisterRead)
                {
                    if (sc.CommandParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x10);
                    }
                    if (sc.AddressParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x20);
                    }
                    if (sc.DataParity)
                    {
                        errorWord = Convert.ToByte(errorWord | 0x40);
                    }
                }
                if (sc.A_bit)
                {
                    errorWord = Convert.ToByte(errorWord | 0x80);
                }
                else if (sc.Sr_bit)
                {
                    errorWord = Convert.ToByte(errorWord | 0x00);
                }
                if (sc.HasDataParity)
                {
                    errorWord = Convert.ToByte(errorWord | 0x40);
                }
            }
            return Convert.ToByte(errorWord);
        }

        /// <summary>
        /// Encodes a master bus packet. Every form starts with the control byte, the command's low
        /// byte and the error byte. Returns an empty list for anything that is not a
        /// MasterMessageCreator, and for a transfer type that no branch below handles.
        /// </summary>
        private static List<byte> GetMasterPacketBytes(IPacket packet)
        {
            List<byte> result = new List<byte>();
            if (packet is MasterMessageCreator)
            {
                MasterMessageCreator mc = packet as MasterMessageCreator;
                // A bus-ownership transfer is six bytes with the last three zero, and it is
                // checked before the transfer type.
                if (mc.CommandType == eCMDTYPE.TRFR_BUS_OWNERSHIP)
                {
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                }
                else if (mc.TransferType == eTransferType.Write)
                {
                    // A write adds two zero bytes, then a count byte and data laid out by command;
                    // with Data null only a single 0 count follows. Convert.ToByte throws when
                    // DataWriteCount exceeds 255.
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(0x00);
                    result.Add(0x00);
                    if (mc.Data != null)
                    {
                        // EXT_REG_WRITE sends the count, the address low byte and all data.
                        // MASTER_WRITE sends the count, the address low byte and only the first
                        // data byte, or 0 when Data is empty. EXT_REG_WRITE_LONG sends the address
                        // high byte first. REG_WRITE sends the count and data with no address.
                        // Other commands send the count alone. Example: EXT_REG_WRITE_LONG at
                        // 0x1234 gives 0x12, 0x34 after the count.
                        if (mc.CommandType == eCMDTYPE.EXT_REG_WRITE)
                        {
                            result.Add(Convert.ToByte(mc.DataWriteCount));
                            result.Add(Convert.ToByte(mc.RegAddress & 0xFF));
                            result.AddRange(mc.Data);
                        }
                        else if (mc.CommandType == eCMDTYPE.MASTER_WRITE)
                        {
                            result.Add(Convert.ToByte(mc.DataWriteCount));
                            result.Add(Convert.ToByte(mc.RegAddress & 0xFF));
                            if (mc.Data.Count >= 1)
                            {
                                result.Add(mc.Data[0]);
                            }
                            else
                            {
                                result.Add(0x00);
                            }
                        }
                        else if (mc.CommandType == eCMDTYPE.EXT_REG_WRITE_LONG)
                        {
                            result.Add(Convert.ToByte(mc.DataWriteCount));
                            result.Add(Convert.ToByte((mc.RegAddress >> 8) & 0xFF));
                            result.Add(Convert.ToByte(mc.RegAddress & 0xFF));
                            result.AddRange(mc.Data);
                        }
                        else if (mc.CommandType == eCMDTYPE.REG_WRITE)
                        {
                            result.Add(Convert.ToByte(mc.DataWriteCount));
                            result.AddRange(mc.Data);
                        }
                        else
                        {
                            result.Add(Convert.ToByte(mc.DataWriteCount));
                        }
                    }
                    else
                    {
                        result.Add(0x00);
                    }
                }
                else if (packet.TransferType == eTransferType.Read)
                {
                    // A read puts the register address little-endian in bytes 3 and 4, the reverse
                    // of the long-write order, then a count: 10 for DDB_MA_R, 1 for MASTER_READ,
                    // DataCount otherwise. Example: address 0x1234 gives 0x34, 0x12.
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(Convert.ToByte(mc.RegAddress & 0xFF));
                    result.Add(Convert.ToByte((mc.RegAddress >> 8) & 0xFF));
                    if (mc.CommandType == eCMDTYPE.DDB_MA_R)
                    {
                        result.Add(Convert.ToByte(10));
                    }
                    else if (mc.CommandType == eCMDTYPE.MASTER_READ)
                    {
                        result.Add(Convert.ToByte(1));
                    }
                    else
                    {
                        result.Add(mc.DataCount);
                    }
                }
                else if (packet.TransferType == eTransferType.RegisterRead)
                {
                    // A register read leaves the address bytes zero and sends a count of 10 for
                    // DDB_SL_R and 1 for every other command.
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(0x00);
                    result.Add(0x00);
                    if (mc.CommandType == eCMDTYPE.DDB_SL_R)
                    {
                        result.Add(Convert.ToByte(10));
                    }
                    else
                    {
                        result.Add(1);
                    }
                }
                else if (packet.TransferType == eTransferType.AUTHENTICATE)
                {
                    // AUTHENTICATE sends a count of 4 and exactly four data bytes. Shorter Data is
                    // padded with zeros, longer Data is cut at four, and null Data sends four
                    // zeros.
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(0x00);
                    result.Add(0x00);
                    if (mc.Data != null)
                    {
                        result.Add(Convert.ToByte(4));
                        var count = mc.Data.Count();
                        for (int i = 0; i < 4; i++)
                        {
                            if (i < count)
                            {
                                result.Add(mc.Data[i]);
                            }
                            else
                            {
                                result.Add(0x00);
                            }
                        }
                    }
                    else
                    {
                        result.Add(Convert.ToByte(4));
                        for (int i = 0; i < 4; i++)
                        {
                            result.Add(0x00);
                        }
                    }
                }
                else if (packet.TransferType == eTransferType.MOH)
                {
                    // MOH sends two zero bytes and DataCount, six bytes in all.
                    result.Add(GetControlWord(mc));
                    result.Add(Convert.ToByte(mc.Command & 0xFF));
                    result.Add(GetMasterErrorWord(mc));
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(mc.DataCount);
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes a slave response step, with register access taking priority over the response
        /// type. Request responses follow the master write, read, register-read and AUTHENTICATE
        /// layouts but use the slave control and error bytes. Other steps, and Request transfer
        /// types with no branch, give an empty list.
        /// </summary>
        private static List<byte> GetSlavePacketBytes(IScript packet)
        {
            List<byte> result = new List<byte>();
            if (packet is SlaveMessageCreator)
            {
                SlaveMessageCreator sc = packet as SlaveMessageCreator;
                // The register access record is 0x70, two zeros, the address little-endian, a
                // count and the data. Convert.ToByte throws when Data holds more than 255 bytes.
                if (sc.HasRegAddrAccess)
                {
                    result.Add(0x70);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(Convert.ToByte(sc.RegAddress & 0xFF));
                    result.Add(Convert.ToByte((sc.RegAddress >> 8) & 0xFF));
                    result.Add(Convert.ToByte(sc.Data.Count));
                    result.AddRange(sc.Data);
                }
                else if (sc.ResponseType == eSlaveType.Parity_Error)
                {
                    result.Add(GetSlaveControlWord(sc));
                    result.Add(0x00);
                    result.Add(GetSlaveErrorWord(sc));
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                }
                else if (sc.ResponseType == eSlaveType.Interrrupt)
                {
                    // An interrupt response is the control byte, five zeros and a mask with Int1
                    // to Int4 in bits 0 to 3. Example: Int1 and Int3 enabled give 0x05.
                    result.Add(GetSlaveControlWord(sc));
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);

                    int interrupt = 0x00;
                    if (sc.Int1Enable)
                    {
                        interrupt = 0x01;
                    }
                    if (sc.Int2Enable)
                    {
                        interrupt = 0x02 | interrupt;
                    }
                    if (sc.Int3Enable)
                    {
                        interrupt = 0x04 | interrupt;
                    }
                    if (sc.Int4Enable)
                    {
                        interrupt = 0x08 | interrupt;
                    }

                    result.Add(Convert.ToByte(interrupt));

                }
                else if (sc.ResponseType == eSlaveType.Normal_Operation)
                {
                    result.Add(GetSlaveControlWord(sc));
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                    result.Add(0x00);
                }
                else if (sc.ResponseType == eSlaveType.Request)
                {
                    if (!sc.FalseArbitration)
                    {
                        if (sc.TransferType == eTransferType.Write)
                        {
                            result.Add(GetSlaveControlWord(sc));
                            result.Add(Convert.ToByte(sc.Command & 0xFF));
                            result.Add(GetSlaveErrorWord(sc));
                            result.Add(0x00);
                            result.Add(0x00);
                            if (sc.Data != null)
                            {
                                if (sc.CommandType == eCMDTYPE.EXT_REG_WRITE)
                                {
                                    result.Add(Convert.ToByte(sc.DataWriteCount));
                                    result.Add(Convert.ToByte(sc.RegAddress & 0xFF));
                                    result.AddRange(sc.Data);
                                }
                                else if (sc.CommandType == eCMDTYPE.EXT_REG_WRITE_LONG)
                                {
                                    result.Add(Convert.ToByte(sc.DataWriteCount));
                                    result.Add(Convert.ToByte((sc.RegAddress >> 8) & 0xFF));
                                    result.Add(Convert.ToByte(sc.RegAddress & 0xFF));
                                    result.AddRange(sc.Data);
                                }
                                else if (sc.CommandType == eCMDTYPE.MASTER_WRITE)
                                {
                                    result.Add(Convert.ToByte(sc.DataWriteCount));
                                    result.Add(Convert.ToByte(sc.RegAddress & 0xFF));
                                    if (sc.Data.Count >= 1)
                                    {
                                        result.Add(sc.Data[0]);
                                    }
                                    else
                                    {
                                        result.Add(0x00);
                                    }
                                }
                                else if (sc.CommandType == eCMDTYPE.REG_WRITE)
                                {
                                    result.Add(Convert.ToByte(sc.DataWriteCount));
                                    result.AddRange(sc.Data);
                                }
                                else
                                {
                                    result.Add(Convert.ToByte(sc.DataWriteCount));
                                }
                            }
                            else
                            {
                                result.Add(0x00);
                            }
                        }
                        else if (sc.TransferType == eTransferType.Read)
                        {
                            result.Add(GetSlaveControlWord(sc));
                            result.Add(Convert.ToByte(sc.Command & 0xFF));
                            result.Add(GetSlaveErrorWord(sc));
                            result.Add(Convert.ToByte(sc.RegAddress & 0xFF));
                            result.Add(Convert.ToByte((sc.RegAddress >> 8) & 0xFF));
                            if (sc.CommandType == eCMDTYPE.DDB_MA_R)
                            {
                                result.Add(Convert.ToByte(10));
                            }
                            else if (sc.CommandType == eCMDTYPE.MASTER_READ)
                            {
                                result.Add(Convert.ToByte(1));
                            }
                            else
                            {
                                result.Add(sc.DataCount);
                            }
                        }
                        else if (sc.TransferType == eTransferType.RegisterRead)
                        {
                            result.Add(GetSlaveControlWord(sc));
                            result.Add(Convert.ToByte(sc.Command & 0xFF));
                            result.Add(GetSlaveErrorWord(sc));
                            result.Add(0x00);
                            result.Add(0x00);
                            if (sc.CommandType == eCMDTYPE.DDB_SL_R)
                            {
                                result.Add(Convert.ToByte(10));
                            }
                            else
                            {
                                result.Add(1);
                            }
                        }
                        else if (sc.TransferType == eTransferType.AUTHENTICATE)
                        {
                            result.Add(GetSlaveControlWord(sc));
                            result.Add(Convert.ToByte(sc.Command & 0xFF));
                            result.Add(GetSlaveErrorWord(sc));
                            result.Add(0x00);
                            result.Add(0x00);
                            if (sc.Data != null)
                            {
                                result.Add(Convert.ToByte(4));
                                var count = sc.Data.Count();
                                for (int i = 0; i < 4; i++)
                                {
                                    if (i < count)
                                    {
                                        result.Add(sc.Data[i]);
                                    }
                                    else
                                    {
                                        result.Add(0x00);
                                    }
                                }
                            }
                            else
                            {
                                result.Add(Convert.ToByte(4));
                                for (int i = 0; i < 4; i++)
                                {
                                    result.Add(0x00);
                                }
                            }
                        }
                    }
                    else
                    {
                        // False arbitration sends control byte 0x61 and five zeros, whatever the
                        // transfer type.
                        result.Add(GetSlaveControlWord(sc));
                        result.Add(0x00);
                        result.Add(0x00);
                        result.Add(0x00);
                        result.Add(0x00);
                        result.Add(0x00);
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// Gives the node type code for bits 5-7 of descriptor byte 3. Sec_Master and SPMI_Slave
        /// share code 2, and unlisted types give 0.
        /// </summary>
        private static int Getnodevalue(eNodeType node)
        {
            switch (node)
            {
                case eNodeType.Master: return 1;
                case eNodeType.Sec_Master: return 2;
                case eNodeType.SPMI_Slave: return 2;
                case eNodeType.I2C_Slave: return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns 0 on every call, so descriptors built through it carry a zero MID field.
        /// </summary>
        private static int GetMIDValue()
        {
            return 0;
        }

        /// <summary>
        /// Gives the two-bit address-space code for descriptor byte 11; unlisted values give 3.
        /// </summary>
        private static int GetAddressSpaceValue(eAdressSpace adres)
        {
            switch (adres)
            {
                case eAdressSpace.Basic: return 0;
                case eAdressSpace.Extended: return 1;
                case eAdressSpace.Extended_Long: return 2;
                default: return 3;
            }
        }

        /// <summary>
        /// Capable gives 0 and any other value gives 1, for bit 1 of descriptor byte 11.
        /// </summary>
        private static int GetReadBackValue(eReadBack readB)
        {
            if (readB == eReadBack.Capable)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Supported gives 0 and any other value gives 1, for bit 0 of descriptor byte 11.
        /// </summary>
        private static int GetInterruptValue(eInterrupt intrpt)
        {
            if (intrpt == eInterrupt.Supported)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Command 0x04, where byte 1 announces one payload byte after the 22-byte header: 0x08 for
        /// low_speed, 0x0A for one_8, 0x0C for one_2.
        /// </summary>
        public static byte[] GetVoltageBytes(eVoltageLevel volt)
        {
            List<byte> voltagebytes = new List<byte>();
            voltagebytes.Add(0x04);
            voltagebytes.Add(0x01);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            // Byte 1 is already 1 here. A level other than the three listed adds no payload byte,
            // so the packet ends at 22 bytes.
            if (volt == eVoltageLevel.low_speed)
            {
                voltagebytes.Add(Convert.ToByte(0x08));
            }
            else if (volt == eVoltageLevel.one_8)
            {
                voltagebytes.Add(Convert.ToByte(0x0A));
            }
            else if (volt == eVoltageLevel.one_2)
            {
                voltagebytes.Add(Convert.ToByte(0x0C));
            }
            return voltagebytes.ToArray();
        }

        /// <summary>
        /// Builds a 22-byte analyzer voltage packet with command 0x07 and zero bytes 1 and 2. Byte
        /// 18 holds mode flags and byte 19 the voltage code, followed by two zeros.
        /// </summary>
        public static byte[] GetVoltageBytesForAnalyzer(string volt)
        {
            List<byte> voltagebytes = new List<byte>();
            voltagebytes.Add(0x07);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);
            byte bytevalue = 0x00;

            // "Protocol" sets no bit and any other text sets 0x05, and protocol version two adds
            // 0x02. Example: "1.2" under version two gives 0x07.
            if (volt == "Protocol")
            {
                bytevalue = bytevalue |= 0x00;
            }
            else
            {
                bytevalue = bytevalue |= 0x05;
            }

            if (SPMIHostInterface.Version == eVersion.two)
            {
                bytevalue = bytevalue |= 0x02;
            }

            voltagebytes.Add(bytevalue);

            byte remainingByte;
            try
            {
                remainingByte = voltageLookup[Convert.ToDouble(volt)];
            }
            catch (Exception)
            {
                remainingByte = voltageLookup[1.8];
            }

            voltagebytes.Add(remainingByte);
            voltagebytes.Add(0x00);
            voltagebytes.Add(0x00);

            return voltagebytes.ToArray();
        }

        /// <summary>
        /// Builds the license packet: 22 header bytes with command 0x06, then licensebytes padded
        /// with 0xFF up to 1024 bytes. Byte 3 is 0 when SessionConfiguration.Deviceprog is true and
        /// 1 otherwise, and bytes 19 and 20 are fixed at 0x04, 0x01.
        /// </summary>
        public static byte[] GetPICSLicensePacketList(byte[] licensebytes)
        {
            List<byte> licensePacket = new List<byte>();

            licensePacket.Add(0x06);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);

            if (SessionConfiguration.Deviceprog == true)
            {
                licensePacket.Add(0x00);
            }
            else
            {
                licensePacket.Add(0x01);
            }
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x00);
            licensePacket.Add(0x04);
            licensePacket.Add(0x01);
            licensePacket.Add(0x00);

            licensePacket.AddRange(licensebytes.ToList());

            // Example: 1000 license bytes get 24 bytes of 0xFF. Input longer than 1024 bytes gets
            // no padding and is sent whole.
            for (int i = 0; i < (1024 - licensebytes.Length); i++)
            {
                licensePacket.Add(0xFF);
            }

            // For input up to 1024 bytes the length is 1024, stored as 0x00, 0x04.
            int length = licensePacket.Count - 22;
            licensePacket[1] = Convert.ToByte(length & 0xFF);
            licensePacket[2] = Convert.ToByte((length >> 8) & 0xFF);

            return licensePacket.ToArray();
        }
    }
}
