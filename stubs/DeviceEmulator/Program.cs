// Stand-in, not the real hardware: the console program that serves the emulated device for the
// Welrevex.SOCKET stand-in. Usage: DeviceEmulator [port]; the device file is named by
// TELNEVO_DEVICE_FILE (else device.txt beside the program).
using System;
using System.Globalization;

namespace DeviceEmulator;

static class Program
{
    static int Main(string[] args)
    {
        var port = DeviceServer.DefaultPort;
        if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
        {
            Console.Error.WriteLine("usage: DeviceEmulator [port]");
            return 2;
        }
        using (var server = new DeviceServer(port))
        {
            server.Start();
            Console.WriteLine("DeviceEmulator serving 127.0.0.1:{0}, device file {1}", server.Port, EmulatedDevice.FilePath);
            server.Wait();
        }
        return 0;
    }
}
