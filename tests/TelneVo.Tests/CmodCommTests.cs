/*
 * Exercises the CmodComm.Current singleton over the FTDIMPSSE, SOCKET and SPMI links against a
 * device file that the static constructor writes once and names in TELNEVO_DEVICE_FILE. All tests
 * share that one connection object, so Dispose turns logging off and closes the link after each
 * test. The assembly-wide attribute stops xUnit from running tests in parallel for the same
 * reason. CheckI2CRoundTrip holds the I2C and SMBus checks that must pass on every link.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DeviceEmulator;
using TelneVo.Cmod;
using TelneVo.Library.Exceptions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneVo.Tests;

/// <summary>
/// The jobs of TelneVo.Cmod through CmodComm.Current, as the program calls them, on the
/// stand-ins: FTDI (FTD2XX_NET), SOCKET (DeviceEmulator) and SPMI, over a device file of our own.
/// </summary>
public class CmodCommTests : IDisposable
{
    /// <summary>
    /// Present and SpmiSlave match lines of the device file below; Absent has no line, so nothing
    /// answers there.
    /// </summary>
    const int Present = 0xA0, Absent = 0xB0, SpmiSlave = 0x04;

    static CmodCommTests()
    {
        var path = Path.Combine(Path.GetTempPath(), "telnevo-cmod-tests-device.txt");
        // I2C slave A0 starts with registers 00 to 02 set; SPMI slave 04 has 0010 and 1234 set,
        // which the reset and long-read checks rely on.
        File.WriteAllLines(path, new[]
        {
            "I2C A0 00=11 01=22 02=33",
            "SPMI 04 0010=5A 1234=77",
        });
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", path);
    }

    static CmodComm Cmod => CmodComm.Current;

    public void Dispose()
    {
        Cmod.LogEnabled = false;
        // Closing after each test lets the next one start disconnected, as the not-connected test
        // needs.
        Cmod.ConnClose();
    }

    static List<string> Record(Action<EventHandler> subscribe)
    {
        var events = new List<string>();
        // Each raise adds one entry, so the list's count is how often the event fired.
        subscribe((_sender, _e) => events.Add("event"));
        return events;
    }

    /// <summary>The I2C round trip and SMBus calls the data model makes, on any data link.</summary>
    static void CheckI2CRoundTrip()
    {
        Assert.True(Cmod.I2CExists(Present));
        Assert.False(Cmod.I2CExists(Absent));

        // Two bytes from register 00 are the file's 11 22; the write then puts 1 2 3 at 0x10 for
        // the read back.
        Assert.Equal(new byte[] { 0x11, 0x22 }, Cmod.I2CReadBytes(Present, new byte[] { 0x00 }, 2));
        Cmod.I2CWriteBytes(Present, new byte[] { 0x10, 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, Cmod.I2CReadBytes(Present, new byte[] { 0x10 }, 3));

        // SMBus words are stored low byte first: 0x1234 written at 0x20 leaves 0x12 at 0x21, which
        // the byte read checks.
        Assert.True(Cmod.SMBusWriteWord(Present, new byte[] { 0x20 }, 0x1234));
        Assert.True(Cmod.SMBusReadWord(Present, new byte[] { 0x20 }, out var word));
        Assert.Equal(0x1234, word);
        Assert.True(Cmod.SMBusWriteByte(Present, new byte[] { 0x22 }, 0x56));
        Assert.True(Cmod.SMBusReadByte(Present, new byte[] { 0x21 }, out var high));
        Assert.Equal(0x12, high);
        // SendByte only points at 0x22, so ReceiveByte returns the 0x56 written there.
        Assert.True(Cmod.SMBusSendByte(Present, new byte[] { 0x22 }));
        Assert.True(Cmod.SMBusReceiveByte(Present, out var next));
        Assert.Equal(0x56, next);
    }

    [Fact]
    public void Ftdi_ScanOpenTransferClose()
    {
        Cmod.FTDIScan(CMOD.FTDIMPSSE);
        Assert.True(Cmod.ConnectedFTDIList.Rows.Count >= 1);

        var connected = Record(_h => Cmod.Connected += _h);
        Cmod.ConnOpen(CMOD.FTDIMPSSE, 0);
        Assert.True(Cmod.IsConnected);
        Assert.Single(connected);
        // After opening, the speed byte converts to the 400 kHz setting.
        Assert.Equal(CmodComm.I2C_SPEED_400_KHZ, CmodComm.ByteToSpeed(Cmod.I2CSpeed));

        CheckI2CRoundTrip();

        // Three messages take the general path: write 0x5A to 0x30, point at 0x30, read it back.
        var read = CmodComm.I2CMsg.RdMsg(Present, 1);
        Assert.True(Cmod.I2CTransfer(new[]
        {
            CmodComm.I2CMsg.WrMsg(Present, new byte[] { 0x30, 0x5A }),
            CmodComm.I2CMsg.WrMsg(Present, new byte[] { 0x30 }),
            read,
        }));
        // The read message's buffer is filled in place.
        Assert.Equal(new byte[] { 0x5A }, read.Buf);

        var closing = Record(_h => Cmod.Disconnecting += _h);
        var closed = Record(_h => Cmod.Disconnected += _h);
        Cmod.ConnClose();
        Assert.False(Cmod.IsConnected);
        Assert.Single(closing);
        Assert.Single(closed);
    }

    [Fact]
    public void Socket_RoundTripWithEmulator_AndRefusedWithout()
    {
        int port;
        // Port 0 lets the system pick a free port, read back from server.Port.
        using (var server = new DeviceServer(0))
        {
            server.Start();
            port = server.Port;
            Cmod.ConnOpen(CMOD.SOCKET, 1, "127.0.0.1", port.ToString());
            Assert.Equal(CMOD.SOCKET, Cmod.ConnectedCMOD);
            CheckI2CRoundTrip();
            Cmod.ConnClose();
        }

        var watch = Stopwatch.StartNew();
        // With the server gone the same port refuses; the open must fail within 10 seconds and
        // leave nothing connected.
        Assert.Throws<CMODNotAvailableException>(() => Cmod.ConnOpen(CMOD.SOCKET, 1, "127.0.0.1", port.ToString()));
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
        Assert.False(Cmod.IsConnected);
    }

    [Fact]
    public void Spmi_SlavesRegistersAndPowerStates()
    {
        // The order matters: scan, open, add the slave (5 has no device line, so adding it fails),
        // then initialize before any register command.
        Cmod.SPMIScan(CMOD.SPMI);
        Cmod.ConnOpen(CMOD.SPMI);
        Assert.True(Cmod.SPMIConnectSlaves(SpmiSlave));
        Assert.False(Cmod.SPMIConnectSlaves(SpmiSlave + 1));
        Assert.True(Cmod.SPMIInitialize());
        Assert.True(Cmod.SPMIExists(SpmiSlave));
        Assert.False(Cmod.SPMIExists(SpmiSlave + 1));

        Assert.True(Cmod.SPMIRegisterWrite(SpmiSlave, new byte[] { 0x01 }, new byte[] { 0xAB }));
        Assert.True(Cmod.SPMIRegisterRead(SpmiSlave, new byte[] { 0x01 }, out var reg));
        Assert.Equal(new byte[] { 0xAB }, reg);

        Assert.True(Cmod.SPMIExtendedRegisterWrite(SpmiSlave, new byte[] { 0x40 }, new byte[] { 1, 2 }));
        Assert.True(Cmod.SPMIExtendedRegisterRead(SpmiSlave, new byte[] { 0x40 }, 2, out var ext));
        Assert.Equal(new byte[] { 1, 2 }, ext);

        // The first long read returns 0x77 from the file at 0x1234, the next one the 9 written
        // over it.
        Assert.True(Cmod.SPMIExtendedRegisterReadLong(SpmiSlave, new byte[] { 0x12, 0x34 }, 1, out var longRead));
        Assert.Equal(new byte[] { 0x77 }, longRead);
        Assert.True(Cmod.SPMIExtendedRegisterWriteLong(SpmiSlave, new byte[] { 0x12, 0x34 }, new byte[] { 9 }));
        Assert.True(Cmod.SPMIExtendedRegisterReadLong(SpmiSlave, new byte[] { 0x12, 0x34 }, 1, out longRead));
        Assert.Equal(new byte[] { 9 }, longRead);

        // Three messages take the general path: a one-byte write sets where the reads start.
        var msgRead = CmodComm.SPMIMsg.RdMsg(SpmiSlave, 2);
        Assert.True(Cmod.SPMITransfer(new[] { CmodComm.SPMIMsg.WrMsg(SpmiSlave, new byte[] { 0x40 }), msgRead, CmodComm.SPMIMsg.RdMsg(SpmiSlave, 1) }));
        Assert.Equal(new byte[] { 1, 2 }, msgRead.Buf);

        Assert.True(Cmod.SPMISleep(SpmiSlave));
        // While the slave sleeps, register commands fail until Wakeup.
        Assert.False(Cmod.SPMIRegisterRead(SpmiSlave, new byte[] { 0x01 }, out _));
        Assert.True(Cmod.SPMIWakeup(SpmiSlave));
        // Reset reloads the device file: 0x10 is back to 0x5A, and 0x01, written as 0xAB but not
        // in the file, reads 0.
        Assert.True(Cmod.SPMIReset(SpmiSlave));
        Assert.True(Cmod.SPMIExtendedRegisterRead(SpmiSlave, new byte[] { 0x10 }, 1, out var reset));
        Assert.Equal(new byte[] { 0x5A }, reset);
        Assert.True(Cmod.SPMIRegisterRead(SpmiSlave, new byte[] { 0x01 }, out reg));
        Assert.Equal(new byte[] { 0x00 }, reg);
        Assert.True(Cmod.SPMIShutdown(SpmiSlave));
        // Shutdown also blocks reads.
        Assert.False(Cmod.SPMIExtendedRegisterRead(SpmiSlave, new byte[] { 0x10 }, 1, out _));
    }

    [Fact]
    public void Log_EachTransferRaisesLogUpdated()
    {
        var lines = new List<string>();
        // Each transfer's lines arrive through LogUpdated; clearing before each call keeps only
        // that call's lines.
        Cmod.LogUpdated += (_sender, _e) => lines.AddRange(_e.Log);
        Cmod.LogEnabled = true;
        Cmod.ConnOpen(CMOD.FTDIMPSSE, 0);

        lines.Clear();
        Cmod.I2CWriteBytes(Present, new byte[] { 0x05, 0x66 });
        Assert.Contains(lines, _l => _l.Contains("I2CWriteStop") && _l.Contains("0xA0"));

        lines.Clear();
        Cmod.I2CReadBytes(Present, new byte[] { 0x05 }, 1);
        Assert.Contains(lines, _l => _l.Contains("I2CWriteReadStop"));
    }

    [Fact]
    public void NotConnected_And_AbsentSlave_Fail()
    {
        // Before any open, the I2C calls throw, while the SPMI read just returns false.
        Assert.Throws<CMODNotConnectedException>(() => Cmod.I2CReadBytes(Present, new byte[] { 0 }, 1));
        Assert.Throws<CMODNotConnectedException>(() => Cmod.I2CWriteBytes(Present, new byte[] { 0, 1 }));
        Assert.False(Cmod.SPMIRegisterRead(SpmiSlave, new byte[] { 0 }, out _));

        Cmod.ConnOpen(CMOD.FTDIMPSSE, 0);
        // Once connected, an absent slave raises IOException naming its address.
        var e = Assert.Throws<IOException>(() => Cmod.I2CReadBytes(Absent, new byte[] { 0 }, 1));
        Assert.Contains("0xB0", e.Message);
        Assert.Throws<IOException>(() => Cmod.I2CWriteBytes(Absent, new byte[] { 0, 1 }));
    }
}
