/*
 * Drives the capture stack end to end against the emulated USB analyser, which is selected and fed
 * only through environment variables. Attach switches LIBUSBDOTNET_ANALYSER between attached and
 * absent, and points LIBUSBDOTNET_CAPTURE_FILE at the single sample capture. Tests go through the
 * static SPMIHostInterface and the shared AnalyserEmulator.Instance, whose state carries over from
 * test to test. Packet checks therefore count only what arrives after a recorded Received.Count.
 * Tests that detach the analyser or replace handlers restore them in finally blocks, so later
 * tests start with an attached analyser.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LibUsbDotNet.Emulation;
using ProdigyCaptureTrayApplication.ViewModel;
using ProdigyFramework.Enums;
using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;
using USBCaptureService;
using Xunit;

namespace ProtocolCoreModule.Tests;

/// <summary>
/// The live jobs on the analyser stand-in (stubs/LibUsbDotNet): capture, exerciser packets, the
/// tray view model and no analyser attached.
/// </summary>
public class LiveCaptureTests
{
    /// <summary>
    /// New files go in the folder that holds the sample capture.
    /// </summary>
    static string NewFolder() => Path.GetDirectoryName(CaptureFile());

    /// <summary>
    /// A capture file of one block holding the two frames ProtocolCoreModuleTests.CheckFrames expects.
    /// </summary>
    static string CaptureFile() => Directory.GetFiles(ProtocolCoreModuleTests.CaptureFolder()).Single();

    static void Attach(bool present)
    {
        // Null removes the variable, so Find returns the analyser; "absent" makes it return null,
        // and an already open device stops reaching it.
        Environment.SetEnvironmentVariable("LIBUSBDOTNET_ANALYSER", present ? null : "absent");
        Environment.SetEnvironmentVariable("LIBUSBDOTNET_CAPTURE_FILE", CaptureFile());
    }

    static void WaitFor(Func<bool> done)
    {
        // Polls at most 500 times at 10 ms each, about five seconds, then asserts once more so a
        // timeout fails the test.
        for (int i = 0; i < 500 && !done(); i++)
            Thread.Sleep(10);
        Assert.True(done());
    }

    [Fact]
    public void LiveCaptureDecodesStreamedBlocksIntoFramesAndReport()
    {
        Attach(true);
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        Assert.Equal("1.0", SessionConfiguration.HWVersion);
        Assert.False(SessionConfiguration.PICSEnable);

        var trace = Path.Combine(NewFolder(), "trace");
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.StartCapture(true, trace));
        // The sample file holds exactly one 32768-byte block, so BlocksSent reaching 1 means the
        // whole capture has been streamed.
        WaitFor(() => SessionConfiguration.currentState == eCurrentState.Capture_Started && AnalyserEmulator.Instance.BlocksSent == 1);
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.StopCapture());
        WaitFor(() => SessionConfiguration.currentState == eCurrentState.Capture_Stopped);

        // The first data file in the trace folder must match the streamed bytes exactly.
        Assert.Equal(File.ReadAllBytes(CaptureFile()), File.ReadAllBytes(Path.Combine(trace, "sPMIdata1.dat")));
        ProtocolCoreModuleTests.CheckFrames(SPMIHostInterface.GetAllResults());
        var report = Path.Combine(NewFolder(), "live.csv");
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.GenerateReport(report));
        Assert.Equal(3, File.ReadAllLines(report).Length);
    }

    [Fact]
    public void LoadMasterScriptSendsExerciserPacketsToTheAnalyser()
    {
        Attach(true);
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        var script = Path.Combine(NewFolder(), "master.txt");
        File.WriteAllText(script, ProtocolCoreModuleTests.MasterScript);
        // Received keeps every packet since the process started, so only those after this count
        // belong to the script.
        int before = AnalyserEmulator.Instance.Received.Count;

        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.LoadMasterScript(script));
        var sent = AnalyserEmulator.Instance.Received.Skip(before).ToList();
        var expected = HardwareFactoryConverter.GetMasterScriptBytes(new MasterScriptTranslator().GetPacketsFromText(ProtocolCoreModuleTests.MasterScript).ToArray());
        Assert.Equal(expected.Count, sent.Count);
        for (int i = 0; i < sent.Count; i++)
        {
            // Each exerciser packet starts with 00 FE B5 and carries its converted script bytes
            // from offset 42 on.
            Assert.Equal(new byte[] { 0x00, 0xFE, 0xB5 }, sent[i].Take(3).ToArray());
            Assert.Equal(expected[i], sent[i].Skip(42).ToArray());
        }

        // The licence packet reaches the analyser, which reports no licence.
        SPMIHostInterface.GetLicensePacket(new byte[] { 1, 2, 3 });
        // The analyser acts on no 0x06 packet, so status byte 3 keeps the zero licence flags set
        // by the link, and licensing stays off.
        Assert.Equal(0x06, AnalyserEmulator.Instance.Received.Last()[0]);
        Assert.False(SessionConfiguration.PICSEnable);
    }

    [Fact]
    public void AddedSlaveNodeReachesTheAnalyserWithItsInput()
    {
        Attach(true);
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        // Clearing devices first makes the added node the only slave listed and its packet the
        // only one sent.
        SPMIHostInterface.ClearAllDevices();
        int before = AnalyserEmulator.Instance.Received.Count;

        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.AddNode(eNodeType.SPMI_Slave, UsId: 0x7, GsId_0: 0x4, GsId_1: 0x9, pid: 0x3C));
        var node = Assert.Single(SPMIHostInterface.GetDeviceList(eNodeType.SPMI_Slave));
        var packet = Assert.Single(AnalyserEmulator.Instance.Received.Skip(before)).Skip(42).ToArray();
        // After the 42-byte prefix, bytes 0 to 2 are fixed for this packet and byte 4 carries the
        // new node's ID.
        Assert.Equal(new byte[] { 0x11, 0x13, 0x00 }, packet.Take(3).ToArray());
        Assert.Equal(node.NodeId, packet[4]);
        // PID, MID low byte, MID high bits with USID, ExtPID, RevID, GSID 0 and 1.
        Assert.Equal(new byte[] { 0x3C, 0x00, 0x07, 0x00, 0x00, 0x49 }, packet.Skip(23).Take(6).ToArray());
    }

    [Fact]
    public void TrayViewModelLinksCapturesAndKeepsItsSettings()
    {
        Attach(true);
        Environment.SetEnvironmentVariable("PRODIGY_TRAY_APPDATA", NewFolder());
        var service = CaptureService.Instance;
        // The service is a singleton whose handlers the view model replaces, so they are saved
        // here and put back in finally.
        var handlers = (service.OnConnect, service.OnEstablishLink, service.OnGetTrigger, service.OnExerciserPacket, service.OnSetFilePath);
        try
        {
            var tray = new ProdigyCaptureTrayViewModel();
            // Each packet's first byte is the one the analyser switches on: 0x01 links, 0x02
            // starts streaming and 0x03 stops.
            tray.Settings.LinkPacket = new byte[22];
            tray.Settings.LinkPacket[0] = 0x01;
            tray.Settings.TriggerPacket = new byte[] { 0x02, 0, 0 };
            tray.Settings.StopPacket = new byte[] { 0x03, 0, 0 };
            // ExitApplicationCommand saves too, then shuts WPF down, which Mono lacks.
            tray.SaveConfiguration();

            // A second view model reads the saved settings back, proving the save reached the
            // PRODIGY_TRAY_APPDATA folder.
            tray = new ProdigyCaptureTrayViewModel();
            Assert.Equal(new byte[] { 0x02, 0, 0 }, tray.Settings.TriggerPacket);
            var capture = tray.Capture;
            Assert.Equal("Application Started", capture.Message);

            tray.EstablishLinkCommand.Execute(null);
            Assert.True(capture.IsLinkEstablised);
            Assert.Equal(("Connection Status", "Device Connected", TypeOfMessage.Success), (capture.Notification.Title, capture.Notification.Message, capture.Notification.MessageType));
            Assert.True(tray.StartCaptureCommand.CanExecute(null));

            tray.StartCaptureCommand.Execute(null);
            Assert.True(capture.IsCapturing);
            Assert.Equal("Capture Started", capture.Notification.Title);
            // Stopping only after the single block is sent makes the stop packet the last one the
            // analyser receives.
            WaitFor(() => AnalyserEmulator.Instance.BlocksSent == 1);
            tray.StopCaptureCommand.Execute(null);
            Assert.False(capture.IsCapturing);
            Assert.Equal("Capture Stopped", capture.Notification.Title);
            Assert.Equal(0x03, AnalyserEmulator.Instance.Received.Last()[0]);

            // A trigger that does not reach the analyser is reported, not announced as started.
            Attach(false);
            tray.StartCaptureCommand.Execute(null);
            Assert.False(capture.IsCapturing);
            Assert.Equal(("Send failed", TypeOfMessage.Error), (capture.Notification.Title, capture.Notification.MessageType));
            capture.Dispose();
        }
        finally
        {
            Attach(true);
            (service.OnConnect, service.OnEstablishLink, service.OnGetTrigger, service.OnExerciserPacket, service.OnSetFilePath) = handlers;
        }
    }

    [Fact]
    public void AcquisitionDoneInABlockEndsTheCaptureByItself()
    {
        // The second block's status byte 62 says acquisition done (4).
        var block = File.ReadAllBytes(CaptureFile());
        var capture = Path.Combine(NewFolder(), "done.dat");
        // Two blocks: the original, then a copy with byte 62 set to 4. Select's index counts
        // within the copy alone, so only the second block changes.
        File.WriteAllBytes(capture, block.Concat(block.Select((b, i) => i == 62 ? (byte)4 : b)).ToArray());
        Attach(true);
        Environment.SetEnvironmentVariable("LIBUSBDOTNET_CAPTURE_FILE", capture);
        bool done = false;
        // The handler records the flag, so WaitFor can see that the capture ended without a stop.
        Action<bool> acquisition = acq => done = acq;
        CallbackService.Instance.OnAcquisitionDone += acquisition;
        try
        {
            SPMIHostInterface.GetInstance();
            Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
            var trace = Path.Combine(NewFolder(), "done");
            Assert.Equal(eResponseFlag.Success, SPMIHostInterface.StartCapture(true, trace));
            WaitFor(() => done && SessionConfiguration.currentState == eCurrentState.Capture_Started);
            Assert.Equal(eResponseFlag.Success, SPMIHostInterface.StopCapture());
            WaitFor(() => SessionConfiguration.currentState == eCurrentState.Capture_Stopped);
            Assert.Equal(File.ReadAllBytes(capture), File.ReadAllBytes(Path.Combine(trace, "sPMIdata1.dat")));
            // Two frames per block give four results across the two streamed blocks.
            Assert.Equal(4, SPMIHostInterface.GetAllResults().Length);
        }
        finally
        {
            CallbackService.Instance.OnAcquisitionDone -= acquisition;
            Attach(true);
        }
    }

    [Fact]
    public void NoAnalyserAttachedFailsTheConnection()
    {
        Attach(true);
        SPMIHostInterface.GetInstance();
        Assert.Equal(eResponseFlag.Success, SPMIHostInterface.EstablishConnection());
        var script = Path.Combine(NewFolder(), "master.txt");
        File.WriteAllText(script, ProtocolCoreModuleTests.MasterScript);
        // The analyser is detached only after the link is up, so the script load meets a device
        // that no longer answers.
        Attach(false);
        try
        {
            // Unplugged after the link: the script's packets do not reach it.
            Assert.Equal(eResponseFlag.Connection_Fail, SPMIHostInterface.LoadMasterScript(script));
            Assert.Equal(eResponseFlag.Connection_Fail, SPMIHostInterface.EstablishConnection());
            // The failed reconnect leaves the session marked as disconnected, and a capture start
            // is refused as well.
            Assert.False(SPMIHostInterface.GetConnectionStatus());
            Assert.Equal(eCurrentState.Connection_Failed, SPMIHostInterface.GetCurrentState());
            Assert.Equal(eResponseFlag.Connection_Fail, SPMIHostInterface.StartCapture());
        }
        finally
        {
            Attach(true);
        }
    }
}
