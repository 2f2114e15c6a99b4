using System;
using System.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using ProdigyCaptureTrayApplication.Interfaces;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// The analyser on USB, through LibUsbDotNet: packets go out on endpoint 1, capture blocks come in
/// on endpoint 1 and the 64-byte status block on endpoint 2.
/// </summary>
public class UsbCaptureDevice : ICaptureDevice
{
    private const int VendorId = 0x1209;
    private const int ProductId = 0x0001;
    private const int BlockSize = 32768;
    private const int Timeout = 100;

    private UsbDevice m_Device;
    private UsbEndpointWriter m_Writer;
    private UsbEndpointReader m_DataReader;
    private UsbEndpointReader m_StatusReader;
    private Thread m_ReadThread;
    private volatile bool m_IsReading;

    public Action<byte[], int> DataReceiveHandler { get; set; }

    public event EventHandler<Exception> OnError;

    /// <summary>
    /// Opens the analyser (once) and sends it the link packet; false when it is not attached or the
    /// packet is not taken.
    /// </summary>
    public bool InitialiseConnection(byte[] linkPacket)
    {
        if (m_Device == null)
        {
            m_Device = UsbDevice.OpenUsbDevice(new UsbDeviceFinder(VendorId, ProductId));
            if (m_Device == null)
                return false;
            m_Writer = m_Device.OpenEndpointWriter(WriteEndpointID.Ep01);
            m_DataReader = m_Device.OpenEndpointReader(ReadEndpointID.Ep01);
            m_StatusReader = m_Device.OpenEndpointReader(ReadEndpointID.Ep02);
        }
        return Write(linkPacket);
    }

    public bool Write(byte[] packet)
    {
        if (m_Writer == null || packet == null)
            return false;
        return m_Writer.Write(packet, Timeout, out int transferred) == ErrorCode.None && transferred == packet.Length;
    }

    /// <summary>
    /// Reads one status block; all zeros when the analyser does not answer.
    /// </summary>
    public byte[] Read()
    {
        byte[] status = new byte[64];
        if (m_StatusReader != null)
            m_StatusReader.Read(status, Timeout, out _);
        return status;
    }

    /// <summary>
    /// Starts a thread that hands each received capture block to DataReceiveHandler.
    /// </summary>
    public void StartCapture()
    {
        if (m_DataReader == null || m_IsReading)
            return;
        m_IsReading = true;
        m_ReadThread = new Thread(ReadBlocks) { IsBackground = true, Name = "UsbCaptureDevice" };
        m_ReadThread.Start();
    }

    /// <summary>
    /// Stops the reading thread and waits until the block in hand is delivered.
    /// </summary>
    public void StopCapture()
    {
        m_IsReading = false;
        if (m_ReadThread != null && m_ReadThread != Thread.CurrentThread)
            m_ReadThread.Join();
        m_ReadThread = null;
    }

    private void ReadBlocks()
    {
        try
        {
            while (m_IsReading)
            {
                byte[] block = new byte[BlockSize];
                ErrorCode result = m_DataReader.Read(block, Timeout, out int transferred);
                if (result == ErrorCode.None && transferred > 0)
                    DataReceiveHandler?.Invoke(block, transferred);
                else if (result != ErrorCode.IoTimedOut)
                    throw new Exception("USB read failed: " + result);
            }
        }
        catch (Exception ex)
        {
            m_IsReading = false;
            OnError?.Invoke(this, ex);
        }
    }

    public void Dispose()
    {
        StopCapture();
        if (m_Device != null)
            m_Device.Close();
        m_Device = null;
        m_Writer = null;
        m_DataReader = null;
        m_StatusReader = null;
    }
}
