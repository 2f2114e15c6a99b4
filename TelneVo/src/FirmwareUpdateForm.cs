/*
 * Drives a firmware update of a chip over I2C through AppData.CmodComm from a chosen .bin file.
 * The Open button loads the file and shows its size. Start launches a Worker in three handlers:
 * the start handler splits the file into a header, a session-start packet, data frames, an
 * app-valid packet and a session-end packet; the DoWork handler sends them in order with interrupt
 * triggers and status polling; the completion handler turns the result code into a log message.
 * firmware_buffer_size holds the file length until a handler overwrites it with a result code.
 * m_offset counts the bytes staged so far and feeds both the progress bar and the final success
 * check. Every I2C step is also recorded in an in-memory log, which is saved to a timestamped file
 * when the worker completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;

using LookAndFeel;
using TelneVo.Library;
using TelneVo.Cmod;
using TelneVo.Library.GUI;
using TelneVo.Setup;
using TelneVo.Library.Exceptions;
using TelneVo.Resources;

namespace TelneVo
{
    public partial class FirmwareUpdateForm : TelneVoFormBase
    {

        #region Header 

        /// <summary>
        /// Status bytes read back after writing 0xB1 to slave_top. wait_fw_update negates a byte
        /// that is not OK, so 0xF0, 0xF1, 0xF4 and 0xFF reach onReadWorkerCompleted as -240, -241,
        /// -244 and -255, and each has its own message there. wait_cpu_reset keeps polling while it
        /// reads RESPONSE_BUSY.
        /// </summary>
        byte RESPONSE_UNEXPECTED = 0xf0;
        byte RESPONSE_CMD_FAIL = 0xf1;
        byte RESPONSE_INVALID_PARAM = 0xf4;
        byte RESPONSE_BUSY = 0xff;
        byte RESPONSE_OK = 0;

        /// <summary>
        /// I2C addresses passed to AppData.CmodComm. slave_fg gets the unlock, lock, 080F and
        /// reboot polling; slave_charger gets the mode changes; slave_top gets the triggers and the
        /// status, version and CRC reads; slave_battvimon gets the page writes of loadBinary and
        /// eraseDP.
        /// </summary>
        byte slave_top = 0xcc;
        byte slave_battvimon = 0x50;
        byte slave_charger = 0xd2;
        byte slave_fg = 0x6c;

        byte[] firmware_buffer;
        /// <summary>
        /// Holds the file length after Open or a worker start, then doubles as the run's result.
        /// DoWork sets 0 on success or a negative status, the start handler sets -2 and the Stop
        /// click sets -5. A value left positive falls to the default Failed message in
        /// onReadWorkerCompleted.
        /// </summary>
        int firmware_buffer_size;

        /// <summary>
        /// The file layout these sizes describe: an 8-byte header at 0, the session-start packet at
        /// 8, data from 50, the app-valid packet at length-84 and the session-end packet at
        /// length-42. The data length is therefore length-134, and one data frame is 20 packets of
        /// 42 bytes, or 840 bytes.
        /// </summary>
        const int header_size = 8;
        const int packet_size = 42;
        const int packet_per_frame = 20;

        /// <summary>
        /// onReadWorkerStarted copies into these on each run. The three packet buffers are fixed at
        /// 42 bytes and are later passed whole to loadBinary.
        /// </summary>
        byte[] header_buffer = new byte[header_size];
        byte[] session_start_buffer = new byte[packet_size];
        byte[] session_end_buffer = new byte[packet_size];
        byte[] app_valid_buffer = new byte[packet_size];

        /// <summary>
        /// Data frames of up to 840 bytes, in file order. stopReadWorker clears this list, and
        /// startReadWorker calls it first, so a run starts with only the current file's frames.
        /// </summary>
        List<byte[]> data_frame_list = new List<byte[]>();

        #endregion

        /// <summary>
        /// Re-raised through ThreadTool.SafeInvoke from the matching Worker handlers, with the
        /// Worker as sender.
        /// </summary>
        public event EventHandler WorkerStarted;
        public event EventHandler WorkerCompleted;
        public event EventHandler<Worker.ProgressChangedEventArgs> WorkerProgressChanged;

        #region 생성자 / 소멸자

        public FirmwareUpdateForm()
        {
            InitializeComponent();
        }

        #endregion

        #region 속성

        /// <summary>
        /// Reads the dialog's current selection. The setter discards any assignment, so the path
        /// changes only through m_file_dialog.
        /// </summary>
        private String FileName
        {
            get { return m_file_dialog.FileName; }
            set { }
        }

        /// <summary>
        /// True only while a Worker exists and reports busy. button2_Click checks this together
        /// with TryWorkerStop to choose between stopping and starting.
        /// </summary>
        public bool IsRunning
        {
            get { return ((this.m_ReadWorker != null) && (this.m_ReadWorker.IsBusy)); }
        }

        #endregion

        #region Read Worker 가동 / 정지

        private Worker m_ReadWorker;

        /// <summary>
        /// Tears down any previous Worker first, which also clears data_frame_list, then attaches
        /// all four handlers before RunWorkerAsync.
        /// </summary>
        private void startReadWorker()
        {
            stopReadWorker();

            m_ReadWorker = new Worker("Firmware Update");
            m_ReadWorker.WorkStarted += (onReadWorkerStarted);
            m_ReadWorker.WorkCompleted += (onReadWorkerCompleted);
            m_ReadWorker.ProgressChanged += (onReadWorkerProgressChanged);
            m_ReadWorker.DoWork += (onReadWorkerDo);

            // Reset after the stopReadWorker call above set it to true; left true, the wait loops
            // in DoWork would return -5 on their first pass.
            TryWorkerStop = false;
            m_ReadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Stop request. Within DoWork only wait_cpu_reset and wait_fw_update check it;
        /// wait_riscv_reboot and the plain I2C writes do not.
        /// </summary>
        bool TryWorkerStop = false;

        /// <summary>
        /// Sets the flag the wait loops poll, empties the frame list and releases the Worker
        /// through Worker.SafeDestroy.
        /// </summary>
        private void stopReadWorker()
        {
            TryWorkerStop = true;

            data_frame_list.Clear();

            Worker.SafeDestroy(ref m_ReadWorker);
        }

        #region Worker Events
        private void onReadWorkerStarted(object sender, EventArgs e)
        {
            try
            {
                // The file is read again at each start, so a file changed after Open is the one
                // that gets sent.
                firmware_buffer = File.ReadAllBytes(FileName);
                firmware_buffer_size = firmware_buffer.Length;

                // The bar runs from 0 to the file length, the same total m_offset reaches once
                // every part has been staged.
                m_progress.Maximum = File.ReadAllBytes(FileName).Length;
                m_progress.Value = 0;

                // Clears per-run state; the version and CRC stay null until DoWork reads them.
                m_offset = 0;

                version_major = null;
                version_minor = null;
                crc = null;


                // The data between the session-start and app-valid packets: the total minus the
                // 8-byte header and three 42-byte packets. A 2000-byte file gives 1866.
                int length = firmware_buffer_size - 134;

                // A file shorter than 84 bytes makes one of these copies throw, and the catch
                // shows an error, stops the worker and reports invalid length. A file of exactly
                // 134 bytes yields no data frames.
                Buffer.BlockCopy(firmware_buffer, 0, header_buffer, 0, header_size);
                Buffer.BlockCopy(firmware_buffer, header_size, session_start_buffer, 0, packet_size);
                Buffer.BlockCopy(firmware_buffer, firmware_buffer_size - 84, app_valid_buffer, 0, packet_size);
                Buffer.BlockCopy(firmware_buffer, firmware_buffer_size - packet_size, session_end_buffer, 0, packet_size);

                // Frames of 840 bytes, rounded up. 1866 / 42 / 20 = 2.22 gives 3 frames. A length
                // of zero or less gives no frames.
                int frame_count = (int)Math.Ceiling((double)length / packet_size / packet_per_frame);
                for (int i = 0; i < frame_count; i++)
                {
                    int packet = packet_size * packet_per_frame;

                    // Frames start right after the header and the session-start packet, at byte
                    // 50, then every 840 bytes.
                    int offset = packet * i + 50;

                    byte[] temp = new byte[packet];

                    // Only the last frame is shortened to what remains; in the example the third
                    // frame gets 1866 - 1680 = 186 bytes.
                    if (i == frame_count - 1)
                    {
                        temp = temp.Resize(length - packet * i);
                    }

                    Buffer.BlockCopy(firmware_buffer, offset, temp, 0, temp.Length);

                    data_frame_list.Add(temp);
                }

                this.m_textbox_log.AppendText("Write firmware data to the device....\n");

                // Turns off Open and relabels Start as Stop for the rest of the run.
                handleReadWorkerStatusChanged(true);

                ThreadTool.SafeInvoke(this.WorkerStarted, sender);
            }
            catch (Exception ex)
            {
                // -2 is the code onReadWorkerCompleted reports as Invalid Length.
                firmware_buffer_size = -2;
                this.stopReadWorker();

                ErrMsgBox.Show(this, ex, "Error", TelneVoFontType.WelrevexDefault);
            }
        }

        private void onReadWorkerCompleted(object sender, EventArgs e)
        {
            // Dispatches on the code DoWork left in firmware_buffer_size. On success the message
            // shows the version read after the final reboot and the CRC read at the app-valid
            // step.
            switch (firmware_buffer_size)
            {
                case 0:
                    this.m_textbox_log.AppendText("Completed. ( " + String.Format("v{0}.{1} / ", version_major, version_minor)
                                                                  + String.Format("crc : 0x{0:x} )\r\n", crc));

                    write_log(DateTime.Now, "/************************* Firmware Update Completed *************************/");
                    this.Focus();
                    break;

                case -1:
                    this.m_textbox_log.AppendText("Failed to update. (Unknown)\r\n");
                    break;

                case -2:
                    this.m_textbox_log.AppendText("Failed to update. (Invalid Length)\r\n");
                    break;

                case -5:
                    this.m_textbox_log.AppendText("Canceled.\r\n");
                    write_log(DateTime.Now, "/************************* Canceled to update  *************************/");
                    break;

                case -6:
                    this.m_textbox_log.AppendText("Failed to update. (POR timeout)\r\n");
                    write_log(DateTime.Now, "/************************* Failed to update (POR timeout) *************************/");
                    break;

                case -240:
                    this.m_textbox_log.AppendText("Failed to update. (Unexpected)\r\n");
                    write_log(DateTime.Now, "/************************* Failed to update (Unexpected) *************************/");
                    break;

                case -241:
                    this.m_textbox_log.AppendText("Failed to update. (Command Fail)\r\n");
                    write_log(DateTime.Now, "/************************* Failed to update (Command Fail) *************************/");
                    break;

                case -244:
                    this.m_textbox_log.AppendText("Failed to update. (Invalid Parameter)\r\n");
                    write_log(DateTime.Now, "/************************* Failed to update (Invalid Parameter) *************************/");
                    break;

                case -255:
                    this.m_textbox_log.AppendText("Failed to update. (Busy)\r\n");
                    write_log(DateTime.Now, "/************************* Failed to update (Busy) *************************/");
                    break;

                default:
                    this.m_textbox_log.AppendText("Failed to update.\r\n");
                    break;
            }

            // Runs for every outcome: restores the buttons, re-raises completion, releases the
            // Worker and writes the collected log to disk.
            handleReadWorkerStatusChanged(false);
            ThreadTool.SafeInvoke(this.WorkerCompleted, sender);

            Worker.SafeDestroy(ref m_ReadWorker);
            save_logfile();
        }

        private void handleReadWorkerStatusChanged(bool running)
        {
            this.m_btn_open.Enabled = !running;
            this.m_btn_start.Text = running ? "Stop" : "Start";
        }

        private void onReadWorkerProgressChanged(object sender, Worker.ProgressChangedEventArgs e)
        {
            // The value carried in e is ignored; the bar shows m_offset, which loadBinary advances
            // page by page as data is staged, before those pages are written to the device.
            m_progress.Value = m_offset;
            ThreadTool.SafeInvoke(this.WorkerProgressChanged, sender, e);
        }

        /// <summary>
        /// Runs the whole update in a fixed order and stops at the first failed wait, storing that
        /// wait's code in firmware_buffer_size. An early return skips every later step, including
        /// the change of the charger back to mode 4.
        /// </summary>
        void onReadWorkerDo(object sender, EventArgs e)
        {
            int status = 0;

            init_logPath();
            write_log(DateTime.Now, "/************************* Firmware Update Start *************************/");

            #region Reset Page and load Header

            // The 8 header bytes are counted here without being sent, so that m_offset can reach
            // the file length as 8 + 42 + data + 42 + 42.
            m_offset += header_size;
            m_ReadWorker.ReportProgressSync(0);

            #endregion

            #region FG Initialize

            write_log(DateTime.Now, "========= Unlock FG =========");
            AppData.CmodComm.I2CWriteBytes(slave_fg, new byte[] { 0xff, 0x00, 0x00 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xFF 0x00 0x00", slave_fg));
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xFF 0x00 0x00", slave_fg));

            write_log(DateTime.Now, "========= Clearing POR Interrupt =========");
            // This writes 0x02 under 0xE0, the byte that wait_riscv_reboot later reads back and
            // tests for bit 0x02.
            AppData.CmodComm.I2CWriteBytes(slave_fg, new byte[] { 0xe0, 0x02, 0x00 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xE0 0x02 0x00", slave_fg));

            write_log(DateTime.Now, "========= Clearing Commands =========");
            AppData.CmodComm.I2CWriteBytes(slave_fg, new byte[] { 0xe9, 0x00, 0x00 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xE9 0x00 0x00", slave_fg));

            #endregion

            #region Change Charger Mode

            // Trigger 0x00 is sent before the charger switches to mode 9; the update proper starts
            // with trigger 0x70 below.
            triggerInterrupt(0x00);

            write_log(DateTime.Now, "========= Changing Charger to MODE 9 =========");
            AppData.CmodComm.I2CWriteBytes(slave_charger, new byte[] { 0xbc, 0x09 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xBC 0x09", slave_charger));

            #endregion

            #region update Risc-V if no 080F command

            get_fw_version();

            // Only a device reporting a major version below 2 gets the 0xE9 0x0F 0x08 write and a
            // reboot wait. If no reboot is seen in about 5 s, the run ends as -6, POR timeout.
            if (version_major < 2)
            {
                write_log(DateTime.Now, "======== Sending 0x080F command =========");
                AppData.CmodComm.I2CWriteBytes(slave_fg, new byte[] { 0xE9, 0x0F, 0x08 });
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xE9 0x0F 0x08", slave_fg));

                if (wait_riscv_reboot() == false)
                {
                    firmware_buffer_size = -6;
                    return;
                }

                GUIThreading.Sleep(1000);
            }

            #endregion

            #region FG Re-Initialize

            write_log(DateTime.Now, "========= Lock FG =========");
            AppData.CmodComm.I2CWriteBytes((int)slave_fg, new byte[] { 0xff, 0x0e, 0x00 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xFF 0x0E 0x00", slave_fg));
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xFF 0x0E 0x00", slave_fg));

            #endregion

            #region start session

            write_log(DateTime.Now, "========= Start Session =========");
            // Unlike the later steps, the session-start packet is loaded only after the 0x70
            // trigger and the CPU-reset wait, and its completion is awaited without a further
            // trigger.
            triggerInterrupt(0x70);

            // A busy timeout gives -255 and a stop gives -5; either one is stored as the result
            // and ends the run.
            status = wait_cpu_reset();
            if (status != 0)
            {
                firmware_buffer_size = status;
                return;
            }

            loadBinary(session_start_buffer);

            GUIThreading.Sleep(100);

            status = wait_fw_update();
            if (status != 0)
            {
                firmware_buffer_size = status;
                return;
            }

            #endregion

            int frame_seq = 0;

            #region date frames

            // Each frame is staged into the page area, then trigger 0x72 and a successful wait
            // must follow before the next frame. A failure stores the negated status byte and
            // abandons the remaining frames.
            foreach (byte[] data_frame in data_frame_list)
            {
                write_log(DateTime.Now, string.Format("========= Data Frame Start [ {0} / {1} ] =========", frame_seq + 1, data_frame_list.Count));

                loadBinary(data_frame);

                write_log(DateTime.Now, "========= Update Flash Start =========");
                triggerInterrupt(0x72);

                status = wait_fw_update();
                if (status != 0)
                {
                    firmware_buffer_size = status;
                    return;
                }

                frame_seq++;
            }

            #endregion

            #region app valid frame

            // The app-valid packet is sent after all frames and confirmed with trigger 0x77.
            loadBinary(app_valid_buffer);



            write_log(DateTime.Now, "========= App Valid =========");
            triggerInterrupt(0x77);

            status = wait_fw_update();
            if (status != 0)
            {
                firmware_buffer_size = status;
                return;
            }

            write_log(DateTime.Now, "========= Check the CRC =========");
            // Reads 3 bytes after writing 0xB1 to slave_top. Only the last two form the CRC, low
            // byte first: 0x00 0x34 0x12 becomes (0x12 << 8) + 0x34 = 0x1234.
            byte[] temp = AppData.CmodComm.I2CReadBytes(slave_top, new byte[] { 0xB1 }, 3);
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xB1", slave_top));
            write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2} 0x{2:X2} 0x{3:X2}", slave_top, temp[0], temp[1], temp[2]));

            crc = (temp[2] << 8) + temp[1];

            #endregion

            #region end session

            // The session-end packet is confirmed with trigger 0x74.
            loadBinary(session_end_buffer);

            write_log(DateTime.Now, "========= Update Flash End =========");
            triggerInterrupt(0x74);

            status = wait_fw_update();
            if (status != 0)
            {
                firmware_buffer_size = status;
                return;
            }

            #endregion

            #region Exit Update Mode

            write_log(DateTime.Now, "========= Changing Charger to MODE 4 =========");
            // Returns the charger to mode 4. After this comes the reboot wait and a second version
            // read, which is the one the completion message shows.
            AppData.CmodComm.I2CWriteBytes(slave_charger, new byte[] { 0xBC, 0x04 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xBC 0x04", slave_charger));

            #endregion

            #region update Risc-V

            if (wait_riscv_reboot() == false)
            {
                firmware_buffer_size = -6;
                return;
            }

            get_fw_version();

            #endregion

            #region update Complete

            // Success needs every wait to pass and every byte of the file to be counted: with 2000
            // bytes, 8 + 42 + 1866 + 42 + 42 = 2000. Otherwise firmware_buffer_size keeps the file
            // length and the default Failed message appears.
            if (m_offset == firmware_buffer_size)
            {
                firmware_buffer_size = 0;
            }
            #endregion
        }

        /// <summary>
        /// Writes 0x89, the step code and 0x00 to slave_top. DoWork uses the codes 0x00, 0x70,
        /// 0x72, 0x77 and 0x74.
        /// </summary>
        private void triggerInterrupt(byte input)
        {
            AppData.CmodComm.I2CWriteBytes(slave_top, new byte[] { 0x89, input, 0x00 });
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x89 0x{1:X2} 0x00", slave_top, input));
        }

        /// <summary>
        /// Erases the four-page area first, then splits binary into 256-byte pages, each prefixed
        /// with 0x80. Each page i is written to slave_battvimon after selecting it with 0x70 i
        /// 0x00. In total m_offset grows by binary.Length.
        /// </summary>
        private void loadBinary(byte[] binary)
        {
            eraseDP();

            #region page write

            int page_size = 256;
            // Length / 256 plus one. An 840-byte frame gives 4 pages of 256, 256, 256 and 72
            // bytes; a 42-byte packet gives 1 page.
            int page_count = (binary.Length / page_size) + 1;

            List<byte[]> page_list = new List<byte[]>();

            for (int i = 0; i < page_count; i++)
            {
                int length = i * page_size;

                byte[] temp = new byte[page_size + 1];

                temp[0] = 0x80;

                // A packet of exactly 42 bytes takes this branch; page_count is then 1, and the
                // whole packet goes out as one 43-byte write.
                if (binary.Length == packet_size)
                {
                    temp = temp.Resize(binary.Length + 1);

                    Buffer.BlockCopy(binary, length, temp, 1, binary.Length);
                    m_offset += packet_size;
                }
                else
                {
                    // The last page carries the remainder; every earlier page is full.
                    if (i == page_count - 1)
                    {
                        temp = temp.Resize(binary.Length - length + 1);

                        Buffer.BlockCopy(binary, length, temp, 1, binary.Length - length);
                        m_offset += (binary.Length - length);
                    }
                    else
                    {
                        Buffer.BlockCopy(binary, length, temp, 1, page_size);
                        m_offset += page_size;
                    }
                }

                // All pages are built first, with progress reported after each one, and only then
                // written in the loop below.
                page_list.Add(temp);

                m_ReadWorker.ReportProgressSync(0);
            }



            for (int i = 0; i < page_count; i++)
            {
                write_log(DateTime.Now, string.Format("========= Write Page {0} =========", i));
                AppData.CmodComm.I2CWriteBytes(slave_battvimon, new byte[] { 0x70, (byte)i, 0x00 });
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x70 0x{1:X2} 0x00", slave_battvimon, i));

                AppData.CmodComm.I2CWriteBytes(slave_battvimon, page_list[i]);
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x{1:X2}", slave_battvimon, BitConverter.ToString(page_list[i]).Replace("-", " 0x")));
            }

            #endregion

            GUIThreading.Sleep(100);
        }

        /// <summary>
        /// Writes pages 0 to 3 on slave_battvimon with the same 0x70 i 0x00 selection as
        /// loadBinary. The zeroed 257-byte buffer starting with 0x80 is used for pages 0 to 2 and
        /// cut to 0xE1 bytes for page 3.
        /// </summary>
        private void eraseDP()
        {
            write_log(DateTime.Now, "========= Erase DP Memory =========");
            byte[] wr_buff = new byte[257];

            wr_buff[0] = 0x80;
            for (int i = 0; i < 4; i++)
            {
                if (i == 3)
                {
                    wr_buff = wr_buff.Resize(0xe1);
                }

                AppData.CmodComm.I2CWriteBytes(slave_battvimon, new byte[] { 0x70, (byte)i, 0x00 });
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x70 0x{1:X2} 0x00", slave_battvimon, i));

                AppData.CmodComm.I2CWriteBytes(slave_battvimon, wr_buff);
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x{1:X2}", slave_battvimon, BitConverter.ToString(wr_buff).Replace("-", " 0x")));
            }
        }

        /// <summary>
        /// Polls every 500 ms for up to about 5 s, reading one byte after writing 0xE0 to slave_fg,
        /// and returns true once bit 0x02 is set: 0x03 passes and 0x01 does not. The first read
        /// comes after the first pause, so there are at most about ten reads.
        /// </summary>
        private bool wait_riscv_reboot()
        {
            bool ret = false;

            DateTime start_time = DateTime.Now;
            DateTime current_time = DateTime.Now;

            write_log(DateTime.Now, "========= Wait Risc-V Reboot =========");

            int offset = 0;
            byte[] rd_buff;
            while ((current_time - start_time).TotalSeconds < 5)
            {
                GUIThreading.Sleep(500);

                rd_buff = AppData.CmodComm.I2CReadBytes(slave_fg, new byte[] { 0xE0 }, 0x01);

                write_log(DateTime.Now, string.Format("  [ Count : {0} ] ", offset + 1));
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xE0", slave_fg));
                write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2}", slave_fg, rd_buff[0]));

                if ((rd_buff[0] & 0x02) == 0x02)
                {
                    ret = true;
                    break;
                }

                current_time = DateTime.Now;
                offset++;
            }

            return ret;
        }

        int wait_cpu_reset()
        {

            // This returns 0 on the first byte that is not busy. If the chip is still busy after
            // more than 10,000 polls at 250 ms, it returns -255. A stop request returns -5, the
            // cancelled result.
            int ret = -1;

            int count = 0;

            write_log(DateTime.Now, "========= Wait CPU Reset =========");
            while (true)
            {
                if (TryWorkerStop == true)
                {
                    ret = -5;
                    break;
                }

                count++;

                byte[] rd_buff = AppData.CmodComm.I2CReadBytes(slave_top, new byte[] { 0xB1 }, 0x01);

                write_log(DateTime.Now, string.Format("  [ Count : {0} ] ", count));
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xB1", slave_top));
                write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2}", slave_top, rd_buff[0]));

                // 0xFF keeps the loop polling; any other byte ends the wait as done.
                if (rd_buff[0] == RESPONSE_BUSY)
                {
                    ret = rd_buff[0] * -1;
                }
                else
                {
                    ret = 0;
                    break;
                }

                if (count > 10000)
                {
                    break;
                }

                GUIThreading.Sleep(250);
            }

            // This extra pause runs on every outcome, a stop included.
            GUIThreading.Sleep(100);
            return ret;
        }

        int wait_fw_update()
        {
            // Only 0 and 0xF0 end the wait at once. Any other byte keeps it polling at 100 ms
            // until more than 10,000 reads, and then its negated value is returned. A stop request
            // returns -5, the cancelled result.
            int ret = -1;

            int count = 0;

            write_log(DateTime.Now, "========= Wait FW Update =========");
            while (true)
            {
                if (TryWorkerStop == true)
                {
                    ret = -5;
                    break;
                }

                count++;

                byte[] rd_buff = AppData.CmodComm.I2CReadBytes(slave_top, new byte[] { 0xB1 }, 0x01);

                write_log(DateTime.Now, string.Format("  [ Count : {0} ] ", count));
                write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0xB1", slave_top));
                write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2}", slave_top, rd_buff[0]));

                if (rd_buff[0] == RESPONSE_OK)
                {
                    ret = 0;
                    break;
                }
                else if (rd_buff[0] == RESPONSE_UNEXPECTED)
                {
                    // 0xF0 ends the wait at once and becomes -240, reported as Unexpected.
                    ret = rd_buff[0] * -1;
                    break;
                }
                else
                {
                    // The code returned is the last byte read: a run of 0xFF reads that ends with
                    // 0xF1 at the limit returns -241.
                    ret = rd_buff[0] * -1;

                    if (count > 10000)
                    {
                        break;
                    }
                }

                GUIThreading.Sleep(100);
            }

            GUIThreading.Sleep(100);
            return ret;
        }

        /// <summary>
        /// Reads one byte each after writing 0x62 and 0x63 to slave_top. DoWork calls this before
        /// the 080F decision and again after the final reboot, and the second reading overwrites
        /// the first.
        /// </summary>
        private void get_fw_version()
        {
            write_log(DateTime.Now, "========= Get Firmware Version =========");
            version_major = AppData.CmodComm.I2CReadBytes(slave_top, new byte[] { 0x62 }, 1)[0];
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x62", slave_top));
            write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2}", slave_top, version_major));

            version_minor = AppData.CmodComm.I2CReadBytes(slave_top, new byte[] { 0x63 }, 1)[0];
            write_log(DateTime.Now, string.Format("  WR SLAVE 0x{0:X2} : 0x63", slave_top));
            write_log(DateTime.Now, string.Format("  RD SLAVE 0x{0:X2} : 0x{1:X2}", slave_top, version_minor));
        }

        #endregion
        #endregion
        
        /// <summary>
        /// Bytes counted so far in the current run: the 8 header bytes plus everything loadBinary
        /// has staged. onReadWorkerStarted resets it to 0.
        /// </summary>
        int m_offset;

        /// <summary>
        /// Clears the log box, shows the path and reads the file once to show its size; the worker
        /// start reads it again.
        /// </summary>
        private void m_btn_open_Click(object sender, EventArgs e)
        {
            if (m_file_dialog.ShowDialog() == DialogResult.OK)
            {
                this.m_textbox_log.Text = "";

                this.m_text_selected_filename.Text = m_file_dialog.FileName;

                firmware_buffer = File.ReadAllBytes(FileName);
                firmware_buffer_size = firmware_buffer.Length;

                m_progress.Maximum = File.ReadAllBytes(FileName).Length;
                m_progress.Value = 0;

                this.m_textbox_log.AppendText("Firmware size : " + firmware_buffer_size + "\r\n");
            }
        }

        /// <summary>
        /// Set only inside DoWork; crc is set only after the app-valid step succeeds.
        /// </summary>
        int? version_major = null;
        int? version_minor = null;
        int? crc = null;

        /// <summary>
        /// Toggles between Start and Stop. With no path selected it only logs and calls
        /// stopReadWorker. While a run is active and no stop is pending, it sets -5, the Canceled
        /// code, requests the stop and restores the buttons; otherwise it starts a new run. A
        /// CMODNotConnectedException from either path is swallowed.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.m_text_selected_filename.TextLength <= 0)
            {
                this.m_textbox_log.AppendText("Firmware Binary File Not Selected.\r\n");
                stopReadWorker();
                return;
            }

            try
            {
                if ((IsRunning) && (!TryWorkerStop))
                {
                    firmware_buffer_size = -5;
                    stopReadWorker();
                    handleReadWorkerStatusChanged(false);
                }
                else
                {
                    startReadWorker();
                }
            }
            catch (CMODNotConnectedException)
            {
            }

        }

        #region Logger

        #region 필드

        /// <summary>
        /// log gathers every line of a run in memory; nothing reaches the disk until save_logfile.
        /// </summary>
        String log = String.Empty;
        String log_Filepath = String.Empty;

        #endregion

        /// <summary>
        /// Gives each run a new file in the startup directory, named with the start time, and drops
        /// the text of the previous run.
        /// </summary>
        private void init_logPath()
        {
            this.log_Filepath = FileTool.GetStartUpDirectoryPath("FirmwareUpdate_Log_" + SyntaxTool.FilenameTimeStamp(DateTime.Now) + ".txt");
            this.log = String.Empty;
        }

        private void write_log(DateTime nowTime, String contents)
        {
            // Appends one line, stamped to a ten-thousandth of a second.
            log += string.Format("[{0}] {1}\n", nowTime.ToString("yyyy/MM/dd HH:mm:ss.ffff"), contents);
        }
        /// <summary>
        /// Creates the file if needed, then overwrites it with the whole log in Encoding.Default. A
        /// failure is shown in an error box rather than thrown.
        /// </summary>
        private void save_logfile()
        {
            try
            {
                if (!File.Exists(this.log_Filepath))
                {
                    File.Create(this.log_Filepath).Close();
                }

                File.WriteAllText(this.log_Filepath, log, Encoding.Default);
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this, ex, "Save " + this.log_Filepath, TelneVoFontType.WelrevexDefault);
            }
        }
        #endregion
    }
}
