using System;

namespace ProdigyCaptureTrayApplication.Interfaces;

/// <summary>
/// A link to the analyser: USB or Ethernet.
/// </summary>
public interface ICaptureDevice : IDisposable
{
    /// <summary>
    /// Called with each received block and its length.
    /// </summary>
    Action<byte[], int> DataReceiveHandler { get; set; }

    event EventHandler<Exception> OnError;

    bool InitialiseConnection(byte[] linkPacket);

    bool Write(byte[] packet);

    /// <summary>
    /// Reads one status block.
    /// </summary>
    byte[] Read();

    void StartCapture();

    void StopCapture();
}
