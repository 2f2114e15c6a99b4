/*
 * Adapts an FT232H data link in MPSSE mode to the ICmodCommLib interface so that callers can drive
 * I2C traffic through it, and defines the event argument types for GPIO pin changes. Scan and
 * Connect each build a new MeldaViaFT232HMPSSE in the FTDIDatalink property and hook its log
 * comments into Firmware_OnCmodLogComment, which raises LogUpdated only while LogEnabled is true.
 * Scan fills FTDITables with one row per device record and then drops the link, so only Connect
 * leaves a live link behind. IsConnected and CMODType are both derived from whether that property
 * is null. The SPI, NVMEM and SPMI members return fixed results without touching the device.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelneVo.Library;

namespace TelneVo.Cmod
{
    /// <summary>
    /// Carries the pin description for a GPIO status change; the property can only be set through
    /// the constructor.
    /// </summary>
    public class CmodCommGPIOStatusChangedEventArgs : EventArgs
    {
        public CmodComm.PinInfo PinInfo { get; private set; }

        public CmodCommGPIOStatusChangedEventArgs(CmodComm.PinInfo pinInfo)
        {
            PinInfo = pinInfo;
        }
    }

    /// <summary>
    /// Base for GPIO events that name a bank and a pin; the constructor is protected, so instances
    /// come only from derived classes such as the direction and state variants below.
    /// </summary>
    public class CmodCommGPIOEventArgs : EventArgs
    {
        public uint Bank { get; private set; }
        public uint Pin { get; private set; }

        protected CmodCommGPIOEventArgs(uint bank, uint pin)
        {
            Bank = bank;
            Pin = pin;
        }
    }

    /// <summary>
    /// Adds the pin direction to the bank and pin held by the base class.
    /// </summary>
    public class CmodCommGPIODirEventArgs : CmodCommGPIOEventArgs
    {
        public CmodComm.PinDir Dir { get; private set; }

        public CmodCommGPIODirEventArgs(uint bank, uint pin, CmodComm.PinDir dir)
            : base(bank, pin)
        {
            Dir = dir;
        }
    }

    /// <summary>
    /// Adds the pin state to the bank and pin held by the base class.
    /// </summary>
    public class CmodCommGPIOStateEventArgs : CmodCommGPIOEventArgs
    {
        public CmodComm.PinState State { get; private set; }

        public CmodCommGPIOStateEventArgs(uint bank, uint pin, CmodComm.PinState state)
            : base(bank, pin)
        {
            State = state;
        }
    }

    /// <summary>
    /// Implements the CMOD communication interface over the FT232H link; every device call goes
    /// through FTDIDatalink, which is null whenever no device is open.
    /// </summary>
    internal class CmodFTDILib_CSharp : ICmodCommLib, IDisposable
    {
        /// <summary>
        /// Backing field for FTDITables; it stays null until that getter runs for the first time.
        /// </summary>
        private DataTable m_FTDITables;
        public DataTable FTDITables
        {
            get
            {
                // Built lazily on the first read, with four string columns that match the four
                // comma-separated fields Scan takes from each device record.
                if (m_FTDITables == null)
                {
                    m_FTDITables = new DataTable();
                    m_FTDITables.Columns.Add("Index", typeof(string));
                    m_FTDITables.Columns.Add("Serial", typeof(string));
                    m_FTDITables.Columns.Add("ID", typeof(string));
                    m_FTDITables.Columns.Add("Desc", typeof(string));
                }
                return m_FTDITables;
            }
        }

        /// <summary>
        /// Returns the same table as FTDITables but reads the field directly, so it yields null
        /// until FTDITables has been read at least once, for example by Scan; SPMITables behaves
        /// the same way.
        /// </summary>
        public DataTable SOCKETTables
        {
            get { return m_FTDITables; }
        }

        public DataTable SPMITables
        {
            get { return m_FTDITables; }
        }

        public event EventHandler LogEnabledChanged;
        /// <summary>
        /// Holds the log switch; the ValueChanged handler attached in the constructor turns each
        /// change into a LogEnabledChanged event.
        /// </summary>
        private readonly Observable<bool> m_LogEnabled = new Observable<bool>(false, null);
        public bool LogEnabled
        {
            get { return m_LogEnabled.Value; }
            set { m_LogEnabled.Value = value; }
        }

        public event EventHandler<LogUpdatedEventArgs> LogUpdated;

        public bool IsConnected
        {
            get
            {
                // True exactly while a data link object is held, which also covers the short time
                // Scan holds its temporary link.
                return FTDIDatalink != null;
            }
        }

        public string DataLinkType
        {
            get
            {
                switch (CMODType)
                {
                    case CMOD.FTDIMPSSE: return "FTDI FT232H (MPSSE Mode)";
                    default: return "Unknown";
                }
            }
        }

        public CMOD CMODType
        {
            get
            {
                // Only a link of type MeldaViaFT232HMPSSE maps to FTDIMPSSE; no link, or a link of
                // any other type, gives UNKNOWN.
                if (FTDIDatalink == null)
                {
                    return CMOD.UNKNOWN;
                }
                else if (FTDIDatalink is MeldaVia.MeldaViaFT232HMPSSE)
                {
                    return CMOD.FTDIMPSSE;
                }
                else
                {
                    return CMOD.UNKNOWN;
                }
            }
        }

        public string CMODName
        {
            get
            {
                // Returns the enum member name, such as "FTDIMPSSE" while connected or "UNKNOWN"
                // otherwise; CPUName below returns the same string.
                return Enum.GetName(typeof(CMOD), this.CMODType);
            }
        }

        public string CPUName
        {
            get
            {
                return Enum.GetName(typeof(CMOD), this.CMODType);
            }
        }

        /// <summary>
        /// The CPU speed, baud rate and banner are fixed values for this adapter and do not depend
        /// on the attached device.
        /// </summary>
        public string CPUSpeedMHz
        {
            get
            {
                return "16MHz";
            }
        }

        public UInt32 BaudRate
        {
            get
            {
                return 460800;
            }
        }

        public string Banner
        {
            get
            {
                return "Banner_FTD232H";
            }
        }

        private readonly PublicStringIndexedDictionaryType<bool> m_CMODFeatures = new PublicStringIndexedDictionaryType<bool>(true, false, null);
        /// <summary>
        /// Hands out the feature dictionary itself, so callers see its current contents, including
        /// the clearing done by Disconnect.
        /// </summary>
        public IEnumerable<KeyValuePair<string,bool>> SupportedFeatures
        {
            get
            {
                int count = m_CMODFeatures.Count;
                return m_CMODFeatures;
            }
        }

        /// <summary>
        /// Maps the I2CSpeed code (CmodComm's speed codes) to a bus clock in Hz. For example, code
        /// 3 gives 400000, which matches the default m_I2CSpeedHz. Only codes 0 to 5 are valid, and
        /// code 0 yields 0 Hz.
        /// </summary>
        private static readonly UInt32[] idTrans = { (UInt32)0, (UInt32)100000, (UInt32)200000, (UInt32)400000, (UInt32)800000, (UInt32)1000000 };
        /// <summary>
        /// Speed code used as the index into idTrans; the default of 3 pairs with the 400000 Hz
        /// default of m_I2CSpeedHz.
        /// </summary>
        byte m_I2CSpeed = 3;
        public byte I2CSpeed
        {
            get
            {
                return m_I2CSpeed;
            }
            set
            {
                // The code is stored and then used to look up the Hz value; for example, setting 1
                // gives idTrans[1] = 100000 Hz. When connected, the new rate is pushed to the link
                // at once; otherwise Connect applies it later through I2CSpeedHZ.
                m_I2CSpeed = value;
                m_I2CSpeedHz = idTrans[m_I2CSpeed];
                if (FTDIDatalink != null)
                {
                    FTDIDatalink.I2C_SetSpeed(m_I2CSpeedHz);
                }
            }
        }

        /// <summary>
        /// Bus rate in Hz that Connect and SMBusQuick hand to Init_MPSSE_I2C.
        /// </summary>
        uint m_I2CSpeedHz = 400000;
        public UInt32 I2CSpeedHZ
        {
            get { return m_I2CSpeedHz; }
            // The setter discards its value, so the rate changes only through I2CSpeed.
            set { }
        }

        /// <summary>
        /// The SPI settings report fixed values and their setters discard input, so a write never
        /// changes what is read back.
        /// </summary>
        public byte SPISpeed
        {
            get { return 11; }
            set { }
        }

        public int SPIConfigCPOL
        {
            get { return 0; }
            set { }
        }

        public int SPIConfigCPHA
        {
            get { return 0; }
            set { }
        }

        public bool SPIConfigCSActiveHigh
        {
            get { return false; }
            set { }
        }

        public SPICSShape SPIConfigCSShape
        {
            get { return SPICSShape.Frame; }
            set { }
        }

        public SPICSPinID SPIConfigCSPinID
        {
            get { return SPICSPinID.K9; }
            set { }
        }

        private MeldaVia.FT232HMPSSED.MeldaViaFT232HMPSSEDataLink FTDIDatalink { get; set; }

        /// <summary>
        /// Wires the log switch to LogEnabledChanged once per instance; no device is opened here.
        /// </summary>
        public CmodFTDILib_CSharp()
        {
            m_LogEnabled.ValueChanged += (_sender, _e) => // NOTE ** this is a fixed method callback - don't want to involve serializer
            {
                ThreadTool.SafeInvoke(LogEnabledChanged, this);
            };
        }

        /// <summary>
        /// Disposing closes any open link through Disconnect and clears the feature set.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        public void SetClockSpeedspeed(uint clkSpeed)
        {
        }

        /// <summary>
        /// Enumerates attached FT232H devices with a temporary link and appends one row per device
        /// record to FTDITables. FTDIMPSSE is the only accepted type; any other type throws
        /// NotImplementedException, which the catch rethrows after clearing the link.
        /// </summary>
        public void Scan(CMOD cmod)
        {
            try
            {
                if (cmod == CMOD.FTDIMPSSE)
                {
                    FTDIDatalink = new MeldaVia.MeldaViaFT232HMPSSE();
                }
                else
                {
                    throw Exceptions.New<NotImplementedException>();
                }
                if (FTDIDatalink != null)
                {
                    FTDIDatalink.CmodLogCommentToConsole = false;
                    FTDIDatalink.OnCmodLogComment += Firmware_OnCmodLogComment;
                    var dt = FTDITables;
                    // Passed by ref, so the scan can hand its device records back through this
                    // variable.
                    string[] strs = new string[1];
                    if (FTDIDatalink.FTDIScan(ref strs))
                    {
                        Firmware_OnCmodLogComment("FTDIScan  true");
                        foreach (string s in strs)
                        {
                            // Each record needs at least four comma-separated fields, mapped in
                            // order to Index, Serial, ID and Desc; for example "0,S1,ID1,D1" adds
                            // that row, while a record with fewer fields throws
                            // IndexOutOfRangeException, which the catch rethrows after clearing
                            // the link.
                            string[] cols = s.Split(new[] { ',' });
                            dt.Rows.Add(new object[] { cols[0], cols[1], cols[2], cols[3] });
                        }
                    }
                    else
                    {
                        Firmware_OnCmodLogComment("FTDIScan  false");
                    }
                }
                // The scan link is dropped here, so IsConnected reports false after a scan,
                // whether or not any devices were found.
                FTDIDatalink = null;
            }
            catch (Exception ex)
            {
                // Clearing the link keeps IsConnected false when the scan throws.
                FTDIDatalink = null;
                throw ex;
            }
        }

        /// <summary>
        /// Opens the device at portIndex and then initializes MPSSE I2C at the current I2CSpeedHZ.
        /// The opened flag records that FTDIConnect succeeded, so a later failure, such as one in
        /// Init_MPSSE_I2C, closes the device in the catch before the link is dropped.
        /// </summary>
        public void Connect(CMOD cmod, uint portIndex)
        {
            bool opened = false;
            try
            {
                if (cmod == CMOD.FTDIMPSSE)
                {
                    FTDIDatalink = new MeldaVia.MeldaViaFT232HMPSSE();
                }
                else
                {
                    throw Exceptions.New<NotImplementedException>();
                }
                if (FTDIDatalink != null)
                {
                    FTDIDatalink.CmodLogCommentToConsole = false;
                    FTDIDatalink.OnCmodLogComment += Firmware_OnCmodLogComment;
                    if (!FTDIDatalink.FTDIConnect(portIndex))
                    {
                        // A failed open throws before opened is set, so the catch only clears the
                        // link and does not try to close it.
                        throw Exceptions.CMODNotAvailException;
                    }
                    opened = true;
                    FTDIDatalink.Init_MPSSE_I2C(I2CSpeedHZ);
                }
            }
            catch (Exception ex)
            {
                if (opened)
                {
                    FTDIDatalink.FTDIDisconnect();
                }
                FTDIDatalink = null;
                throw ex;
            }
        }

        /// <summary>
        /// This overload and the one without a port index do nothing, so the class stays
        /// unconnected after either call.
        /// </summary>
        public void Connect(CMOD cmod, uint portIndex, string addr, string port)
        {
        }

        public void Connect(CMOD cmod)
        {
        }

        /// <summary>
        /// Works with no link held as well: in that case it only logs and clears the feature set.
        /// </summary>
        public void Disconnect()
        {
            // Logged before the link is closed; the line reaches LogUpdated only if logging is
            // enabled.
            Firmware_OnCmodLogComment("Disconnect");
            if (FTDIDatalink != null)
            {
                FTDIDatalink.FTDIDisconnect();
                FTDIDatalink = null;
            }
            m_CMODFeatures.Clear();
        }

        /// <summary>
        /// These SPMI queries, like the other SPMI members below, return false without any device
        /// traffic.
        /// </summary>
        public bool SPMIConnectSlaves(int address)
        {
            return false;
        }

        public bool SPMIInitialize()
        {
            return false;
        }

        public bool SPMIExistSlave(int address)
        {
            return false;
        }

        /// <summary>
        /// Decodes one command: commandBuffer[0] selects the I2C step and commandBuffer[1] is its
        /// argument, so start, write and read commands need a buffer of at least two bytes. With no
        /// link it returns false and an empty respBuffer; otherwise it returns true, and respBuffer
        /// is a single byte that only a read fills.
        /// </summary>
        public bool SendCommand(byte[] commandBuffer, int bytecount_rx, out byte[] respBuffer, string comment = "")
        {
            if (FTDIDatalink == null)
            {
                respBuffer = new byte[0];
                return false;
            }

            respBuffer = new byte[1];
            switch (commandBuffer[0])
            {
                case (byte)CmodComm.CommandByte.I2C_START: //send I2C start sequence 
                    // An argument of 0 sends a plain start; any other value sends a repeated
                    // start.
                    if (commandBuffer[1] == (byte)0)
                    {
                        I2CStart();
                    }
                    else
                    {
                        I2CRepeatedStart();
                    }
                    break;
                case (byte)CmodComm.CommandByte.I2C_WRITEDATA: //write out a byte
                    I2CWriteData(commandBuffer[1]);
                    break;
                case (byte)CmodComm.CommandByte.I2C_READDATA://read a byte 
                    // An argument of 0 reads the final byte and answers with NACK; any other value
                    // answers with ACK so more bytes can follow. For example, {I2C_READDATA, 1}
                    // returns one byte and acknowledges it.
                    if (commandBuffer[1] == (byte)0)
                    {
                        I2CReadNACKLast(out respBuffer[0]);
                    }
                    else
                    {
                        I2CReadACKMore(out respBuffer[0]);
                    }
                    break;
                case (byte)CmodComm.CommandByte.I2C_STOP: //send the I2C stop condition
                    I2CStop();
                    break;
                case (byte)CmodComm.CommandByte.I2C_HSMCODE0X8X: //pulse SCL 9x
                    I2CPulseSCL9x();
                    break;
            }
            // A command byte that matches no case falls through and still returns true, with
            // respBuffer left as a single zero byte.
            return true;
        }

        /// <summary>
        /// Pin access only logs: PinRead returns 0 and PinWrite returns true.
        /// </summary>
        public int PinRead(int pinID)
        {
            Firmware_OnCmodLogComment("PinRead");
            return 0;
        }

        public bool PinWrite(int pinID, int pinValue)
        {
            Firmware_OnCmodLogComment("PinWrite");
            return true;
        }

        /// <summary>
        /// The single-step I2C helpers below log, call the link and return true; they dereference
        /// FTDIDatalink without a check, so they throw NullReferenceException when no link is held.
        /// </summary>
        public bool I2CStart()
        {
            Firmware_OnCmodLogComment("I2CStart");
            FTDIDatalink.I2C_Set_Start();
            return true;
        }

        public bool I2CRepeatedStart()
        {
            Firmware_OnCmodLogComment("I2CRepeatedStart");
            FTDIDatalink.I2C_Set_Restart();
            return true;
        }

        public bool I2CWriteData(byte data)
        {
            Firmware_OnCmodLogComment("I2CWriteData");
            FTDIDatalink.I2C_Send_Byte_Chk_ACK(data);
            return true;
        }

        /// <summary>
        /// Reads the last byte of a transfer and ends it with a NACK.
        /// </summary>
        public bool I2CReadNACKLast(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadNACKLast");
            data = FTDIDatalink.I2C_Read_Byte_with_nak();
            return true;
        }

        /// <summary>
        /// Reads a byte and acknowledges it so the device sends another.
        /// </summary>
        public bool I2CReadACKMore(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadACKMore");
            data = FTDIDatalink.I2C_Read_Byte_with_ack();
            return true;
        }

        public bool I2CStop()
        {
            Firmware_OnCmodLogComment("I2CStop");
            FTDIDatalink.I2C_Set_Stop();
            return true;
        }

        public bool I2CPulseSCL9x()
        {
            Firmware_OnCmodLogComment("I2CPulseSCL9x");
            FTDIDatalink.ftIIC_Set_pulse_9_clocks();
            return true;
        }

        /// <summary>
        /// Returns payloadReadCount bytes, each set to 200, without any bus traffic; a negative
        /// count throws when the array is created.
        /// </summary>
        public bool CmdA005_I2CWriteReadStop(byte deviceAddr8, byte[] I2C_WriteBuf, int payloadReadCount, out byte[] receivedData)
        {
            receivedData = new byte[payloadReadCount];
            for (int i = 0; i < payloadReadCount; ++i)
            {
                receivedData[i] = 200; // return dummy
            }
            return true;
        }

        public bool I2CAlertRespons(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = new byte[rLen];
            bool bReturn;
            // Makes up to five attempts. The first attempt that does not throw returns the link's
            // result, even if that result is false; an exception leads to the next attempt, and
            // after five exceptions the method returns false with an empty rBuf.
            for (int retryCnt = 0; retryCnt < 5; retryCnt++) // retry max. 5 times
            {
                try
                {
                    // rBuf starts as rLen zero bytes and is passed by ref, so the link can fill it
                    // or replace it.
                    bReturn = FTDIDatalink.AlertRespons(devAddr8, ref rBuf);
                    return bReturn;
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[I2CAlertRespons] Failed!");
                    // override rBuf, since at least 2 bytes (with slave addr8) are always returned
                    continue;
                }
            }
            return false;
        }

        // Use bus random reads, where it sends a slave address followed by a single byte register address with no
        // value specified before the restart condition.
        public bool I2CWriteReadStop(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            // Logs the address, the first write byte as the register, and the length; the register
            // part is left out when wBuf is null or empty.
            Firmware_OnCmodLogComment("[I2CWriteReadStop] devAddr: 0x" + devAddr8.ToString("X") + (wBuf != null && wBuf.Length > 0 ? ", Reg: 0x" + wBuf[0].ToString("X") : "") + ", Len: " + rLen);
            bool bReturn = false;
            rBuf = new byte[rLen];
            for (int retryCnt = 0; retryCnt < 5; retryCnt++) // 5 times
            {
                try
                {
                    // With a register byte the link does a register read; without one it reads
                    // straight from the device address. Only wBuf[0] is used, so further write
                    // bytes are ignored.
                    if (wBuf != null && wBuf.Length > 0)
                    {
                        bReturn = FTDIDatalink.read_byte(devAddr8, wBuf[0], ref rBuf);
                    }
                    else
                    {
                        bReturn = FTDIDatalink.read_byte_without_addr(devAddr8, ref rBuf);
                    }
                    // Uses the same retry rule as I2CAlertRespons: the first attempt that does not
                    // throw returns its result, and five exceptions give false with an empty rBuf.
                    return bReturn;
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[I2CWriteReadStop] Failed!");
                    // override rBuf, since mostly under error conditions, no data will be returned
                    continue;
                }
            }

            return false;
        }

        // wBuf must be 8bit registry; then it can write at most 255 bytes (but must have: rLen = wBuf.length-1)
        public bool I2CWriteStop(byte devAddr8, byte[] wBuf, int rLen)
        {
            // wBuf[0] is read for the log line, so wBuf must be non-null and non-empty; rLen
            // appears only in the log.
            Firmware_OnCmodLogComment("[I2CWriteStop] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X") + ", Len: " + rLen);
            // Splits wBuf into a register and a payload: for wBuf {0x10, 0xAA, 0xBB} the register
            // is 0x10 and dataBuf is {0xAA, 0xBB}, while a one-byte wBuf gives an empty payload.
            byte[] dataBuf = new byte[wBuf.Length - 1];
            for (int count = 1; count < wBuf.Length; count++)
            {
                dataBuf[count - 1] = wBuf[count];
            }


            // Makes up to five attempts; the first that does not throw returns write_byte's
            // result, and five exceptions give false.
            for (int retryCnt = 0; retryCnt < 5; retryCnt++) // retry max. 5 times
            {
                try
                {
                    return FTDIDatalink.write_byte(devAddr8, wBuf[0], dataBuf);
                }
                catch
                {
                    

                    Firmware_OnCmodLogComment("[I2CWriteStop] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool I2CHostWriteStop(byte devAddr8, byte[] wBuf, int rLen)
        {
            // Uses the same register and payload split and the same retry rule as I2CWriteStop,
            // but writes through host_write_byte.
            Firmware_OnCmodLogComment("[I2CHostWriteStop] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X") + ", Len: " + rLen);

            byte[] dataBuf = new byte[wBuf.Length - 1];
            for (int count = 1; count < wBuf.Length; count++)
            {
                dataBuf[count - 1] = wBuf[count];
            }

            for (int retryCnt = 0; retryCnt < 5; retryCnt++) // retry max. 5 times
            {
                try
                {
                    return FTDIDatalink.host_write_byte(devAddr8, wBuf[0], dataBuf);
                }
                catch
                {
                    Firmware_OnCmodLogComment("[I2CHostWriteStop] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool SMBusQuick(byte devAddr8)
        {
            // Checks whether a device answers at devAddr8, widened to 16 bits for the link. A
            // failed check re-initializes MPSSE I2C at the current I2CSpeedHZ, so later transfers
            // start from a new bus setup, and false is still returned.
            bool bResult = FTDIDatalink.I2C_DeviceCheck((UInt16)devAddr8);
            if (!bResult)
            {
                FTDIDatalink.Init_MPSSE_I2C(I2CSpeedHZ);
            }
            return bResult;
        }

        /// <summary>
        /// SPI transfers report success without sending anything; the overload with a MISO buffer
        /// returns it empty.
        /// </summary>
        public bool SPITransfer(byte[] mosiData, out byte[] misoBuffer)
        {
            misoBuffer = new byte[0];
            return true;
        }

        public bool SPITransfer(byte[] mosiData)
        {
            return true;
        }

        /// <summary>
        /// The NVMEM operations report success without device access, and the dump returns no
        /// words.
        /// </summary>
        public bool NVMEMByteDumpBigEndian(UInt16 wordAddr16, UInt16 length16, out UInt16[] data16)
        {
            data16 = new UInt16[0];
            return true;
        }

        public bool NVMEMEraseSector(UInt16 wordAddr16)
        {
            return true;
        }

        public bool NVMEMBlockWriteBigEndian(UInt16 wordAddr16, UInt16 [] data16)
        {
            return true;
        }

        public bool NVMEMBlockWriteLittleEndian(UInt16 wordAddr16, UInt16[] data16)
        {
            return true;
        }

        public bool SPMIExtendedRegisterWrite(UInt16 devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIReset(UInt16 devAddr8)
        {
            return false;
        }

        public bool SPMISleep(UInt16 devAddr8)
        {
            return false;
        }

        public bool SPMIShutdown(UInt16 devAddr8)
        {
            return false;
        }

        public bool SPMIWakeup(UInt16 devAddr8)
        {
            return false;
        }

        public bool SPMIAuthenticate(UInt16 devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIMasterRead(UInt16 devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIMasterWrite(UInt16 devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIDeviceDescriptorBlockMasterRead(UInt16 devAddr8, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIDeviceDescriptorBlockSlaveRead(UInt16 devAddr8, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIExtendedRegisterRead(UInt16 devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            // The extended and register read variants set rBuf to null, unlike the empty arrays
            // returned by the authenticate and master read calls.
            rBuf = null;
            return false;
        }

        public bool SPMIExtendedRegisterWriteLong(UInt16 devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIExtendedRegisterReadLong(UInt16 devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = null;
            return false;
        }

        public bool SPMIRegisterWrite(UInt16 devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIRegisterRead(UInt16 devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = null;
            return false;
        }

        public bool SPMIRegister0Write(UInt16 devAddr8, byte[] wBuf)
        {
            return false;
        }

        private void Firmware_OnCmodLogComment(string strLogLineFormat, params object[] args)
        {
            // Formats the arguments with MyString.Format and forwards the result to the
            // single-string overload, so the same LogEnabled check applies to both.
            Firmware_OnCmodLogComment(MyString.Format(strLogLineFormat, args));
        }

        /// <summary>
        /// Passes a data link log line on as LogUpdated while logging is enabled.
        /// </summary>
        private void Firmware_OnCmodLogComment(string strLogLine)
        {
            // Each line raises its own event with the text unchanged; nothing is buffered, so
            // lines produced while logging is off are lost.
            if (LogEnabled)
                LogUpdated.SafeInvoke(this, new LogUpdatedEventArgs(strLogLine));
        }
    }
}
