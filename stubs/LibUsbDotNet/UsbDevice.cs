// Stand-in, not the real library: replaces LibUsbDotNet with the members that the tray
// application's UsbCaptureDevice calls. The one device it finds is the emulated analyser of
// AnalyserEmulator; endpoint 1 out takes packets, endpoint 1 in gives capture blocks and
// endpoint 2 in gives the 64-byte status block.
using LibUsbDotNet.Emulation;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    /// <summary>
    /// An open USB device.
    /// </summary>
    public class UsbDevice
    {
        private readonly AnalyserEmulator m_Analyser;

        private UsbDevice(AnalyserEmulator analyser)
        {
            m_Analyser = analyser;
        }

        public bool IsOpen { get; private set; } = true;

        /// <summary>
        /// Opens the first device matching the finder; null when none is attached.
        /// </summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            AnalyserEmulator analyser = AnalyserEmulator.Find();
            if (analyser == null || finder.Vid != AnalyserEmulator.VendorId || finder.Pid != AnalyserEmulator.ProductId)
                return null;
            return new UsbDevice(analyser);
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID)
        {
            return new UsbEndpointReader(this, readEndpointID);
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID)
        {
            return new UsbEndpointWriter(this);
        }

        public bool Close()
        {
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// The analyser while open and still attached.
        /// </summary>
        internal AnalyserEmulator Analyser => IsOpen && AnalyserEmulator.Find() == m_Analyser ? m_Analyser : null;
    }

    /// <summary>
    /// A bulk IN endpoint.
    /// </summary>
    public class UsbEndpointReader
    {
        private readonly UsbDevice m_Device;
        private readonly ReadEndpointID m_Endpoint;

        internal UsbEndpointReader(UsbDevice device, ReadEndpointID endpoint)
        {
            m_Device = device;
            m_Endpoint = endpoint;
        }

        /// <summary>
        /// Reads what the endpoint has into buffer; IoTimedOut when it has nothing within timeout ms.
        /// </summary>
        public ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = 0;
            AnalyserEmulator analyser = m_Device.Analyser;
            if (analyser == null)
                return ErrorCode.DeviceNotFound;
            transferLength = m_Endpoint == ReadEndpointID.Ep02 ? analyser.ReadStatus(buffer) : analyser.ReadBlock(buffer, timeout);
            return transferLength > 0 ? ErrorCode.None : ErrorCode.IoTimedOut;
        }
    }

    /// <summary>
    /// The bulk OUT endpoint.
    /// </summary>
    public class UsbEndpointWriter
    {
        private readonly UsbDevice m_Device;

        internal UsbEndpointWriter(UsbDevice device)
        {
            m_Device = device;
        }

        public ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = 0;
            AnalyserEmulator analyser = m_Device.Analyser;
            if (analyser == null)
                return ErrorCode.DeviceNotFound;
            analyser.Receive(buffer);
            transferLength = buffer.Length;
            return ErrorCode.None;
        }
    }
}

namespace LibUsbDotNet.Main
{
    public class UsbDeviceFinder
    {
        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }

        public int Vid { get; }

        public int Pid { get; }
    }

    public enum ErrorCode
    {
        None = 0,
        IoTimedOut = -2,
        DeviceNotFound = -3
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81,
        Ep02 = 0x82
    }

    public enum WriteEndpointID : byte
    {
        Ep01 = 0x01
    }
}
