using System.Collections.Generic;
using System.IO;
using System.Threading;
using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;

namespace ProtocolCoreModule.Handler;

/// <summary>
/// Between SPMIHostInterface and the analyser: the link, the capture and the decoding of what was
/// captured. A trace folder is decoded here; no analyser link is made yet, so the link reports no
/// connection and the live calls send nothing.
/// </summary>
public class LiveModule
{
    public ProtocolDecoder decoder = new ProtocolDecoder();

    public void Connect()
    {
    }

    public bool CheckConnectionStatus()
    {
        SessionConfiguration.ConnectionStatus = false;
        return false;
    }

    public void StartCapture(bool isSaveTrace, string path, byte[] triggerBytes, byte[] simpleTrigger, byte[] advancedTrigger)
    {
    }

    public void Stopcapture()
    {
    }

    public void SendExerciserPacket(List<byte[]> packets)
    {
    }

    public void SendLicensePacket(byte[] bytes)
    {
    }

    public eResponseFlag BufferWrite(byte nodeID, byte[] data) => eResponseFlag.Connection_Fail;

    public eResponseFlag BufferRead(byte nodeID, int dataLength, eTransferType transfer) => eResponseFlag.Connection_Fail;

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

    private void Decode(DiscreteWaveForm[] chunk)
    {
        decoder.AddData(chunk);
        while (decoder.IsDecodeInProgress)
            Thread.Sleep(5);
    }

    public void CloseCaptureApp()
    {
    }
}
