/*
 * Drives an FTDI device through the FTD2XX_NET library: it finds and opens a port, runs I2C
 * transfers in MPSSE mode, and also does raw byte reads and writes. A connection is made through
 * TryOpeningPort, which logs, scans and then opens a device by index. Init_MPSSE_I2C comes next.
 * It sets the device mode, the clock divisor and the starting value of ftPortAC, which every I2C
 * helper builds on. The ftIIC_ helpers append command bytes to ftOutputBuffer at ftOutIndex and
 * only send them when a stop, an acknowledge check, a receive or an explicit send empties the
 * queue. Replies land in ftInputBuffer and are copied to ReadBuffer, data to write goes through
 * WriteBuffer, and connection steps report through CmodLogComment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using FTD2XX_NET;

using System.Threading;


namespace MeldaVia.FT232HMPSSED
{
    /// <summary>
    /// MeldaViaFT232HMPSSEDataLink is a generic configurable data link,
    /// that needs to be connected to a specific board class.
    /// 
    /// This class references the FTD2XX_NET library.
    /// You must have the FTD2XX_NET.dll in your path.
    /// 
    /// </summary>

    public class MeldaViaFT232HMPSSEDataLink
    {
        /// <summary>
        /// The one FTDI handle, created in the constructor and set to null by FTDIDisconnect; once
        /// null, the connect and scan methods log "no DataLink" and return false, since nothing
        /// creates a new handle.
        /// </summary>
        FTD2XX_NET.FTDI myFtdiDevice;
        /// <summary>
        /// Status of the most recent library call; each call overwrites it, and Init_MPSSE_I2C puts
        /// it into its failure text.
        /// </summary>
        FTD2XX_NET.FTDI.FT_STATUS ftStatus;

        /// <summary>
        /// Next free position in ftOutputBuffer for queued I2C command bytes; ftIIC_Set_Start and
        /// each send through ftIIC_CMD_Send or ftIIC_CMD_byte_rcv set it back to 0.
        /// </summary>
        int ftOutIndex = 0;
        /// <summary>
        /// Value byte queued after each 0x80 opcode; the start, stop, read and send helpers set or
        /// clear its bits 0 and 1 and queue the result, so it carries over between calls, starting
        /// from the 0x13 that Init_MPSSE_I2C writes.
        /// </summary>
        byte ftPortAC = 0;

        /// <summary>
        /// Reply bytes of the last CmodCommStringRead; null until a read succeeds, and reallocated
        /// by RawReadBytes to the exact count received.
        /// </summary>
        byte[] byteResultArray;

        /// <summary>
        /// Queue of outgoing command bytes; everything queued between two sends has to fit its 4096
        /// bytes, e.g. a start takes 91, each byte sent 13 and each byte read 11.
        /// </summary>
        private byte[] ftOutputBuffer = new byte[4096];
        /// <summary>
        /// Replies to the queued commands, filled by ftDataRead and the sync reads; index 0 holds
        /// the first byte returned by the latest read.
        /// </summary>
        private byte[] ftInputBuffer = new byte[4096];
        /// <summary>
        /// Data of the last I2C read, handed out by reference to callers of read_byte,
        /// read_byte_without_addr and AlertRespons.
        /// </summary>
        private byte[] ReadBuffer = new byte[4096];
        /// <summary>
        /// Staging area for write_byte and host_write_byte; the write methods send its first
        /// bytes2write entries.
        /// </summary>
        private byte[] WriteBuffer = new byte[4096];


        public string CmodBoardBannerRequiredPrefix { get; set; }

        private uint[] BaudRateList { get; set; }

        public string BoardBannerMessage { get; private set; }

        public int DelayHoldingResetMsec { get; set; }

        public int DelayVersionStringMsec { get; set; }

        /// <summary>
        /// Format passed to DateTime.ToString for the first log column in the two-argument
        /// CmodLogComment.
        /// </summary>
        public string CmodLogCommentTimeStampFormatString { get; set; }

        public string CmodLogCommentPrefixBytesOut { get; set; }
        public string CmodLogCommentPrefixBytesIn { get; set; }

        public bool CmodLogCommentToConsole { get; set; }

        public delegate void OnCmodLogCommmentHandler(string strLogLine);
        /// <summary>
        /// Raised with the full tab-separated log line at the end of each CmodLogComment call.
        /// </summary>
        public event OnCmodLogCommmentHandler OnCmodLogComment;

        /// <summary>
        /// When set, each log line is appended and flushed at once, so the file stays current if
        /// the process stops.
        /// </summary>
        private StreamWriter commsLogListingFile { get; set; }


        /// <summary>
        /// constructor
        /// </summary>
        public MeldaViaFT232HMPSSEDataLink(
            string myCmodBoardBannerRequiredPrefix = "Welrevex ",
            uint[] myBaudRateList = null)
        {

            CmodBoardBannerRequiredPrefix
                = myCmodBoardBannerRequiredPrefix;

            // TryOpeningPort indexes entry 0; without a list given, a one-entry list stands in,
            // as MeldaViaFT232HMPSSE gives.
            BaudRateList = myBaudRateList ?? new uint[1];

            myFtdiDevice
                = new FTD2XX_NET.FTDI();

            BoardBannerMessage
                = "<no connection>";

            DelayHoldingResetMsec
                = 100;

            DelayVersionStringMsec
                = 50;

            CmodLogCommentTimeStampFormatString
                = "ddd MMM dd hh:mm:ss yyyy";

            CmodLogCommentPrefixBytesOut
                = ">";

            CmodLogCommentPrefixBytesIn
                = "< ";

            CmodLogCommentToConsole
                = true;

        }


        /// <summary>
        /// destructor
        /// </summary>
        ~MeldaViaFT232HMPSSEDataLink()
        {
            // Closes the device on finalization only when an open, validated connection exists.
            if (IsConnected)
            {
                FTDIDisconnect();
            }
        }


        /// <summary>
        /// returns:
        ///   true = connected
        ///   false = not connected
        /// </summary>
        private bool IsConnectionValid { get; set; }


        /// <summary>
        /// returns:
        ///   true = connected
        ///   false = not connected
        /// </summary>
        public bool IsConnected
        {
            // All three must hold: the handle exists, the library reports it open, and
            // TryOpeningPort finished; FTDIScan and the start of TryOpeningPort clear the flag
            // again.
            get
            {
                if (myFtdiDevice == null)
                {
                    return false;
                }
                else if (myFtdiDevice.IsOpen == false)
                {
                    return false;
                }

                return IsConnectionValid;
            }
        }


        /// <summary>
        /// Method:
        ///   FTDIConnect()
        ///
        /// Purpose:
        ///   This method establishes the communications port by attempting to
        ///   connect to a serial port/device combination.
        ///
        /// Returns:
        ///   true indicates success
        ///   false indicates failure
        /// </summary>
        public bool FTDIConnect(uint portIndex)
        {
            // Logs the request and hands the given device index straight to TryOpeningPort,
            // without first checking the device count.
            CmodLogComment(
                "--- ! ---",
                string.Format("CmodBoardConnect(portIndex={0})", portIndex));

            return TryOpeningPort(portIndex);
        }


        /// <summary>
        /// Method:
        ///   FTDIConnectAuto()
        ///
        /// Purpose:
        ///   Establishes the communications port by attempting to connect to
        ///   each attached device in turn until one opens.
        ///
        /// Returns:
        ///
        ///     true indicates success
        ///     false indicates failure
        /// </summary>
        public bool FTDIConnectAuto()
        {
            CmodLogComment("--- ! ---", "CmodBoardConnect()");

            if (myFtdiDevice == null)
            {
                CmodLogComment("--- ! ---", "CmodBoardConnect() fail; no DataLink");
                return false;
            }

            {
                uint numDevices = 0;
                // A failing count query ends the attempt before any port is tried.
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref numDevices);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    CmodLogComment("--- ! ---", string.Format(" GetNumberOfDevices() error =" + ftStatus.ToString()));
                    return false;
                }

                CmodLogComment("--- ! ---", string.Format(" GetNumberOfDevices()={0}", numDevices));

                if (numDevices == 0)
                {
                    return false;
                }

                // Tries indices in order and stops at the first that opens, so when index 0 opens,
                // index 1 is never touched.
                for (uint ftIndex = 0; ftIndex < numDevices; ftIndex++)
                {
                    if (TryOpeningPort(ftIndex))
                    {
                        return true;
                    }
                }

            }

            return false;
        }


        /// <summary>
        /// FTDIScan
        /// </summary>
        public bool FTDIScan(ref string[] ftdiList)
        {
            CmodLogComment("--- ! ---", "FTDIScan()");

            // Scanning clears the connection flag, so IsConnected reports false after a scan even
            // while the device stays open; TryOpeningPort sets it again after its own scan.
            IsConnectionValid = false;

            if (myFtdiDevice == null)
            {
                CmodLogComment("--- ! ---", "FTDIScan() fail; no DataLink");
                return false;
            }

            {
                uint numDevices = 0;
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref numDevices);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    CmodLogComment("--- ! ---", string.Format(" GetNumberOfDevices() error =" + ftStatus.ToString()));
                    return false;
                }

                CmodLogComment("--- ! ---", string.Format(" GetNumberOfDevices()={0}", numDevices));

                if (numDevices == 0)
                {
                    return false;
                }

                FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] array = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numDevices];

                ftStatus = myFtdiDevice.GetDeviceList(array);

                List<string> listDev = new List<string>();

                // The leading number is listDev.Count, which also counts UNKNOWN entries, so it
                // equals the entry's position: with serials on devices 0 and 2 but not 1, the list
                // reads "0,...", "UNKNOWN", "2,...".
                foreach (FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE dev in array)
                {
                    if (dev.SerialNumber != "")
                    {
                        listDev.Add(
                            listDev.Count.ToString() + ","
                            + dev.SerialNumber + ","
                            + dev.ID + ","
                            + dev.Description);
                    }
                    else
                    {
                        listDev.Add("UNKNOWN");
                    }
                }

                // Replaces the caller's array through ref; on the early returns above, the caller
                // keeps whatever it passed in.
                ftdiList = listDev.ToArray();

                if (ftdiList == null)
                {
                    return false;
                }

            }

            return true;
        }



        /// <summary>
        /// TryOpeningPort
        /// </summary>
        /// <param name="portIndex"></param>
        /// <returns></returns>
        bool TryOpeningPort(uint portIndex)
        {
            // Cleared first so a failed attempt leaves IsConnected false even if a port was open
            // before.
            IsConnectionValid = false;

            CmodLogComment("--- ! ---", string.Format(" TryOpeningPort({0})", portIndex));


            if (myFtdiDevice == null)
            {
                CmodLogComment("--- ! ---", string.Format(" TryOpeningPort({0}) fail", portIndex));

                CmodLogComment("--- ! ---", string.Format(" DataLink == null"));

                return false;
            }


            String[] ftdiList = new String[1];

            // This scan only logs the device count and clears IsConnectionValid; its list is
            // discarded.
            FTDIScan(ref ftdiList);


            uint baudRateIndex = 0; // 0...n index of BaudRateList

            uint commsBaud = BaudRateList[baudRateIndex];

            CmodLogComment("--- ! ---", string.Format(" BaudRateList[{0}] = {1} baud", baudRateIndex, commsBaud));

            myFtdiDevice.SetBaudRate(commsBaud);

            CmodLogComment("--- ! ---", string.Format(" DataLink.BaudRate={0} baud", commsBaud));

            // Only a non-OK status from the open counts as failure, after which IsConnectionValid
            // stays false.
            ftStatus = myFtdiDevice.OpenByIndex(portIndex);

            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                CmodLogComment("--- ! ---", string.Format(" TryOpeningPort({0}) fail", portIndex));

                return false;

            }

            // Set only after a successful open, so IsConnected becomes true from here on.
            IsConnectionValid = true;


            afterCmodBoardConnectSuccess();


            return true;
        }



        /// <summary>
        /// Method:
        ///   FTDIDisconnect()
        ///
        /// Purpose:
        ///   This method closes the serial port and releases the connected
        ///   emulator hardware.
        ///
        /// Parameters:
        ///   None
        ///
        /// Returns:
        ///   Nothing
        /// </summary>
        public void FTDIDisconnect()
        {
            CmodLogComment("--- ! ---", "CmodBoardDisconnect()");

            if (myFtdiDevice == null)
            {
                return;
            }

            // Closing also drops the handle; later connect calls then find no handle and return
            // false, so a new instance is needed to connect again.
            myFtdiDevice.Close();
            myFtdiDevice = null;
        }


        void afterCmodBoardConnectSuccess()
        {
            CmodLogComment("--- ! ---", "CmodBoardConnect() success");
        }

        public void CmodLogComment(string strLogCol2Bytes, string strLogCol3Comment)
        {
            // Takes the local time in CmodLogCommentTimeStampFormatString as the first column and
            // hands all three columns to the overload below.
            string strLogCol1TimeStamp
                = System.DateTime.Now.ToString(CmodLogCommentTimeStampFormatString);

            CmodLogComment(strLogCol1TimeStamp, strLogCol2Bytes, strLogCol3Comment);
        }


        /// <summary>
        /// CmodLogComment
        /// </summary>
        public void CmodLogComment(string strLogCol1TimeStamp,
            string strLogCol2Bytes, string strLogCol3Comment)
        {
            try
            {
                // The middle column is left-aligned and padded to 14 characters, so the
                // 9-character "--- ! ---" marker gets 5 trailing spaces before the next tab.
                string strLogLineFull
                    = string.Format(
                    "{0}\t{1,-14}\t{2}",
                    strLogCol1TimeStamp,
                    strLogCol2Bytes,
                    strLogCol3Comment);

                if (commsLogListingFile != null)
                {
                    commsLogListingFile.WriteLine(strLogLineFull);
                    commsLogListingFile.Flush();
                }

                if (CmodLogCommentToConsole)
                {
                    Console.WriteLine(strLogLineFull);
                }

                // Invoking the event with no subscriber throws, which the catch absorbs; file and
                // console output have already happened by then, so logging works without a
                // handler.
                OnCmodLogComment(strLogLineFull);
            }
            catch (Exception ex1)
            {
                // oh, well
            }

        }


        /// <summary>
        /// Returns the last received bytes as a string.
        /// </summary>
        /// <returns></returns>
        public string CmodCommResultString
        {
            get
            {
                // Before any successful CmodCommStringRead this returns a fixed notice text
                // instead of data.
                if (byteResultArray is null)
                {
                    return "string is not ready";
                }

                char[] myCharArray = new char[byteResultArray.Length];

                // Each byte becomes the char with the same code, 0 to 255, with no text decoding:
                // 0x41 gives 'A' and 0xE9 gives 'é'.
                for (int i = 0; i < byteResultArray.Length; i++)
                {
                    myCharArray[i] = (char)byteResultArray[i];
                }

                return new String(myCharArray);
            }
        }


        /// <summary>
        /// Runs on an open connection, after a successful connect, and before the I2C methods,
        /// which rely on the ftPortAC value and clock divisor set here.
        /// </summary>
        public string Init_MPSSE_I2C(uint speed)
        {
            ftStatus |= myFtdiDevice.ResetDevice();

            // Read and write timeouts of 5000 ms each and a 16 ms latency timer, then bit mode 0
            // followed by 2, which FTD2XX_NET defines as reset and MPSSE mode.
            ftStatus = myFtdiDevice.SetTimeouts(5000, 5000);
            ftStatus = myFtdiDevice.SetLatency(16);
            ftStatus = myFtdiDevice.SetBitMode(0x0, 0x00);
            ftStatus = myFtdiDevice.SetBitMode(0x0, 0x02);

            // Only a confirmed sync leads to the pin and clock setup; otherwise nothing more is
            // sent and an error text is returned.
            if (Sync_To_MPSSE() == true)
            {
                ftOutputBuffer[0] = 0x8A;
                ftOutputBuffer[1] = 0x97;
                ftOutputBuffer[2] = 0x8D;
                ftDataWrite(3);
                Thread.Sleep(20);

                ftOutputBuffer[0] = 0x80;
                ftOutputBuffer[1] = 0x13;
                // Keeps ftPortAC equal to the value byte just queued, since later start, stop and
                // byte helpers change this copy rather than reading the pins back.
                ftPortAC = 0x13;
                ftOutputBuffer[2] = 0x13;
                ftOutputBuffer[3] = 0x82;
                ftOutputBuffer[4] = 0x00;
                ftOutputBuffer[5] = 0x80;
                ftDataWrite(6);

                ftIIC_SetSpeed(speed);
                Thread.Sleep(20);
                ftOutputBuffer[0] = 0x85;
                ftDataWrite(1);
                Thread.Sleep(30);

                // The success text is fixed and does not reflect the earlier status values.
                return "FTDI.FT_STATUS.FT_OK";
            }
            else
            {
                return
                    "failed Init_MPSSE_I2C(); ftStatus = error " +
                    ftStatus.ToString();
            }



        }

        public bool write_byte(Byte slaveAddress, Byte registerAddress, Byte[] data)
        {
            // data may hold at most 4096 bytes, the size of WriteBuffer, or the copy throws.
            for (int i = 0; i < data.Length; i++)
            {
                WriteBuffer[i] = data[i];
            }

            // Register addresses are one byte here (addrlen 1), so only the low byte of
            // registerAddress is sent.
            return I2C_DeviceWrite(slaveAddress, registerAddress,
                1, (UInt16)data.Length);
        }

        public bool host_write_byte(Byte slaveAddress, Byte registerAddress, Byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                WriteBuffer[i] = data[i];
            }

            // Same staging as write_byte, but the address acknowledge is checked at once and no
            // final status is read.
            return I2C_HostDeviceWrite(slaveAddress, registerAddress,
                1, (UInt16)data.Length);
        }

        public bool read_byte(Byte slaveAddress, Byte registerAddress, ref Byte[] data)
        {
            // data.Length sets how many bytes are read, e.g. a 2-byte array reads two. On success
            // the caller's reference becomes the shared 4096-byte ReadBuffer, so only its first
            // entries belong to this read and the next read overwrites them.
            bool success = I2C_DeviceRead(slaveAddress, registerAddress,
                1, (UInt16)data.Length);
            if (success)
            {
                data = ReadBuffer;
            }
            return (success);
        }

        public bool read_byte_without_addr(Byte slaveAddress, ref Byte[] data)
        {
            // Reads right after the read address with no register write; data is replaced by
            // ReadBuffer as in read_byte.
            bool success = I2C_DeviceRead(slaveAddress,
                1, (UInt16)data.Length);
            if (success) 
                data = ReadBuffer;
            return (success);
        }

        public bool AlertRespons(Byte slaveAddress, ref Byte[] data)
        {
            // data.Length is passed on, but I2C_AlertRespons fetches a single byte into
            // ReadBuffer[0].
            bool success = I2C_AlertRespons(slaveAddress,
                1, (UInt16)data.Length);
            if (success)
            {
                data = ReadBuffer;
            }
            return (success);
        }

        public UInt32 I2C_SetSpeed(UInt32 speed)
        {
            // Writes the divisor to the device immediately instead of queuing it; the return value
            // is always 0.
            ftIIC_SetSpeed(speed);
            return (0);
        }
        public void I2C_Set_Start()
        {
            // Unlike the internal start, this public version sends the queued start sequence at
            // once.
            ftIIC_Set_Start();
            ftIIC_CMD_Send();
        }
        public void I2C_Set_Stop()
        {
            // ftIIC_Set_Stop already sends everything queued, so no separate send is needed.
            ftIIC_Set_Stop();
        }
        public void I2C_Set_Restart()
        {
            ftIIC_Set_ReStart();
            ftIIC_CMD_Send();
        }
        public Byte I2C_Read_Byte_with_ack()
        {
            int rcvbuff = 0;
            // AckNak 0 is what the multi-byte reads give every byte but the last; the byte comes
            // back in ftInputBuffer[0] after ftIIC_CMD_byte_rcv.
            ftIIC_Read_Byte(0);
            ftIIC_CMD_Send();
            ftIIC_CMD_byte_rcv(1);
            return ftInputBuffer[rcvbuff];
        }

        public Byte I2C_Read_Byte_with_nak()
        {
            int rcvbuff = 0;
            // 0xFF is the AckNak the multi-byte reads give only their final byte.
            ftIIC_Read_Byte(0xFF);
            ftIIC_CMD_Send();
            ftIIC_CMD_byte_rcv(1);
            return ftInputBuffer[rcvbuff];
        }
        public void I2C_Send_Byte_Chk_ACK(Byte data)
        {
            // Queues the byte through ftIIC_Send_Byte_Ignore_ACK and sends it; nothing is read
            // back, so no acknowledge is reported.
            ftIIC_Send_Byte_Ignore_ACK(data);
            ftIIC_CMD_Send();
        }
        private void ftIIC_SetSpeed(uint speed)
        {
            // Divides 60000000 by three times the speed and subtracts 1: 100000 gives 60000000 /
            // 300000 - 1 = 199 (bytes 0xC7, 0x00), and 400000 gives 49. The divisor fits the two
            // bytes sent only for speeds of 306 or more.
            ushort divisor
                = (ushort)((60000000 / (speed * 1.5 * 2.0)) - 1);

            // Opcode 0x86 with the divisor's low byte first, written directly rather than through
            // the ftOutIndex queue.
            ftOutputBuffer[0] = 0x86;
            ftOutputBuffer[1] = (byte)((divisor) & 0xff);
            ftOutputBuffer[2] = (byte)((divisor >> 8) & 0xff);
            ftDataWrite(3);
        }

        bool Sync_To_MPSSE()
        {
            UInt32 In = 0;
            UInt32 BytesReceived = 0;

            // Purge mask 3 combines the library's receive and transmit purge flags, clearing both
            // queues before syncing.
            myFtdiDevice.Purge(3);

            ftStatus = myFtdiDevice.GetRxBytesAvailable(ref In);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return (false);
            }
            // Bytes left over from earlier use are read out and discarded.
            if (In > 0)
            {
                ftStatus = myFtdiDevice.Read(ftInputBuffer, In, ref BytesReceived);
            }

            // Sends 0xAA repeatedly until some reply is waiting; the loop ends only when bytes
            // arrive or a status call fails.
            do
            {
                ftOutputBuffer[0] = 0xAA;
                ftDataWrite(1);
                ftStatus = myFtdiDevice.GetRxBytesAvailable(ref In);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return (false);
                }
            }
            while (In == 0);
            ftStatus = myFtdiDevice.Read(ftInputBuffer, In, ref BytesReceived);
            for (int i = 0; i < (BytesReceived - 1); i++)
            {
                if ((ftInputBuffer[i] == 0xFA) && (ftInputBuffer[(i) + 1] == 0xAA))
                {
                    break;
                }
            }
            myFtdiDevice.Purge(0x3);
            ftOutputBuffer[0] = 0xAB;
            ftDataWrite(1);
            do
            {
                ftStatus = myFtdiDevice.GetRxBytesAvailable(ref In);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return (false);
                }
            }
            while (In == 0);
            ftStatus = myFtdiDevice.Read(ftInputBuffer, In, ref BytesReceived);
            // The 0xAB round decides the result: true only when the reply holds 0xFA directly
            // followed by 0xAB. Stopping at BytesReceived - 1 keeps index i + 1 inside the
            // received bytes.
            for (int i = 0; i < (BytesReceived - 1); i++)
            {
                if ((ftInputBuffer[i] == 0xFA) && (ftInputBuffer[(i) + 1] == 0xAB))
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Transfers the I2C commands in the output buffer to the target and then attempts
        /// to read the result data.
        /// </summary>
        /// <param name="bytes2read"></param>
        bool I2C_DeviceRead(UInt16 I2C_Addr, UInt32 StartAddr, byte addrlen, UInt16 bytes2read)
        {
            // Queues start, write address, register, restart, read address and reads; nothing goes
            // out until ftIIC_Set_Stop sends the queue.
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            bool result = ftIIC_Send_Byte_Ignore_ACK((Byte)(DevAddr));

            // The register byte is queued with the sequence that ftIIC_Send_Byte_Chk_ACK follows
            // with a one-byte read, so it puts one reply byte ahead of the data.
            result = ftIIC_Set_StartAddr_No_Delay(StartAddr, addrlen, 1);
            if (result == true)
            {
                ftIIC_Set_ReStart();
                DevAddr |= 0x01;    /*To RD is 1*/
                result = ftIIC_Send_Byte_Ignore_ACK((Byte)(DevAddr));
                // All but the last byte get AckNak 0 and the last gets 0xFF; with bytes2read 3
                // that is two reads with 0 and one with 0xFF, 33 queued bytes.
                for (int i = 0; i < bytes2read - 1; i++)
                    ftIIC_Read_Byte(0);
                ftIIC_Read_Byte(0xFF);
                ftIIC_Set_Stop();
                ftIIC_CMD_byte_rcv((Byte)(bytes2read ));
                // Bit 0 of the first reply byte, the one from the register step, decides the
                // result, and the data is copied from index 1 on, so ReadBuffer[0] is the first
                // data byte.
                if ((ftInputBuffer[0] & 0x1) == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                for (int i = 0; i < bytes2read; i++)
                    ReadBuffer[i] = ftInputBuffer[i+1];
            }
            else
            {
                ftIIC_Set_Stop();
            }
            return (result);
        }


        bool I2C_DeviceRead(UInt16 I2C_Addr, byte addrlen, UInt16 bytes2read)
        {
            bool result = true;
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            // Sets the read bit on the address, e.g. 0x90 becomes 0x91; the address is sent and
            // checked at once, and without an acknowledge a stop is sent and false returned.
            DevAddr |= 0x01;    /*To RD is 1*/
            result = ftIIC_Send_Byte_Chk_ACK((Byte)(DevAddr));
            if (result == false)
            {
                ftIIC_Set_Stop();
                return (false);
            }
            for (int i = 0; i < bytes2read - 1; i++)
                ftIIC_Read_Byte(0);
            ftIIC_Read_Byte(0xFF);
            ftIIC_Set_Stop();
            ftIIC_CMD_byte_rcv((Byte)(bytes2read));

            // The address check already used up its reply, so here the data starts at
            // ftInputBuffer[0].
            for (int i = 0; i < bytes2read; i++)
                ReadBuffer[i] = ftInputBuffer[i];
            return (result);
        }

        /// <summary>
        /// Addresses slaveAddress for reading, checks its acknowledge, then clocks one NAKed byte
        /// before the stop and fetches it into ReadBuffer[0].
        /// </summary>
        bool I2C_AlertRespons(UInt16 I2C_Addr, byte addrlen, UInt16 bytes2read)
        {
            bool result = true;
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            DevAddr |= 0x01;    /*To RD is 1*/
            result = ftIIC_Send_Byte_Chk_ACK((Byte)(DevAddr));
            if (result == false)
            {
                ftIIC_Set_Stop();
                return (false);
            }
            // Read Null
            ftIIC_Read_Byte(0xFF);
            ftIIC_Set_Stop();
            ftIIC_CMD_byte_rcv(1);
            ReadBuffer[0] = ftInputBuffer[0];
            return (result);
        }


        /// <summary>
        /// Sends the device address with an acknowledge check, then the register
        /// address and the bytes of the write buffer, followed by a stop.
        /// </summary>
        /// <returns></returns>
        bool I2C_HostDeviceWrite(UInt16 I2C_Addr, UInt32 StartAddr, byte addrlen, UInt16 bytes2write)
        {
            // A 10 ms pause, then a purge of both queues, so no stale reply bytes are read later.
            Thread.Sleep(10);
            myFtdiDevice.Purge(0x3);
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            // The address is sent and checked at once; without an acknowledge the method returns
            // false before the register or data are queued.
            bool result = ftIIC_Send_Byte_Chk_ACK((Byte)(DevAddr));
            if (result == false)
                return (false);
            // ackchk 0 queues the register without a check, and each data byte follows the same
            // way; ftIIC_Set_Stop sends it all and no status is read.
            ftIIC_Set_StartAddr(StartAddr, addrlen, 0);
            for (int i = 0; i < bytes2write; i++)
            {
                ftIIC_Send_Byte_Ignore_ACK(WriteBuffer[i]);
            }
            ftIIC_Set_Stop();
            return (result);
        }
        bool I2C_DeviceWrite(UInt16 I2C_Addr, UInt32 StartAddr, byte addrlen, UInt16 bytes2write)
        {
            Thread.Sleep(10);
            myFtdiDevice.Purge(0x3);
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            // Queues the address with its reply but does not send it, so its acknowledge is only
            // judged after the stop.
            bool result = ftIIC_Send_Byte_After_Chk_ACK((Byte)(DevAddr));
            if(result == false)
                return (false);
            ftIIC_Set_StartAddr(StartAddr, addrlen, 0);
            for (int i = 0; i < bytes2write; i++)
            {
                ftIIC_Send_Byte_Ignore_ACK(WriteBuffer[i]);
            }
            ftIIC_Set_Stop();
            // Fetches the one reply byte the address step produced; bit 0 clear means success.
            ftIIC_CMD_byte_rcv(1);
            if ((ftInputBuffer[0] & 0x1) == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return (result);
        }
        public bool I2C_DeviceCheck(UInt16 I2C_Addr)
        {
            ftIIC_Set_Start();
            UInt16 DevAddr = I2C_Addr;
            // True when bit 0 of the reply to the address is 0; a stop follows either way, so an
            // address such as 0xA0 can be probed without moving data.
            bool result = ftIIC_Send_Byte_Chk_ACK((Byte)(DevAddr));
            ftIIC_Set_Stop();
            return (result);
        }
        /// <summary>
        /// Writes the first bytes of the output buffer to the device.
        /// </summary>
        /// <param name="byte2write"></param>
        private void ftDataWrite(int byte2write)
        {
            UInt32 dwBytesWritten = 0;
            // Sends the first byte2write bytes of ftOutputBuffer; only ftStatus keeps the outcome.
            ftStatus = myFtdiDevice.Write(ftOutputBuffer, byte2write, ref dwBytesWritten);
        }

        private bool ftDataRead(int byte2read)
        {
            UInt32 In = 0;
            UInt32 BytesReceived = 0;

            // Polls about once per millisecond, at most 1000 times, until byte2read bytes are
            // waiting. After the last try it reads whatever is there, so true means the read call
            // succeeded, not that byte2read bytes arrived.
            for (int i = 0; (i < 1000); i++)
            {
                Thread.Sleep(1);
                ftStatus = myFtdiDevice.GetRxBytesAvailable(ref In);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return (false);
                }

                if (In >= byte2read)
                    break;
            }
            ftStatus = myFtdiDevice.Read(ftInputBuffer, In, ref BytesReceived);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return (false);
            }
            return (true);
        }


        private void ftIIC_CMD_Send()
        {
            // Sends everything queued since the last send, pauses 1 ms and starts a new queue at
            // index 0.
            ftDataWrite(ftOutIndex);
            Thread.Sleep(1);
            ftOutIndex = 0;
        }

        private void ftMPSSE_Cmd80(Byte value1, Byte value2, byte repeat)
        {
            // Each repeat adds 3 bytes, 0x80, value1, value2: repeat 10 adds 30 and repeat 1 adds
            // 3.
            for (ushort i = 0; i < repeat; i++)
            {
                ftOutputBuffer[ftOutIndex++] = 0x80;
                ftOutputBuffer[ftOutIndex++] = value1;
                ftOutputBuffer[ftOutIndex++] = value2;
            }
        }
        private bool ftIIC_Set_StartAddr(UInt32 StartAddr, byte addrlen, byte ackchk)
        {
            bool result;
            // An MSB is queued only for addrlen 2, and callers in this class pass 1. ackchk 1
            // sends and checks the low byte at once; ackchk 0 only queues it.
            if (addrlen == 2)
            {
                result = ftIIC_Send_Byte_Ignore_ACK((Byte)((StartAddr >> 8) & 0xFF));   // MSB
            }
            if (ackchk == 1)
            {
                result = ftIIC_Send_Byte_Chk_ACK((Byte)(StartAddr & 0xFF));    // LSB
            }
            else
            {
                result = ftIIC_Send_Byte_Ignore_ACK((Byte)(StartAddr & 0xFF));    // LSB
            }
            return (result);
        }
        private bool ftIIC_Set_StartAddr_No_Delay(UInt32 StartAddr, byte addrlen, byte ackchk)
        {

            // Ignores addrlen and ackchk: only the low byte is queued, through
            // ftIIC_Send_Byte_After_Chk_ACK, and true is returned whatever the reply later shows.
            ftIIC_Send_Byte_After_Chk_ACK((Byte)(StartAddr & 0xFF));    // LSB
            return (true);
        }

        private void ftIIC_CMD_byte_rcv(Byte count)
        {
            // Appends 0x87 and sends the queue with it, then sends 20 groups (60 bytes) of
            // ftPortAC with 0x13 before waiting for count reply bytes. After a stop has sent the
            // queue, ftOutIndex is 0 and only the 0x87 goes out.
            ftOutputBuffer[ftOutIndex] = 0x87;
            ftDataWrite(ftOutIndex + 1);
            ftOutIndex = 0;

            ftMPSSE_Cmd80(ftPortAC, 0x13, 20);
            ftIIC_CMD_Send();
            ftDataRead(count);
        }
        private void ftIIC_Set_ReStart()
        {
            // Same three phases as ftIIC_Set_Start but appended to the current queue, so the
            // restart follows the bytes already queued.
            ftPortAC |= 0x3;   // Release SCL and SDA
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            ftPortAC &= 0xFD;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            ftPortAC |= 0x3;
            ftPortAC &= 0xFC;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            ftOutputBuffer[ftOutIndex++] = 0x8C;
        }

        public void ftIIC_Set_pulse_9_clocks()
        {
            // Nine rounds of setting then clearing bit 0 of ftPortAC, 60 bytes per round and 540
            // in all, appended to whatever is queued and sent at the end.
            for (int i = 0; i < 9; i++)
            {
                ftPortAC |= 0x1;
                ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
                ftPortAC &= 0xFE;
                ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            }
            ftIIC_CMD_Send();
        }
        private void ftIIC_Set_Start()
        {
            // Starts a new queue. With ftPortAC at 0x13 the three phases queue 0x13, 0x11 and
            // 0x10, 30 bytes each, then 0x8C, leaving ftOutIndex at 91.
            ftOutIndex = 0;
            ftPortAC |= 0x3;   // Release SCL and SDA
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            ftPortAC &= 0xFD;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);

            ftPortAC |= 0x3;
            ftPortAC &= 0xFC;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);
            ftOutputBuffer[ftOutIndex++] = 0x8C;
        }
        private void ftIIC_Set_Stop()
        {
            // From 0x10 the three phases queue 0x10, 0x11 and 0x13, the reverse of a start, then
            // 0x8D, and the whole queue is sent.
            ftPortAC &= 0xFC;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);

            ftPortAC |= 0x1;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);

            ftPortAC |= 0x3;
            ftMPSSE_Cmd80(ftPortAC, 0x13, 10);

            ftOutputBuffer[ftOutIndex++] = 0x8D;
            ftIIC_CMD_Send();
        }
        private void ftIIC_Read_Byte(Byte AckNak)
        {
            // Queues 11 bytes: a group with bit 1 set and 0x11, then 0x22 0x07, a group with bit 1
            // cleared for AckNak 0 or set otherwise, then 0x13 0x00 and AckNak itself.
            ftPortAC |= 0x02;
            ftMPSSE_Cmd80(ftPortAC, 0x11, 1);

            ftOutputBuffer[ftOutIndex++] = 0x22;
            ftOutputBuffer[ftOutIndex++] = 0x07;
            if (AckNak == 0)
            {
                ftPortAC &= 0xFD;   // SDA out
            }
            else
            {
                ftPortAC |= 0x02;   // SDA out
            }
            ftMPSSE_Cmd80(ftPortAC, 0x13, 1);

            ftOutputBuffer[ftOutIndex] = 0x13;
            ftOutputBuffer[ftOutIndex + 1] = 0x00;
            ftOutputBuffer[ftOutIndex + 2] = AckNak;
            ftOutIndex += 3;
        }

        /// <summary>
        /// Queues 13 bytes and sends nothing: 0x11 0x00 0x00 and the data, a group with bit 1 set
        /// and 0x1, 0x13 0x00 0xFF, and a group with 0x3.
        /// </summary>
        private bool ftIIC_Send_Byte_Ignore_ACK(byte data)
        {
            ftOutputBuffer[ftOutIndex++] = 0x11;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = data;

            ftPortAC |= 0x02;
            ftMPSSE_Cmd80(ftPortAC, 0x1, 1);

            ftOutputBuffer[ftOutIndex++] = 0x13;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0xFF;

            ftMPSSE_Cmd80(ftPortAC, 0x3, 1);

            return (true);
        }
        private bool ftIIC_Send_Byte_Chk_ACK(byte data)
        {
            // Matches the ignore version for its first 7 bytes but then queues 0x22 0x00 0x87,
            // sends the queue and reads one byte; true only when that read succeeds and bit 0 of
            // ftInputBuffer[0] is 0.
            bool result = false;

            ftOutputBuffer[ftOutIndex++] = 0x11;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = data;

            ftPortAC |= 0x02;
            ftMPSSE_Cmd80(ftPortAC, 0x1, 1);

            ftOutputBuffer[ftOutIndex++] = 0x22;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0x87;

            ftMPSSE_Cmd80(ftPortAC, 0x3, 1);
            ftIIC_CMD_Send();
            if (ftDataRead(1))
            {
                if ((ftInputBuffer[0] & 0x1) == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return (result);
        }

        private bool ftIIC_Send_Byte_After_Chk_ACK(byte data)
        {
            // Queues the same 13 bytes as ftIIC_Send_Byte_Chk_ACK but neither sends nor reads, so
            // its reply byte stays pending until a later ftIIC_CMD_byte_rcv.
            bool result = true;

            ftOutputBuffer[ftOutIndex++] = 0x11;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = data;

            ftPortAC |= 0x02;
            ftMPSSE_Cmd80(ftPortAC, 0x1, 1);

            ftOutputBuffer[ftOutIndex++] = 0x22;
            ftOutputBuffer[ftOutIndex++] = 0x00;
            ftOutputBuffer[ftOutIndex++] = 0x87;

            ftMPSSE_Cmd80(ftPortAC, 0x3, 1);
            return (result);
        }


        /// <summary>
        /// Byte count of the last CmodCommStringRead, 0 after a failed one.
        /// </summary>
        public uint CmodCommResultCharCount { get; private set; }


        /// <summary>
        /// Writes the command bytes to the device and then attempts
        /// to read the result data.
        /// </summary>
        /// <param name="commandBuffer"></param>
        /// <param name="bytecount_tx"></param>
        /// <param name="bytecount_rx"></param>
        /// <param name="strLogCol3Comment"></param>
        /// <param name="timeout_msec"></param>
        /// <returns></returns>
        public bool CmodCommStringWrite(byte[] commandBuffer, uint bytecount_tx, uint bytecount_rx,
            string strLogCol3Comment = "", uint timeout_msec = 5000)
        {
            // Needs an open, validated connection; the whole commandBuffer is written before the
            // reply is awaited.
            if (!IsConnected)
            {
                return false;
            }

            if (!RawWriteBytes(commandBuffer))
            {
                return false;
            }

            return CmodCommStringRead(bytecount_rx, timeout_msec, strLogCol3Comment);
        }


        public bool CmodCommStringRead(uint bytecount_rx, uint timeout_msec, string strLogCol3Comment = "")
        {
            // Reads into the byteResultArray field; on failure the count is zeroed, but the field
            // may keep an earlier reply, which CmodCommResultString still shows.
            if (!RawReadBytes(ref byteResultArray, bytecount_rx, timeout_msec))
            {
                CmodCommResultCharCount = 0;
                return false;
            }

            // The count is the number of bytes that were waiting, which can exceed bytecount_rx:
            // asking for 4 when 6 are waiting gives 6.
            uint charCount = (uint)byteResultArray.Length;

            CmodCommResultCharCount = charCount;

            return true;
        }


        public bool RawReadBytes(ref byte[] byteResultArray, uint numBytesToRead, uint timeout_msec)
        {
            UInt32 In = 0;
            uint waited_msec = 0;

            // Polls every 10 ms until numBytesToRead bytes are waiting; timeout_msec 5000 allows
            // at most 500 polls. The sleep follows each check, so even an immediate answer costs
            // 10 ms, and timeout_msec 0 fails after one poll unless the bytes are already there.
            do
            {
                ftStatus = myFtdiDevice.GetRxBytesAvailable(ref In);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return (false);
                }
                Thread.Sleep(10);
                waited_msec += 10;
                if (In < numBytesToRead && waited_msec >= timeout_msec)
                {
                    return (false);
                }
            }
            while (In < numBytesToRead);

            // Reads everything available, not just the amount asked for, into an array sized to
            // exactly that count.
            numBytesToRead = In;

            if (byteResultArray == null)
            {
                byteResultArray = new byte[In];
            }

            if (byteResultArray.Length != In)
            {
                byteResultArray = new byte[In];
            }

            UInt32 BytesReceived = 0;
            ftStatus = myFtdiDevice.Read(byteResultArray, numBytesToRead, ref BytesReceived);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return (false);
            }
            return (true);
        }


        public bool RawWriteBytes(byte[] commandBuffer)
        {
            UInt32 dwBytesWritten = 0;
            // Success depends only on the status returned by Write.
            ftStatus = myFtdiDevice.Write(commandBuffer, commandBuffer.Length, ref dwBytesWritten);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return (false);
            }
            return (true);
        }
    }

}
