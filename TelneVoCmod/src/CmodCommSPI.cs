using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;
    /// <summary>
    /// TelneVo's predefined SPI I/F with CMOD2 motherboard implementation.
    /// </summary>
    public partial class CmodComm
    {
        private void ConnectSPIIF()
        {
            /// not implemented in C# yet, no need for now.
        }

        /// <summary>
        /// Getters report defaults without a library, CPOL 0 here. Setters throw instead, since the
        /// setting has nowhere to go.
        /// </summary>
        public int SPIConfigCPOL
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib == null)
                        return 0;

                    return CmodCommLib.SPIConfigCPOL;
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPIConfigCPOL = value;
                }
            }
        }

        /// <summary>
        /// Same rule: CPHA reads 0 without a library.
        /// </summary>
        public int SPIConfigCPHA
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib == null)
                        return 0;

                    return CmodCommLib.SPIConfigCPHA;
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPIConfigCPHA = value;
                }
            }
        }

        /// <summary>
        /// Reads false, meaning active low, without a library.
        /// </summary>
        public bool SPIConfigCSActiveHigh
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib == null)
                        return false;

                    return CmodCommLib.SPIConfigCSActiveHigh;
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPIConfigCSActiveHigh = value;
                }
            }
        }

        /// <summary>
        /// Reads Frame without a library.
        /// </summary>
        public SPICSShape SPIConfigCSShape
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib == null)
                        return SPICSShape.Frame; 

                    return CmodCommLib.SPIConfigCSShape;
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPIConfigCSShape = value;
                }
            }
        }

        /// <summary>
        /// Reads GPIO0Pin7 without a library.
        /// </summary>
        public SPICSPinID SPIConfigCSPinID
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib == null)
                        return SPICSPinID.GPIO0Pin7;

                    return CmodCommLib.SPIConfigCSPinID;
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPIConfigCSPinID = value;
                }
            }
        }


        /// <summary>
        /// Control the SPI Speed value with given setting code.
        /// </summary>
        /// <param name="speed">Value to set.</param>
        public byte SPISpeed
        {
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib != null)
                    {
                        // The value is the library's speed code, not Hz.
                        return CmodCommLib.SPISpeed;
                    }

                    return SpeedConfigByte(SPI_SPEED_DEFAULT_HZ);
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // precondition check.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.SPISpeed = value;
                }
            }
        }

        /// <summary>
        /// Sends given data byte to the CMOD SPI bus, and retrieve response byte from
        /// the SPI data line.
        /// </summary>
        /// <param name="wbuf">Data to be transefered from host to CMOD.</param>
        /// <param name="rbuf">Data returned from CMOD to host.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        /// <seealso cref="TelneVo.CmodSPIWrite"/>
        public void SPITransfer(IEnumerable<byte> wbuf, out byte[] rbuf)
        {
            // The connection check sits inside the lock. ConnClose clears the library under the
            // same lock, so it cannot run between the check and the transfer.
            lock (s_Mutex)
            {
                // precondition check.
                if (!IsConnected)
                    throw Exceptions.CMODNotConnException;

                if (!CmodCommLib.SPITransfer(wbuf.ToArray(), out rbuf))
                    throw Exceptions.New<System.IO.IOException>("Cannot transfer data byte to CMOD SPI bus.");
            }
        }

        /// <summary>
        /// Returns a single byte from the CMOD SPI bus.
        /// </summary>
        /// <returns> Returned value from slave device. </returns>
        public byte[] SPIReadBytes()
        {
            byte[] rbuf;
            // One dummy byte clocks one byte in from the slave.
            SPITransfer(new byte[] { 0xFF }, out rbuf);
            return rbuf;
        }

        public void SPIWriteBytes(IEnumerable<byte> wbuf)
        {
            // An empty buffer sends nothing, and the response of a write is discarded.
            if (wbuf.NullOrEmpty())
                return;

            byte[] _ = null;
            SPITransfer(wbuf, out _);
        }
    }
}
