/*
 * Puts a Read/Stop button and read and log interval boxes on a form, and runs a background worker
 * that reads the ModelGauge registers once or repeatedly. A click checks the connection, clears
 * pending register state and starts the worker through startReadWorker. onReadWorkerDo then
 * sleeps, reads and reports progress in a loop, and can append register rows to a CSV log at
 * LogFilePath. The worker's start and completion handlers switch the button text and the enabled
 * state of the option boxes, and raise this control's own events. m_ReadWorker is null while idle,
 * so IsRunning reports false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using static TelneVo.Library.GUI.Worker;

namespace TelneVo.Extensions.ModelGauge
{
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    internal class ReadWorkerControl : ExtUserControlBase
    {
        // Events

        public event EventHandler ContinuousReadingChanged;
        public event EventHandler WorkerStarted;
        public event EventHandler WorkerCompleted;
        public event EventHandler<ProgressChangedEventArgs> WorkerProgressChanged;

        // Properties

        [System.ComponentModel.Browsable(false)]
        public bool IsRunning => m_ReadWorker?.IsBusy ?? (false);

        /// <summary>
        /// Used only when it passes IsMeaningful; the worker opens it for appending in UTF-8, so
        /// each run adds a new header line after any earlier rows.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public string LogFilePath { get; set; }

        // Fields

        private Worker m_ReadWorker;

        private System.ComponentModel.IContainer components;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private LookAndFeel.ADIButton m_ButtonRead;
        private EveryTimeBox m_EveryTimeBoxRead;
        private EveryTimeBox m_EveryTimeBoxLog;
        private LookAndFeel.ADICheckBox m_Meaning;

        // Constructor

        public ReadWorkerControl()
        {
            InitializeComponent();

            // Calling with false sets the button text to "Read", replacing the designer text, and
            // enables the interval boxes.
            handleReadWorkerStatusChanged(false);
        }

        // Event Handlers - HAL

        public void handleReadWorkerControlContinuousReadingChanged()
        {
            // Logging and the Meaning option need continuous reading, so turning that off also
            // unchecks and disables both of them.
            if (m_EveryTimeBoxRead.Checked)
                m_EveryTimeBoxLog.Enabled = true;
            else
            {
                m_EveryTimeBoxLog.Checked = false;
                m_EveryTimeBoxLog.Enabled = false;
                m_Meaning.Checked = false;
                m_Meaning.Enabled = false;
            }
        }

        // Methods

        public void StopWorker()
            => stopReadWorker();

        /// <summary>
        /// Any running worker is destroyed first, so no more than one read loop runs at a time.
        /// </summary>
        private void startReadWorker()
        {
            stopReadWorker();

            // The file check only happens while the Log box is enabled. A file that cannot be
            // written shows an error and returns before a worker is created.
            if (m_EveryTimeBoxLog.Enabled && LogFilePath.IsMeaningful())
            {
                if (!LogFilePath.IsFileWriteable())
                {
                    ErrMsgBox.Show(
                        FindForm(),
                        Exceptions.New<IOException>("{0} is in use by another process.", LogFilePath),
                        "Read ModelGauge",
                        TelneVoFontType.ERRMSG_SUBJECT_ACTION);

                    return;
                }
            }

            // All handlers are attached before RunWorkerAsync, so the start notification and the
            // first progress report are not missed.
            m_ReadWorker = new("ModelGauge Read");
            m_ReadWorker.WorkStarted += onReadWorkerStarted;
            m_ReadWorker.WorkCompleted += onReadWorkerCompleted;
            m_ReadWorker.ProgressChanged += onReadWorkerProgressChanged;
            m_ReadWorker.DoWork += onReadWorkerDo;
            m_ReadWorker.RunWorkerAsync();
        }

        private void stopReadWorker()
            => SafeDestroy(ref m_ReadWorker);

        private void readRegisters()
        {
            // The burst read and the POR-bit clear both run inside one one-time flag from the
            // registers' value-changed tap, which is released when the using block ends.
            using (HAL.ModelGaugeRegisters.ValueChangedEventTap().GetOneTimeFlag())
            {
                HAL.ModelGaugeRegisters.BurstReadDev();
                HAL.ClearPORBit(false);
            }
        }

        /// <summary>
        /// Columns are Time, then every ModelGaugeRegisters address, then every
        /// ModelGaugeNVRegisters address, in the same order writeLog uses for its values.
        /// </summary>
        private IEnumerable<string> getLogHeaderColumns()
        {
            yield return "Time";
            foreach (var register in HAL.ModelGaugeRegisters)
                yield return register.GetAddressHexString();

            foreach (var register in HAL.ModelGaugeNVRegisters)
                yield return register.GetAddressHexString();
        }

        private void writeLogHeader(StreamWriter streamWriter)
            => streamWriter.WriteLine(getLogHeaderColumns().JoinWithComma());

        private void writeLog(StreamWriter streamWriter, DateTime time)
        {
            IEnumerable<string> values
                = HAL.ModelGaugeRegisters.Select(_register => _register.GetBitValueHexString())
                        .Concat(HAL.ModelGaugeNVRegisters.Select(_register => _register.GetBitValueHexString()));

            // Only the first bit field of each register is decoded for the Meaning row.
            IEnumerable<string> decodedValues
                = HAL.ModelGaugeRegisters.Select(_register => _register.Bits.First()
                                                        .DecodedBitValueToHumanValueString(false))
                        .Concat(HAL.ModelGaugeNVRegisters.Select(_register => _register.Bits.First()
                                                                         .DecodedBitValueToHumanValueString(false)));

            streamWriter.WriteLine(new[] { time.LogTimeStamp() }.Concat(values)
                                            .JoinWithComma());

            if (m_Meaning.Checked)
            {
                // The empty first cell lines the decoded values up under the register columns,
                // below the timestamp cell of the row above.
                streamWriter.WriteLine(new[] { string.Empty }.Concat(decodedValues)
                                                .JoinWithComma());
            }
        }

        // Event Handlers - Worker

        private void handleReadWorkerStatusChanged(bool running)
        {
            m_ButtonRead.Text = running ? "Stop" : "Read";

            // While running, the interval boxes are locked because onReadWorkerDo reads their
            // settings once at its start.
            m_EveryTimeBoxRead.Enabled = (!running);
            m_EveryTimeBoxLog.Enabled = (!running);
            m_Meaning.Enabled = m_EveryTimeBoxLog.Enabled;
        }

        private void onReadWorkerStarted(object sender, EventArgs e)
        {
            handleReadWorkerStatusChanged(true);

            // Notify worker started event
            WorkerStarted.SafeInvoke(sender);
        }

        private void onReadWorkerCompleted(object sender, EventArgs e)
        {
            // Destroying the worker after the notifications leaves m_ReadWorker null, so IsRunning
            // reads false and the next click starts a new worker.
            handleReadWorkerStatusChanged(false);

            // Notify worker completed event
            WorkerCompleted.SafeInvoke(sender);

            // Destroy worker
            SafeDestroy(ref m_ReadWorker);
        }

        private void onReadWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Notify progress changed event
            WorkerProgressChanged.SafeInvoke(sender, e);
        }

        private void onReadWorkerDo(object sender, EventArgs e)
        {
            // Preconditions
            var worker = (Worker)sender;

            // Initial local variables
            StreamWriter log = null;

            // A snapshot taken at start. Only the Log checkbox is checked again on each pass.
            bool continuous = m_EveryTimeBoxRead.Checked;
            int period = m_EveryTimeBoxRead.TimeValue;
            
            // Logging needs continuous reading, so a single read never opens the file.
            bool logging = continuous && m_EveryTimeBoxLog.Checked && LogFilePath.IsMeaningful();
            int logPeriod = m_EveryTimeBoxLog.TimeValue;

            // Open log
            if (logging)
            {
                try
                {
                    log = new StreamWriter(LogFilePath, true, Encoding.UTF8);
                    log.AutoFlush = true;

                    writeLogHeader(log);
                }
                catch
                {
                    // If opening or writing the header fails, log stays null and the loop still
                    // reads, but without logging.
                    if (log != null)
                    {
                        log.Dispose();
                        log = null;
                    }
                }
            }

            // Prepare
            int elapsed = 0;
            int logElapsed = 0;

            // Continuous Loop
            while (!worker.Aborting)
            {
                // Determine next sleep time
                var consumable = Math.Min(elapsed, logElapsed);
                // Each sleep is the read period minus 68 ms, so period 1000 gives 932.
                int nextSleep = period - 68;
                // Both counters drop by the smaller of the two. With period 1000 and log period
                // 1200: pass 1 logs and sets logElapsed to 1200. Pass 2 subtracts 1000, leaving
                // 200, so it skips. Pass 3 subtracts 200, reaching 0, so it logs again. In the end
                // every other read is logged.
                elapsed -= consumable;
                logElapsed -= consumable;

                // Next sleep time
                worker.ResetSleepTimer(nextSleep);
                worker.Sleep();

                // Read
                try
                {
                    // A failed read is reported as "Error Occured" and does not end the loop.
                    readRegisters();

                    // Update dashboard
                    worker.ReportProgressSync(
                        worker.Reported,
                        $"{(worker.TickTock ? ("+") : ("x"))}"
                      + $" Latency {worker.Latency}ms");
                }
                catch
                {
                    worker.ReportProgressSync(
                        worker.Reported,
                        $"{(worker.TickTock ? ("+") : ("x"))}"
                      + " Error Occured");
                }

                // Break if not continuous
                if (!continuous)
                    break;

                // Log if on schedule: once the log period has run down
                if ((log != null) && m_EveryTimeBoxLog.Checked)
                {
                    // logElapsed starts at 0, so the first continuous pass always writes a row.
                    if (logElapsed <= 0)
                    {
                        writeLog(log, DateTime.Now);
                        logElapsed = logPeriod;
                    }
                }
                else
                {
                    // If user turns log off, do not log at all
                    logElapsed = int.MaxValue;
                }

                // Start over
                elapsed = period;
            }

            // Close log
            if (log != null)
            {
                // The log is closed both after a single read and after an abort.
                log.Dispose();
                log = null;
            }
        }

        private void ButtonRead_Click(object sender, EventArgs e)
        {
            // The log options are refreshed before the connection check, so they are updated even
            // when nothing is connected.
            updateReadWorkerLogConfig();

            // Without a connection an error box is shown and the worker state is left as it is.
            if (!IsCmodConnected)
            {
                ErrMsgBox.NotConnException.Show(
                    FindForm(),
                    "Read Device");
                return;
            }

            // Toggle
            if ((m_ReadWorker != null) && m_ReadWorker.IsBusy)
            {
                // A second click while busy acts as Stop.
                stopReadWorker();
            }
            else
            {
                // Clear Status
                using (HAL.ModelGaugeRegisters.ValueChangedEventTap().GetOneTimeFlag())
                {
                    // The value override is cleared and queued change events are dropped before a
                    // new run starts.
                    HAL.ModelGaugeRegisters.SetValueOvr(false);
                    HAL.ModelGaugeRegisters.DiscardPendingValueChangedEvent();
                }

                startReadWorker();
            }
        }

        private void EveryTimeBoxRead_CheckedChanged(object sender, EventArgs e)
        {
            // Notify continuous reading changed event
            ContinuousReadingChanged.SafeInvoke(this);

            // The Log box is usable only while continuous reading is checked.
            m_EveryTimeBoxLog.Enabled = m_EveryTimeBoxRead.Checked;

            m_Meaning.Enabled = m_EveryTimeBoxLog.Checked;
        }

        private void m_EveryTimeBoxRead_TimeValueChanged(object sender, EventArgs e)
        {
            //Slightly Longer than read loop, reduces the chance of logging an uninitialized valeus
            m_EveryTimeBoxLog.TimeValue = m_EveryTimeBoxRead.TimeValue + 200;
        }

        /// <summary>
        /// While a worker is busy this does nothing, so the locks set by
        /// handleReadWorkerStatusChanged stay in place.
        /// </summary>
        public void updateReadWorkerLogConfig()
        {
            if ((m_ReadWorker == null) || !m_ReadWorker.IsBusy)
            {
                m_EveryTimeBoxLog.Enabled = m_EveryTimeBoxRead.Enabled;
                m_Meaning.Enabled = m_EveryTimeBoxLog.Enabled;
            }
        }

        private void EveryTimeBoxLog_CheckedChanged(object sender, EventArgs e)
        {
            // Meaning is available only while logging is checked.
            m_Meaning.Enabled = m_EveryTimeBoxLog.Checked;
        }

        // Designer

        protected override void Dispose(bool disposing)
        {
            // Only the designer components container is disposed here.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_EveryTimeBoxRead = new EveryTimeBox();
            m_ButtonRead = new LookAndFeel.ADIButton();
            m_EveryTimeBoxLog = new EveryTimeBox();
            m_Meaning = new LookAndFeel.ADICheckBox();
            m_TableLayoutPanelRoot.SuspendLayout();
            SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            m_TableLayoutPanelRoot.AutoSize = true;
            m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanelRoot.ColumnCount = 4;
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            m_TableLayoutPanelRoot.Controls.Add(m_EveryTimeBoxRead, 1, 0);
            m_TableLayoutPanelRoot.Controls.Add(m_ButtonRead, 0, 0);
            m_TableLayoutPanelRoot.Controls.Add(m_EveryTimeBoxLog, 2, 0);
            m_TableLayoutPanelRoot.Controls.Add(m_Meaning, 3, 0);
            m_TableLayoutPanelRoot.Dock = DockStyle.Fill;
            m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanelRoot.Margin = new Padding(0);
            m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            m_TableLayoutPanelRoot.RowCount = 1;
            m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.Size = new System.Drawing.Size(441, 33);
            m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_EveryTimeBoxRead
            // 
            m_EveryTimeBoxRead.AutoSize = true;
            m_EveryTimeBoxRead.CheckBoxVisible = true;
            m_EveryTimeBoxRead.Dock = DockStyle.Fill;
            m_EveryTimeBoxRead.Location = new System.Drawing.Point(73, 3);
            m_EveryTimeBoxRead.Name = "m_EveryTimeBoxRead";
            m_EveryTimeBoxRead.Size = new System.Drawing.Size(134, 27);
            m_EveryTimeBoxRead.TabIndex = 4;
            m_EveryTimeBoxRead.TabStop = false;
            m_EveryTimeBoxRead.CheckedChanged += EveryTimeBoxRead_CheckedChanged;
            m_EveryTimeBoxRead.TimeValueChanged += m_EveryTimeBoxRead_TimeValueChanged;
            // 
            // m_ButtonRead
            // 
            m_ButtonRead.Dock = DockStyle.Fill;
            m_ButtonRead.Font = new System.Drawing.Font("Barlow Medium", 9F);
            m_ButtonRead.Location = new System.Drawing.Point(3, 3);
            m_ButtonRead.Name = "m_ButtonRead";
            m_ButtonRead.Size = new System.Drawing.Size(64, 27);
            m_ButtonRead.TabIndex = 3;
            m_ButtonRead.Text = "$RD/STP";
            m_ButtonRead.UseVisualStyleBackColor = true;
            m_ButtonRead.Click += ButtonRead_Click;
            // 
            // m_EveryTimeBoxLog
            // 
            m_EveryTimeBoxLog.AutoSize = true;
            m_EveryTimeBoxLog.CheckBoxText = "Log";
            m_EveryTimeBoxLog.CheckBoxVisible = true;
            m_EveryTimeBoxLog.Dock = DockStyle.Fill;
            m_EveryTimeBoxLog.Location = new System.Drawing.Point(213, 3);
            m_EveryTimeBoxLog.MaxTime = 0;
            m_EveryTimeBoxLog.MinTime = 400;
            m_EveryTimeBoxLog.Name = "m_EveryTimeBoxLog";
            m_EveryTimeBoxLog.Size = new System.Drawing.Size(134, 27);
            m_EveryTimeBoxLog.TabIndex = 5;
            m_EveryTimeBoxLog.TabStop = false;
            m_EveryTimeBoxLog.TimeValue = 400;
            m_EveryTimeBoxLog.CheckedChanged += EveryTimeBoxLog_CheckedChanged;
            // 
            // m_Meaning
            // 
            m_Meaning.AutoSize = true;
            m_Meaning.Dock = DockStyle.Fill;
            m_Meaning.Enabled = false;
            m_Meaning.Font = new System.Drawing.Font("Barlow Medium", 9F);
            m_Meaning.Location = new System.Drawing.Point(356, 6);
            m_Meaning.Margin = new Padding(6, 6, 6, 0);
            m_Meaning.Name = "m_Meaning";
            m_Meaning.Size = new System.Drawing.Size(79, 27);
            m_Meaning.TabIndex = 6;
            m_Meaning.Text = " Meaning";
            m_Meaning.UseVisualStyleBackColor = true;
            // 
            // ReadWorkerControl
            // 
            Controls.Add(m_TableLayoutPanelRoot);
            Name = "ReadWorkerControl";
            Size = new System.Drawing.Size(441, 33);
            m_TableLayoutPanelRoot.ResumeLayout(false);
            m_TableLayoutPanelRoot.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
