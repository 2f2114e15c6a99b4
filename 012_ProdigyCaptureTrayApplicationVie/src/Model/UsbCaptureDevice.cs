using System;
using ProdigyCaptureTrayApplication.Interfaces;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// The analyser on USB. No USB link is opened yet, so the connection fails and nothing is sent.
/// </summary>
public class UsbCaptureDevice : ICaptureDevice
{
    public Action<byte[], int> DataReceiveHandler { get; set; }

    public event EventHandler<Exception> OnError;

    public bool InitialiseConnection(byte[] linkPacket) => false;

    public bool Write(byte[] packet) => false;

    /// <summary>
    /// An empty status block: no flag of byte 62 is set.
    /// </summary>
    public byte[] Read() => new byte[64];

    public void StartCapture()
    {
    }

    public void StopCapture()
    {
    }

    public void Dispose()
    {
    }
}
