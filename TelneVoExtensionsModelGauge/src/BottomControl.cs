/*
 * Hosts the snapshot button, the read-worker control and the log-file control, and forwards the
 * worker's start, completion and progress events to the host. While the worker runs, the log-file
 * control is locked and a marquee progress bar is shown. A top label shows the connection or
 * model-load state, written through ShowConfiguredMessage. The snapshot button writes every
 * register known to HAL and ModelData to a CSV file, one line per register, ordered by slave and
 * register address. The log path chosen in the log-file control is copied to the worker only while
 * the worker is idle.
 */
using LookAndFeel;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;
using static TelneVo.Library.GUI.Worker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TelneVo.Extensions.ModelGauge
{
    internal partial class BottomControl : ExtUserControlBase
    {
        /// <summary>
        /// 'Worker' status changed event for the external application hosting this user
        /// control. You should use this event for the start of work.
        /// </summary>
        public event EventHandler ReadWorkerStarted
        {
            // The handler is attached straight to the inner control's event, so it is called with
            // whatever sender and arguments that control passes.
            add { m_ReadWorkerControl.WorkerStarted += value; }
            remove { m_ReadWorkerControl.WorkerStarted -= value; }
        }

        /// <summary>
        /// 'Worker' status changed event for the external application hosting this user
        /// control. You should use this event for the stop of work completed.
        /// </summary>
        public event EventHandler ReadWorkerCompleted
        {
            add { m_ReadWorkerControl.WorkerCompleted += value; }
            remove { m_ReadWorkerControl.WorkerCompleted -= value; }
        }

        /// <summary>
        /// 'Worker' progress changed event for the external application hosting this user
        /// control. You should the percent of done and use it to update the UI.
        /// </summary>
        public event EventHandler<TelneVo.Library.GUI.Worker.ProgressChangedEventArgs> ReadWorkerProgressChanged
        {
            add { m_ReadWorkerControl.WorkerProgressChanged += value; }
            remove { m_ReadWorkerControl.WorkerProgressChanged -= value; }
        }

        public BottomControl()
        {
            // The designer fields must exist before the calls below use them. The initial log
            // path, continuous-reading state and progress-bar state are applied before any
            // handlers are subscribed.
            InitializeComponent();
            updateReadWorkerLogpathConfig();
            m_ReadWorkerControl.handleReadWorkerControlContinuousReadingChanged();
            handleReadWorkerControlWorkerStatusChanged();

            ReadWorkerStarted += onReadWorkerControlWorkerStatusChanged;
            ReadWorkerCompleted += onReadWorkerControlWorkerStatusChanged;
            HAL.PORCleared += onHALPORCleared;
            HAL.ModelDataLoaded += onHALModelDataLoaded;
        }


        /// <summary>
        /// Display MODELT configured message. It is guaranteed to run within the UI message queue. 
        /// Therefore, you can safely update the user interface objects.
        /// </summary>
        /// <param name="foreColor">The specified ForeColor</param>
        /// <param name="backColor">The specified BackColor</param>
        /// <param name="format">Style</param>
        /// <param name="args">Args</param>
        public void ShowConfiguredMessage(Color foreColor, Color backColor, string format, params object[] args)
        {
            // The message is formatted here on the calling thread, so args are read now, not when
            // the label is updated.
            this.BestInvokeAsync(showConfiguredMessage, foreColor, backColor, MyString.Format(format, args));
        }


        protected override void HandleCmodCommConnected()
        {
            base.HandleCmodCommConnected();
            // The start message has the warning background. onHALModelDataLoaded later replaces it
            // with the OK-coloured message.
            ShowConfiguredMessage(BradaTec.MainText, BradaTec.Warning, Properties.Resources.CONFIGURED_MESSAGE_START);
        }

        protected override void HandleCmodCommDisconnecting()
        {
            base.HandleCmodCommDisconnecting();
            // The worker is stopped in the disconnecting phase, before HandleCmodCommDisconnected
            // clears the label.
            m_ReadWorkerControl.StopWorker();
        }

        protected override void HandleCmodCommDisconnected()
        {
            base.HandleCmodCommDisconnected();
            // Empty text with the background colour returns the label to a blank, neutral look.
            ShowConfiguredMessage(BradaTec.MainText, BradaTec.Background, "");
        }

        private void showConfiguredMessage(Color foreColor, Color backColor, string message)
        {
            m_LabelConfigured.ForeColor = foreColor;
            m_LabelConfigured.BackColor = backColor;
            m_LabelConfigured.Text = message;
        }

        private void saveRegisterSnapshot(StreamWriter streamWriter)
        {
            // Lines are keyed by slave and register address. A later source with the same key
            // overwrites an earlier line, and the sorted keys set the output order.
            SortedDictionary<int, string> tempDictionary = new SortedDictionary<int, string>();

            foreach (var modelGaugeRegister in HAL.ModelGaugeRegisters)
            {
                // Meaning and description are filled only when the register has exactly one bit.
                // Embedded quotes are backslash-escaped before the text is wrapped by
                // EncloseDoubleQutoes, so commas inside it stay in one CSV column.
                var meaningBit = (modelGaugeRegister.Bits.Count() == 1) ? modelGaugeRegister.Bits.First() : null;
                var meaning = (meaningBit == null) ? null : meaningBit.DecodedBitValueToHumanValueString(true);
                var description = ((meaningBit == null) ? "" : meaningBit.Description).Replace("\"", "\\\"").EncloseDoubleQutoes();
                var resultPair = getRegisterSnapshotLine(modelGaugeRegister, meaning: meaning, description: description);
                tempDictionary[resultPair.Key] = resultPair.Value;
            }


            // The model-data registers are read again here, so the hex values written below come
            // from this read.
            ModelData.ReadRegisters();


            for (int i = 0; i < ModelData.RegisterTable.Length; ++i)
            {
                var registers = ModelData.RegisterTable[i];
                for (int j = 0; j < registers.Length; ++j)
                {
                    var register = registers[j];
                    // Table registers get a name such as "Table[2][5]" for row 2, entry 5, and
                    // have no meaning or description columns.
                    var name = MyString.Format("Table[{0}][{1}]", i, j);
                    var resultPair = getRegisterSnapshotLine(register, name: name);
                    tempDictionary[resultPair.Key] = resultPair.Value;
                }
            }

            foreach (var modelGaugeNVRegister in HAL.ModelGaugeNVRegisters)
            {
                var meaningBit = (modelGaugeNVRegister.Bits.Count() == 1) ? modelGaugeNVRegister.Bits.First() : null;
                var meaning = (meaningBit == null) ? null : meaningBit.DecodedBitValueToHumanValueString(true);
                var description = ((meaningBit == null) ? "" : meaningBit.Description).Replace("\"", "\\\"").EncloseDoubleQutoes();
                var resultPair = getRegisterSnapshotLine(modelGaugeNVRegister, meaning: meaning, description: description);
                tempDictionary[resultPair.Key] = resultPair.Value;
            }

            // Header lines start with "#", which sets them apart from the register lines.
            streamWriter.WriteLine("# " + TelneVo.Setup.AppData.ProgramData.Header.GardaRel);
            streamWriter.WriteLine("# Name,Slave,Address,Hex,Meaning,Description");

            foreach (var key in tempDictionary.Keys)
            {
                // Keys come out in ascending order, so the file is sorted by slave address, then
                // register address.
                streamWriter.WriteLine(tempDictionary[key]);
            }
        }

        private IEnumerable<string> getRegisterSnapshotLineColumn(Register register, string name, string meaning, string description)
        {
            // The column order here must match the "# Name,Slave,Address,Hex,Meaning,Description"
            // header. Without a given name, the register's own element name is used.
            yield return name ?? ((DeviceElement)register).Name;
            yield return register.Slave.GetAddressHexString();
            yield return register.GetAddressHexString();
            yield return register.GetBitValueHexString();
            yield return meaning ?? "";
            yield return description ?? "";
        }

        private KeyValuePair<int, string> getRegisterSnapshotLine(Register register, string name = null, string meaning = null, string description = null)
        {
            var slave = register.Slave;
            // The slave address is shifted above the register-address bits. For example, slave 2
            // with a width of 8 and register 0x10 gives 2<<8 + 16 = 528. Keys stay distinct as
            // long as register addresses fit in that width.
            var sortKey = (slave.Address << slave.RegisterAddressBitWidth) + register.Address;
            var columns = getRegisterSnapshotLineColumn(register, name, meaning, description);
            var snapshotLine = columns.JoinWithComma();
            return new KeyValuePair<int, string>(sortKey, snapshotLine);
        }

        private void updateReadWorkerLogpathConfig()
        {
            // A running worker keeps the path it started with. A path chosen while it runs is
            // applied only when the next path change finds it idle.
            if(m_ReadWorkerControl.IsRunning == false)
            {
                m_ReadWorkerControl.LogFilePath = m_LogFileControl.LogFilePath;
            }
        }

        private void handleReadWorkerControlWorkerStatusChanged()
        {
            // While running, the bar shows an endless marquee. When stopped, it is hidden and
            // reset to 0 in continuous style, ready for the next run.
            if (m_ReadWorkerControl.IsRunning == true)
            {
                m_LogFileControl.Enabled = false;
                m_ProgressBar.Style = ProgressBarStyle.Marquee;
                m_ProgressBar.Visible = true;
            }
            else
            {
                m_LogFileControl.Enabled = true;
                m_ProgressBar.Visible = false;
                m_ProgressBar.Value = 0;
                m_ProgressBar.Style = ProgressBarStyle.Continuous;
            }
        }

        private void onHALPORCleared(object sender, EventArgs e)
        {
        }

        private void onHALModelDataLoaded(object sender, EventArgs e)
        {
            ShowConfiguredMessage(BradaTec.MainText, BradaTec.GoOrOkStatus, TelneVo.Extensions.ModelGauge.Properties.Resources.CONFIGURED_MESSAGE_LDMDL);
        }

        private void onReadWorkerControlWorkerStatusChanged(object sender, EventArgs e)
        {
            handleReadWorkerControlWorkerStatusChanged();
        }

        private void ButtonRegisterSnapshot_Click(object sender, EventArgs e)
        {
            string caption = "Save Register Snapshot";

            // Without a connection, an error box is shown and no dialog opens.
            if (!IsCmodConnected)
            {
                ErrMsgBox.NotConnException.Show(FindForm(), caption);
                return;
            }

            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV File|*.csv";
                dialog.Title = caption;
                dialog.RestoreDirectory = true;
                dialog.OverwritePrompt = true;
                // The default file name carries a timestamp taken when the button is clicked.
                dialog.FileName = MyString.Format("ModelGaugeSnapshot_{0}.csv", SyntaxTool.FilenameTimeStamp(DateTime.Now));

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    // A cancelled dialog leaves no file behind.
                    return;
                }

                try
                {
                    // The using block flushes and closes the file before Process.Start opens it
                    // with the default program for .csv.
                    using (var streamWriter = new StreamWriter(dialog.OpenFile(), Encoding.UTF8))
                    {
                        saveRegisterSnapshot(streamWriter);
                    }
                    Process.Start(dialog.FileName);
                }
                catch (Exception ex)
                {
                    // Any exception is shown in an error box instead of escaping the click
                    // handler. This covers opening, writing or launching the file, and the
                    // register read.
                    ErrMsgBox.Show(FindForm(), ex, caption);
                }
            }
        }

        private void ReadWorkerControl_ContinuousReadingChanged(object sender, EventArgs e)
        {
            // The worker's own handler is called here, the same call the constructor makes for the
            // initial state.
            m_ReadWorkerControl.handleReadWorkerControlContinuousReadingChanged();
        }

        private void LogFileControl_LogFilePathChanged(object sender, EventArgs e)
        {
            // The new path reaches the worker only if it is idle.
            updateReadWorkerLogpathConfig();
        }
    }
}
