/*
 * Exposes the SPMI host operations to COM clients through a thin wrapper whose methods each
 * forward their arguments unchanged to static members of SPMIHostInterface and return its result
 * as is. Every wrapper shares one host, reached through SPMIHostInterface.GetInstance. A static
 * count of live wrappers, raised in the constructor and lowered in the finalizer, decides when
 * that shared host is disposed during collection. Some calls add fixed arguments that the COM
 * signatures do not expose.
 */
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ProtocolCoreModule
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach these
    /// members only through ICOMInterfaceSPMI.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("ProtocolCoreModule.SPMICOMInterface")]
    public class SPMICOMInterface : ICOMInterfaceSPMI, IDisposable
    {
        /// <summary>
        /// Shared by every instance and changed only through Interlocked, so constructors and
        /// finalizers on different threads keep the count exact.
        /// </summary>
        private static int liveWrappers;

        public SPMICOMInterface()
        {
            // Obtains the shared host before the count is raised; the returned instance is
            // discarded because every later call uses the static members.
            SPMIHostInterface.GetInstance();
            Interlocked.Increment(ref liveWrappers);
        }
        ~SPMICOMInterface()
        {
            // The host is shared, so it is disposed only when the last live wrapper is collected.
            if (Interlocked.Decrement(ref liveWrappers) == 0)
                Dispose();
        }
        public eResponseFlag EstablishConnection()
        {
            return SPMIHostInterface.EstablishConnection();
        }

        public eResponseFlag ReadTraceFile(string path)
        {
            return SPMIHostInterface.ReadTraceFile(path);
        }

        /// <summary>
        /// The two further host parameters are always passed as -1 here, so COM callers can set
        /// only the report path.
        /// </summary>
        public eResponseFlag GenerateReport(string rPath)
        {
            return SPMIHostInterface.GenerateReport(rPath, -1, -1);
        }

        public eResponseFlag AddNode(eNodeType nodeType, eDeviceType deviceType = eDeviceType.Internal, eTerminationType termination = eTerminationType.OFF, eMasterMode masterMode = eMasterMode.Sole, int MID = 0, byte UsId = 05, byte GsId_0 = 03, byte GsId_1 = 02, eAdressSpace addressSpace = eAdressSpace.Extended, byte pid = 0, int MfgID = 0)
        {
            return SPMIHostInterface.AddNode(nodeType, deviceType, termination, masterMode, MID, UsId, GsId_0, GsId_1, addressSpace, pid, MfgID);
        }

        public eResponseFlag ConfigureDutyCycle(int freq = 0, double volt = 1.8, int tCO = -1, int tDC = -1, int tIMG = -1, eImgRes imgRes = eImgRes.us)
        {
            return SPMIHostInterface.ConfigureDutyCycle(freq, volt, tCO, tDC, tIMG, imgRes);
        }

        public eResponseFlag SendMessageMaster(eCMDTYPE command, int SlaveAddress, byte MasterID, byte byteCount, int RegAddress, byte[] data, bool cmdPar = false, bool dataPar = false, bool addrParity = false)
        {
            return SPMIHostInterface.SendMessageMaster(command, SlaveAddress, MasterID, byteCount, RegAddress, data, cmdPar, dataPar, addrParity);
        }

        /// <summary>
        /// The slave response method exposes fewer options than the host call it forwards to.
        /// </summary>
        public eResponseFlag SendMessageSlave(eSlaveType response, eCMDTYPE command, int SlaveAddress, byte MasterID, byte node, byte byteCount, int RegAddress, byte[] data, bool cmdPar = false, bool dataPar = false, bool addrParity = false, bool hasDataParity = false)
        {
            // The three trailing host arguments are always false from this wrapper.
            return SPMIHostInterface.SendMessageSlave(response, command, SlaveAddress, MasterID, node, byteCount, RegAddress, data, cmdPar, dataPar, addrParity, hasDataParity, false, false, false);
        }
        public eResponseFlag ChangeVoltage(eVoltageLevel volt)
        {
            return SPMIHostInterface.ChangeVoltage(volt);
        }

        public eResponseFlag VersionSwitch(eVersion version)
        {
            return SPMIHostInterface.VersionSwitch(version);
        }

        public eResponseFlag RemoveDevice(byte nodeID)
        {
            return SPMIHostInterface.RemoveDevice(nodeID);
        }

        public eResponseFlag ResetSlave()
        {
            return SPMIHostInterface.ResetSlaveDevice();
        }

        /// <summary>
        /// Returns the host's array directly, with no filtering or copying in this layer.
        /// </summary>
        public NodeStructure[] GetDeviceList(eNodeType nodeType)
        {
            return SPMIHostInterface.GetDeviceList(nodeType);
        }
        public eResponseFlag RemoveAllDevice()
        {
            return SPMIHostInterface.RemoveAllDevice();
        }

        public eResponseFlag StartCapture(bool issaveTrace = false)
        {
            // Starts capture with an empty string and three null arguments, so COM callers control
            // only whether the trace is saved.
            return SPMIHostInterface.StartCapture(issaveTrace, string.Empty, null, null, null);
        }

        public eResponseFlag StopCapture()
        {
            return SPMIHostInterface.StopCapture(); 
        }

        public eResponseFlag LoadMasterScript(string filePath)
        {
            return SPMIHostInterface.LoadMasterScript(filePath);
        }

        public eResponseFlag LoadSlaveScript(string filePath, byte nodeID)
        {
            return SPMIHostInterface.LoadSlaveScript(filePath, nodeID);
        }

        public eResponseFlag SendMasterScript(IScript[] scriptList)
        {
            return SPMIHostInterface.SendMasterScript(scriptList);
        }

        public eResponseFlag SendSlaveScript(IScript[] scriptList, byte nodeID)
        {
            return SPMIHostInterface.SendSlaveScript(scriptList, nodeID);
        }

        public eResponseFlag ResetAll()
        {
            return SPMIHostInterface.ResetAll();
        }

        public eResponseFlag ClearResult()
        {
            return SPMIHostInterface.ClearResult();
        }

        public string GetResponseDescription(eResponseFlag response)
        {
            return SPMIHostInterface.GetResponseDescription(response);
        }
        /// <summary>
        /// Disposes the shared host instance that every wrapper forwards to, not state owned by
        /// this object. Calling it does not change the live-wrapper count, and the finalizer calls
        /// it when that count reaches zero.
        /// </summary>
        public void Dispose()
        {
            SPMIHostInterface.GetInstance().Dispose();
        }
    }
}
