/*
 * Tests run TelneVo data loading in the same order the main form does. A DataLoad reader opens a
 * data file, ProgramData is initialized from its header table, slaves are created and filled from
 * the file, and then batch commands and UI data are imported. The constructor writes a device file
 * of I2C register bytes, points TELNEVO_DEVICE_FILE at it and builds AppData. Dispose closes the
 * connection and deinitializes ProgramData, because ProgramData.Current and CmodComm.Current
 * outlive each test. The tests check the parsed model, the log entries a bad file produces,
 * register access through the FTDI connection seeded by that device file, and register expression
 * parsing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Setup;
using Xunit;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Tests;

/// <summary>
/// The jobs of TelneVo.Data and TelneVo.Setup, called as MainForm_Load and
/// MainForm_LoadProgramData call them: loading the sample data file, the faults of a data file,
/// register access on the FTDI stand-in, and register expressions.
/// </summary>
public class DataLoadTests : IDisposable
{
    static ProgramData Data => ProgramData.Current;

    public DataLoadTests()
    {
        // Each line gives a bus address followed by register=value bytes. For example, slave 6C
        // register 00 holds 02, which is the value STATUS reads back later. A0 starts with no
        // registers listed.
        var path = Path.Combine(Path.GetTempPath(), "telnevo-data-tests-device.txt");
        File.WriteAllLines(path, new[]
        {
            "I2C 6C 00=02 01=FF 02=00 03=41",
            "I2C CC 00=01",
            "I2C D2 00=05",
            "I2C 50 00=80 01=10",
            "I2C A0",
        });
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
        // The instance is not kept; it is built only for what its constructor sets up.
        new AppData(new string[0]);
    }

    public void Dispose()
    {
        // The connection is closed before the data goes, so no slave is left with an open
        // connection.
        CmodComm.Current.ConnClose();
        Data.Deinitialize();
    }

    /// <summary>MainForm_Load's data steps, then MainForm_LoadProgramData's.</summary>
    static void Load(string path, string type = "DAT")
    {
        using (var loader = new DataLoad())
        {
            loader.OpenDataFile(DataFileDescriptor.MatchType(type), path);
            // Initialize has to run before Header or Device are used by the steps below.
            Data.Initialize(loader.HeaderTable);
            // Any exception deinitializes the data and is then swallowed. That is why a bad slave
            // leaves Device empty instead of failing the test.
            try
            {
                // Registers are imported first, then their descriptions and UI data, and
                // deprecated registers are removed last. Job1 finds OLDREG in the log as removed.
                Data.Device.AddSlaves(loader.CreateSlaves(Data.Header.SlaveDescriptions));
                foreach (var slave in Data.Device.Slaves)
                {
                    loader.ImportRegisters(slave);
                    loader.ImportRegisterDescriptions(slave);
                    loader.ImportUIData(slave);
                    loader.RemoveDeprecated(slave);
                }
                Data.ImportBatchCmd(loader.BatchCmdTables);
                Data.ImportUIData(loader.UIDataTables);
                Data.ImportExtUIData(loader.ExtUIDataTables);
            }
            catch
            {
                Data.Deinitialize();
            }
        }
    }

    static Slave S(string name) => Data.Device.Slave(name);

    static void Connect()
    {
        // The device is scanned first and then opened at index 0.
        CmodComm.Current.FTDIScan(CMOD.FTDIMPSSE);
        CmodComm.Current.ConnOpen(CMOD.FTDIMPSSE, 0);
        Assert.True(CmodComm.Current.IsConnected);
    }

    /// <summary>
    /// This reads straight from the device by sending the register index first, so it shows the
    /// bytes on the device and not the model's cached values.
    /// </summary>
    static byte[] DevBytes(int slave, int register, int count) => CmodComm.Current.I2CReadBytes(slave, new[] { (byte)register }, count);

    [Fact]
    public void Job1_LoadsSampleDataFile()
    {
        Assert.Equal("DAT", DataFileDescriptor.MatchFileHeader(Program_Harness.SamplePath).ToString());
        Assert.True(DataLoad.ContainsHeaderTable(DataFileDescriptor.AllDescriptors.First(), Program_Harness.SamplePath));
        Load(Program_Harness.SamplePath);

        Assert.Equal("TVX1000", Data.Header.MaximProductName);
        Assert.Equal("1.0", Data.Header.DataVersion);
        Assert.Contains(Data.Header.UsrCfgOvrs, _o => _o.Key == "BURST READ BUFFER SIZE");
        Assert.Equal("TVX1000 Fuel Gauge and Charger EV Kit", AppData.DisplayFullName);
        var slaves = Data.Device.Slaves.Select(_s => _s.Name + "=" + _s.Address.ToString("X2")).ToArray();
        // Subset allows the sample file to define more slaves than the six listed here.
        Assert.Subset(new HashSet<string>(slaves), new HashSet<string> { "BATTVIMON=50", "CHARGER=D2", "FG=6C", "FG-NV=16", "SCRATCHPAD=A0", "TOP=CC" });
        Assert.Equal("TVX1000 ID 0x4 REV 0x1", Data.DesignedFor);

        var fg = S("FG");
        var names = new[] { "STATUS", "VALRTTH", "CONFIG", "DEVNAME", "TESTREG", "OLDREG" };
        // The Where keeps FG's register order. OLDREG has already been removed, so only the first
        // five names match.
        Assert.Equal(names.Take(5), fg.Registers.Select(_r => _r.Name).Where(names.Contains));
        var config = fg["CONFIG"];
        Assert.Equal("Temperature enable", config["TEN"].Description);
        Assert.Equal(new[] { "TEN", "AEN", "ETHRM" }, config.Bits.Select(_b => _b.Name).ToArray());
        Assert.Equal(2, config["ETHRM"].BitLength);
        Assert.False(config.Resetable);                 // RESETABLE=FALSE
        Assert.False(config.Secret);                    // INVISIBLE=FALSE
        Assert.True(fg["TESTREG"].Secret);
        Assert.True(fg["VALRTTH"].Resetable);
        Assert.True(fg["VALRTTH"]["VMIN"].Resetable);
        Assert.Equal(0xF, fg["VALRTTH"]["VMAX"].ResetValue);
        Assert.True(fg["STATUS"].Readable && !fg["STATUS"].Writeable && fg["STATUS"].Clearable);
        Assert.Equal("Reset", fg["STATUS"]["POR"].ValueDescriptor.NameOf(1));
        Assert.Equal("0.010", fg.Annexe["RSENSE"]);
        Assert.Equal(0.078125, fg.TranslateEnvVarToDouble("VLSB"));

        Assert.Equal("TVX1000 Evaluation", Data.FindUIData("MAIN")["TITLE"]);
        Assert.Equal("INIT", Data.BatchCmds.Single().Name);
        Assert.Contains("FGSTATUS", Data.SearchExtUIData("^EXTUI@").Select(_kvp => _kvp.Key));
        var status = Data.SearchExtUIData("@FGSTATUS$").Single().Value;
        Assert.Same(fg, status.DefaultSlave);
        Assert.Same(S("FG-NV"), status.DefaultNVSlave);
        Assert.Equal(new[] { fg["VALRTTH"]["VMAX"], fg["VALRTTH"]["VMIN"] }, status["ALERTS"].ValueToBitGroup());
        Assert.Equal(new[] { "0", "NAME", "TAB" }, status["STATUSBOX"].Children.Select(_c => _c.Key).ToArray());

        Assert.Equal(0, AppData.DataLoadLog.ErrorCount);
        var info = AppData.DataLoadLog.Lines(DataLoadLogType.INFO);
        Assert.Contains(info, _line => _line.Contains("Slave FG(0x6C) created"));
        // The logged count is one higher than the final count because it was written before OLDREG
        // was removed.
        Assert.Contains(info, _line => _line.Contains("Slave FG: " + (fg.Registers.Count() + 1) + " registers"));
        Assert.Contains(AppData.DataLoadLog.Lines(DataLoadLogType.DEBUG), _line => _line.Contains("Slave FG: deprecated OLDREG removed"));
    }

    /// <summary>
    /// Writes a DataSet as XML with its schema. HEADER holds a PRODUCT row and one SLAVE row per
    /// argument, and REG@A holds one named row and one row without a name. The GUID gives each call
    /// its own file.
    /// </summary>
    internal static string WriteDataFile(params string[] slaves)
    {
        using (var set = new DataSet("TelneVoData"))
        {
            var header = set.Tables.Add("HEADER");
            header.Columns.Add("KEY");
            header.Columns.Add("VALUE");
            header.Rows.Add("PRODUCT", "BAD");
            foreach (var slave in slaves)
                header.Rows.Add("SLAVE", slave);
            var regs = set.Tables.Add("REG@A");
            regs.Columns.Add("NAME");
            regs.Columns.Add("ADDRESS");
            regs.Rows.Add("R0", "0x00");
            regs.Rows.Add("", "0x01");                  // no NAME: logged, left out
            var path = Path.Combine(Path.GetTempPath(), "telnevo-bad-" + Guid.NewGuid().ToString("N") + ".DAT");
            set.WriteXml(path, XmlWriteMode.WriteSchema);
            return path;
        }
    }

    [Theory]
    [InlineData("ADDR=6C", "NAME key is not found.")]
    [InlineData("NAME=B", "ADDR key is not found.")]
    public void Job2_SlaveWithoutRequiredKeyStopsTheLoad(string badSlave, string error)
    {
        // Slave A is valid, but the second slave lacks a required key. The whole load is undone,
        // and only one error is logged.
        Load(WriteDataFile("NAME=A; ADDR=6C", badSlave));

        Assert.True(Data.Device.IsEmpty);
        Assert.Equal(1, AppData.DataLoadLog.ErrorCount);
        Assert.Contains(error, AppData.DataLoadLog.Lines(DataLoadLogType.ERROR).Single());
    }

    [Fact]
    public void Job2_RegisterRowWithoutNameIsLoggedAndLeftOut()
    {
        Load(WriteDataFile("NAME=A; ADDR=6C"));

        Assert.Equal(new[] { "R0" }, S("A").Registers.Select(_r => _r.Name).ToArray());
        // Rows are counted from 1, so the nameless second row is reported as row 2.
        Assert.Contains("REG@A row 2", AppData.DataLoadLog.Lines(DataLoadLogType.ERROR).Single());
    }

    [Fact]
    public void Job2_MissingOrForeignFileIsLogged()
    {
        var missing = Path.Combine(Path.GetTempPath(), "telnevo-no-such-file.DAT");
        using (var loader = new DataLoad())
            Assert.Throws<FileNotFoundException>(() => loader.OpenDataFile(DataFileDescriptor.MatchType(""), missing));
        // Even though the open throws, the failure is logged as an error.
        Assert.Contains("was not loaded", AppData.DataLoadLog.Lines(DataLoadLogType.ERROR).Single());

        // A plain text file fails every header check: MatchFileHeader throws, ContainsHeaderTable
        // returns false, and "XLS" is not a known type.
        var text = Path.GetTempFileName();
        File.WriteAllText(text, "not a data file");
        Assert.Throws<FormatException>(() => DataFileDescriptor.MatchFileHeader(text));
        Assert.False(DataLoad.ContainsHeaderTable(DataFileDescriptor.MatchType("DAT"), text));
        Assert.Throws<NotSupportedException>(() => DataFileDescriptor.MatchType("XLS"));
    }

    [Fact]
    public void Job3_RegisterAccessOnTheFtdiStandIn()
    {
        Load(Program_Harness.SamplePath);
        Connect();
        // The device file has slave 6C but not 16, so FG answers and FG-NV does not.
        Assert.True(S("FG").Detect(CmodComm.Current));
        Assert.False(S("FG-NV").Detect(CmodComm.Current));
        // On a connection status change the slaves are probed. SCRATCHPAD, listed at A0 with no
        // register bytes, is still probed.
        Data.Device.Slaves.HandleCmodCommConnectionStatusChanged(CmodComm.Current);
        Assert.True(S("SCRATCHPAD").Probed);

        var fg = S("FG");
        fg["STATUS"].ReadDev();
        // The value 0x02 comes from register 00 of 6C in the device file, and the read leaves the
        // value not dirty.
        Assert.Equal(0x02, fg["STATUS"].IntValue);
        Assert.False(fg["STATUS"].IsValueDirty);

        fg["CONFIG"].WriteDev(0x5A);
        Assert.Equal(new byte[] { 0x5A }, DevBytes(0x6C, 2, 1));

        var vmin = fg["VALRTTH"]["VMIN"];
        // VALRTTH held 0xFF. Writing 3 to the low-nibble VMIN reads the register first, so VMAX
        // stays 0xF and the result is 0xF3.
        vmin.WriteDev(0x3);                             // read-modify-write keeps VMAX
        Assert.Equal(new byte[] { 0xF3 }, DevBytes(0x6C, 1, 1));
        Assert.Equal(0x3, vmin.IntValue);
        // Reset writes the reset values back, and both nibbles reset to 0xF, giving 0xFF.
        fg["VALRTTH"].ResetDev();
        Assert.Equal(new byte[] { 0xFF }, DevBytes(0x6C, 1, 1));
        // CONFIG is not resetable, so ResetDev throws.
        Assert.Throws<IOException>(() => fg["CONFIG"].ResetDev());

        // The four scratch bits cover device registers 0 to 3, and a burst write sends them all in
        // one transfer.
        var scratch = S("SCRATCHPAD").Registers.SelectMany(_r => _r.Bits).ToArray();
        for (var i = 0; i < scratch.Length; i++)
            scratch[i].IntValue = 0x10 + i;
        scratch.BurstWriteDev();
        Assert.Equal(new byte[] { 0x10, 0x11, 0x12, 0x13 }, DevBytes(0xA0, 0, 4));
        // This write goes around the model (register 0, then four bytes), so only a burst read
        // brings the new values in.
        CmodComm.Current.I2CWriteBytes(0xA0, new byte[] { 0, 0x21, 0x22, 0x23, 0x24 });
        scratch.BurstReadDev();
        Assert.Equal(new[] { 0x21, 0x22, 0x23, 0x24 }, scratch.Select(_b => _b.IntValue).ToArray());

        scratch[1].IntValue = 0x77;
        // Only bits 1 and 2 are written. Register 1 gets 0x77, register 2 keeps 0x23, and
        // registers 0 and 3 are untouched.
        scratch.Skip(1).Take(2).NonBurstWriteDev();
        Assert.Equal(new byte[] { 0x21, 0x77, 0x23, 0x24 }, DevBytes(0xA0, 0, 4));
        CmodComm.Current.I2CWriteBytes(0xA0, new byte[] { 3, 0x99 });
        scratch.NonBurstReadDev();
        Assert.Equal(0x99, scratch[3].IntValue);
        // All four scratch bits reset to 0.
        scratch.BurstResetDev();
        Assert.Equal(new byte[] { 0, 0, 0, 0 }, DevBytes(0xA0, 0, 4));

        CmodComm.Current.ConnClose();
        // Once the connection is closed, a device read throws CMODNotConnectedException.
        Assert.Throws<TelneVo.Library.Exceptions.CMODNotConnectedException>(() => fg["STATUS"].ReadDev());

        // A slave with SPMI addresses only, on the I2C bus by default, is simply not found.
        Data.Deinitialize();
        Load(WriteDataFile("NAME=A; SPMIADDR=04"));
        Connect();
        Assert.False(S("A").Detect(CmodComm.Current));
    }

    [Fact]
    public void Job4_RegisterExpressions()
    {
        Load(Program_Harness.SamplePath);
        var fg = S("FG");
        var pad = S("SCRATCHPAD");

        // Bits are written NAME.BIT@SLAVE, where BIT is a bit name or a bit index (VMAX is bit 5).
        // A register is NAME@SLAVE, address@slave address, or a name with a default slave.
        Assert.Same(fg["STATUS"]["POR"], ParseBitExpression("STATUS.POR@FG"));
        Assert.Same(fg["VALRTTH"]["VMAX"], ParseBitExpression("VALRTTH.5@FG"));
        Assert.Same(fg["VALRTTH"], ParseRegisterExpression("0x01@6C"));
        Assert.Same(fg["CONFIG"], ParseRegisterExpression("CONFIG", fg));
        Assert.Equal("DEVNAME.ID@FG", GetBitExpression(fg["DEVNAME"]["ID"]));

        // A--B is an inclusive range from A to B; NAME++n takes n registers starting at NAME.
        Assert.Equal(new[] { "SCRATCH0", "SCRATCH1", "SCRATCH2" },
                     ParseRegisterRangeExpression("SCRATCH0@SCRATCHPAD--SCRATCH2@SCRATCHPAD").Select(_r => _r.Name).ToArray());
        Assert.Equal(new[] { pad["SCRATCH1"], pad["SCRATCH2"] }, ParseRegisterRangeExpression("SCRATCH1++2", pad));

        Assert.Throws<KeyNotFoundException>(() => ParseBitExpression("STATUS.NOPE@FG"));
        Assert.Throws<KeyNotFoundException>(() => ParseRegisterExpression("NOPE@FG"));
        // An unknown range end throws ArgumentException, a count past the last register throws
        // ArgumentOutOfRangeException, and an unknown slave makes TryParseSlaveExpression return
        // false.
        Assert.Throws<ArgumentException>(() => ParseRegisterRangeExpression("NOPE@FG--STATUS@FG"));
        Assert.Throws<ArgumentOutOfRangeException>(() => ParseRegisterRangeExpression("SCRATCH3@SCRATCHPAD++3"));
        Assert.False(TryParseSlaveExpression("STATUS@NOSLAVE", out _));
    }
}
