// Stand-in, not the real vendor assembly: stands in for the Welrevex socket data link that
// CmodSOCKETLib_CSharp calls. It opens a real TCP connection to the address and port given and
// drives the I2C bus served there by stubs/DeviceEmulator through a small line protocol
// (START, STOP, WRITE hh -> ACK/NAK, READ n -> hex bytes).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Welrevex.SOCKET.TCPCI;

/// <summary>
/// I2C over a TCP connection. Byte-level calls map to one request each; the register calls
/// build whole transactions from them. Reads return a block of ReadBlockLength bytes, which holds
/// at least the bytes any caller asks for.
/// </summary>
public class WelrevexSOCKETDataLink
{
    /// <summary>Bytes returned by read_byte, read_byte_without_addr: one register page.</summary>
    public const int ReadBlockLength = 256;

    /// <summary>The local port DeviceEmulator serves when started without a port; SOCKETScan looks there.</summary>
    public const int DefaultPort = 50505;

    const int TimeoutMsec = 3000;

    TcpClient m_Client;
    StreamReader m_Reader;
    StreamWriter m_Writer;

    public bool CmodLogCommentToConsole { get; set; }

    public delegate void OnCmodLogCommmentHandler(string strLogLine);
    public event OnCmodLogCommmentHandler OnCmodLogComment;

    /// <summary>The I2C clock asked for by Init_MPSSE_I2C; the emulated bus has no timing.</summary>
    public uint I2CSpeedHz { get; private set; }

    /// <summary>
    /// Lists the DeviceEmulator on 127.0.0.1 at DefaultPort as "Index,Serial,ID,Desc" when it
    /// answers; false when nothing listens there.
    /// </summary>
    public bool SOCKETScan(ref string[] list)
    {
        try
        {
            using (var client = new TcpClient())
            {
                if (!client.ConnectAsync("127.0.0.1", DefaultPort).Wait(TimeoutMsec))
                    return false;
            }
        }
        catch (Exception e)
        {
            log("SOCKETScan: " + e.GetBaseException().Message);
            return false;
        }
        list = new[] { "0,127.0.0.1:" + DefaultPort + ",0,DeviceEmulator" };
        return true;
    }

    /// <summary>Connects to addr:port; false, with the reason logged, when that fails.</summary>
    public bool SOCKETConnect(string addr, string port)
    {
        SOCKETDisconnect();
        try
        {
            var client = new TcpClient { ReceiveTimeout = TimeoutMsec, SendTimeout = TimeoutMsec };
            if (!client.ConnectAsync(addr, int.Parse(port, CultureInfo.InvariantCulture)).Wait(TimeoutMsec))
            {
                client.Close();
                log("SOCKETConnect: no answer from " + addr + ":" + port);
                return false;
            }
            m_Client = client;
            var stream = client.GetStream();
            m_Reader = new StreamReader(stream, Encoding.ASCII);
            m_Writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
            log("SOCKETConnect: " + addr + ":" + port);
            return true;
        }
        catch (Exception e) when (e is AggregateException || e is SocketException || e is FormatException || e is ArgumentException || e is OverflowException)
        {
            log("SOCKETConnect: " + e.GetBaseException().Message);
            return false;
        }
    }

    public void SOCKETDisconnect()
    {
        m_Client?.Close();
        m_Client = null;
        m_Reader = null;
        m_Writer = null;
    }

    public void Init_MPSSE_I2C(uint speed)
    {
        I2CSpeedHz = speed;
        I2C_Set_Stop();
    }

    public void I2C_Set_Start() => request("START");

    public void I2C_Set_Restart() => request("START");

    public void I2C_Set_Stop() => request("STOP");

    /// <summary>Nine clocks and a stop free a slave that holds the bus; the emulated bus needs only the stop.</summary>
    public void ftIIC_Set_pulse_9_clocks() => request("STOP");

    /// <summary>Sends a byte; true when the slave acknowledges it.</summary>
    public bool I2C_Send_Byte_Chk_ACK(byte data) => request("WRITE " + data.ToString("X2")) == "ACK";

    public byte I2C_Read_Byte_with_ack() => read(1)[0];

    public byte I2C_Read_Byte_with_nak() => read(1)[0];

    /// <summary>True when a slave acknowledges its write address.</summary>
    public bool I2C_DeviceCheck(ushort addr)
    {
        I2C_Set_Start();
        var ack = I2C_Send_Byte_Chk_ACK((byte)(addr & 0xFE));
        I2C_Set_Stop();
        return ack;
    }

    /// <summary>Writes data to the registers from registerAddress on.</summary>
    public bool write_byte(byte slaveAddress, byte registerAddress, byte[] data)
    {
        I2C_Set_Start();
        var ack = I2C_Send_Byte_Chk_ACK((byte)(slaveAddress & 0xFE))
                  && I2C_Send_Byte_Chk_ACK(registerAddress)
                  && data.All(I2C_Send_Byte_Chk_ACK);
        I2C_Set_Stop();
        return ack;
    }

    /// <summary>A write to the SMBus host address; the same transaction as write_byte.</summary>
    public bool host_write_byte(byte slaveAddress, byte registerAddress, byte[] data)
        => write_byte(slaveAddress, registerAddress, data);

    /// <summary>Sets the register pointer, then reads ReadBlockLength bytes after a repeated start.</summary>
    public bool read_byte(byte slaveAddress, byte registerAddress, out byte[] data)
    {
        I2C_Set_Start();
        var ack = I2C_Send_Byte_Chk_ACK((byte)(slaveAddress & 0xFE)) && I2C_Send_Byte_Chk_ACK(registerAddress);
        if (!ack)
        {
            I2C_Set_Stop();
            data = new byte[0];
            return false;
        }
        return read_byte_without_addr(slaveAddress, out data);
    }

    /// <summary>Reads ReadBlockLength bytes from the slave's current register pointer.</summary>
    public bool read_byte_without_addr(byte slaveAddress, out byte[] data)
        => readFrom((byte)(slaveAddress | 1), ReadBlockLength, out data);

    /// <summary>Reads the alerting device's address (and its second byte) at the alert response address.</summary>
    public bool AlertRespons(byte slaveAddress, out byte[] data)
        => readFrom((byte)(slaveAddress | 1), 2, out data);

    bool readFrom(byte readAddress, int count, out byte[] data)
    {
        I2C_Set_Start();
        if (!I2C_Send_Byte_Chk_ACK(readAddress))
        {
            I2C_Set_Stop();
            data = new byte[0];
            return false;
        }
        data = read(count);
        I2C_Set_Stop();
        return true;
    }

    byte[] read(int count)
    {
        var reply = request("READ " + count);
        return reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(_hex => byte.Parse(_hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                    .ToArray();
    }

    /// <summary>Sends one request line and returns the reply; a lost or refused link throws IOException.</summary>
    string request(string line)
    {
        if (m_Client == null)
            throw new IOException("SOCKET data link is not connected.");
        m_Writer.WriteLine(line);
        var reply = m_Reader.ReadLine();
        if (reply == null)
            throw new IOException("SOCKET data link closed by the device.");
        log(line + " -> " + reply);
        if (reply.StartsWith("ERR", StringComparison.Ordinal))
            throw new IOException(reply);
        return reply;
    }

    void log(string line)
    {
        if (CmodLogCommentToConsole)
            Console.WriteLine(line);
        OnCmodLogComment?.Invoke(line);
    }
}
