using System;
using ProdigyCaptureTrayApplication.Interfaces;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// The analyser on Ethernet. No adaptor is opened yet, so the connection fails and nothing is sent.
/// </summary>
public class EthernetListen : ICaptureDevice
{
    public Action<byte[], int> DataReceiveHandler { get; set; }

    public event EventHandler<Exception> OnError;

    public bool IsOpen { get; private set; }

    public string ConnectedAdaptor { get; private set; }

    public bool Open(string adaptor, int snapshotLength, int mode, int readTimeout) => IsOpen = false;

    public void SetMinToCopy(int size)
    {
    }

    public void SetKernelBuffer(int size)
    {
    }

    public bool InitialiseConnection(byte[] linkPacket) => false;

    public bool Write(byte[] packet) => false;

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
