using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    #region Auxillary Classes and Enum Types
    #endregion

    #region CmodComm Basic Information

    public partial class CmodComm
    {
        /// <summary>
        /// Gets current instance of CmodComm.
        /// </summary>
        /// <value>The current instance.</value>
        public static CmodComm Current { get; private set; }

        /// <summary>
        /// The s_ mutex
        /// </summary>
        private static object s_Mutex;

        static CmodComm()
        {
            // s_Mutex is created before Current, so it is set before the constructor runs.
            s_Mutex = new object();

            Current = new CmodComm();
        }

        /// <summary>
        /// Gets the Dips driver interface object.
        /// </summary>
        private ICmodCommLib CmodCommLib { get; set; }

        /// <summary>
        /// Information about connected hardware
        /// </summary>
        private CmodCommHWInfo HWInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether legacy cmodcomm is used.
        /// </summary>
        /// <value>
        /// <c>true</c> if legacy cmodcomm is used; otherwise, <c>false</c>.
        /// </value>
        public bool IsLegacyCmodComm { get { return false; } }

        /// <summary>
        /// Gets the time stamp of connection time.
        /// </summary>
        /// <value>The connection timestamp.</value>
        public DateTime ConnectionTimeStamp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether CMOD and PC are connected through any
        /// communication data link.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected
        {
            // Connected means a library exists and reports itself connected; a scanned but
            // unconnected library gives false.
            get { lock (s_Mutex) { return CmodCommLib != null && CmodCommLib.IsConnected; } }
        }

        /// <summary>
        /// Gets the name of the current connected data link.
        /// </summary>
        /// <value>
        /// 	Name of the data link.
        /// </value>
        public string ConnectedDataLinkType
        {
            // Without a library the text properties give empty strings, and the tables below give
            // null.
            get { lock (s_Mutex) { return CmodCommLib == null ? string.Empty : CmodCommLib.DataLinkType; } }
        }

        /// <summary>
        /// Gets the current connected CMOD.
        /// </summary>
        /// <value>Current connected CMOD</value>
        public CMOD ConnectedCMOD
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? CMOD.UNKNOWN : CmodCommLib.CMODType; } }
        }

        /// <summary>
        /// Gets the name of the current connected CMOD.
        /// </summary>
        /// <value>Name of the CMOD type.</value>
        public string ConnectedCMODType
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? string.Empty : CmodCommLib.CMODName; } }
        }

        public string ConnectedCMODCPUName
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? string.Empty : CmodCommLib.CPUName; } }
        }

        /// <summary>
        /// Gets the CPU Clock Speed on CMOD.
        /// </summary>
        /// <value>The CPU Clock Speed in MHz.</value>
        public string ConnectedCMODCPUSpeedMHz
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? string.Empty : CmodCommLib.CPUSpeedMHz; } }
        }

        /// <summary>
        /// Gets the baud rate of the current connected CMOD.
        /// </summary>
        /// <value>The baud rate of CMOD.</value>
        public uint ConnectedCMODBaudRate
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? 0 : CmodCommLib.BaudRate; } }
        }

        /// <summary>
        /// Gets the banner string obtained from CMOD.
        /// </summary>
        public string ConnectedCMODBanner
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? string.Empty : CmodCommLib.Banner; } }
        }

        /// <summary>
        /// Gets the table of connected FTDI device.
        /// </summary>
        public DataTable ConnectedFTDIList
        {
            // The device tables exist only after a scan or connection has created a library.
            get { lock (s_Mutex) { return CmodCommLib == null ? null : CmodCommLib.FTDITables; } }
        }

        /// <summary>
        /// Gets the table of connected SOCKET device.
        /// </summary>
        public DataTable ConnectedSOCKETList
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? null : CmodCommLib.SOCKETTables; } }
        }

        /// <summary>
        /// Gets the table of connected SPMI device.
        /// </summary>
        public DataTable ConnectedSPMIList
        {
            get { lock (s_Mutex) { return CmodCommLib == null ? null : CmodCommLib.SPMITables; } }
        }

        /// <summary>
        /// Gets the CMOD features supported by current CmodComm library status.
        /// </summary>
        /// <value>The CMOD features.</value>
        public IEnumerable<KeyValuePair<string, bool>> ConnectedCMODFeatures
        {
            // Empty, not null, without a library.
            get { lock (s_Mutex) { return CmodCommLib != null ? CmodCommLib.SupportedFeatures : new KeyValuePair<string, bool>[] { }; } }
        }
    }
    #endregion

    #region Connection Management
    public partial class CmodComm
    {
        private Tap m_ConnectionEventSuspendResumeControl = new Tap();

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler Disconnecting;

        /// <summary>
        /// While a flag from this is held, connection events are held back. Disposing it resumes
        /// them and replays the one that was held.
        /// </summary>
        public DisposableFlag ConnectionEventLock
            => m_ConnectionEventSuspendResumeControl.GetOneTimeFlag();

        public void DiscardPendingConnectionEvent()
        {
            // Drops the held event, so nothing is replayed on resume.
            m_PendingConnectionEvent = null;
        }

        private EventHandler m_PendingConnectionEvent;

        private void notifyHandleConnectionStatusChanged(EventHandler pendingEventHandler = null)
        {
            // Only the latest event is kept, so Connected followed by Disconnected during
            // suspension replays just Disconnected.
            if (m_ConnectionEventSuspendResumeControl.IsSuspended)
            {
                m_PendingConnectionEvent = pendingEventHandler;
                return;
            }


            // The resume handler passes no handler, so the held one is raised.
            if (pendingEventHandler == null)
                pendingEventHandler = m_PendingConnectionEvent;

            m_PendingConnectionEvent = null;

            ThreadTool.SafeInvoke(pendingEventHandler, this);
        }
    }
    #endregion

    #region QoS management
    /// <summary>
    /// Contains read/write no/yes (command/response) controlling function for Dips device.
    /// </summary>
    public partial class CmodComm
    {
        public event EventHandler QoSChanged;

        /// <summary>
        /// Nesting counter: each true adds one level and each false removes one.
        /// </summary>
        private int m_QoS = 0;

        public bool QoS
        {
            get { return m_QoS != 0; }

            set
            {
                if (value) // enter QoS
                {
                    // Only entering the first level or leaving the last one suspends or resumes
                    // the log and raises QoSChanged, so three enters need three exits.
                    if (m_QoS++ != 0)
                        return;
                }
                else // exit QoS
                {
                    if (--m_QoS != 0)
                        return;
                }

                if (this.QoS)
                {
                    LogSuspended = true;
                }
                else
                {
                    LogSuspended = false;
                }

                ThreadTool.SafeInvoke(QoSChanged, this);
            }
        }
    }
    #endregion
}
