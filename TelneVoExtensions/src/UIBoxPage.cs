/*
 * Provides base table-layout pages that host a header and a scrolling area of UI boxes, driven by
 * a background auto-read worker. Every page registers in a static list so StopAllAutoReading can
 * cancel all workers at once. The generic subclass lays out the header above the contents and
 * routes the header's read, write, reset and auto-read clicks to handlers. Around each auto-read
 * run it turns communication QoS on, marks the header as reading and suspends the page, reversing
 * all three when the worker completes. A worker starts only when none is running and is cleared on
 * stop, completion or disposal.
 */
namespace TelneVo.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;
    using TelneVo.Data;
    using TelneVo.Library;
    using TelneVo.Library.GUI;
    using TelneVo.Resources;
    using TelneVo.Setup;

    internal abstract class UIBoxPage : TelneVo.Library.GUI.TableLayoutPanel
    {
        /// <summary>
        /// Each constructed page is added here so StopAllAutoReading can reach it.
        /// </summary>
        private static List<UIBoxPage> s_UIBoxPages = new List<UIBoxPage>();

        /// <summary>
        /// Non-null only while an auto-read run is active; StartAutoRead refuses to start a second
        /// one.
        /// </summary>
        private Worker m_AutoReadWorker;

        protected abstract Control ContentsParent { get; }
        /// <summary>
        /// These four properties are re-declared with private setters and hidden from the designer,
        /// so through a UIBoxPage reference they can only be read; the constructor fixes their
        /// values.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AutoSize { get { return base.AutoSize; } private set { base.AutoSize = value; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DockStyle Dock { get { return base.Dock; } private set { base.Dock = value; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Padding Margin { get { return base.Margin; } private set { base.Margin = value; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Padding Padding { get { return base.Padding; } private set { base.Padding = value; } }

        /// <summary>
        /// Suspend and resume requests go through this object, whose events call the abstract
        /// handlers below.
        /// </summary>
        private Tap m_SuspendResumeControl = new Tap(null, null, null);

        public UIBoxPage()
            : base()
        {
            s_UIBoxPages.Add(this);

            this.AutoSize = true;
            this.Dock = DockStyle.Fill;
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            m_SuspendResumeControl.Suspended += OnGeneralSuspendSuspended;
            m_SuspendResumeControl.Resumed += OnGeneralSuspendResumed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancels a running auto-read before the control is released.
                StopAutoRead();
            }

            base.Dispose(disposing);
        }

        protected DisposableFlag GetSuspendOneTimeFlag()
        {
            return m_SuspendResumeControl.GetOneTimeFlag();
        }

        protected void Suspend()
        {
            m_SuspendResumeControl.Suspend();
        }

        protected void Resume()
        {
            m_SuspendResumeControl.Resume();
        }

        protected abstract void OnGeneralSuspendSuspended(object sender, EventArgs e);
        protected abstract void OnGeneralSuspendResumed(object sender, EventArgs e);

        protected void StartAutoRead()
        {
            if (m_AutoReadWorker != null)
            {
                throw Exceptions.New<InvalidOperationException>("Auto-read is already started.");
            }

            StringBuilder messageBuilder = new StringBuilder();
            // Walks up from the contents to the form, excluding the form, prepending each
            // non-blank Text so outer names come first: if only a tab page titled "Charger" inside
            // a control titled "Device" have text, the worker is named "Auto Read Tab Device
            // Charger ".
            for (Control control = ContentsParent; control != null; control = control.Parent)
            {
                if (control is Form)
                {
                    break;
                }

                if (!control.Text.IsNotMeaningful())
                {
                    messageBuilder.Insert(0, control.Text + " ");
                }
            }

            m_AutoReadWorker = new Worker("Auto Read Tab " + messageBuilder.ToString());
            m_AutoReadWorker.WorkStarted += OnAutoReadWorkerStarted;
            m_AutoReadWorker.WorkCompleted += onAutoReadWorkerCompleted;
            m_AutoReadWorker.DoWork += OnAutoReadWorkerDoWork;
            m_AutoReadWorker.RunWorkerAsync();
        }

        protected void StopAutoRead()
        {
            if (m_AutoReadWorker == null)
            {
                return;
            }

            // The field is cleared after cancelling so a new run can be started.
            m_AutoReadWorker.CancelWorkerSync();
            m_AutoReadWorker = null;
        }

        private void onAutoReadWorkerCompleted(object sender, EventArgs e)
        {
            // Cleared before the subclass handler runs, so that handler may already start a new
            // run.
            m_AutoReadWorker = null;
            OnAutoReadWorkerCompleted(sender, e);
        }

        protected abstract void OnAutoReadWorkerStarted(object sender, EventArgs e);
        protected abstract void OnAutoReadWorkerCompleted(object sender, EventArgs e);
        protected abstract void OnAutoReadWorkerDoWork(object sender, EventArgs e);

        public static void StopAllAutoReading()
        {
            s_UIBoxPages.ForEach(_uiBoxPage => _uiBoxPage.StopAutoRead());
        }
    }

    /// <summary>
    /// Page for one layout tab, with a header row sized to its content above a panel that fills the
    /// rest and scrolls the tab's contents.
    /// </summary>
    internal abstract class UIBoxPage<THeader, TLayoutTab, TLayoutRow, TUIBox> : UIBoxPage
        where THeader : UIBoxPageHeader, new()
        where TLayoutTab : UIBoxLayout<TLayoutTab, TLayoutRow, TUIBox>.Tab, new()
        where TLayoutRow : UIBoxLayout<TLayoutTab, TLayoutRow, TUIBox>.Row, new()
        where TUIBox : Control
    {
        private Panel m_Panel = new Panel();
        private THeader m_Header = new THeader();
        private UIBoxLayout<TLayoutTab, TLayoutRow, TUIBox>.TabPanel m_LayoutTabPanel;

        protected abstract void OnReadClick(object sender, EventArgs e);
        protected abstract void OnWriteClick(object sender, EventArgs e);
        protected abstract void OnResetClick(object sender, EventArgs e);

        /// <summary>
        /// Contents sits inside m_Panel after construction, so m_Panel is where StartAutoRead
        /// begins its name walk.
        /// </summary>
        protected override Control ContentsParent { get { return this.Contents.Parent; } }
        protected THeader Header { get { return m_Header; } }
        /// <summary>
        /// Gives the default when there is no tab panel, which is the case ToString falls back on.
        /// </summary>
        public TLayoutTab LayoutTab { get { return m_LayoutTabPanel != null ? m_LayoutTabPanel.Tab : default(TLayoutTab); } }
        public Panel Contents { get { return m_LayoutTabPanel; } }

        public UIBoxPage(TLayoutTab layoutTab)
            : base()
        {
            this.SuspendLayout();
            m_Panel.SuspendLayout();
            m_Header.SuspendLayout();

            m_Panel.Margin = Padding.Empty;
            m_Panel.Padding = Padding.Empty;
            m_Panel.AutoScroll = true;
            m_Panel.AutoSize = true;
            m_Panel.Dock = DockStyle.Fill;

            // The tab panel comes from the layout tab and is docked to the top of the scrolling
            // panel, so it keeps its own height.
            m_LayoutTabPanel = layoutTab.CreateTabPanel();
            this.Contents.SuspendLayout();
            this.Contents.AutoSize = true;
            this.Contents.Dock = DockStyle.Top;
            m_Panel.Controls.Add(this.Contents);
            m_Header.AutoSize = true;
            m_Header.Dock = DockStyle.Fill;
            m_Header.AutoReadUIVisible = !LayoutTab.HideAutoReadUI;

            this.ColumnCount = 1;
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.RowCount = 2;
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.Controls.Add(m_Header, 0, 0);
            this.Controls.Add(m_Panel, 0, 1);

            this.Contents.ResumeLayout(performLayout: false);
            this.Contents.PerformLayout();
            m_Header.ResumeLayout(performLayout: false);
            m_Header.PerformLayout();
            m_Panel.ResumeLayout(performLayout: false);
            m_Panel.PerformLayout();
            this.ResumeLayout(performLayout: false);
            this.PerformLayout();

            // Handlers are wired only after the layout is complete.
            m_Header.ReadClick += OnReadClick;
            m_Header.WriteClick += OnWriteClick;
            m_Header.ResetClick += OnResetClick;
            m_Header.AutoReadClick += onAutoReadClick;

            // Tabs with these exact, case-sensitive names get a disabled header.
            if (layoutTab.Name == "JEITA" || layoutTab.Name == "Charging Voltage" || layoutTab.Name == "Charging Current")
            {
                m_Header.DisableHeader = true;
            }
        }

        public override string ToString()
        {
            if (LayoutTab != null)
            {
                return LayoutTab.Name;
            }

            return base.ToString();
        }

        protected override void OnAutoReadWorkerStarted(object sender, EventArgs e)
        {
            // QoS stays on for the whole run and is turned off again on completion.
            AppData.CmodComm.QoS = true;
            m_Header.AutoReading = true;
            this.Suspend();
        }

        protected override void OnAutoReadWorkerCompleted(object sender, EventArgs e)
        {
            AppData.CmodComm.QoS = false;
            m_Header.AutoReading = false;
            this.Resume();

            Worker worker = (Worker)sender;

            // A run that ended on an exception shows it against the owning form, titled with the
            // tab name in double quotes.
            if (worker.ExceptionAborted)
            {
                ErrMsgBox.Show(this.FindForm(), worker.Exception, MyString.New("Auto-Read ", LayoutTab.Name.EncloseDoubleQutoes()));
            }
        }

        private void onAutoReadClick(object sender, EventArgs e)
        {
            // The header's AutoReading flag decides the toggle: a click while reading stops the
            // worker, and any other click starts one.
            if (m_Header.AutoReading)
            {
                this.StopAutoRead();
                return;
            }

            this.StartAutoRead();
        }
    }
}
