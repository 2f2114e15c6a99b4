using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;
using USBCaptureService;

namespace ProtocolCoreModule.Handler;

/// <summary>
/// Between SPMIHostInterface and the analyser: the link, the capture and the decoding of what was
/// captured. The analyser is driven through CaptureService.Instance (the tray application's capture
/// path); CallbackService.Instance tells each finished capture file (sPMIdata{n}.dat in the trace
/// folder), which is decoded here. A trace folder is decoded here too.
/// </summary>
public class LiveModule
{
    private const byte LinkCode = 0x01;
    private const byte TriggerCode = 0x02;
    private const byte StopCode = 0x03;

    public ProtocolDecoder decoder = new ProtocolDecoder();

    private readonly object m_DecodeLock = new object();

    /// <summary>
    /// Opens the session with the capture service and listens on its callbacks. The packets that
    /// DeviceConfiguration publishes (nodes, resets, voltages) go to the analyser as exerciser packets.
    /// </summary>
    public void Connect()
    {
        Listen(true);
        DeviceConfiguration.PublishModifiedDeviceConfig += SendExerciserPacket;
        CaptureService.Instance.Connect();
    }

    /// <summary>
    /// Sends the link packet over USB; the answer becomes SessionConfiguration.ConnectionStatus.
    /// Listening starts again if CloseCaptureApp had ended it.
    /// </summary>
    public bool CheckConnectionStatus()
    {
        Listen(true);
        bool linked = false;
        try
        {
            linked = CaptureService.Instance.EstablishLink(Packet(LinkCode), "USB");
        }
        catch
        {
        }
        SessionConfiguration.ConnectionStatus = linked;
        return linked;
    }

    /// <summary>
    /// Starts a live capture into path (when the trace is saved) or a temporary folder, which the
    /// capture service empties first. The trigger packet carries the given trigger bytes.
    /// </summary>
    public void StartCapture(bool isSaveTrace, string path, byte[] triggerBytes, byte[] simpleTrigger, byte[] advancedTrigger)
    {
        lock (m_DecodeLock)
        {
            ExecuteReset();
            SessionConfiguration.TraceFilePath = isSaveTrace && !string.IsNullOrEmpty(path)
                ? path : Path.Combine(Path.GetTempPath(), "ProtocolCoreModule", "LiveCapture");
            SessionConfiguration.SourceType = eSourceType.Live;
            SessionConfiguration.IsDecodeActive = true;
        }
        CaptureService.Instance.SetFilePath(SessionConfiguration.TraceFilePath);
        CaptureService.Instance.GetTrigger(Packet(TriggerCode, triggerBytes, simpleTrigger, advancedTrigger), "START");
    }

    /// <summary>
    /// Stops the capture; returns once the last capture file is decoded.
    /// </summary>
    public void Stopcapture()
    {
        try
        {
            CaptureService.Instance.GetTrigger(Packet(StopCode), "STOP");
        }
        finally
        {
            lock (m_DecodeLock)
            {
                // An empty chunk ends the data, so a frame cut short at the end is kept.
                Decode(new DiscreteWaveForm[0]);
                SessionConfiguration.IsDecodeActive = false;
            }
        }
    }

    public void SendExerciserPacket(List<byte[]> packets)
    {
        CaptureService.Instance.ExerciserPacket(packets);
    }

    /// <summary>
    /// The PICS licence goes to the analyser as is; what it reports back comes through
    /// CallbackService.
    /// </summary>
    public void SendLicensePacket(byte[] bytes)
    {
        CaptureService.Instance.GetTrigger(HardwareFactoryConverter.GetPICSLicensePacketList(bytes), "TUNING");
    }

    public eResponseFlag BufferWrite(byte nodeID, byte[] data) => Send(() => HardwareFactoryConverter.GetWriteByte(nodeID, data));

    public eResponseFlag BufferRead(byte nodeID, int dataLength, eTransferType transfer) => Send(() => HardwareFactoryConverter.GetReadByte(nodeID, dataLength));

    private eResponseFlag Send(Func<List<byte[]>> packets)
    {
        try
        {
            SendExerciserPacket(packets());
            return eResponseFlag.Success;
        }
        catch
        {
            return eResponseFlag.Connection_Fail;
        }
    }

    /// <summary>
    /// Drops the frames, the edges and the decoding counters of the last session.
    /// </summary>
    public void ExecuteReset()
    {
        SessionConfiguration.StopDecode = false;
        decoder.ExecuteReset();
    }

    /// <summary>
    /// Decodes every .dat file of SessionConfiguration.TraceFilePath, oldest first, into frames of
    /// the ResultHolder. Returns when all are decoded.
    /// </summary>
    public eResponseFlag StartReadFromDump()
    {
        if (!Directory.Exists(SessionConfiguration.TraceFilePath))
            return eResponseFlag.File_Not_Exist;
        SessionConfiguration.IsDecodeActive = true;
        try
        {
            bool anyFile = false;
            while (decoder.WfmManager.ReadEachFile())
            {
                anyFile = true;
                Decode(decoder.WfmManager.waveformBuffer.ToArray());
            }
            // An empty chunk ends the data, so a frame cut short at the end is kept.
            Decode(new DiscreteWaveForm[0]);
            return anyFile ? eResponseFlag.Success : eResponseFlag.Trace_Invalid;
        }
        finally
        {
            SessionConfiguration.IsDecodeActive = false;
        }
    }

    /// <summary>
    /// Waits for each chunk to be decoded before the next is given, so none is left in the queue
    /// as a decode task ends.
    /// </summary>
    private void Decode(DiscreteWaveForm[] chunk)
    {
        decoder.AddData(chunk);
        while (decoder.IsDecodeInProgress)
            Thread.Sleep(5);
    }

    private void FileReceived(int fileNumber)
    {
        lock (m_DecodeLock)
        {
            if (!SessionConfiguration.IsDecodeActive || SessionConfiguration.SourceType != eSourceType.Live)
                return;
            try
            {
                decoder.WfmManager.ReadEachFilefromService(fileNumber);
                Decode(decoder.WfmManager.waveformBuffer.ToArray());
            }
            catch (IOException)
            {
            }
        }
    }

    private void HardwareDataReceived(string version)
    {
        SessionConfiguration.HWVersion = version;
    }

    private void LicenseDataReceived(bool deviceProg, bool picsEnable)
    {
        SessionConfiguration.Deviceprog = deviceProg;
        SessionConfiguration.PICSEnable = picsEnable;
    }

    /// <summary>
    /// A 22-byte header (code, then the body length low byte first) followed by the bodies given.
    /// </summary>
    private static byte[] Packet(byte code, params byte[][] bodies)
    {
        List<byte> packet = new List<byte>(new byte[22]);
        packet[0] = code;
        foreach (byte[] body in bodies.Where(b => b != null))
            packet.AddRange(body);
        int length = packet.Count - 22;
        packet[1] = (byte)(length & 0xFF);
        packet[2] = (byte)(length >> 8);
        return packet.ToArray();
    }

    /// <summary>
    /// Stops listening on the capture service's callbacks.
    /// </summary>
    public void CloseCaptureApp()
    {
        Listen(false);
    }

    /// <summary>
    /// Adds this module's handlers to CallbackService once, or removes them.
    /// </summary>
    private void Listen(bool on)
    {
        CallbackService callback = CallbackService.Instance;
        callback.OnCallbackMessage -= FileReceived;
        callback.OnHardwareDataReceived -= HardwareDataReceived;
        callback.OnPICSLicenseDataReceived -= LicenseDataReceived;
        if (on)
        {
            callback.OnCallbackMessage += FileReceived;
            callback.OnHardwareDataReceived += HardwareDataReceived;
            callback.OnPICSLicenseDataReceived += LicenseDataReceived;
        }
    }
}
