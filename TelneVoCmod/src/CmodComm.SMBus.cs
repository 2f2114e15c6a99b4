using System;
using System.Diagnostics;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Cmod
{
    /// <summary>
    /// SMBus version 2.0 / I2C protocol implementation.
    /// </summary>
    public partial class CmodComm
    {
        /// <summary>
        /// Connects the smb bus interface.
        /// </summary>
        private void ConnectSMBusIF()
        {
            /// not implemented in C# yet, no need for now.
        }

        /// <summary>
        /// SMBus Send Byte sends a single byte to a device.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">32-bit Data from the bus to the target.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusSendByte(byte address, byte[] cmd)
        {
            // Like the other SMBus calls here, returns false rather than throwing when no library
            // exists.
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                // The whole cmd array is the payload; cmd {0x10} sends one byte after the address.
                return CmodCommLib.I2CWriteStop(address, cmd, 1);
            }
        }

        /// <summary>
        /// SMBus Receive Byte allows the command low level host to read a single byte from a device.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="rdata">8 bit Data read from the device.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusReceiveByte(byte address, out byte rdata)
        {
            if (CmodCommLib == null)
            {
                rdata = 0;
                return false;
            }

            lock (s_Mutex)
            {
                byte[] rBuf;

                // No command byte: one byte is read from the device's current position.
                if (!CmodCommLib.I2CWriteReadStop(address, null, 1, out rBuf))
                {
                    rdata = 0;
                    return false;
                }
                else
                {
                    rdata = rBuf[0];
                }

                return true;
            }
        }

        /// <summary>
        /// SMBus Write Byte allows the command host to write a specified 8-bit value to
        /// a command register within a device.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command to be written.</param>
        /// <param name="data">8 bit data to be written to the data location.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusWriteByte(byte address, byte[] cmd, byte data)
        {
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                // Frame: command bytes, then the data byte. cmd {0x10} with 0x55 sends 10 55.
                var wr = cmd.Concat(new byte[] { data }).ToArray();

                return CmodCommLib.I2CWriteStop(address, wr, 2);
            }
        }

        /// <summary>
        /// SMBus Read Byte allows the host to read a single byte of data from a device’s
        /// command register.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command that is to be read.</param>
        /// <param name="rdata">8-bit data read from the device.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusReadByte(byte address, byte[] cmd, out byte rdata)
        {
            if (CmodCommLib == null)
            {
                rdata = 0;
                return false;
            }

            lock (s_Mutex)
            {
                byte[] rBuf;

                // The command goes out first, then one byte is read after a repeated start.
                if (!CmodCommLib.I2CWriteReadStop(address, cmd, 1, out rBuf))
                {
                    rdata = 0;
                    return false;
                }
                else
                {
                    rdata = rBuf[0];
                }

                return true;
            }
        }

        /// <summary>
        /// SMBus Write Word allows the host to write a specific 16-bit value to a command
        /// register within a device.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command to be written.</param>
        /// <param name="data">16 bit data to be written to the data location.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusWriteWord(byte address, byte[] cmd, ushort data)
        {
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                // SMBus sends words low byte first: cmd {0x05} with 0x1234 sends 05 34 12.
                var wr = cmd.Concat(new byte[] { data.LowerByte(), data.UpperByte() }).ToArray();

                return CmodCommLib.I2CWriteStop(address, wr, 3);
            }
        }

        /// <summary>
        /// SMBus Read Word allows the host to read a 16-bit value from a command register
        /// within a device
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command that is to be read.</param>
        /// <param name="rdata">16-bit data read from the device.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusReadWord(byte address, byte[] cmd, out ushort rdata)
        {
            if (CmodCommLib == null)
            {
                rdata = 0;
                return false;
            }

            lock (s_Mutex)
            {
                byte[] rBuf;

                if (!CmodCommLib.I2CWriteReadStop(address, cmd, 2, out rBuf))
                {
                    rdata = 0;
                    return false;
                }
                else
                {
                    // Received low byte first: 34 12 gives 0x1234.
                    rdata = rBuf.ToUInt16(/*andLittleEndian*/ true);
                }

                return true;
            }
        }

        /// <summary>
        /// SMBus Alert Zero allows the host to discover which devices might have attempted
        /// to signal the host using the SMBus ALERT# signal.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusAlertResponse(out byte address)
        {
            if (CmodCommLib == null)
            {
                address = 0;
                return false;
            }

            lock (s_Mutex)
            {
                // 0x0C is the SMBus Alert Response Address; shifting it left gives the 8-bit form
                // 0x18.
                byte a = (byte)(0x0C << 1);
                byte[] rBuf;
                if (!CmodCommLib.I2CAlertRespons(a, new byte[1], 1, out rBuf))
                {
                    address = 0;
                    return false;
                }
                else
                {
                    // The first byte read is the address of the device that answered.
                    address = rBuf[0];
                }
            }

            return true;
        }

        /// <summary>
        /// SMBus Host Notification is a single, multi-master broadcast protocol through
        /// which nodes inform a host that they have something relevant to report.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusHostWrite(byte address, ushort data)
        {
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                // 0x08 is the SMBus Host address, 0x10 in 8-bit form. The payload is the notifying
                // device's address, then the data low byte and high byte.
                byte a = (byte)(0x08 << 1);
                byte[] wr = new byte[] { address, data.LowerByte(), data.UpperByte() };

                return CmodCommLib.I2CHostWriteStop(a, wr, (byte)wr.Count());
            }
        }

        /// <summary>
        /// The SMBus Process Call protocol is the same as a Write Word transaction except
        /// that a read-word is executed after the required write cycle.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command that is to be read.</param>
        /// <param name="data">16-bit data to be written before the read word operation starts.</param>
        /// <param name="rdata">16 bits of response from read word operation.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusProcessCall(/*7 bit address of target device*/ byte address,
                                       /* The command to be executed in the write portion */ byte[] cmd,
                                       /* The data to be written at the start of master side Tx*/ ushort data,
                                       /* The data to be read-word from the device */ out ushort rdata)
        {
            rdata = 0;

            if (CmodCommLib == null)
                return false;

            // -------------------------------------------------------
            // Deal with writing process.
            // -------------------------------------------------------

            lock (s_Mutex)
            {
                // Write part: the command, then the word low byte first. The read after it is a
                // separate transaction.
                var wr = cmd.Concat(new byte[] { data.LowerByte(), data.UpperByte() }).ToArray();

                if (!CmodCommLib.I2CHostWriteStop(address, wr, (byte)wr.Length))
                    return false;

                // -------------------------------------------------------
                // Read back all the row data.
                // -------------------------------------------------------
                byte[] rBuf;
                // The two returned bytes are assembled low byte first, as in SMBusReadWord.
                if (!CmodCommLib.I2CWriteReadStop(address, null, 2, out rBuf))
                {
                    rdata = 0;
                    return false;
                }
                else
                {
                    rdata = rBuf.ToUInt16(/*andLittleEndian*/ true);
                }

                return true;
            }
        }

        /// <summary>
        /// SMBus Block Write allows the host to initiate writes of up to 32 bytes. Note that
        /// the 3.0 specification for PEC also states that the Byte Count field may not exceed
        /// 32 bytes.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command to be written.</param>
        /// <param name="count">Block count byte.</param>
        /// <param name="databuf">Data send from host side.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusWriteBlock(byte address, byte[] cmd, byte count, byte[] databuf)
        {
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                /// sanity
                var c = Math.Min((int)count, databuf.Length);

                // The count byte is the lesser of count and the buffer length, so the frame never
                // claims more bytes than it carries. count 10 with 4 data bytes sends cmd, 04 and
                // four bytes.
                var wr = cmd.Concat(new byte[] { (byte)c })
                             .Concat(databuf.Take(c))
                             .ToArray();

                return CmodCommLib.I2CWriteStop(address, wr, wr.Count());

            }
        }

        /// <summary>
        /// SMBus Block Read allows the host to initiate a read between 1 and 32 bytes.
        /// Because the host does not know how many bytes are going to be read ahead of
        /// time (the block length is defined by the first byte of the data buffer), the
        /// slave device is responsible for asserting ACK/NACK during the read operation.
        /// </summary>
        /// <param name="address">This is the target device address.</param>
        /// <param name="cmd">8 bits specifying the command to be written.</param>
        /// <param name="count">Block count byte.</param>
        /// <param name="databuf">Data read from the device.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SMBusReadBlock(byte address, byte[] cmd, out byte count, out byte[] databuf, uint bufsize)
        {
            if (CmodCommLib == null)
            {
                count = 0;
                databuf = new byte[0];
                return false;
            }

            lock (s_Mutex)
            {
                byte[] rBuf;

                // bufsize bytes are read regardless of the count the device reports.
                if (!CmodCommLib.I2CWriteReadStop(address, cmd, (int)bufsize, out rBuf))
                {
                    count = 0;
                    databuf = new byte[0];
                    return false;
                }
                else
                {
                    // The first byte is the device's count. databuf holds every remaining byte
                    // read and is not cut to that count, so bufsize 33 yields the count and 32
                    // bytes.
                    count = rBuf[0];
                    databuf = rBuf.Skip(1).ToArray();
                }

                return true;
            }
        }

        /// <summary>
        /// Tests one target address, if it exists(exit without error) on the bus or not.
        /// </summary>
        /// <param name="address">The target address.</param>
        /// <returns>
        /// Return true if device exist, return false otherwise.
        /// </returns>
        public bool SMBusQuick(byte address)
        {
            /// create a return byte fist.
            if (CmodCommLib == null)
                return false;

            lock (s_Mutex)
            {
                /// execute the command.
                return CmodCommLib.SMBusQuick(address);
            }
        }
    }
}
