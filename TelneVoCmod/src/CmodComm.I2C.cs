using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using System.Reflection;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;
    /// <summary>
    /// TelneVo's predefined I2C I/F with CMOD2 mother board implementation.
    /// </summary>
    public partial class CmodComm
    {
        /// <summary>
        /// Connects this IIC I/F.
        /// </summary>
        private void ConnectI2CIF()
        {
            /// not implemented in C# yet, no need for now.
        }

        /// <summary>
        /// Gets or sets the current I2C speed.
        /// </summary>
        /// <value>I2C speed value</value>
        public byte I2CSpeed
        {
            // The value is the speed code (1–5), not Hz. Without a library it reports the code for
            // the default 100 kHz.
            get
            {
                lock (s_Mutex)
                {
                    if (CmodCommLib != null)
                    {
                        return CmodCommLib.I2CSpeed;
                    }

                    return SpeedConfigByte(I2C_SPEED_DEFAULT_HZ);
                }
            }

            set
            {
                lock (s_Mutex)
                {
                    // Setting requires a library, which receives the new code unchecked.
                    if (CmodCommLib == null)
                        throw Exceptions.CMODNotConnException;

                    CmodCommLib.I2CSpeed = value;
                }
            }
        }

        /// <summary>
        /// This function tests if an I2C device exist or not with 7 bit version address.
        /// </summary>
        /// <param name="address">8-bit device address containing 7 bit of address and 1 bit of R/W selection. Refer to your I2C device's datasheet when using this control message.</param>
        /// <returns>True if device exists, false otherwise.</returns>
        public bool I2CExists(int address)
        {
            /// reserved -> 0000XXX or 1111XXX.
            /// see http://www.cmth.gov.cn/model/i2c/addressset.htm
            var addressRange = (address >> 4) & 0xF;

            // Bits 7–4 of the 8-bit address are the top four bits of the 7-bit address. 0x0E gives
            // 0 and 0xF2 gives 0xF, so both are reported absent without any bus access.
            if (addressRange == 0xF || addressRange == 0)
                return false;

            /// Do a SMBus QUICK command.
            return SMBusQuick((byte)address);
        }

        /// <summary>
        /// Reads the bytes from I2C device.
        /// </summary>
        /// <param name="slave">Slave address</param>
        /// <param name="len">Data length in byte.</param>
        /// <returns>Data buffer that has been read back from I2C bus.</returns>
        /// <exception cref="TelneVo.IOException"></exception>
        /// <seealso cref="TelneVo.I2CReadBytesWithWrite" />
        public byte[] I2CReadBytes(int slave, int len)
        {
            // An empty write buffer makes this a single read message.
            return I2CReadBytes(slave, new byte[0], len);
        }

        /// <summary>
        /// Same function with CSSGCmod.I2CReadBytes, except skip the sending bit before
        /// sending out stop bit.
        /// </summary>
        /// <param name="slave">Slave address</param>
        /// <param name="wbuf">Data bytes to be read</param>
        /// <param name="len">Number of bytes to be read.</param>
        /// <returns>Data buffer that has been(s) read.</returns>
        /// <exception cref="TelneVo.IOException"></exception>
        /// <seealso cref="TelneVo.I2CReadBytes" />
        public byte[] I2CReadBytes(int slave, byte[] wbuf, int len)
        {
            if (!IsConnected)
                throw Exceptions.CMODNotConnException;

            // A read length of zero or less turns the call into a plain write. If the buffer is
            // also empty, nothing is sent and an empty array comes back.
            if (len <= 0)
            {
                /// If it is read a write only command, comply to the behavior of C++ library.
                I2CWriteBytes(slave, wbuf);
                return new byte[0];
            }

            // With a write buffer this is a write then a read to the same slave, which I2CTransfer
            // sends as one write-read ending in a stop.
            var cmd = wbuf.NullOrEmpty() ?
                        (new I2CMsg[] { I2CMsg.RdMsg(slave, len) }) :
                        (new I2CMsg[] { I2CMsg.WrMsg(slave, wbuf), I2CMsg.RdMsg(slave, len) });

            // The message shows the address with the R/W bit cleared, e.g. 0xA1 as 0xA0.
            if (!this.I2CTransfer(cmd))
                throw Exceptions.New<System.IO.IOException>("Can't read data from CMOD or slave 0x{0:X2} on I2C bus.", slave & 0xFE);

            // The read message is last, and the transfer filled its Buf.
            return cmd.Last().Buf;
        }

        /// <summary>
        /// Writes the byte to I2C device.
        /// </summary>
        /// <param name="slave">Slave address</param>
        /// <param name="wbuf">Data buffer to be written to I2C bus.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        public void I2CWriteBytes(int slave, byte[] wbuf)
        {
            if (!IsConnected)
                throw Exceptions.CMODNotConnException;

            // An empty buffer sends nothing, not even the address.
            if (wbuf.NullOrEmpty())
                return;

            if (!I2CTransfer(new[] { I2CMsg.WrMsg(slave, wbuf) }))
                throw Exceptions.New<System.IO.IOException>("Can't write data from CMOD or slave 0x{0:X2} on I2C bus.", slave & 0xFE);
        }

        /// <summary>
        /// Handles message lists that the fast paths in I2CTransfer do not. Each message goes out
        /// on its own, and a read message receives its bytes in Buf. A message the library refuses
        /// stops the sequence with false; an exception is logged and returned as false.
        /// </summary>
        private bool i2c_xfer(IEnumerable<I2CMsg> msgs)
        {
            /// Implementation of I2C raw communication functions.
            try
            {
                for (int i = 0; i < msgs.Count(); ++i)
                {
                    var msg = msgs.ElementAt(i);
                    byte addr;
                    byte[] wBuf = null, rBuf = null;

                    if (msg.Rd)
                    {
                        // Reads force bit 0 on and writes force it off: 0xA0 reads as 0xA1, and
                        // 0xA1 writes as 0xA0.
                        addr = (byte)(msg.Addr8 | 1);
                        wBuf = new byte[0];
                        rBuf = new byte[msg.RdLen];

                        if (!CmodCommLib.I2CWriteReadStop(addr, wBuf, msg.RdLen, out rBuf))
                            return false;

                        msg.Buf = rBuf;
                    }
                    else // write
                    {
                        addr = (byte)(msg.Addr8 & 0xFE);
                        wBuf = msg.Buf;
                        rBuf = new byte[0];

                        if (!CmodCommLib.I2CWriteStop(addr, wBuf, msg.RdLen))
                            return false;
                    }

                }

                return true;
            }
            catch (Exception e)
            {
                LogCenter.ErrorLine(MethodBase.GetCurrentMethod().Name, "exception grabbed: " + e.Message);
                return false;
            }
            finally
            {
                // A stop is issued after the sequence on both success and failure.
                CmodCommLib.I2CStop();
            }
        }

        /// <summary>
        /// Transmits I2C messages.
        /// </summary>
        /// <param name="msgs">I2C messages to be executed.</param>
        /// <returns>Returns true if no problem happens.</returns>
        public bool I2CTransfer(IEnumerable<I2CMsg> msgs)
        {
            // The whole transfer runs under the lock, so messages from other threads cannot
            // interleave on the bus.
            lock (s_Mutex)
            {
                LogCenter.VerboseLine(MethodBase.GetCurrentMethod().Name, msgs);

                // A null or empty list succeeds without any bus access.
                if (msgs.NullOrEmpty())
                    return true;

                if (msgs.Count() == 1)
                {
                    var msg = msgs.Single();
                    // Unlike i2c_xfer, the single-message path passes Addr8 unchanged, R/W bit
                    // included.
                    var devAddr = (byte)msg.Addr8;
                    int rLen;
                    byte[] wBuf;

                    if (msg.Rd)
                    {
                        wBuf = new byte[0];
                        rLen = msg.RdLen;

                        byte[] rBuf;
                        if (!CmodCommLib.I2CWriteReadStop(devAddr, wBuf, rLen, out rBuf))
                        {
                            return false;
                        }

                        if (msg.Rd)
                            msg.Buf = rBuf;
                    }
                    else // write
                    {
                        wBuf = msgs.Single().Buf;
                        rLen = 0;

                        // How many times the same write is sent; the case below raises it to two.
                        int num = 1;

                        /// Send the reset command again to clear any potential errors on ISM330.
                        if (((byte)msg.Addr8 == 0x6C) && wBuf.Length > 0 && (wBuf[0] == 0xFF))
                            ++num;

                        // The first failed write returns false, and the repeat is not sent.
                        for (int i = 0; i < num; ++i)
                        {
                            if (!CmodCommLib.I2CWriteStop(devAddr, wBuf, rLen))
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }
                else if (msgs.Count() == 2)
                {
                    // Only a write followed by a read of the same address takes this path; any
                    // other pair goes through i2c_xfer.
                    var msg_wr = msgs.ElementAt(0);
                    var msg_rd = msgs.ElementAt(1);

                    // Non-stop write-read operation,
                    if (msg_wr.Wr && msg_rd.Rd && msg_wr.Addr8 == msg_rd.Addr8)
                    {
                        byte[] rBuf;

                        if (!CmodCommLib.I2CWriteReadStop((byte)msg_wr.Addr8, msg_wr.Buf, msg_rd.RdLen, out rBuf))
                            return false;

                        // Buf keeps the first RdLen bytes of a longer result and throws
                        // ArgumentException on a shorter one, which propagates out of this method.
                        msg_rd.Buf = rBuf;

                        return true;
                    }
                }

                return i2c_xfer(msgs);
            }
        }

        /// <summary>
        /// This function writes devAddr8 to I2C-bus followed by wBuf, then
        /// repeated start bit followed by rLen bytes are read out from I2C-bus.
        /// Ending with a stop condition.
        /// </summary>
        /// <param name="devAddr8">8-bit device address</param>
        /// <param name="wBuf">Data byte want to write</param>
        /// <param name="rBuf">Data byte read.</param>
        /// <returns></returns>
        public bool I2CWriteReadStop(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            // Returns false with a null buffer when no library exists; the connection state is not
            // checked.
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rBuf = null;
                    return false;
                }

                return CmodCommLib.I2CWriteReadStop(devAddr8, wBuf, rLen, out rBuf);
            }
        }
    }

    public partial class CmodComm
    {

        /// <summary>
        /// Describes a single I2C message of a transaction.
        /// </summary>
        public class I2CMsg
        {
            /// <summary>
            /// Gets or sets a value the Tag Information
            /// </summary>
            /// <value> Request source information </value>
            public object Tag { get; set; }

            /// <summary>
            /// Gets a value indicating whether this message is read operation
            /// </summary>
            /// <value> True if this message is read operation, false otherwise </value>
            public bool Rd { get { return RdLen > 0; } }

            /// <summary>
            /// Gets a value indicating whether this message is write operation
            /// </summary>
            /// <value> True if this message is write operation, false otherwise </value>
            public bool Wr { get { return !Rd; } }

            /// <summary>
            /// Gets the 8-bit address of the slave device.
            /// </summary>
            /// <value> Address </value>
            public int Addr8 { get; private set; }

            /// <summary>
            /// Gets the read length in byte unit.
            /// </summary>
            /// <value> Length </value>
            public int RdLen { get; private set; }

            /// <summary>
            /// Holds the payload of a write message or the received bytes of a read. Rd is RdLen
            /// &gt; 0, so an RdLen of zero or less means a write.
            /// </summary>
            private byte[] m_Buf;

            /// <summary>
            /// Gets the buffer to be read or written to I2C bus.
            /// </summary>
            /// <value> Buffer </value>
            /// <exception cref="ArgumentException">
            /// Wr message wasn't set containing a buffer. Read message
            /// contained buffer byte's count doesn't match.
            /// </exception>
            public byte[] Buf
            {
                get
                {
                    return m_Buf;
                }

                // A read keeps the first RdLen bytes of a longer array and throws on a shorter
                // one. RdMsg and WrMsg therefore set RdLen before Buf.
                internal set
                {
                    if (value == null)
                    {
                        m_Buf = null;
                        return;
                    }

                    /// If it is a write command, just write the whole byte stream.
                    if (Wr)
                        m_Buf = value;
                    else
                    {
                        /// If it is a read back and no issue happens.
                        if (value.Length == (int)RdLen)
                            m_Buf = value;
                        /// If it is a read back and bigger than actual length
                        else if (value.Length > (int)RdLen)
                        {
                            /// Take partial result about bytes needed.
                            m_Buf = value.Take((int)RdLen).ToArray();
                        }
                        else
                            throw Exceptions.New<System.ArgumentException>();
                    }
                }
            }

            /// <summary>
            /// Returns the write buffer array if this message is a write command, an empty
            /// array otherwise.
            /// </summary>
            public byte[] WrBuf { get { return Wr ? Buf ?? new byte[0] : new byte[0]; } }

            /// <summary>
            /// Returns the read buffer array if this message is a read command, an empty
            /// array otherwise.
            /// </summary>
            public byte[] RdBuf { get { return Rd ? Buf ?? new byte[0] : new byte[0]; } }

            /// <summary>
            /// Prevents a default instance of the <see cref="I2CMsg"/> class from being
            /// created.
            /// </summary>
            private I2CMsg()
            {
            }

            /// <summary>
            /// Display this message in human readable.
            /// </summary>
            /// <returns>
            /// string that contains infomation of address, length, read/write and data
            /// buffer
            /// </returns>
            public override string ToString()
            {
                // The direction goes first, then the slave address and length; writes also list
                // their payload.
                var strings = new List<string>();

                strings.Add("SLAVE 0x" + Addr8.HexString(8));

                if (Rd)
                {
                    strings.Insert(0, "RD");
                    strings.Add("LEN " + RdLen);
                }
                else
                {
                    strings.Insert(0, "WR");
                    strings.Add("LEN " + WrBuf.Length);
                    strings.Add(WrBuf.ByteArrayToString(width: 8, withLeadingHexPrefix: true));
                }

                return strings.JoinWithSpace();
            }

            #region static function(s)
            /// <summary>
            /// Generate the I2CMsg structure for read command with given slave address and
            /// relevant no data matter.
            /// </summary>
            /// <param name="addr8"> The address of slave device </param>
            /// <param name="len"> Length in byte unit, maximum is 65536. </param>
            /// <returns>
            /// return read message object contains slave, length and read operation
            /// </returns>
            public static I2CMsg RdMsg(int addr8, int len) =>
                new I2CMsg() { Addr8 = addr8, RdLen = len, Buf = null };

            /// <summary>
            /// Generate the I2CMsg structure for write command with given slave address.
            /// </summary>
            /// <param name="addr8"> The address of slave device </param>
            /// <param name="data"> Byte stream to be written to bus</param>
            /// <returns>return write message object contains slave, write data and write operation</returns>
            public static I2CMsg WrMsg(int addr8, IEnumerable<byte> data) =>
                new I2CMsg() { Addr8 = addr8, RdLen = 0, Buf = data.ToArray() };
            #endregion
        }
    }
}
