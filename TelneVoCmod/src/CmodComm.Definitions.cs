using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    public partial class CmodComm
    {
        /// <summary>
        /// Eight decade frequencies from 10 MHz down to 1 Hz. The 3-bit frequency field of a speed
        /// byte (0–7) has exactly one entry for each of its values.
        /// </summary>
        public static readonly double[] SpeedFrequencies = new double[] 
        { 
            10000000, /// 10 MHz
            1000000,  /// 1 MHz
            100000,   /// 100 kHz
            10000,    /// 10 kHz
            1000,     /// 1 kHz
            100,      /// 100 Hz
            10,       /// 10 Hz
            1,        /// 1 Hz
        };

        /// <summary>
        /// Ten multipliers from 10 down to 1.25. The 4-bit multiplier field of a speed byte can
        /// hold up to 15, but only 0–9 have an entry.
        /// </summary>
        public static readonly double[] SpeedMultipliers = new double[] 
        { 
            10, 
            8, 
            6.25, 
            5, 
            4, 
            3.2, 
            2.5, 
            2, 
            1.6, 
            1.25 
        };

        /// <summary>
        /// Index order must match FindSpeedIndex and FindByte: index 0 is 100 kHz and index 4 is 1
        /// MHz.
        /// </summary>
        public static readonly double[] I2C_ClcokSpeed = new double[]
        {
            I2C_SPEED_100_KHZ,
            I2C_SPEED_200_KHZ,
            I2C_SPEED_400_KHZ,
            I2C_SPEED_800_KHZ,
            I2C_SPEED_1_MHZ,
        };

        /// <summary>
        /// Each speed code is the clock index plus one, e.g. 400 kHz has index 2 and code 3. Code 0
        /// is not assigned.
        /// </summary>
        const byte SPEED_CONFIG_1MHZ = 5;
        const byte SPEED_CONFIG_800KHZ = 4;
        const byte SPEED_CONFIG_400KHZ = 3;
        const byte SPEED_CONFIG_200KHZ = 2;
        const byte SPEED_CONFIG_100KHZ = 1;

        /// <summary>
        /// IdentifyConnectedHWInfo always takes the first entry, so that entry is the hardware
        /// description in use.
        /// </summary>
        static CmodCommHWInfo[] m_SupportingHWInfo = new CmodCommHWInfo[]
        {
            new MAXQ2000_RBX(),
        };
    }

    public partial class CmodComm
    {
        /// <summary>
        /// STANDARD and FAST equal the 100 kHz and 400 kHz values. A switch already listing those
        /// cannot list them again, since C# rejects duplicate case labels.
        /// </summary>
        public const uint I2C_SPEED_STANDARD_HZ = 100000;                             /// 100 Kbits/s
        public const uint I2C_SPEED_FAST_HZ = 400000;                                 /// 400 Kbits/s
        public const uint I2C_SPEED_100_KHZ = 100000;                                    /// 100 Kbits/s
        public const uint I2C_SPEED_200_KHZ = 200000;                                    /// 200 Kbits/s
        public const uint I2C_SPEED_400_KHZ = 400000;                                    /// 400 Kbits/s
        public const uint I2C_SPEED_800_KHZ = 800000;                                    /// 800 Kbits/s
        public const uint I2C_SPEED_1_MHZ = 1000000;                                   /// 1 Mbits/s
        /// <summary>
        /// The I2CSpeed getter reports this rate's code when no library exists.
        /// </summary>
        const uint I2C_SPEED_DEFAULT_HZ = I2C_SPEED_100_KHZ;                          /// the default i2c clock speed.
    }

    public partial class CmodComm
    {
        /// <summary>
        /// Find 8 bit i2c speed configuration for the Cmod.
        /// </summary>
        /// <param name="confg_hz">i2c speed, refer to predefined I2C_ return value by GetI2CSpeed()</param>
        /// <param name="clockspeed_id">Returned Cmod path config speed index</param>
        public static void FindSpeedIndex(byte confg_hz, out int clockspeed_id)
        {
            // An unknown code, including 0, leaves index 0 (100 kHz) instead of throwing, unlike
            // FindByte.
            clockspeed_id = 0;
            switch (confg_hz)
            {
                case SPEED_CONFIG_1MHZ:
                    clockspeed_id = 4;
                    break;
                case SPEED_CONFIG_800KHZ:
                    clockspeed_id = 3;
                    break;
                case SPEED_CONFIG_400KHZ:
                    clockspeed_id = 2;
                    break;
                case SPEED_CONFIG_200KHZ:
                    clockspeed_id = 1;
                    break;
                case SPEED_CONFIG_100KHZ:
                    clockspeed_id = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Convert speed index of I2C_ClockSpeed to I2C_Speed byte
        /// </summary>
        /// <param name="clockspeed_id">the index of speed to convert, should be [0, 4]</param>
        /// <returns>I2C predefined speed value.</returns>
        public static byte FindByte(int clockspeed_id)
        {
            // Inverse of FindSpeedIndex for indices 0–4; anything else throws
            // ArgumentOutOfRangeException.
            switch (clockspeed_id)
            {
                case 4:
                    return SPEED_CONFIG_1MHZ;
                case 3:
                    return SPEED_CONFIG_800KHZ;
                case 2:
                    return SPEED_CONFIG_400KHZ;
                case 1:
                    return SPEED_CONFIG_200KHZ;
                case 0:
                    return SPEED_CONFIG_100KHZ;
                default:
                    throw Exceptions.New<ArgumentOutOfRangeException>();
            }
        }

        /// <summary>
        /// Sets the Current I2C Speed using predefined values.
        /// </summary>
        /// <param name="i2c_speed">new I2C speed, should value as predefined: CmodCommLib.I2C_SPEED_800_KHZ, I2C_SPEED_400_KHZ, I2C_SPEED_200_KHZ, I2C_SPEED_100_KHZ and I2C_SPEED_1_MHZ.</param>
        public static byte SpeedConfigByte(uint hz)
        {
            // Only the exact rates listed map to a code; 300000 Hz throws rather than rounding to
            // a neighbour.
            switch (hz)
            {
                case CmodComm.I2C_SPEED_800_KHZ:
                    return SPEED_CONFIG_800KHZ;
                case CmodComm.I2C_SPEED_400_KHZ:
                    return SPEED_CONFIG_400KHZ;
                case CmodComm.I2C_SPEED_200_KHZ:
                    return SPEED_CONFIG_200KHZ;
                case CmodComm.I2C_SPEED_100_KHZ:
                    return SPEED_CONFIG_100KHZ;
                case CmodComm.I2C_SPEED_1_MHZ:
                    return SPEED_CONFIG_1MHZ;
                default:
                    throw Exceptions.New<ArgumentOutOfRangeException>();
            }
        }

        /// <summary>
        /// Converts an i2c_speed value to its corresponding clock speed.
        /// </summary>
        /// <param name="i2c_speed">The i2c_speed value.</param>
        /// <returns>Corresponding clock speed</returns>
        /// <exception cref="TelneVo.Cmod.I2CException">
        /// pass incorrect speed configure value.
        /// </exception>
        public static uint ByteToSpeed(byte i2c_speed)
        {
            // Inverse of the Hz-to-code mapping: code 3 gives 400000. Code 0 and codes above 5
            // throw.
            switch (i2c_speed)
            {
                case SPEED_CONFIG_1MHZ:
                    return CmodComm.I2C_SPEED_1_MHZ;
                case SPEED_CONFIG_800KHZ:
                    return CmodComm.I2C_SPEED_800_KHZ;
                case SPEED_CONFIG_400KHZ:
                    return CmodComm.I2C_SPEED_400_KHZ;
                case SPEED_CONFIG_200KHZ:
                    return CmodComm.I2C_SPEED_200_KHZ;
                case SPEED_CONFIG_100KHZ:
                    return CmodComm.I2C_SPEED_100_KHZ;
                default:
                    throw Exceptions.New<ArgumentOutOfRangeException>();
            }
        }

        const uint SPI_SPEED_DEFAULT_HZ = SPI_SPEED_8MHZ;
        public const uint SPI_SPEED_100KHZ = 100000;                                    /// 100 KHz
        public const uint SPI_SPEED_400KHZ = 400000;                                    /// 400 KHz
        public const uint SPI_SPEED_1MHZ = 1000000;                                   /// 1 MHz
        public const uint SPI_SPEED_2MHZ = 2000000;                                   /// 2 MHz
        public const uint SPI_SPEED_4MHZ = 4000000;                                   /// 4 MHz
        public const uint SPI_SPEED_8MHZ = 8000000;                                    /// 8 MHz

        /// <summary>
        /// Convert speed index setting backs to the byte type / value that flash more efficiently.
        /// </summary>
        /// <param name="multiplier_id">Value of multiplier.</param>
        /// <param name="frequency_id">Value of frequency.</param>
        /// <returns>Byte value of the multiplier and frequency. </returns>
        public static byte SpeedConfigByte(int multiplier_id, int frequency_id) => (byte)(((frequency_id & 0x07) << 4) | ((multiplier_id) & 0x0F));

        /// <summary>
        /// Splits the speed configuration byte to frequency_id and multiplier_id.
        /// </summary>
        /// <param name="speed">Configuration byte to be split.</param>
        /// <param name="multiplier_id">Value of multiplier.</param>
        /// <param name="frequency_id">Value of frequency.</param>
        public static void SpeedConfigByteSplit(byte speed, out int multiplier_id, out int frequency_id)
        {
            // Layout: bits 6–4 hold frequency_id, bits 3–0 hold multiplier_id, and bit 7 is
            // unused. Multiplier 3 with frequency 2 packs to 0x23 and splits back to 3 and 2.
            // Packing masks out-of-range ids, so frequency 9 comes back as 1.
            multiplier_id = speed & 0x0F;
            frequency_id = (speed & 0x70) >> 4;
        }
    }

    public partial class CmodComm
    {
        /// <summary>
        /// Per-part description. Sizes are counted in words of CodeWordBits bits, and pins and
        /// partitions are fixed tables. Subclasses supply the abstract values and the rest derive
        /// from CodeWordBits. A 16-bit word gives 2 bytes; a 12-bit word would also round up to 2.
        /// </summary>
        private abstract class CmodCommHWInfo
        {
            /// <summary>
            /// Gets a value indicating whether the MemoryAddressBitWidth is little endian.
            /// </summary>
            /// <value>Indicates whether the MemoryAddressBitWidth is little endian.</value>
            public abstract bool IsLittleEndian { get; }

            /// <summary>
            /// Gets the number of bits in a single MemoryAddressBitWidth.
            /// </summary>
            /// <value>a single MemoryAddressBitWidth.</value>
            public abstract int CodeWordBits { get; }

            /// <summary>
            /// Gets the length of the memory address bit.
            /// </summary>
            /// <value>MemoryAddressBitWidth address bit length.</value>
            public virtual int MemoryAddressBitWidth { get { return CodeWordBits; } }

            /// <summary>
            /// Gets the byte length of a single flash memory word.
            /// </summary>
            /// <value>Number of bytes in a single flash memory WORD.</value>
            public virtual int MemoryWordByteLength { get { return Library.IntegerExtension.DivRoundUp(CodeWordBits, 8); } }

            /// <summary>
            /// Gets the number of GPIO banks accessible by this command file.
            /// </summary>
            /// <value>GPIO banks amount.</value>
            public abstract uint GPIOBankCount { get; }

            /// <summary>
            /// Gets the GPIO pins.
            /// </summary>
            /// <value>Pin infomation.</value>
            public abstract IEnumerable<PinInfo> PinInfos { get; }

            /// <summary>
            /// Gets the total number of WORD MemoryAddressBitWidth in this part.
            /// </summary>
            /// <value>number of MemoryAddressBitWidth.</value>
            public abstract int MemoryTotalWordLength { get; }

            /// <summary>
            /// Gets the memory partitions.
            /// </summary>
            /// <value>Memory partition information.</value>
            public abstract IEnumerable<MemoryParition> MemoryParitions { get; }

            /// <summary>
            /// Gets the length of the MemoryAddressBitWidth page in word.
            /// </summary>
            /// <value>MemoryAddressBitWidth page length.</value>
            public abstract int MemoryPageWordLength { get; }

            /// <summary>
            /// Gets the hex string of address.
            /// </summary>
            /// <param name="address">The address.</param>
            /// <returns>Return hex string of address padding with leading zeros and platform compatible "0x" prefix.</returns>
            public string GetMemoryAddressHexString(int address) => "0x" + address.HexString(MemoryAddressBitWidth);
        }
    }

    public partial class CmodComm
    {
        /// <summary>
        /// It combines several messages into one transaction executed directly on the bus
        /// by the low-level SPMI implementation.
        /// </summary>
        public class SPMIMsg
        {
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
            /// Gets the address of the slave device.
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
            /// Gets the buffer to be read or written to SPMI bus.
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

                // A read accepts a longer array and keeps its first RdLen bytes; a shorter one
                // throws ArgumentException. The setter tests RdLen, so RdMsg and WrMsg assign
                // RdLen before Buf in their initialisers.
                internal set
                {
                    // Null clears the buffer for either kind; RdMsg starts out empty this way.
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
            /// Prevents a default instance of the <see cref="SPMIMsg"/> class from being
            /// created.
            /// </summary>
            private SPMIMsg()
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
                // their payload bytes.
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
            /// Generate the SPMIMsg structure for read command with given slave address and
            /// relevant no data matter.
            /// </summary>
            /// <param name="addr8"> The address of slave device </param>
            /// <param name="len"> Length in byte unit, maximum is 65536. </param>
            /// <returns>
            /// return read message object contains slave, length and read operation
            /// </returns>
            public static SPMIMsg RdMsg(int addr8, int len) =>
                new SPMIMsg() { Addr8 = addr8, RdLen = len, Buf = null };

            /// <summary>
            /// Generate the SPMIMsg structure for write command with given slave address.
            /// </summary>
            /// <param name="addr8"> The address of slave device </param>
            /// <param name="data"> Byte stream to be written to bus</param>
            /// <returns>return write message object contains slave, write data and write operation</returns>
            public static SPMIMsg WrMsg(int addr8, IEnumerable<byte> data) =>
                new SPMIMsg() { Addr8 = addr8, RdLen = 0, Buf = data.ToArray() };
            #endregion
        }
    }
}
