/*
 * Tests drive ProtocolCoreModule through its public classes. Script text becomes message objects
 * and then hardware packets, device configuration calls send packets to the emulated analyser, and
 * a generated capture folder is decoded into frames and a CSV report, both directly and through
 * the COM wrapper. The host, the node list and the analyser's Received list are static and shared,
 * so parallel runs are turned off. Device tests clear all nodes before they start and again in a
 * finally block. CaptureFolder and CheckFrames go together: the frames one writes are the frames
 * the other expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibUsbDotNet.Emulation;
using ProtocolCoreModule;
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProtocolCoreModule.Tests;

/// <summary>
/// The jobs of ProtocolCoreModule through its own classes: scripts, packets, a capture folder
/// decoded into frames, the CSV report and the COM facade.
/// </summary>
public class ProtocolCoreModuleTests
{
    /// <summary>
    /// Of the three Script lines, only the first is well formed. The second has the unknown key
    /// Bogus and the third repeats Slave, so the translator keeps just the first.
    /// </summary>
    internal const string MasterScript = "{\nScript:Bus Command:EXT_REG_WRITE Slave:5 ByteCount:1 Register:42 Data:A5-3C\n"
        + "Script:Bus Command:EXT_REG_WRITE Slave:5 Bogus:1\nScript:Bus Slave:5 Slave:6\n}";

    /// <summary>
    /// The GUID in "N" form is 32 hex digits with no dashes, so every call gets a fresh, empty
    /// folder. The folders are never deleted.
    /// </summary>
    static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "pcm-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A capture folder of one 32768-byte block: a good EXT_REG_WRITE (slave 5, address 0x42, data
    /// A5 3C) and one to slave 3 whose data byte 0x55 has a bad parity bit. Clock is channel 11,
    /// data channel 10, a 10 MHz clock.
    /// </summary>
    internal static string CaptureFolder()
    {
        // Each sample is (tick, clock level, data level), and t advances by 20 ticks before each
        // one is added.
        var samples = new List<(int tick, int clk, int data)>();
        int t = 100;
        // A frame is a 12-bit slave/command field, an 8-bit address and each data byte, every
        // field followed by a parity bit, then one closing 0 bit.
        void Frame(int slave, int cmd, int addr, int[] data, bool badParity)
        {
            var bits = new List<int>();
            void Add(int value, int width, bool flip = false)
            {
                // Bits go out most significant first. The parity bit is 1 when the count of ones
                // is even, so each field plus its parity has an odd number of ones. For example,
                // 0xA5 (four ones) gets parity 1, and the flipped 0x55 gets 0.
                int ones = 0;
                for (int i = width - 1; i >= 0; i--) { bits.Add((value >> i) & 1); ones += (value >> i) & 1; }
                bits.Add((ones % 2 == 0 ? 1 : 0) ^ (flip ? 1 : 0));
            }
            // The slave sits in the top 4 bits and the command in the low 8. Slave 5 with command
            // 0x01 gives 0x501, the same value the script test expects as Command.
            Add((slave << 8) | cmd, 12);
            Add(addr, 8);
            foreach (var d in data) Add(d, 8, badParity);
            bits.Add(0);
            // Before the bits, data goes high and then low while the clock stays low.
            samples.Add((t += 20, 0, 1));
            samples.Add((t += 20, 0, 0));
            // Each bit takes two samples, clock high then clock low, with the data held for both,
            // so one clock period spans 40 ticks.
            foreach (var b in bits) { samples.Add((t += 20, 1, b)); samples.Add((t += 20, 0, b)); }
            // The 400-tick gap keeps the two frames apart.
            t += 400;
        }
        Frame(5, 0x01, 0x42, new[] { 0xA5, 0x3C }, false);
        Frame(3, 0x00, 0x10, new[] { 0x55 }, true);

        // The block is filled with 0xFF and its first 64 bytes are zeroed, so sample records start
        // at offset 64.
        var block = Enumerable.Repeat((byte)0xFF, 32768).ToArray();
        Array.Clear(block, 0, 64);
        int pos = 64, msb = -1;
        foreach (var (tick, clk, data) in samples)
        {
            // When bits 12 and up of the tick change, a 4-byte marker record (0x80, then tick bits
            // 28–29, 20–27 and 12–19) goes in first. The last tick is 3500, below 4096, so only
            // one marker is ever written.
            if (tick >> 12 != msb)
            {
                msb = tick >> 12;
                block[pos] = 0x80; block[pos + 1] = (byte)((msb >> 16) & 3); block[pos + 2] = (byte)(msb >> 8); block[pos + 3] = (byte)msb;
                pos += 4;
            }
            // The low 12 tick bits are split: the top 5 bits go in byte 0 and the remaining 7 go
            // in byte 1 shifted left by one. For example, fine 120 (0x78) gives bytes 0x00 and
            // 0xF0.
            int fine = tick & 0xFFF;
            block[pos] = (byte)(fine >> 7); block[pos + 1] = (byte)((fine & 0x7F) << 1);
            // The clock level goes in bit 3 of byte 2 and the data level in bit 2.
            block[pos + 2] = (byte)((clk << 3) | (data << 2)); block[pos + 3] = 0;
            pos += 4;
        }
        var dir = NewFolder();
        // ReadTraceFile is given the folder, and this is the one data file it holds.
        File.WriteAllBytes(Path.Combine(dir, "sPMIdata1.dat"), block);
        return dir;
    }

    /// <summary>
    /// Frames are expected in capture order. A frame with no faults has a null ErrorTypeList, not
    /// an empty one, while the flipped parity bit shows up as Dp.
    /// </summary>
    internal static void CheckFrames(SPMIFrame[] frames)
    {
        Assert.Equal(2, frames.Length);
        var good = frames[0];
        Assert.Equal(5, good.SlaveId);
        Assert.Equal(eCMDTYPE.EXT_REG_WRITE, good.CMDName);
        Assert.Equal(0x01, good.CMDValue);
        Assert.Equal(0x42, good.RegAddress);
        Assert.Equal(new byte[] { 0xA5, 0x3C }, good.DataValueList);
        Assert.Null(good.ErrorTypeList);
        // The third argument rounds both doubles to 0 decimal places before comparing them.
        Assert.Equal(1e7, good.Frequency, 0);
        var bad = frames[1];
        Assert.Equal(3, bad.SlaveId);
        Assert.Equal(0x10, bad.RegAddress);
        Assert.Equal(new byte[] { 0x55 }, bad.DataValueList);
        Assert.Equal(new[] { eErrorType.Dp }, bad.ErrorTypeList);
    }

    [Fact]
    public void ScriptsTranslateAndRejectUnknownOrDuplicateKeys()
    {
        // The Bogus line and the repeated-Slave line produce nothing, which leaves exactly one
        // message.
        var master = new MasterScriptTranslator().GetPacketsFromText(MasterScript);
        var message = Assert.IsType<MasterMessageCreator>(Assert.Single(master));
        Assert.Equal(0x501, message.Command);
        Assert.Equal(eTransferType.Write, message.TransferType);
        Assert.Equal(0x42, message.RegAddress);
        Assert.Equal(new byte[] { 0xA5, 0x3C }, message.Data);
        Assert.Equal(3, message.DataWriteCount);

        // The Nonsense key drops the second line, so two packets remain.
        var slave = new SlaveScriptTranslator().GetPacketsFromText(
            "Script:RegisterAccess Register:10 Data:01-02\nScript:RegisterAccess Register:10 Nonsense:2\nScript:Bus Response:Parity_Error");
        Assert.Equal(2, slave.Count);
        var access = Assert.IsType<SlaveMessageCreator>(slave[0]);
        Assert.True(access.HasRegAddrAccess);
        Assert.Equal(0x10, access.RegAddress);
        Assert.Equal(new byte[] { 1, 2 }, access.Data);
        Assert.Equal(eSlaveType.Parity_Error, Assert.IsType<SlaveMessageCreator>(slave[1]).ResponseType);

        // A keyword given twice in another letter case rejects the line.
        Assert.Empty(new MasterScriptTranslator().GetPacketsFromText("Script:Bus Command:EXT_REG_WRITE slave:5 Slave:6"));
        Assert.Empty(new SlaveScriptTranslator().GetPacketsFromText("Script:RegisterAccess register:10 Register:11"));
    }

    [Fact]
    public void ScriptsAndDevicesBecomeHardwarePackets()
    {
        var scripts = new MasterScriptTranslator().GetPacketsFromText(MasterScript).ToArray();
        var packets = HardwareFactoryConverter.GetMasterScriptBytes(scripts);
        Assert.Equal(2, packets.Count);
        var packet = packets[0];
        // Byte 0 is the packet type. Bytes 1–2 hold, little-endian, the length of everything after
        // the 22-byte header.
        Assert.Equal(0x12, packet[0]);
        Assert.Equal(packet.Length - 22, packet[1] | (packet[2] << 8));
        var step = packet.Skip(22).ToArray();
        Assert.Equal(new byte[] { 0x00, 0x01 }, new[] { step[0], step[2] });
        // From offset 6 of the step come the write count 3, the address 0x42 and the two data
        // bytes.
        Assert.Equal(new byte[] { 3, 0x42, 0xA5, 0x3C }, step.Skip(6).ToArray());

        // A Sys step is 22 bytes after its index whatever it sets; a voltage alone goes at byte 18.
        byte[] Sys(SysCreator sys) => HardwareFactoryConverter.GetMasterScriptBytes(new IScript[] { sys })[0].Skip(23).ToArray();
        var volt = Sys(new SysCreator { Volt = 1.2, tIMG = -1, TCO = -1, tDC = -1 });
        // Length and voltage byte are compared together as a single tuple.
        Assert.Equal((22, 0x71), (volt.Length, volt[18]));
        Assert.Equal(22, Sys(new SysCreator { tIMG = -1, TCO = -1, tDC = -1 }).Length);

        // The second argument, 9, appears at byte 4 of the slave packet.
        var slavePackets = HardwareFactoryConverter.GetSlaveScriptBytes(
            new SlaveScriptTranslator().GetPacketsFromText("Script:RegisterAccess Register:10 Data:01-02").ToArray(), 9);
        Assert.Equal(0x13, slavePackets[0][0]);
        Assert.Equal(9, slavePackets[0][4]);

        // The device packets reach the analyser stand-in through LiveModule, after the tray's 42-byte header.
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        // Received keeps packets from earlier tests, so only those after this count are examined.
        int before = AnalyserEmulator.Instance.Received.Count;
        try
        {
            // The node list is static, so a clean start here keeps nodes left by other tests from
            // colliding.
            DeviceConfiguration.ClearAllDevices();
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.addDeviceMethod(new NodeStructure { NodeType = eNodeType.Master }, out _));
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.addDeviceMethod(new NodeStructure { NodeType = eNodeType.SPMI_Slave, UsId = "7" }, out byte slaveId));
            // A second slave with the same UsId is refused with Device_Err_Conflict.
            Assert.Equal(eResponseFlag.Device_Err_Conflict, DeviceConfiguration.addDeviceMethod(new NodeStructure { NodeType = eNodeType.SPMI_Slave, UsId = "7" }, out _));
            DeviceConfiguration.reSetSPMISlave();
            DeviceConfiguration.ChangeVoltageMethod(eVoltageLevel.low_speed);
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.removeDeviceMethod(slaveId));
            var sent = AnalyserEmulator.Instance.Received.Skip(before).Select(p => p.Skip(42).ToArray()).ToList();
            // The six configuration calls yield five packets after the header, and only the fourth
            // starts with 0x04.
            Assert.Equal(new byte[] { 0x11, 0x11, 0x11, 0x04, 0x11 }, sent.Select(p => p[0]).ToArray());
            Assert.Equal(0x13, sent[1][1]);
            Assert.Equal(0x08, sent[3][22]);
            // After the removal, the master is the only node left.
            Assert.Single(DeviceConfiguration.GetNodeList(eNodeType.Master));
            Assert.Empty(DeviceConfiguration.GetNodeList(eNodeType.SPMI_Slave));
        }
        finally
        {
            // Clearing here runs even when an assertion fails, so the next test starts with no
            // nodes.
            DeviceConfiguration.ClearAllDevices();
        }
    }

    [Fact]
    public void RemovingANodeLeavesEveryIdUnique()
    {
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        // Each node uses the same string for MID and UsId.
        byte Add(eNodeType type, eDeviceType device, string id)
        {
            var node = new NodeStructure { NodeType = type, DeviceType = device, MasterMode = eMasterMode.Multiple, MID = id, UsId = id };
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.addDeviceMethod(node, out byte nodeId));
            return nodeId;
        }
        // The ids are sorted, so the order of the node list does not matter.
        byte[] Ids(eNodeType type) => DeviceConfiguration.GetNodeList(type).Select(n => n.NodeId).OrderBy(n => n).ToArray();
        try
        {
            DeviceConfiguration.ClearAllDevices();
            var firstMaster = Add(eNodeType.Master, eDeviceType.External, "1");
            Add(eNodeType.Master, eDeviceType.External, "2");
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.removeDeviceMethod(firstMaster));
            Add(eNodeType.Master, eDeviceType.External, "3");
            // Masters are numbered from 17, and after a removal and a new addition the two ids are
            // still distinct.
            Assert.Equal(new byte[] { 17, 18 }, Ids(eNodeType.Master));

            var firstSlave = Add(eNodeType.SPMI_Slave, eDeviceType.Internal, "4");
            Add(eNodeType.SPMI_Slave, eDeviceType.Internal, "5");
            Add(eNodeType.SPMI_Slave, eDeviceType.External, "6");
            Assert.Equal(eResponseFlag.Success, DeviceConfiguration.removeDeviceMethod(firstSlave));
            Add(eNodeType.SPMI_Slave, eDeviceType.Internal, "7");
            // After the first slave is removed and another is added, the three slaves still hold
            // three different ids: 1, 2 and 9.
            Assert.Equal(new byte[] { 1, 2, 9 }, Ids(eNodeType.SPMI_Slave));
        }
        finally
        {
            DeviceConfiguration.ClearAllDevices();
        }
    }

    [Fact]
    public void CaptureFolderDecodesIntoFramesAndReport()
    {
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.ReadTraceFile(CaptureFolder()));
        CheckFrames(SPMIHostInterface.GetAllResults());
        // GetResults gives the slave-3 frame, the second one decoded, not the first.
        Assert.Equal(3, SPMIHostInterface.GetResults().SlaveId);

        var report = Path.Combine(NewFolder(), "report.csv");
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.GenerateReport(report));
        var lines = File.ReadAllLines(report);
        // The report is one header line plus one line per frame.
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("S No,TIME STAMP,", lines[0]);
        var good = lines[1].Split(',');
        // Columns are read from index 4 onward with the column at index 5 dropped. They show a 10
        // MHz clock as 10000kHz and data bytes separated by spaces.
        Assert.Equal(new[] { "0x05", "EXT_REG_WRITE", "10000kHz", "0x01", "0x42", "0xA5 0x3C", "Pass" }, good.Skip(4).Where((_, i) => i != 1).ToArray());
        Assert.EndsWith(",0x55,Error", lines[2]);
        // An explicit range counts from the first frame, 0, and ends at most at the last.
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.GenerateReport(report, 0, 1));
        // The range 0..1 covers both frames, so the file comes out identical to the one written
        // with no range.
        Assert.Equal(lines, File.ReadAllLines(report));
        // End index 2 is past the last frame, so the call returns Invalid_Data.
        Assert.Equal(eResponseFlag.Invalid_Data, SPMIHostInterface.GenerateReport(report, 0, 2));
        // A parent directory that does not exist gives Directory_Not_Exist.
        Assert.Equal(eResponseFlag.Directory_Not_Exist, SPMIHostInterface.GenerateReport(Path.Combine(NewFolder(), "missing", "report.csv")));
    }

    [Fact]
    public void ComInterfaceReachesTheSameResults()
    {
        var com = new SPMICOMInterface();
        // The variable is process-wide. An unknown analyser name makes the connection fail, and
        // clearing it afterwards restores the default analyser for later calls.
        Environment.SetEnvironmentVariable("LIBUSBDOTNET_ANALYSER", "absent");
        Assert.Equal(eResponseFlag.Connection_Fail, com.EstablishConnection());
        Environment.SetEnvironmentVariable("LIBUSBDOTNET_ANALYSER", null);
        Assert.Equal(eResponseFlag.Success, com.ReadTraceFile(CaptureFolder()));
        // The COM wrapper fills the same static host, so its results are read through
        // SPMIHostInterface.
        CheckFrames(SPMIHostInterface.GetAllResults());
        var report = Path.Combine(NewFolder(), "com.csv");
        Assert.Equal(eResponseFlag.Success, com.GenerateReport(report));
        Assert.Equal(3, File.ReadAllLines(report).Length);
        // A folder without a capture file gives File_Not_Exist.
        Assert.Equal(eResponseFlag.File_Not_Exist, com.ReadTraceFile(Path.Combine(NewFolder(), "none")));
        // Disposing (or collecting) a wrapper disposes the shared host, so it is done here once.
        com.Dispose();
        // With finalization suppressed, a later collection cannot dispose the shared host a second
        // time.
        GC.SuppressFinalize(com);
    }
}
