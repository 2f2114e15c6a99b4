// Stand-in, not the real hardware: the far end of the Welrevex.SOCKET stand-in. It serves the
// emulated I2C bus of EmulatedDevice over TCP on 127.0.0.1 in place of a networked board.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceEmulator;

/// <summary>
/// Serves the emulated I2C bus, one text line a request and one line a reply:
/// "START" and "STOP" answer "OK"; "WRITE hh" sends a byte and answers "ACK" or "NAK";
/// "READ n" reads n bytes and answers them as hex separated by spaces. Anything else answers
/// "ERR" and a reason. Each connection loads the device file afresh, like opening a board.
/// </summary>
public sealed class DeviceServer : IDisposable
{
    /// <summary>The port the program serves when no port is given.</summary>
    public const int DefaultPort = 50505;

    readonly TcpListener m_Listener;
    readonly List<TcpClient> m_Clients = new List<TcpClient>();
    Thread m_AcceptThread;

    /// <summary>Creates a server on 127.0.0.1; port 0 takes a free port, see Port.</summary>
    public DeviceServer(int port)
    {
        m_Listener = new TcpListener(IPAddress.Loopback, port);
    }

    /// <summary>The port served, known after Start.</summary>
    public int Port => ((IPEndPoint)m_Listener.LocalEndpoint).Port;

    public void Start()
    {
        m_Listener.Start();
        m_AcceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "DeviceServer" };
        m_AcceptThread.Start();
    }

    /// <summary>Blocks until the server is stopped.</summary>
    public void Wait()
    {
        m_AcceptThread?.Join();
    }

    public void Dispose()
    {
        m_Listener.Stop();
        lock (m_Clients)
        {
            foreach (var client in m_Clients)
                client.Close();
            m_Clients.Clear();
        }
    }

    void acceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = m_Listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return; // stopped
            }
            lock (m_Clients)
                m_Clients.Add(client);
            new Thread(() => serve(client)) { IsBackground = true, Name = "DeviceServer client" }.Start();
        }
    }

    void serve(TcpClient client)
    {
        var device = EmulatedDevice.Load();
        try
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true })
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(Answer(device, line));
            }
        }
        catch (IOException)
        {
            // the client went away
        }
        finally
        {
            lock (m_Clients)
                m_Clients.Remove(client);
        }
    }

    /// <summary>Carries out one request line on the device and gives the reply line.</summary>
    static string Answer(EmulatedDevice device, string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return "ERR empty request";
        try
        {
            switch (parts[0].ToUpperInvariant())
            {
                case "START":
                    device.I2CStart();
                    return "OK";
                case "STOP":
                    device.I2CStop();
                    return "OK";
                case "WRITE":
                    return device.I2CWriteByte(byte.Parse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture)) ? "ACK" : "NAK";
                case "READ":
                    var count = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    return string.Join(" ", Enumerable.Range(0, count).Select(_ => device.I2CReadByte().ToString("X2")));
                default:
                    return "ERR unknown request " + parts[0];
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
        {
            return "ERR bad request " + line;
        }
    }
}
