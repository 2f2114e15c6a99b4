using System;
using System.Data;
using System.Collections.Generic;

namespace TelneVo.Cmod
{
    /// <summary>
    /// Interface for implementaion of cMOD communication libraries.
    /// </summary>
    internal interface ICmodCommLib : IDisposable
    {
        /// <summary>
        /// These are LCD info tables which come from cMOD Software and
        /// used to determine deviceID, device name, and version name etc.
        /// </summary>
        DataTable FTDITables { get; }

        /// <summary>
        /// Info table for the 'SOCKET' data link, one of the three DataLinkType strings. FTDITables
        /// and SPMITables cover the other two.
        /// </summary>
        DataTable SOCKETTables { get; }

        /// <summary>
        /// Info table for the 'SPMI' data link, read the same way as FTDITables.
        /// </summary>
        DataTable SPMITables { get; }

        /// <summary>
        /// Plain EventHandler, so the args carry no value; handlers read LogEnabled to learn the
        /// new state.
        /// </summary>
        event EventHandler LogEnabledChanged;
        /// <summary>
        /// Unlike LogEnabledChanged, this event carries a payload, in LogUpdatedEventArgs.
        /// </summary>
        event EventHandler<LogUpdatedEventArgs> LogUpdated;

        /// <summary>
        /// Flag to enable / disable communication logging.
        /// </summary>
        bool LogEnabled { get; set; }

        /// <summary>
        /// Flag to indicate if a cMOD is currently connected or not.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Data link string like: 'FTDI', 'SOCKET' or 'SPMI'.
        /// </summary>
        string DataLinkType { get; }

        /// <summary>
        /// The CMOD the current connection uses. Scan and every Connect overload take this same
        /// CMOD type.
        /// </summary>
        CMOD CMODType { get; }

        /// <summary>
        /// Human readable cMOD name.
        /// </summary>
        string CMODName { get; }

        /// <summary>
        /// Dectect CPU type.
        /// </summary>
        string CPUName { get; }

        /// <summary>
        /// Frequency (MHz) of CPU.
        /// </summary>
        string CPUSpeedMHz { get; }

        /// <summary>
        /// Max possible baud rate.
        /// </summary>
        uint BaudRate { get; }

        /// <summary>
        /// This is cMOD BANNER inside firmware, it also means firmware version number.
        /// </summary>
        string Banner { get; }

        /// <summary>
        /// A list of features supported by the cMOD.
        /// </summary>
        IEnumerable<KeyValuePair<string, bool>> SupportedFeatures { get; }

        /// <summary>
        /// Set / get the I2C speed parameter. Small values map to higher speeds (in the librares, 0 maps to max speed, 100 to 10KHz and 1000 to 1KHz).
        /// </summary>
        byte I2CSpeed { get; set; }

        /// <summary>
        /// Set / get the SPI speed parameter. Small values map to higher speeds (in the librares, 0 maps to max speed, 100 to 10KHz and 1000 to 1KHz).
        /// </summary>
        byte SPISpeed { get; set; }

        /// <summary>
        /// Set SPI CPOL (Clock polarity: 0 or 1) parameter for communication.
        /// </summary>
        int SPIConfigCPOL { get; set; }

        /// <summary>
        /// Set SPI CPHA (Clock phase: 0 or 1) parameter for communication.
        /// </summary>
        int SPIConfigCPHA { get; set; }

        /// <summary>
        /// Set SPI CSActive (Chip select polarity) parameter for communication.
        /// </summary>
        bool SPIConfigCSActiveHigh { get; set; }

        /// <summary>
        /// Set SPI CS Pin shape.
        /// </summary>
        SPICSShape SPIConfigCSShape { get; set; }

        /// <summary>
        /// Set SPI CS Pin ID.
        /// </summary>
        SPICSPinID SPIConfigCSPinID { get; set; }

        /// <summary>
        /// Scan available hardware connections of a specific link.
        /// </summary>
        /// <param name="cmod"></param>
        void Scan(CMOD cmod);

        /// <summary>
        /// The overloads choose the target in three ways: by index, by index plus a network address
        /// and port, or by CMOD alone. portIndex is unsigned, so the type rules out a negative
        /// index.
        /// </summary>
        void Connect(CMOD cmod, uint portIndex);

        /// <summary>
        /// addr and port are plain strings, so the type does not check the address or the port
        /// number. Malformed text reaches the implementation as it is.
        /// </summary>
        void Connect(CMOD cmod, uint portIndex, string addr, string port);

        /// <summary>
        /// No index or address is given, so this overload leaves the choice of connection to the
        /// implementation for this CMOD.
        /// </summary>
        void Connect(CMOD cmod);

        /// <summary>
        /// This is separate from the Dispose that IDisposable requires, so closing a link does not
        /// by itself end the object's lifetime.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Reports the outcome only through its bool result; no list of slaves found is handed
        /// back.
        /// </summary>
        bool SPMIConnectSlaves(int addrArray);

        bool SPMIInitialize();

        /// <summary>
        /// SPMI - EXIST_SLAVE, check if a slave exists.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        bool SPMIExistSlave(int address);

        /// <summary>
        /// COMMAND Lib API.
        /// </summary>
        /// <param name="buffer_tx"></param>
        /// <param name="bytecount_rx"></param>
        /// <param name="buffer_rx"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        bool SendCommand(byte[] buffer_tx, int bytecount_rx, out byte[] buffer_rx, string comment = "");

        /// <summary>
        /// Returns the pin value as an int with no separate success flag, unlike the bool-returning
        /// calls around it. A failed read cannot be told apart by the signature alone.
        /// </summary>
        int PinRead(int pinID);

        /// <summary>
        /// pinValue is an int, not a bool, so the type does not limit it to two levels. The bool
        /// result reports whether the write succeeded.
        /// </summary>
        bool PinWrite(int pinID, int  pinValue);

        /// <summary>
        /// I2C - START.
        /// </summary>
        /// <returns></returns>
        bool I2CStart();

        /// <summary>
        /// I2C - REPEATED START.
        /// </summary>
        /// <returns></returns>
        bool I2CRepeatedStart();

        /// <summary>
        /// I2C - WRITE & Read & STOP.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool I2CWriteReadStop(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf);

        /// <summary>
        /// I2C - Response to I2C Alert, send Alert response.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool I2CAlertRespons(byte devAddr8, byte[] wBuf, int rLen, out byte[] rBuf);

        /// <summary>
        /// I2C - WRITE & STOP.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <returns></returns>
        bool I2CWriteStop(byte devAddr8, byte[] wBuf, int rLen);

        /// <summary>
        /// I2C - Host WRITE & STOP.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <returns></returns>
        bool I2CHostWriteStop(byte devAddr8, byte[] wBuf, int rLen);

        /// <summary>
        /// I2C - WRITE DATA.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool I2CWriteData(byte  data);

        /// <summary>
        /// I2C - READ & ACK (NACK Last byte, ACK More).
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool I2CReadNACKLast(out byte data);

        /// <summary>
        /// I2C - READ & ACK.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool I2CReadACKMore(out byte data);

        /// <summary>
        /// I2C - STOP.
        /// </summary>
        /// <returns></returns>
        bool I2CStop();

        /// <summary>
        /// I2C - PULSE_SCL_9X.
        /// </summary>
        /// <returns></returns>
        bool I2CPulseSCL9x();

        /// <summary>
        /// I2C - SMBUS_QUICK.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <returns></returns>
        bool SMBusQuick(byte devAddr8);

        /// <summary>
        /// SPI - Transfer.
        /// </summary>
        /// <param name="mosiData"></param>
        /// <param name="misoBuffer"></param>
        /// <returns></returns>
        bool SPITransfer(byte[] mosiData, out byte[] misoBuffer);

        /// <summary>
        /// Write-only overload: there is no out buffer, so whatever comes back on MISO is not
        /// returned to the caller. Use the overload above when the reply matters.
        /// </summary>
        bool SPITransfer(byte[] mosiData);

        /// <summary>
        /// NVMEM - Cmod Byte Dump Big Endian.
        /// Use this functionality to dump a block of target device memory. This function takes a
        /// 'word address'. See the data sheet for your device to see how memory is organized.
        /// This function returns a data array that is big endian order.
        /// </summary>
        /// <param name="wordAddr16"></param>
        /// <param name="length16"></param>
        /// <param name="data16"></param>
        /// <returns></returns>
        bool NVMEMByteDumpBigEndian(ushort wordAddr16, ushort length16, out ushort[] data16);

        /// <summary>
        /// NVMEM - Erase a Sector.
        /// Specify a 'word address' such that the address falls within the sector to be
        /// erased.
        /// </summary>
        /// <param name="wordAddr16"></param>
        /// <returns></returns>
        bool NVMEMEraseSector(ushort wordAddr16);

        /// <summary>
        /// NVMEM - Cmod Block Write (Big Endian).
        /// Use this functionality to write a block of target device memory. This function takes a
        /// 'word address'. See the data sheet for your device to see how memory is organized.
        /// This function provides data to write in big endian order.
        /// If the block length exceeds memory boundaries (i.e. for writing multiple pages), this
        /// function will split the block up appropriately. This function will also throw an
        /// exception if the area being written is uneven, for example if the write is broken up
        /// such that you are trying to write half a page, then the rest of the page.
        /// </summary>
        /// <param name="wordAddr16"></param>
        /// <param name="data16"></param>
        /// <returns></returns>
        bool NVMEMBlockWriteBigEndian(ushort wordAddr16, ushort[] data16);

        /// <summary>
        /// NVMEM - Cmod Block Write (Little Endian).
        /// Use this functionality to write a block of target device memory. This function takes a
        /// 'word address'. See the data sheet for your device to see how memory is organized.
        /// This function provides data to write in little endian order.
        /// If the block length exceeds memory boundaries (i.e. for writing multiple pages), this
        /// function will split the block up appropriately. This function will also throw an
        /// exception if the area being written is uneven, for example if the write is broken up
        /// such that you are trying to write half a page, then the rest of the page.
        /// </summary>
        /// <param name="wordAddr16"></param>
        /// <param name="data16"></param>
        /// <returns></returns>
        bool NVMEMBlockWriteLittleEndian(ushort wordAddr16, ushort[] data16);

        /// <summary>
        /// SPMI - Extended Register Write.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <returns></returns>
        bool SPMIExtendedRegisterWrite(ushort devAddr8, byte[] wBuf);

        /// <summary>
        /// SPMI - Reset.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <returns></returns>
        bool SPMIReset(ushort devAddr8);

        /// <summary>
        /// SPMI - Sleep.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <returns></returns>
        bool SPMISleep(ushort devAddr8);

        /// <summary>
        /// SPMI - Shutdown.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <returns></returns>
        bool SPMIShutdown(ushort devAddr8);

        /// <summary>
        /// SPMI - Wakeup.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <returns></returns>
        bool SPMIWakeup(ushort devAddr8);

        /// <summary>
        /// SPMI - Auth Command.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIAuthenticate(ushort devAddr8, byte[] wBuf, out byte[] rBuf);

        /// <summary>
        /// SPMI - Master Read.
        /// Performs a SPMI Master Read.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIMasterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf);

        /// <summary>
        /// SPMI - Master Write.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <returns></returns>
        bool SPMIMasterWrite(ushort devAddr8, byte[] wBuf);

        /// <summary>
        /// SPMI - Device Descriptor Block Master Read.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIDeviceDescriptorBlockMasterRead(ushort devAddr8, out byte[] rBuf);

        /// <summary>
        /// SPMI - Device Descriptor Block Slave Read.
        /// Reads the EXT_DESC_BLOCK of the SPMI slave.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIDeviceDescriptorBlockSlaveRead(ushort devAddr8, out byte[] rBuf);

        /// <summary>
        /// SPMI - Extended Register Read.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIExtendedRegisterRead(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf);

        /// <summary>
        /// SPMI - Extended Register Write Long.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <returns></returns>
        bool SPMIExtendedRegisterWriteLong(ushort devAddr8, byte[] wBuf);

        /// <summary>
        /// SPMI - Extended Register Read Long.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rLen"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIExtendedRegisterReadLong(ushort devAddr8, byte[] wBuf, int rLen, out byte[] rBuf);

        /// <summary>
        /// SPMI - Register Write.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <returns></returns>
        bool SPMIRegisterWrite(ushort devAddr8, byte[] wBuf);

        /// <summary>
        /// SPMI - Register Read.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <param name="rBuf"></param>
        /// <returns></returns>
        bool SPMIRegisterRead(ushort devAddr8, byte[] wBuf, out byte[] rBuf);

        /// <summary>
        /// SPMI - Register 0 Write.
        /// </summary>
        /// <param name="devAddr8"></param>
        /// <param name="wBuf"></param>
        /// <returns></returns>
        bool SPMIRegister0Write(ushort devAddr8, byte[] wBuf);
    }
}
