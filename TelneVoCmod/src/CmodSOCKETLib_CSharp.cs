/*
 * Wraps a Welrevex socket data link behind ICmodCommLib, so callers drive I2C traffic through the
 * common command module interface. Scan creates a temporary link, adds one SOCKETTables row per
 * reported port and then drops the link again. Connect(cmod, portIndex, addr, port) creates the
 * link that stays open until Disconnect or Dispose. The I2C methods call the link directly and
 * need a prior successful Connect, while the block transfers retry up to five times when the link
 * throws. Link log lines and local trace text reach LogUpdated only while LogEnabled is true, and
 * the SPI, NVMEM, pin and SPMI members return fixed values without using the link.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TelneVo.Library;

namespace TelneVo.Cmod
{
    internal class CmodSOCKETLib_CSharp : ICmodCommLib, IDisposable
    {
        /// <summary>
        /// Built lazily by SOCKETTables and kept for the object's life; Scan adds rows and never
        /// removes them, so rows from repeated scans collect in the same table.
        /// </summary>
        private DataTable m_SOCKETTables;
        public event EventHandler LogEnabledChanged;
        public event EventHandler<LogUpdatedEventArgs> LogUpdated;

        /// <summary>
        /// Starts false, so no LogUpdated events are raised until a caller enables logging; its
        /// ValueChanged drives LogEnabledChanged through the constructor's handler.
        /// </summary>
        private Observable<bool> m_LogEnabled = new Observable<bool>(false);
        /// <summary>
        /// Non-null only between a successful Connect and Disconnect; Scan sets it just for the
        /// scan and clears it again. IsConnected, CMODType and every I2C call read it.
        /// </summary>
        private Welrevex.SOCKET.TCPCI.WelrevexSOCKETDataLink SOCKETDatalink { get; set; }
        /// <summary>
        /// This adapter offers no FTDI or SPMI port tables, so callers get null rather than an
        /// empty table, both here and from SPMITables.
        /// </summary>
        public DataTable FTDITables => null;
        public DataTable SOCKETTables
        {
            get
            {
                // Created on first read with four string columns that Scan fills from each
                // comma-separated port entry; later reads return the same instance.
                if (null == m_SOCKETTables)
                {
                    m_SOCKETTables = new DataTable();
                    m_SOCKETTables.Columns.Add("Index", typeof(string));
                    m_SOCKETTables.Columns.Add("Serial", typeof(string));
                    m_SOCKETTables.Columns.Add("ID", typeof(string));
                    m_SOCKETTables.Columns.Add("Desc", typeof(string));
                }
                return m_SOCKETTables;
            }
        }
        public DataTable SPMITables => null;

        public bool LogEnabled
        {
            get { return m_LogEnabled.Value; }
            set { m_LogEnabled.Value = value; }
        }

        /// <summary>
        /// Only tracks whether a link object exists, so after a Scan it is false again because Scan
        /// releases its link.
        /// </summary>
        public bool IsConnected => null != SOCKETDatalink;

        public string DataLinkType
        {
            get
            {
                // Derived from CMODType, so a missing link or a link of another type reports
                // "Unknown".
                var dltype = CMODType;
                switch (dltype)
                {
                    case CMOD.SOCKET:
                        return "SOCKET";
                    default:
                        return "Unknown";
                }
            }
        }

        public CMOD CMODType
        {
            get
            {
                if (null == SOCKETDatalink)
                    return CMOD.UNKNOWN;

                // Only the WelrevexSOCKET implementation maps to SOCKET; any other data link type
                // falls through to UNKNOWN.
                if (SOCKETDatalink is Welrevex.SOCKET.WelrevexSOCKET)
                    return CMOD.SOCKET;

                return CMOD.UNKNOWN;
            }
        }

        /// <summary>
        /// Returns the enum member name, e.g. "SOCKET" while connected or "UNKNOWN" without a link;
        /// CPUName below gives the same text.
        /// </summary>
        public string CMODName => Enum.GetName(typeof(CMOD), CMODType);

        public string CPUName => Enum.GetName(typeof(CMOD), CMODType);

        /// <summary>
        /// Fixed values reported whatever link is attached; none of them are read back from the
        /// device.
        /// </summary>
        public string CPUSpeedMHz
        {
            get
            {
                return "16MHz";
            }
        }

        public uint BaudRate
        {
            get
            {
                return 460800;
            }
        }

        public string Banner => "Banner_SOCKET";

        public IEnumerable<KeyValuePair<string, bool>> SupportedFeatures
        {
            get
            {
                _ = m_CMODFeatures.Count;
                // Hands out the live dictionary, so callers enumerating it later see the entries
                // that Disconnect clears.
                return m_CMODFeatures;
            }
        }

        // Code 3 is 400 kHz (idTrans below), the default m_I2CSpeedHz.
        private byte m_I2CSpeed = 3;
        /// <summary>
        /// Stores the raw speed code only; m_I2CSpeedHz and the link are left unchanged.
        /// </summary>
        public byte I2CSpeed 
        { 
            get
            {
                return m_I2CSpeed;                
            }
            set
            {
                m_I2CSpeed = value;
            }
        }

        private uint m_I2CSpeedHz = 400000;
        /// <summary>
        /// SMBusQuick passes this value to Init_MPSSE_I2C; the setter stores nothing, so reads
        /// always give 400000.
        /// </summary>
        public uint I2CSpeedHZ
        {
            get
            {
                return m_I2CSpeedHz;
            }

            set
            {
            }
        }

        /// <summary>
        /// The SPI settings read back as fixed values (0, 0, false, Frame and K9) whatever was
        /// assigned, since each setter discards its value.
        /// </summary>
        public byte SPISpeed { get=> 0; set => _ = value; }

        public int SPIConfigCPOL { get => 0; set => _ = value; }
        public int SPIConfigCPHA { get => 0; set => _ = value; }
        public bool SPIConfigCSActiveHigh { get => false; set => _ = value; }

        public SPICSShape SPIConfigCSShape { get => SPICSShape.Frame; set => _ = value; }
        public SPICSPinID SPIConfigCSPinID { get => SPICSPinID.K9; set => _ = value; }

        /// <summary>
        /// Feature flags exposed through SupportedFeatures; Disconnect empties it on every call.
        /// </summary>
        private PublicStringIndexedDictionaryType<bool> m_CMODFeatures = new PublicStringIndexedDictionaryType<bool>(true);

        public CmodSOCKETLib_CSharp()
        {
            // Forwards each change the Observable reports as LogEnabledChanged, with this adapter
            // as sender; the subscription lasts as long as the object.
            m_LogEnabled.ValueChanged += delegate (object _sender, EventArgs _e)
            {
                ThreadTool.SafeInvoke(LogEnabledChanged, this);
            };
        }
        public void Dispose()
        {
            // Disposing runs Disconnect, whose null check covers the case where no link was ever
            // created.
            Disconnect();
        }

        /// <summary>
        /// Index is an I2C speed code and the value its bus rate in hertz, e.g. code 1 is 100000
        /// and code 5 is 1000000.
        /// </summary>
        private static readonly uint[] idTrans = { 0, 100000, 200000, 400000, 800000, 1000000 };

        public void SetClockSpeedspeed(uint clkSpeed)
        {
        }

        public void Scan(CMOD cmod)
        {
            try
            {
                // Only CMOD.SOCKET is accepted; any other value throws from here and lands in the
                // catch below, which leaves the link null.
                if (CMOD.SOCKET == cmod)
                    SOCKETDatalink = new Welrevex.SOCKET.WelrevexSOCKET();
                else
                    throw Exceptions.New<NotImplementedException>();

                if (null != SOCKETDatalink)
                {
                    // Console echo of link comments is turned off and the comments are routed
                    // through Firmware_OnCmodLogComment, so they obey LogEnabled.
                    SOCKETDatalink.CmodLogCommentToConsole = false;
                    SOCKETDatalink.OnCmodLogComment += Firmware_OnCmodLogComment;

                    var table = SOCKETTables;
                    // One-slot array handed by ref; SOCKETScan may replace it with an array
                    // holding one entry per port found.
                    string[] AllPorts = new string[1];

                    if (SOCKETDatalink.SOCKETScan(ref AllPorts))
                    {
                        Firmware_OnCmodLogComment(@"SOCKETScan  true");
                        foreach (var Port in AllPorts)
                        {
                            // Each entry must hold at least four comma-separated fields, which
                            // become Index, Serial, ID and Desc; e.g. "a,b,c,d" adds the row
                            // a|b|c|d, extra fields are dropped, and fewer than four throws
                            // IndexOutOfRangeException into the catch.
                            var product = Port.Split(',');
                            table.Rows.Add(product[0], product[1], product[2], product[3]);
                        }
                    }
                    else
                    {
                        Firmware_OnCmodLogComment(@"SOCKETScan  false");
                    }
                }
                // The scan link is released whether or not ports were found, so a Scan never
                // leaves the adapter connected.
                SOCKETDatalink = null;
            }
            catch (Exception ex)
            {
                // Clearing the link before rethrowing keeps IsConnected false after any failure
                // during the scan.
                SOCKETDatalink = null;
                throw ex;
            }
        }

        /// <summary>
        /// This overload and Connect(cmod) return without creating a link, so IsConnected stays as
        /// it was.
        /// </summary>
        public void Connect(CMOD cmod, UInt32 portIndex)
        {
        }

        public void Connect(CMOD cmod, uint portIndex, string addr, string port)
        {
            try
            {
                // Only CMOD.SOCKET is accepted; other values throw into the catch, which clears
                // the link.
                if (CMOD.SOCKET == cmod)
                    SOCKETDatalink = new Welrevex.SOCKET.WelrevexSOCKET();
                else
                    throw Exceptions.New<NotImplementedException>();

                if (null != SOCKETDatalink)
                {
                    SOCKETDatalink.CmodLogCommentToConsole = false;
                    SOCKETDatalink.OnCmodLogComment += Firmware_OnCmodLogComment;

                    // addr and port go straight to the link; a false result becomes
                    // CMODNotAvailException, and the catch clears the link before rethrowing so
                    // IsConnected stays false.
                    if (!SOCKETDatalink.SOCKETConnect(addr, port))
                        throw Exceptions.CMODNotAvailException;
                }
            }
            catch (Exception ex)
            {
                SOCKETDatalink = null;
                throw ex;
            }
        }

        public void Connect(CMOD cmod)
        {
        }

        public void Disconnect()
        {
            // Logged before the null check, so a call without a link still produces the trace
            // line.
            Firmware_OnCmodLogComment("Disconnect");

            if (null != SOCKETDatalink)
            {
                SOCKETDatalink.SOCKETDisconnect();
                SOCKETDatalink = null;
            }

            // Feature flags are cleared on every call, connected or not.
            m_CMODFeatures.Clear();
        }

        /// <summary>
        /// The SPMI setup queries always report false on this adapter.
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
        public bool SendCommand(byte[] commandBuffer, int bytecount_rx, out byte[] respBuffer, string comment = "")
        {
            // Without a link the call fails with an empty response; with one it reports success
            // and a one-byte zero buffer, and commandBuffer is not sent.
            if (null == SOCKETDatalink)
            {
                respBuffer = new byte[0];
                return false;
            }
            else
            {
                respBuffer = new byte[1];
                return true;
            }
        }

        /// <summary>
        /// Pin access only logs; reads give 0 and writes report true without reaching the link.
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
        /// The single-step I2C calls below log first and then call the link directly, so they throw
        /// NullReferenceException unless Connect succeeded; when the link call returns, they report
        /// true.
        /// </summary>
        public bool I2CStart()
        {
            Firmware_OnCmodLogComment("I2CStart");
            SOCKETDatalink.I2C_Set_Start();
            return true;
        }
        public bool I2CRepeatedStart()
        {
            Firmware_OnCmodLogComment("I2CRepeatedStart");
            SOCKETDatalink.I2C_Set_Restart();
            return true;
        }
        public bool I2CWriteData(byte data)
        {
            Firmware_OnCmodLogComment("I2CWriteData");
            SOCKETDatalink.I2C_Send_Byte_Chk_ACK(data);
            return true;
        }
        public bool I2CReadNACKLast(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadNACKLast");
            // Reads the final byte of a transfer with NACK; earlier bytes go through
            // I2CReadACKMore so the device keeps sending.
            data = SOCKETDatalink.I2C_Read_Byte_with_nak();
            return true;
        }
        public bool I2CReadACKMore(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadACKMore");
            data = SOCKETDatalink.I2C_Read_Byte_with_ack();
            return true;
        }
        public bool I2CStop()
        {
            Firmware_OnCmodLogComment("I2CStop");
            SOCKETDatalink.I2C_Set_Stop();
            return true;
        }

        public bool I2CPulseSCL9x()
        {
            Firmware_OnCmodLogComment("I2CPulseSCL9x");
            SOCKETDatalink.ftIIC_Set_pulse_9_clocks();
            return true;
        }

        public bool CmdA005_I2CWriteReadStop(byte deviceAddr8, byte[] I2C_WriteBuf, int payloadReadCount, out byte[] receivedData)
        {
            // Returns payloadReadCount bytes, each 0xC8, without touching the link, e.g. a count
            // of 3 gives {0xC8, 0xC8, 0xC8}; a negative count throws OverflowException when the
            // array is created.
            receivedData = new byte[payloadReadCount];
            for (int i = 0; i < payloadReadCount; i++)
            {
                receivedData[i] = 0xC8;
            }
            return true;
        }

        public bool I2CAlertRespons(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            // rLen only sizes the initial buffer; the out argument of AlertRespons replaces it on
            // any attempt that returns.
            rBuf = new byte[rLen];
            // Up to five attempts: the first call that returns without throwing decides the
            // result, and false comes back only after five exceptions, leaving rBuf empty.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    return SOCKETDatalink.AlertRespons(devAddr8, out rBuf);
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[I2CAlertRespons] Failed!");
                    continue;
                }
            }
            return false;

        }

        public bool I2CWriteReadStop(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            bool result = false;
            rBuf = new byte[rLen];
            // Same five-try pattern as I2CAlertRespons: a false result from the link is returned
            // at once, and only exceptions cause another attempt.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // A non-empty wBuf sends only its first byte as the register address; a null
                    // or empty wBuf reads straight from the device without one.
                    if (null != wBuf && 0 != wBuf.Length)
                        result = SOCKETDatalink.read_byte(devAddr8, (byte)wBuf[0], out rBuf);
                    else
                        result = SOCKETDatalink.read_byte_without_addr(devAddr8, out rBuf);
                    return result;
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[I2CWriteReadStop] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool I2CWriteStop(byte devAddr8, byte[] wBuf, int rLen)
        {
            // The log line reads wBuf[0] before the retry loop, so a null or empty wBuf throws
            // here rather than being retried.
            Firmware_OnCmodLogComment("[I2CWriteStop] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X") + ", Len: " + rLen);

            // wBuf is register then payload: {0x10, 0xAA, 0xBB} writes 0xAA, 0xBB to register
            // 0x10, and a one-byte wBuf sends an empty payload.
            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }

            // Exceptions from write_byte are logged and retried, up to five attempts in all; a
            // false return ends the loop at once.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    return SOCKETDatalink.write_byte(devAddr8, (byte)wBuf[0], senddata);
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
            // Same register-then-payload split and five-attempt retry as I2CWriteStop, but through
            // host_write_byte; an empty wBuf throws in this log line.
            Firmware_OnCmodLogComment("[I2CHostWriteStop] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X") + ", Len: " + rLen);

            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    return SOCKETDatalink.host_write_byte(devAddr8, wBuf[0], senddata);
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
            // On a failed check the I2C engine is re-initialised at I2CSpeedHZ (400000 Hz) before
            // false is returned; the result of the re-init is not checked.
            var ret = SOCKETDatalink.I2C_DeviceCheck(devAddr8);
            if (!ret)
            {
                SOCKETDatalink.Init_MPSSE_I2C(I2CSpeedHZ);
            }
            return ret;
        }

        public bool SPITransfer(byte[] mosiData, out byte[] misoBuffer)
        {
            // SPI and NVMEM operations report success without reaching the link, and their outputs
            // are empty arrays.
            misoBuffer = new byte[0];
            return true;
        }

        public bool SPITransfer(byte[] mosiData)
        {
            return true;
        }

        public bool NVMEMByteDumpBigEndian(ushort wordAddr16, ushort length16, out ushort[] data16)
        {
            data16 = new ushort[0];
            return true;
        }

        public bool NVMEMEraseSector(ushort wordAddr16)
        {
            return true;
        }

        public bool NVMEMBlockWriteBigEndian(ushort wordAddr16, ushort[] data16)
        {
            return true;
        }

        public bool NVMEMBlockWriteLittleEndian(ushort wordAddr16, ushort[] data16)
        {
            return true;
        }

        /// <summary>
        /// SPMI operations report failure on this adapter, with empty or null output buffers.
        /// </summary>
        public bool SPMIExtendedRegisterWrite(ushort devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIReset(ushort devAddr8)
        {
            return false;
        }
        public bool SPMISleep(ushort devAddr8)
        {
            return false;
        }
        public bool SPMIShutdown(ushort devAddr8)
        {
            return false;
        }
        public bool SPMIWakeup(ushort devAddr8)
        {
            return false;
        }
        public bool SPMIAuthenticate(ushort devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIMasterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIMasterWrite(ushort devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIDeviceDescriptorBlockMasterRead(ushort devAddr8, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIDeviceDescriptorBlockSlaveRead(ushort devAddr8, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool SPMIExtendedRegisterRead(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = null;
            return false;
        }

        public bool SPMIExtendedRegisterWriteLong(ushort devAddr8, byte[] wBuf)
        {
            return false;
        }

        public bool SPMIExtendedRegisterReadLong(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = null;
            return false;
        }

        public bool SPMIRegisterWrite(ushort devAddr8, byte[] wBuf)
        {
           return false;
        }

        public bool SPMIRegisterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = null;
            return false;
        }

        public bool SPMIRegister0Write(ushort devAddr8, byte[] wBuf)
        {
            return false;
        }

        private void Firmware_OnCmodLogComment(string strLogLineFormat, params object[] args)
        {
            // MyString.Format fills the placeholders; calls that pass just one string bind to the
            // overload below, so their text is not formatted.
            Firmware_OnCmodLogComment(MyString.Format(strLogLineFormat, args));
        }

        /// <summary>
        /// Passes a data link log line on as LogUpdated while logging is enabled.
        /// </summary>
        private void Firmware_OnCmodLogComment(string strLogLine)
        {
            if (LogEnabled)
                LogUpdated.SafeInvoke(this, new LogUpdatedEventArgs(strLogLine));
        }
    }
}
