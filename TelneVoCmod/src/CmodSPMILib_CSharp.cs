/*
 * Wraps a Welrevex SPMI data link behind ICmodCommLib, so callers reach SPMI devices through the
 * common command module interface. Connect(CMOD.SPMI) is the only path that creates the link,
 * which stays until Disconnect or Dispose; Scan and the other Connect overloads do nothing. Slave
 * setup calls check for a missing link and return false, whereas register, command and descriptor
 * calls use the link directly and need a prior Connect. The extended register transfers retry up
 * to five times when the link throws. I2C, SPI, NVMEM and pin members return fixed values without
 * using the link, and log text reaches LogUpdated only while LogEnabled is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using TelneVo.Library;

namespace TelneVo.Cmod
{
    internal class CmodSPMILib_CSharp : ICmodCommLib, IDisposable
    {
        /// <summary>
        /// Built on the first SPMITables read; FTDITables and SOCKETTables return this field
        /// directly, so they give null until then and the same table afterwards.
        /// </summary>
        private DataTable m_SPMITables;
        public event EventHandler LogEnabledChanged;
        public event EventHandler<LogUpdatedEventArgs> LogUpdated;

        /// <summary>
        /// Starts false, so no LogUpdated events are raised until a caller enables logging.
        /// </summary>
        private Observable<bool> m_LogEnabled = new Observable<bool>(false);
        /// <summary>
        /// Set by Connect(CMOD.SPMI) and cleared by Disconnect or a failed Connect; a null value
        /// makes IsConnected false and CMODType UNKNOWN.
        /// </summary>
        private Welrevex.SPMI.WelrevexSPMIDataLink SPMIDatalink { get; set; }
        public DataTable FTDITables => m_SPMITables;
        public DataTable SOCKETTables => m_SPMITables;
        public DataTable SPMITables
        {
            get
            {
                if (null == m_SPMITables)
                {
                    m_SPMITables = new DataTable();
                    m_SPMITables.Columns.Add("Index", typeof(string));
                    m_SPMITables.Columns.Add("Serial", typeof(string));
                    m_SPMITables.Columns.Add("ID", typeof(string));
                    m_SPMITables.Columns.Add("Desc", typeof(string));
                }
                return m_SPMITables;
            }
        }

        public bool LogEnabled
        {
            get { return m_LogEnabled.Value; }
            set { m_LogEnabled.Value = value; }
        }

        public bool IsConnected => null != SPMIDatalink;

        public string DataLinkType
        {
            get
            {
                var dltype = CMODType;
                switch (dltype)
                {
                    case CMOD.SPMI:
                        return "SPMI";
                    default:
                        return "Unknown";
                }
            }
        }

        public CMOD CMODType
        {
            get
            {
                if (null == SPMIDatalink)
                    return CMOD.UNKNOWN;

                // Only the WelrevexSPMI implementation maps to SPMI, which DataLinkType turns into
                // "SPMI"; any other type reads as UNKNOWN.
                if (SPMIDatalink is Welrevex.SPMI.WelrevexSPMI)
                    return CMOD.SPMI;

                return CMOD.UNKNOWN;
            }
        }

        /// <summary>
        /// Enum member name of CMODType, e.g. "SPMI" when connected and "UNKNOWN" otherwise;
        /// CPUName returns the same text.
        /// </summary>
        public string CMODName => Enum.GetName(typeof(CMOD), CMODType);

        public string CPUName => Enum.GetName(typeof(CMOD), CMODType);

        /// <summary>
        /// Fixed values, not read from the device.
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

        public string Banner => "Banner_SPMI";

        public IEnumerable<KeyValuePair<string, bool>> SupportedFeatures
        {
            get
            {
                _ = m_CMODFeatures.Count;
                // Returns the live dictionary, so entries removed by Disconnect disappear for
                // existing references too.
                return m_CMODFeatures;
            }
        }

        // Code 3 is 400 kHz (idTrans below), the default m_I2CSpeedHz.
        private byte m_I2CSpeed = 3;
        /// <summary>
        /// Stores the code only; m_I2CSpeedHz is not updated from it.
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
        /// The setter stores nothing, so reads always give 400000.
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
        /// SPI settings read back as fixed values (0, 0, false, Frame and K9) whatever was
        /// assigned.
        /// </summary>
        public byte SPISpeed { get=> 0; set => _ = value; }

        public int SPIConfigCPOL { get => 0; set => _ = value; }
        public int SPIConfigCPHA { get => 0; set => _ = value; }
        public bool SPIConfigCSActiveHigh { get => false; set => _ = value; }

        public SPICSShape SPIConfigCSShape { get => SPICSShape.Frame; set => _ = value; }
        public SPICSPinID SPIConfigCSPinID { get => SPICSPinID.K9; set => _ = value; }

        private PublicStringIndexedDictionaryType<bool> m_CMODFeatures = new PublicStringIndexedDictionaryType<bool>(true);

        public CmodSPMILib_CSharp()
        {
            // Forwards each change the Observable reports as LogEnabledChanged, with this adapter
            // as sender.
            m_LogEnabled.ValueChanged += (_sender, _e) =>
            {
                ThreadTool.SafeInvoke(LogEnabledChanged, this);
            };
        }
        public void Dispose()
        {
            // Disposing runs Disconnect, whose null check covers the unconnected case.
            Disconnect();
        }

        /// <summary>
        /// Speed code to bus rate in hertz: index 2 gives 200000 and index 4 gives 800000.
        /// </summary>
        private static readonly uint[] idTrans = { 0, 100000, 200000, 400000, 800000, 1000000 };

        public void SetClockSpeedspeed(uint clkSpeed)
        {
        }

        /// <summary>
        /// Scanning and the portIndex and socket Connect overloads return without creating a link;
        /// only Connect(cmod) opens one on this adapter.
        /// </summary>
        public void Scan(CMOD cmod)
        {
        }

        public void Connect(CMOD cmod, UInt32 portIndex)
        {

        }

        public void Connect(CMOD cmod, uint portIndex, string addr, string port)
        {

        }

        public void Connect(CMOD cmod)
        {
            try
            {
                // Any value other than CMOD.SPMI throws into the catch, which leaves the link
                // null.
                if (cmod == CMOD.SPMI)
                    SPMIDatalink = new Welrevex.SPMI.WelrevexSPMI();
                else
                    throw Exceptions.New<NotImplementedException>();

                if (null != SPMIDatalink)
                {
                    // Console echo is off and link comments are routed through
                    // Firmware_OnCmodLogComment, so they obey LogEnabled.
                    SPMIDatalink.CmodLogCommentToConsole = false;
                    SPMIDatalink.OnCmodLogComment += Firmware_OnCmodLogComment;

                    // A false SPMIConnect becomes CMODNotAvailException; the catch clears the link
                    // before rethrowing so IsConnected stays false.
                    if (!SPMIDatalink.SPMIConnect())
                        throw Exceptions.CMODNotAvailException;
                }
            }
            catch (Exception ex)
            {
                SPMIDatalink = null;
                throw ex;
            }
        }

        public void Disconnect()
        {
            // Logged before the null check, so the trace line appears even with no link.
            Firmware_OnCmodLogComment("Disconnect");

            if (null != SPMIDatalink)
            {
                SPMIDatalink.SPMIDisconnect();
                SPMIDatalink = null;
            }

            // Feature flags are emptied on every call.
            m_CMODFeatures.Clear();
        }

        /// <summary>
        /// These setup calls short-circuit to false when not connected instead of throwing;
        /// otherwise the link's answer is returned.
        /// </summary>
        public bool SPMIConnectSlaves(int addrArray)
        {
            return null != SPMIDatalink && SPMIDatalink.SPMIAddSlave(addrArray);
        }
        public bool SPMIInitialize()
        {
            return null != SPMIDatalink && SPMIDatalink.SPMISysConfig();
        }
        public bool SPMIExistSlave(int address)
        {
            return null != SPMIDatalink && SPMIDatalink.SPMICheckSlave(address);
        }
        public bool SendCommand(byte[] commandBuffer, int bytecount_rx, out byte[] respBuffer, string comment = "")
        {
            // Reports success with a one-byte zero response without any link check; commandBuffer
            // is not sent.
            respBuffer = new byte[1];
            return true;
        }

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
        /// The I2C primitives only log and report true; reads yield 0, and none of them touch the
        /// SPMI link.
        /// </summary>
        public bool I2CStart()
        {
            Firmware_OnCmodLogComment("I2CStart");
            return true;
        }
        public bool I2CRepeatedStart()
        {
            Firmware_OnCmodLogComment("I2CRepeatedStart");
            return true;
        }
        public bool I2CWriteData(byte data)
        {
            Firmware_OnCmodLogComment("I2CWriteData");
            return true;
        }
        public bool I2CReadNACKLast(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadNACKLast");
            data = 0;
            return true;
        }
        public bool I2CReadACKMore(out byte data)
        {
            Firmware_OnCmodLogComment("I2CReadACKMore");
            data = 0;
            return true;
        }
        public bool I2CStop()
        {
            Firmware_OnCmodLogComment("I2CStop");
            return true;
        }

        public bool I2CPulseSCL9x()
        {
            Firmware_OnCmodLogComment("I2CPulseSCL9x");
            return true;
        }

        /// <summary>
        /// Succeeds with an empty receivedData regardless of payloadReadCount.
        /// </summary>
        public bool CmdA005_I2CWriteReadStop(byte deviceAddr8, byte[] I2C_WriteBuf, int payloadReadCount, out byte[] receivedData)
        {
            receivedData = new byte[0];
            return true;
        }

        /// <summary>
        /// The combined I2C reads and writes fail here with empty buffers, while I2CHostWriteStop
        /// and SMBusQuick report true.
        /// </summary>
        public bool I2CAlertRespons(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }

        public bool I2CWriteReadStop(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            rBuf = new byte[0];
            return false;
        }
        public bool I2CWriteStop(byte devAddr8, byte[] wBuf, int rLen)
        {
            return false;
        }

        public bool I2CHostWriteStop(byte devAddr8, byte[] wBuf, int rLen)
        {
            Firmware_OnCmodLogComment("I2CHostWriteStop");
            return true;
        }
        public bool SMBusQuick(byte devAddr8)
        {
            return true;
        }

        /// <summary>
        /// SPI and NVMEM calls report success with empty outputs and no link activity.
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

        public bool SPMIExtendedRegisterWrite(ushort devAddr8, byte[] wBuf)
        {
            // wBuf[0] is read for the log before the retry loop, so a null or empty wBuf throws at
            // once.
            Firmware_OnCmodLogComment("[SPMIExtendedWrite] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X"));

            // wBuf is register then payload: {0x05, 0x11, 0x22} writes 0x11, 0x22 to extended
            // register 0x05.
            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }

            // Only exceptions trigger another attempt, five in all; a false result from the link
            // returns at once.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    return SPMIDatalink.ExtendedRegisterWrite(devAddr8, (byte)wBuf[0], senddata);
                }
                catch
                {
                    Firmware_OnCmodLogComment("[SPMIExtendedWrite] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool SPMIReset(ushort devAddr8)
        {
            // The command calls below use the link directly, so they throw NullReferenceException
            // before Connect succeeds, and they have no retry.
            return SPMIDatalink.Reset(devAddr8);
        }
        public bool SPMISleep(ushort devAddr8)
        {
            return SPMIDatalink.Sleep(devAddr8);
        }
        public bool SPMIShutdown(ushort devAddr8)
        {
            return SPMIDatalink.Shutdown(devAddr8);
        }
        public bool SPMIWakeup(ushort devAddr8)
        {
            return SPMIDatalink.Wakeup(devAddr8);
        }
        public bool SPMIAuthenticate(ushort devAddr8, byte[] wBuf,out byte[] rBuf)
        {
            // The initial buffer is replaced by Authenticate's out argument, so its four-byte size
            // does not limit the result.
            rBuf = new byte[4];
            return SPMIDatalink.Authenticate(devAddr8, wBuf,out rBuf);
        }
        public bool SPMIMasterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[1];
            // Only wBuf[0] is sent as the register address; an empty wBuf throws
            // IndexOutOfRangeException here.
            byte regaddr = wBuf[0];
            return SPMIDatalink.MasterRead(devAddr8, regaddr, out rBuf);
        }
        public bool SPMIMasterWrite(ushort devAddr8, byte[] wBuf)
        {

            // First byte is the register, the rest the data: {0x20, 0x7F} writes 0x7F to register
            // 0x20; an empty wBuf throws IndexOutOfRangeException here.
            byte regaddr = wBuf[0];
            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }
            return SPMIDatalink.MasterWrite(devAddr8, regaddr, senddata);
        }
        public bool SPMIDeviceDescriptorBlockMasterRead(ushort devAddr8, out byte[] rBuf)
        {
            // The link's out argument replaces this ten-byte array, so rBuf's length is whatever
            // the link returns.
            rBuf = new byte[10];
            return SPMIDatalink.DeviceDescriptorBlockMasterRead(devAddr8, out rBuf);
        }
        public bool SPMIDeviceDescriptorBlockSlaveRead(ushort devAddr8, out byte[] rBuf)
        {
            rBuf = new byte[10];
            return SPMIDatalink.DeviceDescriptorBlockSlaveRead(devAddr8, out rBuf);
        }
        public bool SPMIExtendedRegisterRead(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            bool result = false;
            // rBuf starts as rLen zero bytes; an empty or null wBuf skips the read and returns
            // false with that buffer.
            rBuf = new byte[rLen];
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (null != wBuf && 0 != wBuf.Length)
                        result = SPMIDatalink.ExtendedRegisterRead(devAddr8, (byte)wBuf[0], (byte)rLen, out rBuf);
                    return result;
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[SPMIExtendedRegisterRead] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool SPMIExtendedRegisterWriteLong(ushort devAddr8, byte[] wBuf)
        {
            Firmware_OnCmodLogComment("[SPMIExtendedWrite] devAddr: 0x" + devAddr8.ToString("X") + ", Reg: 0x" + wBuf[0].ToString("X"));

            // The first two bytes form the long register address and the rest the data: {0x01,
            // 0x20, 0xAA} sends address {0x01, 0x20} and data {0xAA}; a one-byte wBuf gives a
            // negative length and throws OverflowException.
            byte[] senddata = new byte[wBuf.Length - 2];
            for (int i = 2; i < wBuf.Length; i++)
            {
                senddata[i - 2] = wBuf[i];
            }

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // Take(2) copies the two address bytes into a new array on each attempt;
                    // exceptions are logged and retried up to five times.
                    return SPMIDatalink.ExtendedRegisterWriteLong(devAddr8, wBuf.Take(2).ToArray(), senddata);
                }
                catch
                {
                    Firmware_OnCmodLogComment("[SPMIExtendedWrite] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool SPMIExtendedRegisterReadLong(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf)
        {
            bool result = false;
            rBuf = new byte[rLen];
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (null != wBuf && 0 != wBuf.Length)
                        result = SPMIDatalink.ExtendedRegisterReadLong(devAddr8, wBuf, (byte)rLen, out rBuf);
                    return result;
                }
                catch
                {
                    rBuf = new byte[0];
                    Firmware_OnCmodLogComment("[SPMIExtendedRegisterRead] Failed!");
                    continue;
                }
            }
            return false;
        }

        public bool SPMIRegisterWrite(ushort devAddr8, byte[] wBuf)
        {
            // Register then data as in SPMIMasterWrite; there is no retry, so exceptions from the
            // link reach the caller.
            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }
            return SPMIDatalink.RegisterWrite(devAddr8, wBuf[0],senddata);
        }

        public bool SPMIRegisterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf)
        {
            rBuf = new byte[1];
            // Only wBuf[0] is used as the register; rBuf ends up as the array the link supplies.
            return SPMIDatalink.RegisterRead(devAddr8, wBuf[0], out rBuf);
        }

        public bool SPMIRegister0Write(ushort devAddr8, byte[] wBuf)
        {
            // Same register-then-data split, sent through Register0Write without retry.
            byte[] senddata = new byte[wBuf.Length - 1];
            for (int i = 1; i < wBuf.Length; i++)
            {
                senddata[i - 1] = wBuf[i];
            }
            return SPMIDatalink.Register0Write(devAddr8, wBuf[0], senddata);
        }

        private void Firmware_OnCmodLogComment(string strLogLineFormat, params object[] args)
        {
            // MyString.Format fills the placeholders; single-string calls bind to the overload
            // below and are passed on unformatted.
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
