/*
 * Relays the transport library's log lines to LogUpdated. Nothing passes while LogEnabled is
 * false, and lines arriving while LogSuspended is set are queued. The queue goes out as one batch
 * when suspension ends. cmodCommLibLogStart and cmodCommLibLogStop attach and detach these
 * handlers around each connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Cmod
{
    public partial class CmodComm
    {
        public event EventHandler LogEnabledChanged;
        public event EventHandler LogSuspendedChanged;
        public event EventHandler<LogUpdatedEventArgs> LogUpdated;

        BoolCounter m_LogSuspendedCounter = new BoolCounter();

        public bool LogSuspended
        {
            get { return m_LogSuspendedCounter.BoolValue; }
            set { m_LogSuspendedCounter.BoolValue = value; }
        }

        bool m_LogEnabled = false;
        
        public bool LogEnabled
        {
            get { return m_LogEnabled; }
            // The value is also kept here, so a setting made before connecting is applied by
            // cmodCommLibLogStart.
            set
            {
                m_LogEnabled = value;
                lock (s_Mutex)
                {
                    if(CmodCommLib!=null)
                    {
                        CmodCommLib.LogEnabled = m_LogEnabled;
                    }
                }
            }
        }

        Queue<string> m_PendingLogs = new Queue<string>();

        void cmodCommLibLogStart()
        {
            m_PendingLogs.Clear();
            // A new listener is added on every start, and cmodCommLibLogStop clears them all, so
            // start and stop must stay paired.
            m_LogSuspendedCounter.StatusChanged += (_sender, _e) => handleLogSuspendedChanged();
            m_LogSuspendedCounter.Reset();
            CmodCommLib.LogEnabled = this.LogEnabled;
            CmodCommLib.LogEnabledChanged += onCmodCommLibLogEnabledChanged;
            CmodCommLib.LogUpdated += onCmodCommLibLogUpdated;
        }

        void cmodCommLibLogStop()
        {
            CmodCommLib.LogUpdated -= onCmodCommLibLogUpdated;
            CmodCommLib.LogEnabledChanged -= onCmodCommLibLogEnabledChanged;
            CmodCommLib.LogEnabled = false;
            // The counter is reset while the listener is still attached, before
            // ClearStatusChangedListener removes it.
            m_LogSuspendedCounter.Reset();
            m_LogSuspendedCounter.ClearStatusChangedListener();
        }

        void handleLogSuspendedChanged()
        {
            LogSuspendedChanged.SafeInvoke(this);

            // Queued lines go out together in one LogUpdated event, then the queue is emptied.
            if (!this.LogSuspended && m_PendingLogs.Count > 0)
            {
                LogUpdated.SafeInvoke(this, new LogUpdatedEventArgs(m_PendingLogs.ToArray()));
                m_PendingLogs.Clear();
            }
        }

        void onCmodCommLibLogEnabledChanged(object sender, EventArgs e)
        {
            // Lines queued under the old setting are dropped.
            m_PendingLogs.Clear();
            LogEnabledChanged.SafeInvoke(this);
        }

        void onCmodCommLibLogUpdated(object sender, LogUpdatedEventArgs e)
        {
            if (!this.LogEnabled)
                return;

            if (this.LogSuspended)
            {
                m_PendingLogs.EnqueueRange(e.Log);
                return;
            }

            this.LogUpdated.SafeInvoke(this, e);
        }
    }
}
