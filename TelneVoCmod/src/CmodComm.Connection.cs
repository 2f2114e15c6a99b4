/*
 * Owns the connection lifecycle. A scan or ConnOpen installs a transport library object (FTDI,
 * socket or SPMI) in CmodCommLib under s_Mutex. ConnOpen then starts library logging, connects,
 * stamps the time, picks the hardware description and raises Connected. ConnClose reverses these
 * steps, raising Disconnecting first and Disconnected last. Both events pass through
 * notifyHandleConnectionStatusChanged, so while ConnectionEventLock is held they are stored and
 * delivered on resume.
 */
using TelneVo.Library;
using System;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    #region Connection management
    public partial class CmodComm
    {
        /// <summary>
        /// Runs once, from the static constructor. HWInfo is set before any connection exists, so
        /// the memory and GPIO members have a description to use. The Resumed handler passes no
        /// event, which makes notifyHandleConnectionStatusChanged raise the event stored while
        /// suspended.
        /// </summary>
        private CmodComm()
        {
            ConnectionTimeStamp = DateTime.MinValue;
            IdentifyConnectedHWInfo(hint: null);

            m_ConnectionEventSuspendResumeControl.Resumed += (_sender, _e) => notifyHandleConnectionStatusChanged();
        }

        /// <summary>
        /// The hint is not consulted: HWInfo is always set to m_SupportingHWInfo[0], the
        /// MAXQ2000_RBX description.
        /// </summary>
        private void IdentifyConnectedHWInfo(string hint)
        {
            HWInfo = m_SupportingHWInfo[0];
        }

        /// <summary>
        /// Any installed but unconnected library object is replaced by a new FTDI one before
        /// scanning, so a later ConnOpen(cmod, portIndex) finds CmodCommLib set and reuses it.
        /// </summary>
        public void FTDIScan(CMOD cmod)
        {
            if (IsConnected)
                throw Exceptions.New<System.IO.IOException>("Command module is already connected.");

            lock (s_Mutex)
            {
                CmodCommLib = new CmodFTDILib_CSharp();
                CmodCommLib.Scan(cmod);
            }
        }

        public void SOCKETScan(CMOD cmod)
        {
            if (IsConnected)
                throw Exceptions.New<System.IO.IOException>("Socket is already connected.");

            lock (s_Mutex)
            {
                CmodCommLib = new CmodSOCKETLib_CSharp();
                CmodCommLib.Scan(cmod);
            }
        }

        /// <summary>
        /// Only installs the SPMI library object; no Scan call follows.
        /// </summary>
        public void SPMIScan(CMOD cmod)
        {
            if (IsConnected)
                throw Exceptions.New<System.IO.IOException>("SPMI module is already connected.");

            lock (s_Mutex)
            {
                CmodCommLib = new CmodSPMILib_CSharp();
            }
        }

        public bool SPMIConnectSlaves(int addresses)
        {
            lock (s_Mutex)
            {
                return CmodCommLib.SPMIConnectSlaves(addresses);
            }
        }

        public bool SPMIInitialize()
        {
            lock (s_Mutex)
            {
                return CmodCommLib.SPMIInitialize();
            }
        }

        public bool SPMIExists(int address)
        {
            lock (s_Mutex)
            {
                return CmodCommLib.SPMIExistSlave(address);
            }
        }

        /// <summary>
        /// Creates a connection to Cmod.
        /// </summary>
        /// <param name="cmod">Cmod type.</param>
        /// <param name="portIndex">Cmod port index.</param>
        public void ConnOpen(CMOD cmod, uint portIndex)
        {
            lock (s_Mutex)
            {
                // portIndex is unsigned, so the first test always holds. An FTDI library is
                // created only when none is installed, and one left by FTDIScan is kept.
                if ((portIndex >= 0) && CmodCommLib == null)
                    CmodCommLib = new CmodFTDILib_CSharp();

                // Logging handlers are attached before Connect runs. If Connect throws, the
                // exception leaves the lock and no later step runs, so no Connected event is
                // raised.
                cmodCommLibLogStart();

                CmodCommLib.Connect(cmod, portIndex);
            }

            ConnectionTimeStamp = DateTime.Now;

            IdentifyConnectedHWInfo(ConnectedCMODCPUName);

            connectSWireIF();
            ConnectI2CIF();
            ConnectSPIIF();

            // While ConnectionEventLock is held, this only records Connected as the pending event.
            notifyHandleConnectionStatusChanged(this.Connected);

            return;
        }

        /// <summary>
        /// Creates a connection to Cmod.
        /// </summary>
        /// <param name="cmod">Cmod type.</param>
        /// <param name="portIndex">Cmod port index.</param>
        /// <param name="addr">Cmod IP address.</param>
        /// <param name="port">Cmod port.</param>
        public void ConnOpen(CMOD cmod, uint portIndex, string addr, string port)
        {
            lock (s_Mutex)
            {
                if ((portIndex >= 0) && CmodCommLib == null)
                    CmodCommLib = new CmodSOCKETLib_CSharp();

                cmodCommLibLogStart();

                CmodCommLib.Connect(cmod, portIndex, addr, port);
            }

            ConnectionTimeStamp = DateTime.Now;

            IdentifyConnectedHWInfo(ConnectedCMODCPUName);

            connectSWireIF();
            ConnectI2CIF();
            ConnectSPIIF();

            notifyHandleConnectionStatusChanged(this.Connected);

            return;
        }

        /// <summary>
        /// Creates a connection to Cmod, using SPMI protocol.
        /// </summary>
        /// <param name="cmod">Cmod type.</param>
        public void ConnOpen(CMOD cmod)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    CmodCommLib = new CmodSPMILib_CSharp();

                cmodCommLibLogStart();

                CmodCommLib.Connect(cmod);
            }

            ConnectionTimeStamp = DateTime.Now;

            IdentifyConnectedHWInfo(ConnectedCMODCPUName);

            connectSWireIF();
            ConnectI2CIF();
            ConnectSPIIF();

            notifyHandleConnectionStatusChanged(this.Connected);

            return;
        }

        /// <summary>
        /// Disconnects the connect port.
        /// </summary>
        public void ConnClose()
        {
            /// close SWire only if connection can be closed.
            notifyHandleConnectionStatusChanged(this.Disconnecting);

            // Disconnecting has already been raised or stored before any teardown, so its handlers
            // still see the open link.
            disconnectSWireIF();

            disconnectGPIOIF();

            // HWInfo is cleared even when no library is installed; the early return below then
            // skips the Disconnected event.
            HWInfo = null;

            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return;

                // The library is disconnected, then logging is detached, then the object is
                // dropped; cmodCommLibLogStop needs CmodCommLib still set.
                CmodCommLib.Disconnect();

                cmodCommLibLogStop();

                CmodCommLib = null;
            }

            notifyHandleConnectionStatusChanged(this.Disconnected);

            return;
        }
    }
    #endregion
}
