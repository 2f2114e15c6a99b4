// Stand-in, not the real library: the emulated capture analyser behind the LibUsbDotNet stand-in.
// Settings (environment variables, read on each use):
//   LIBUSBDOTNET_ANALYSER=absent      no analyser is attached (OpenUsbDevice finds nothing);
//   LIBUSBDOTNET_CAPTURE_FILE=<path>  the capture file streamed once triggered, in 32768-byte blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace LibUsbDotNet.Emulation
{
    /// <summary>
    /// The analyser: it answers the link packet (0x01) in its status block, starts streaming the
    /// capture file's blocks on the trigger packet (0x02) and stops on the stop packet (0x03). Every
    /// packet it is sent is kept in Received. Status block: byte 0 is 0x01 once linked, bytes 1-2
    /// the hardware version, byte 3 the licence flags (none), bytes 53-58 the trigger bytes, byte
    /// 62 the flags 2 triggered, 4 acquisition done, 8 stopped.
    /// </summary>
    public sealed class AnalyserEmulator
    {
        public const int VendorId = 0x1209;
        public const int ProductId = 0x0001;
        public const int BlockSize = 32768;

        private readonly object m_Lock = new object();
        private readonly List<byte[]> m_Received = new List<byte[]>();
        private readonly byte[] m_Status = new byte[64];
        private byte[] m_Capture = new byte[0];
        private int m_NextBlock;
        private bool m_Streaming;

        public static AnalyserEmulator Instance { get; } = new AnalyserEmulator();

        /// <summary>
        /// The attached analyser, or null when the setting says it is absent.
        /// </summary>
        public static AnalyserEmulator Find()
        {
            string setting = Environment.GetEnvironmentVariable("LIBUSBDOTNET_ANALYSER");
            return string.Equals(setting, "absent", StringComparison.OrdinalIgnoreCase) ? null : Instance;
        }

        /// <summary>
        /// Copies of the packets received so far, oldest first.
        /// </summary>
        public List<byte[]> Received
        {
            get { lock (m_Lock) return new List<byte[]>(m_Received); }
        }

        public int BlocksSent
        {
            get { lock (m_Lock) return m_NextBlock; }
        }

        internal void Receive(byte[] packet)
        {
            lock (m_Lock)
            {
                m_Received.Add((byte[])packet.Clone());
                switch (packet.Length > 0 ? packet[0] : -1)
                {
                    case 0x01:
                        m_Status[0] = 0x01;
                        m_Status[1] = 1;
                        m_Status[2] = 0;
                        m_Status[3] = 0;
                        break;
                    case 0x02:
                        string file = Environment.GetEnvironmentVariable("LIBUSBDOTNET_CAPTURE_FILE");
                        m_Capture = !string.IsNullOrEmpty(file) && File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                        m_NextBlock = 0;
                        m_Streaming = true;
                        Array.Clear(m_Status, 53, 6);
                        Array.Copy(packet, Math.Min(22, packet.Length), m_Status, 53, Math.Max(0, Math.Min(6, packet.Length - 22)));
                        m_Status[62] = 2;
                        break;
                    case 0x03:
                        m_Streaming = false;
                        m_Status[62] |= 8;
                        break;
                }
            }
        }

        internal int ReadStatus(byte[] buffer)
        {
            lock (m_Lock)
            {
                int count = Math.Min(buffer.Length, m_Status.Length);
                Array.Copy(m_Status, buffer, count);
                return count;
            }
        }

        /// <summary>
        /// The next capture block while streaming; 0 after waiting (at most timeout ms) when there is
        /// none. The end of the capture file sets acquisition done.
        /// </summary>
        internal int ReadBlock(byte[] buffer, int timeout)
        {
            lock (m_Lock)
            {
                if (m_Streaming && (m_NextBlock + 1) * BlockSize <= m_Capture.Length)
                {
                    int count = Math.Min(buffer.Length, BlockSize);
                    Array.Copy(m_Capture, m_NextBlock * BlockSize, buffer, 0, count);
                    m_NextBlock++;
                    return count;
                }
                if (m_Streaming)
                    m_Status[62] |= 4;
            }
            Thread.Sleep(Math.Min(timeout, 10));
            return 0;
        }
    }
}
