/*
 * Exercises the data link's I2C jobs end to end against emulated slaves. The constructor writes a
 * one-slave device file and points TELNEVO_DEVICE_FILE at it. Each test connects through Connect,
 * and Dispose disconnects and deletes the file. The slave at 0x6C starts with 0xAB in register
 * 0x10 and 0xCD in register 0x11, which the read tests rely on.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MeldaVia.Tests;

/// <summary>
/// The data link jobs through MeldaViaFT232HMPSSE on the FTD2XX_NET stand-in. The emulated slaves
/// come from a device file that each test writes for itself.
/// </summary>
public sealed class MeldaViaFT232HMPSSETests : IDisposable
{
    readonly string m_DeviceFile = Path.GetTempFileName();
    readonly MeldaViaFT232HMPSSE m_Link = new MeldaViaFT232HMPSSE { CmodLogCommentToConsole = false };

    public MeldaViaFT232HMPSSETests()
    {
        File.WriteAllText(m_DeviceFile, "I2C 6C 10=AB 11=CD\n");
        Environment.SetEnvironmentVariable("TELNEVO_DEVICE_FILE", m_DeviceFile);
    }

    public void Dispose()
    {
        m_Link.FTDIDisconnect();
        File.Delete(m_DeviceFile);
    }

    void Connect()
    {
        Assert.True(m_Link.FTDIConnect(0));
        Assert.Equal("FTDI.FT_STATUS.FT_OK", m_Link.Init_MPSSE_I2C(400000));
    }

    [Fact]
    public void ScanListsTheBoard()
    {
        string[] list = null;
        Assert.True(m_Link.FTDIScan(ref list));
        // The one entry is in Index,Serial,ID,Desc form, with the uint ID written in decimal by
        // string concatenation.
        Assert.Equal(new[] { "0,TV0001A," + 0x04036010u + ",Dual RS232-HS A" }, list);
    }

    [Fact]
    public void ConnectAndInitSucceed()
    {
        // The data link made with its default arguments connects as well.
        var plain = new FT232HMPSSED.MeldaViaFT232HMPSSEDataLink { CmodLogCommentToConsole = false };
        Assert.True(plain.FTDIConnect(0));
        plain.FTDIDisconnect();

        Connect();
        Assert.True(m_Link.IsConnected);
    }

    [Fact]
    public void DeviceCheckAnswersOnlyForPresentSlaves()
    {
        Connect();
        Assert.True(m_Link.I2C_DeviceCheck(0x6C));
        Assert.False(m_Link.I2C_DeviceCheck(0x40));
    }

    [Fact]
    public void ReadByteReturnsWhatWriteByteWrote()
    {
        Connect();
        Assert.True(m_Link.write_byte(0x6C, 0x20, new byte[] { 0x12, 0x34, 0x56 }));
        var data = new byte[3];
        Assert.True(m_Link.read_byte(0x6C, 0x20, ref data));
        // The link may hand back a longer array through ref, so only the three bytes written are
        // compared.
        Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, data.Take(3));
    }

    [Fact]
    public void ReadWithoutAddressGoesOnFromTheRegisterPointer()
    {
        Connect();
        var data = new byte[1];
        Assert.True(m_Link.read_byte(0x6C, 0x10, ref data));
        Assert.Equal(0xAB, data[0]);
        data = new byte[1];
        // Reading register 0x10 leaves the slave's register pointer one past it, so this read
        // returns register 0x11's 0xCD.
        Assert.True(m_Link.read_byte_without_addr(0x6C, ref data));
        Assert.Equal(0xCD, data[0]);
    }

    [Fact]
    public void DisconnectCloses()
    {
        Connect();
        m_Link.FTDIDisconnect();
        Assert.False(m_Link.IsConnected);
    }

    [Fact]
    public void ConnectToAMissingBoardFails()
    {
        // The scan lists only index 0, so index 1 names no board.
        Assert.False(m_Link.FTDIConnect(1));
        Assert.False(m_Link.IsConnected);
    }
}
