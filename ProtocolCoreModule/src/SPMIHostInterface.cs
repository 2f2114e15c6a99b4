/*
 * Drives a hardware protocol analyser and exerciser through static methods that share one live
 * module, one report generator and one result holder. The constructor creates those three objects
 * and connects. Until GetInstance or the constructor has run once, the static fields are null and
 * every call that touches them throws. Most commands check SessionConfiguration.ConnectionStatus
 * first and return Connection_Fail when it is false. Master messages from SendMessageMaster,
 * ConfigureDutyCycle and ConfigureMasterArbitration wait in a shared queue until SendMessage
 * converts and sends them as one batch, while slave messages are converted and sent at once.
 * Captured frames are read back from the result holder, with each timestamp taken relative to the
 * holder's trigger time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using ProtocolCoreModule.Model;
using ProtocolCoreModule.Structure;
using ProdigyCaptureTrayApplication.ViewModel;
using System.Collections.ObjectModel;
using ProtocolCoreModule.Interface;
using System.IO.Ports;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Threading;
using ProtocolCoreModule.Handler;

namespace ProtocolCoreModule
{
    /// <summary>
    /// Instances matter only for construction and disposal. Each run of the public constructor
    /// replaces the shared static module, report generator and result holder, and every static
    /// method uses whichever objects were created last.
    /// </summary>
    public sealed class SPMIHostInterface : IDisposable
    {
        /// <summary>
        /// Every method that talks to the hardware goes through this module, including capture,
        /// reset, exerciser packets, buffer access, trace replay and waveform reads.
        /// </summary>
        private static LiveModule liveModule;
        private static ReportGenerator report;
        private static SPMIHostInterface _instance;
        /// <summary>
        /// Changed only by VersionSwitch, and only while the connection flag is set.
        /// </summary>
        public static eVersion Version = eVersion.one;
        public static bool IsPICSMode = false;
        public static bool IsMasterScript = false;
        public static bool IsSlaveScript = false;
        public static bool IsRCSScript = false;
        private static ResultHolder resultHolder = null;
        /// <summary>
        /// Queue of master-side scripts. SendMessageMaster, ConfigureDutyCycle and
        /// ConfigureMasterArbitration append to it in call order. SendMessage sends the whole list
        /// in that order and then empties it.
        /// </summary>
        private static List<IScript> masterMsgList = new List<IScript>();
        public static bool reset = false;

        /// <summary>
        /// Stays null unless the API setting was on at construction, which is why Dispose tests it
        /// before use.
        /// </summary>
        private ProdigyCaptureTrayViewModel captureDataContext = null;

        static bool _connectionStatus = false;
        /// <summary>
        /// The result holder comes from its own GetInstance, so it is shared, while the module and
        /// report generator are new objects on each construction.
        /// </summary>
        public SPMIHostInterface()
        {
            liveModule = new LiveModule();
            report = new ReportGenerator();
            resultHolder = ResultHolder.GetInstance();

            if (SessionConfiguration.isAPIEnabled)
            {
                captureDataContext = new ProdigyCaptureTrayViewModel();
                captureDataContext.Capture.Dispose();
            }
            // Runs after the module, report generator and result holder all exist. The connection
            // state that later calls depend on is read through EstablishConnection.
            liveModule.Connect();
        }

        #region Helper Methods
        /// <summary>
        /// Asks the module for the live link state and records it in currentState. The module sets
        /// ConnectionStatus, which is what the other methods check.
        /// </summary>
        public static eResponseFlag EstablishConnection()
        {
            if (liveModule.CheckConnectionStatus())
            {
                SessionConfiguration.currentState = eCurrentState.Connection_Success;
                return eResponseFlag.Success;
            }
            else
            {
                SessionConfiguration.currentState = eCurrentState.Connection_Failed;
                return eResponseFlag.Connection_Fail;
            }
        }

        /// <summary>
        /// Has no connection check and reports Success whatever the configuration layer does.
        /// </summary>
        public static eResponseFlag ClearAllDevices()
        {
            DeviceConfiguration.ClearAllDevices();
            return eResponseFlag.Success;
        }

        public static bool GetConnectionStatus()
        {
            return SessionConfiguration.ConnectionStatus;
        }

        public static eCurrentState GetCurrentState()
        {
            return SessionConfiguration.currentState;
        }

        /// <summary>
        /// Builds a node description and registers it through AddDevice. Numeric IDs are stored as
        /// upper-case hex text with no padding, so MID 26 becomes "1A" and UsId 5 becomes "5". The
        /// default master mode is Sole, so MID is recorded only when masterMode is Multiple, and
        /// the three slave IDs only for SPMI_Slave nodes. The ID that AddDevice assigns is
        /// discarded; only the response flag is returned.
        /// </summary>
        public static eResponseFlag AddNode(eNodeType nodeType,
            eDeviceType deviceType = eDeviceType.Internal, eTerminationType termination = eTerminationType.OFF,
            eMasterMode masterMode = eMasterMode.Sole, int MID = 0x0, byte UsId = 0x5, byte GsId_0 = 0x3, byte GsId_1 = 0x2,
            eAdressSpace addressSpace = eAdressSpace.Extended, byte pid = 0x0, int MfgID = 0x0)
        {
            byte NodeID;
            NodeStructure node = new NodeStructure();
            node.NodeType = nodeType;
            node.DeviceType = deviceType;
            node.Termination = termination;
            node.MasterMode = masterMode;
            if (masterMode == eMasterMode.Multiple)
                node.MID = MID.ToString("X");

            if (nodeType == eNodeType.SPMI_Slave)
            {
                node.UsId = UsId.ToString("X");
                node.GsId_0 = GsId_0.ToString("X");
                node.GsId_1 = GsId_1.ToString("X");
            }
            node.AddresSpace = addressSpace;
            node.PID = pid.ToString("X");
            // The state is set to Device_Configured before the add is attempted, so it stays set
            // even when AddDevice then returns Connection_Fail.
            SessionConfiguration.currentState = eCurrentState.Device_Configured;

            return AddDevice(node, out NodeID);
        }

        /// <summary>
        /// When disconnected, nodeID is forced to 0 because an out parameter must be assigned on
        /// every path.
        /// </summary>
        public static eResponseFlag AddDevice(NodeStructure node, out byte nodeID)
        {
            if(SessionConfiguration.ConnectionStatus)
                return DeviceConfiguration.addDeviceMethod(node, out nodeID);

            nodeID = 0x0;
            return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterward. This is
        /// what fills the static fields that the other methods need.
        /// </summary>
        public static SPMIHostInterface GetInstance()
        {
            if (_instance == null)
                _instance = new SPMIHostInterface();
            return _instance;
        }

        /// <summary>
        /// Returns only the newest frame, the last item in the collection. An empty collection
        /// yields a default SPMIFrame with none of the fields below filled in.
        /// </summary>
        public static SPMIFrame GetResults()
        {
            SPMIFrame Decode_Frame = new SPMIFrame();
            int FrameCount = resultHolder.FrameCollection.Count;
            if (FrameCount == 0)
                return Decode_Frame;

            // Timestamps are relative to the trigger: a frame at 12.5 with trigger time 10.0
            // reports 2.5.
            FrameStructure frameStructure = resultHolder.FrameCollection[FrameCount - 1];
            double triggerTime = resultHolder.TriggerTime;
            // A null Address or Data becomes an empty array, but an empty ErrorType list becomes
            // null. Callers must handle both forms.
            Decode_Frame = new SPMIFrame()
            {
                Timestamp = frameStructure.TimeStamp - triggerTime,
                SlaveId = frameStructure.SlaveId,
                RegAddress = frameStructure.IntAddress,
                CMDValue = frameStructure.Command.Value,
                CMDName = frameStructure.Command.CmdType,
                CMDParity = frameStructure.Command.Parity,
                CMDAckNackType = frameStructure.Command.AckNackType,
                ByteCount = frameStructure.ByteCount,
                AddressValueList = frameStructure.Address != null ? frameStructure.Address.ToList().Select(x => x.Value).ToArray() : new byte[0],
                AddrParityList = frameStructure.Address != null ? frameStructure.Address.ToList().Select(x => x.Parity).ToArray() : new byte[0],
                DataValueList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.Value).ToArray() : new byte[0],
                DataParityList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.Parity).ToArray() : new byte[0],
                DataAckNackTypeList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.AckNackType).ToArray() : new eAcknowledgeType[0],
                ErrorTypeList = frameStructure.ErrorType.Count > 0 ? frameStructure.ErrorType.ToArray() : null,
                Frequency = frameStructure.Frequency,
                SlaveIdRCS = frameStructure.SlaveIdRCS,
                MID = frameStructure.MID,
                MPL = frameStructure.MPL,
                MID_TBO = frameStructure.MID_TBO,
                MPL_TBO = frameStructure.MPL_TBO,
                HasA_bit = frameStructure.HasA_bit,
                HasC_bit = frameStructure.HasC_bit,
                HasSr_bit = frameStructure.HasSr_bit
            };
            return Decode_Frame;
        }

        /// <summary>
        /// Converts every stored frame in collection order, using the same field mapping as
        /// GetResults. An empty collection gives an empty array, not null.
        /// </summary>
        public static SPMIFrame[] GetAllResults()
        {
            List<SPMIFrame> DecodeFrame = new List<SPMIFrame>();
            if (resultHolder.FrameCollection.Count == 0)
                return DecodeFrame.ToArray();

            ObservableCollection<FrameStructure> colFrame = resultHolder.FrameCollection;
            double triggerTime = resultHolder.TriggerTime;
            // Iterates the live collection directly. Its enumerator throws if frames are added or
            // removed during the loop.
            foreach (FrameStructure frameStructure in colFrame)
            {
                DecodeFrame.Add(new SPMIFrame()
                {
                    Timestamp = frameStructure.TimeStamp - triggerTime,
                    SlaveId = frameStructure.SlaveId,
                    RegAddress = frameStructure.IntAddress,
                    CMDValue = frameStructure.Command.Value,
                    CMDName = frameStructure.Command.CmdType,
                    CMDParity = frameStructure.Command.Parity,
                    CMDAckNackType = frameStructure.Command.AckNackType,
                    ByteCount = frameStructure.ByteCount,
                    AddressValueList = frameStructure.Address != null ? frameStructure.Address.ToList().Select(x => x.Value).ToArray() : new byte[0],
                    AddrParityList = frameStructure.Address != null ? frameStructure.Address.ToList().Select(x => x.Parity).ToArray() : new byte[0],
                    DataValueList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.Value).ToArray() : new byte[0],
                    DataParityList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.Parity).ToArray() : new byte[0],
                    DataAckNackTypeList = frameStructure.Data != null ? frameStructure.Data.ToList().Select(x => x.AckNackType).ToArray() : new eAcknowledgeType[0],
                    ErrorTypeList = frameStructure.ErrorType.Count > 0 ? frameStructure.ErrorType.ToArray() : null,
                    Frequency = frameStructure.Frequency,
                    SlaveIdRCS = frameStructure.SlaveIdRCS,
                    MID = frameStructure.MID,
                    MPL = frameStructure.MPL,
                    MID_TBO = frameStructure.MID_TBO,
                    MPL_TBO = frameStructure.MPL_TBO,
                    HasA_bit = frameStructure.HasA_bit,
                    HasC_bit = frameStructure.HasC_bit,
                    HasSr_bit = frameStructure.HasSr_bit
                });
            }

            return DecodeFrame.ToArray();
        }

        /// <summary>
        /// Works out how many bytes a write sends. EXT_REG_WRITE adds 1 to the data count, so 3
        /// data bytes give 4. EXT_REG_WRITE_LONG adds 2, so 3 give 5. REG_ZERO_WRITE, REG_WRITE and
        /// MASTER_WRITE return fixed counts whatever the data length. NO_RESPONSE and every other
        /// command return 0.
        /// </summary>
        private static byte GetWriteDataCount(eCMDTYPE commmand, int DataCount)
        {
            int writeCount = DataCount;
            switch (commmand)
            {
                case eCMDTYPE.EXT_REG_WRITE:
                    return (byte)(writeCount + 1);
                case eCMDTYPE.EXT_REG_WRITE_LONG:
                    return (byte)(writeCount + 2);
                case eCMDTYPE.REG_ZERO_WRITE:
                    return 1;
                case eCMDTYPE.NO_RESPONSE:
                    return 0;
                case eCMDTYPE.REG_WRITE:
                    return (byte)4;
                case eCMDTYPE.MASTER_WRITE:
                    return (byte)2;
                default:
                    return (byte)0x0;
            }
        }

        /// <summary>
        /// Has no connection check and passes the configuration layer's array straight through.
        /// </summary>
        public static NodeStructure[] GetDeviceList(eNodeType nodeType)
        {
            return DeviceConfiguration.GetNodeList(nodeType);
        }
        #endregion

        #region Device
        /// <summary>
        /// Like the other device commands, does nothing and returns Connection_Fail while the
        /// connection flag is false.
        /// </summary>
        public static eResponseFlag RemoveDevice(byte nodeID)
        {
            if (SessionConfiguration.ConnectionStatus)
                return DeviceConfiguration.removeDeviceMethod(nodeID);
            else
                return eResponseFlag.Connection_Fail;
        }

        public static eResponseFlag RemoveAllDevice()
        {
            if (SessionConfiguration.ConnectionStatus)
                return DeviceConfiguration.removeAllDeviceMethod();
            else
                return eResponseFlag.Connection_Fail;
        }

        public static eResponseFlag ResetSlaveDevice()
        {
            if (SessionConfiguration.ConnectionStatus)
                return DeviceConfiguration.reSetSPMISlave();
            else
                return eResponseFlag.Connection_Fail;
        }

        #endregion

        /// <summary>
        /// Returns Success as soon as the background task is queued, before capture has started.
        /// currentState becomes Capture_Started only after liveModule.StartCapture returns on that
        /// task, and an exception there is not reported to the caller.
        /// </summary>
        public static eResponseFlag StartCapture(bool isSaveTrace = false, string path = "",
            byte[] triggerBytes = null, byte[] simpleTrigger = null, byte[] advancedTriggger = null)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                if (!SessionConfiguration.IsDecodeActive)
                {
                    // The trigger arrays and path are captured by the lambda and handed to the
                    // module unchanged, nulls included.
                    Task.Factory.StartNew(() =>
                    {
                        liveModule.StartCapture(isSaveTrace, path, triggerBytes, simpleTrigger, advancedTriggger);
                        SessionConfiguration.currentState = eCurrentState.Capture_Started;
                    });

                    return eResponseFlag.Success;
                }
                else
                    return eResponseFlag.Task_Busy; // device busy
            }
            else
                return eResponseFlag.Connection_Fail; // device not available
        }

        public static eResponseFlag StopCapture()
        {
            // Only a live decode can be stopped; an offline trace replay or an idle session
            // returns Invalid_Data.
            if (SessionConfiguration.IsDecodeActive && SessionConfiguration.SourceType == eSourceType.Live)
            {
                // As with StartCapture, Success means only that the stop was queued.
                // Capture_Stopped is set after Stopcapture returns on the task thread.
                Task.Factory.StartNew(() =>
                {
                    liveModule.Stopcapture();
                    SessionConfiguration.currentState = eCurrentState.Capture_Stopped;
                });
                return eResponseFlag.Success;
            }
            return eResponseFlag.Invalid_Data;
        }

        /// <summary>
        /// Changes only the static Version field. Nothing is sent to the hardware here.
        /// </summary>
        public static eResponseFlag VersionSwitch(eVersion version)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                Version = version;
                return eResponseFlag.Success;
            }
            return eResponseFlag.Connection_Fail;
        }

        #region Set_Get_Info

        /// <summary>
        /// Passes the enum level to the configuration layer when connected.
        /// </summary>
        public static eResponseFlag ChangeVoltage(eVoltageLevel volt)
        {
            if (SessionConfiguration.ConnectionStatus)
                return DeviceConfiguration.ChangeVoltageMethod(volt);
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Takes the analyser voltage as text and passes it unparsed to the configuration layer.
        /// </summary>
        public static eResponseFlag ChangeVoltageAnalyzer(string volt)
        {
            if (SessionConfiguration.ConnectionStatus )
                return DeviceConfiguration.ChangeVoltageAnalyzerMethod(volt);
            else
                return eResponseFlag.Connection_Fail;
        }
        #endregion

        /// <summary>
        /// The file check comes before the connection check, so a missing file gives File_Not_Exist
        /// even while disconnected.
        /// </summary>
        public static eResponseFlag LoadMasterScript(string filePath)
        {
            if (File.Exists(filePath))
            {
                if (SessionConfiguration.ConnectionStatus)
                {
                    // Wait blocks the caller until the script is sent. Read and translation errors
                    // are dropped inside the task; a packet the analyser does not take gives
                    // Connection_Fail.
                    eResponseFlag response = eResponseFlag.Success;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            StreamReader sr = new StreamReader(filePath);
                            string content = sr.ReadToEnd();
                            sr.Close();
                            MasterScriptTranslator masterScriptTranslator = new MasterScriptTranslator();

                            // Text is parsed into script packets, and those are turned into
                            // hardware byte packets. An empty result sends nothing but still
                            // returns Success.
                            List<byte[]> buffer = HardwareFactoryConverter.GetMasterScriptBytes(masterScriptTranslator.GetPacketsFromText(content).ToArray());

                            if (buffer.Count > 0)
                                liveModule.SendExerciserPacket(buffer);
                        }
                        catch (ProdigyFramework.AppException)
                        {
                            // The local response is written on the task thread and read after Wait
                            // returns, so the caller sees this value.
                            response = eResponseFlag.Connection_Fail;
                        }
                        catch
                        { }
                    }).Wait();
                    return response;
                }
                else
                    return eResponseFlag.Connection_Fail;
            }
            else
                return eResponseFlag.File_Not_Exist;
        }

        /// <summary>
        /// Same flow as LoadMasterScript, but the packets are built for the given nodeID. Wait
        /// blocks until sending ends. A ProdigyFramework.AppException gives Connection_Fail; any
        /// other read or translation error is dropped, and the result stays Success.
        /// </summary>
        public static eResponseFlag LoadSlaveScript(string filePath, byte nodeID)
        {
            if (File.Exists(filePath))
            {
                if (SessionConfiguration.ConnectionStatus)
                {
                    eResponseFlag response = eResponseFlag.Success;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            StreamReader sr = new StreamReader(filePath);
                            string content = sr.ReadToEnd();
                            sr.Close();
                            SlaveScriptTranslator slaveScriptTranslator = new SlaveScriptTranslator();

                            // nodeID is passed to the converter, so the same script text can
                            // produce different packets for different nodes.
                            List<byte[]> buffer = HardwareFactoryConverter.GetSlaveScriptBytes(slaveScriptTranslator.GetPacketsFromText(content).ToArray(), nodeID);

                            if (buffer.Count > 0)
                                liveModule.SendExerciserPacket(buffer);
                        }
                        catch (ProdigyFramework.AppException)
                        {
                            response = eResponseFlag.Connection_Fail;
                        }
                        catch
                        { }
                    }).Wait();
                    return response;
                }
                else
                    return eResponseFlag.Connection_Fail;
            }
            else
                return eResponseFlag.File_Not_Exist;
        }

        #region Script_Messages
        /// <summary>
        /// Unlike SendSlaveScript, this converts and sends on the caller's thread. It returns
        /// Success even when conversion yields no packets.
        /// </summary>
        public static eResponseFlag SendMasterScript(IScript[] scriptList)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                List<byte[]> buffer = HardwareFactoryConverter.GetMasterScriptBytes(scriptList);
                if (buffer.Count > 0)
                    liveModule.SendExerciserPacket(buffer);
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Flushes the queue built by SendMessageMaster and the Configure methods. The list is
        /// cleared only after SendMasterScript returns, so an exception during sending leaves the
        /// messages queued. An empty queue sends nothing and still returns Success.
        /// </summary>
        public static eResponseFlag SendMessage()
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                if (masterMsgList.Count > 0)
                {
                    // The flag from SendMasterScript is ignored; the connection was already
                    // checked above.
                    SendMasterScript(masterMsgList.ToArray());
                    masterMsgList.Clear();
                }
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Builds one master message and queues it in masterMsgList without sending it. For write
        /// commands with a nonzero byteCount, data must hold byteCount + 1 bytes: byteCount 2 needs
        /// 3 bytes, otherwise ByteCount_Mismatch. Null data on a write gives Invalid_Data. Read
        /// commands instead record byteCount + 1 as the expected data count, and Convert.ToByte
        /// throws OverflowException when byteCount is 255, because 256 does not fit.
        /// </summary>
        public static eResponseFlag SendMessageMaster(eCMDTYPE command, int SlaveAddress, byte MasterID, byte byteCount,
            int RegAddress, byte[] data, bool cmdPar = false, bool dataPar = false, bool addrParity = false)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                MasterMessageCreator masterMessage = new MasterMessageCreator();
                masterMessage.CommandType = command;
                masterMessage.RegAddress = RegAddress;
                masterMessage.ByteCount = byteCount;
                // Whether the command counts as a write comes from the protocol table, looked up
                // by the enum's integer value.
                masterMessage.TransferType = ProtocolInfoRepository.GetCommandInfo((int)masterMessage.CommandType).TransferType;
                if (masterMessage.TransferType == eTransferType.Write)
                {
                    // A byteCount of 0 skips the length check, so any non-null array of any length
                    // is accepted.
                    if (masterMessage.ByteCount != 0 && data != null && data.Count() != masterMessage.ByteCount + 1)
                        return eResponseFlag.ByteCount_Mismatch;
                    if (data == null)
                        return eResponseFlag.Invalid_Data;
                    masterMessage.Data = data.ToList();
                }
                else
                    masterMessage.DataCount = Convert.ToByte(byteCount + 1);

                masterMessage.DataParity = dataPar;
                masterMessage.CommandParity = cmdPar;
                masterMessage.AddressParity = addrParity;
                // Any requested parity flag marks the message as carrying a deliberate error.
                if (dataPar | cmdPar | addrParity)
                    masterMessage.HasError = true;

                // Null data counts as 0 bytes, so commands with a fixed count still get their
                // fixed value.
                masterMessage.DataWriteCount = GetWriteDataCount(command, data != null ? data.Count() : 0);
                // Packs the slave address, master ID, command and count or address into the
                // command word.
                masterMessage.Command = GetCommandFrame(SlaveAddress, MasterID, command, byteCount, RegAddress, data);
                masterMsgList.Add(masterMessage);
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Returns Connection_Fail while disconnected, Invalid_Data for null data, and Success
        /// otherwise.
        /// </summary>
        public static eResponseFlag SendRegisterAccess(int RegAddress, byte[] data)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                SlaveMessageCreator slaveMessage = new SlaveMessageCreator();
                slaveMessage.HasRegAddrAccess = true;
                slaveMessage.RegAddress = RegAddress;
                if (data == null)
                    return eResponseFlag.Invalid_Data;
                slaveMessage.Data = data.ToList();
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Builds one slave response and sends it straight away through SendSlaveScript on a
        /// background task. The response type and the A, Sr, data-parity and false-arbitration
        /// flags are always set. Command fields are filled only in a slave-initiated request
        /// set-up: at least one master in Multiple mode, at least one SPMI slave, response type
        /// Request and no false arbitration. In every other case command, byteCount and data are
        /// ignored.
        /// </summary>
        public static eResponseFlag SendMessageSlave(eSlaveType response, eCMDTYPE command, int SlaveAddress, byte MasterID, byte node,
            byte byteCount, int RegAddress, byte[] data, bool cmdPar = false, bool dataPar = false, bool addrParity = false,
            bool hasDataParity = false, bool hasAbit = false, bool hasSrBit = false, bool hasFalseArbitration = false)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                SlaveMessageCreator slaveMessage = new SlaveMessageCreator();
                slaveMessage.ResponseType = response;
                slaveMessage.HasDataParity = hasDataParity;
                slaveMessage.A_bit = hasAbit;
                slaveMessage.Sr_bit = hasSrBit;
                slaveMessage.FalseArbitration = hasFalseArbitration;

                // Queries the device lists again on every call, so the branch follows the
                // configuration at the moment of sending.
                if (GetDeviceList(eNodeType.Master).Where(x => x.MasterMode == eMasterMode.Multiple).Count() > 0
                    && GetDeviceList(eNodeType.SPMI_Slave).Count() > 0
                    && response == eSlaveType.Request && !hasFalseArbitration)
                {
                    slaveMessage.CommandType = command;
                    slaveMessage.RegAddress = RegAddress;
                    slaveMessage.ByteCount = byteCount;
                    slaveMessage.TransferType = ProtocolInfoRepository.GetCommandInfo((int)slaveMessage.CommandType).TransferType;
                    // Write requests need non-null data, but unlike the master path there is no
                    // byte-count length check here.
                    if (slaveMessage.TransferType == eTransferType.Write)
                    {
                        if (data == null)
                            return eResponseFlag.Invalid_Data;
                        slaveMessage.Data = data.ToList();
                    }
                    else
                        slaveMessage.DataCount = Convert.ToByte(byteCount + 1);

                    slaveMessage.DataParity = dataPar;
                    slaveMessage.CommandParity = cmdPar;
                    slaveMessage.AddressParity = addrParity;
                    if (dataPar | cmdPar | addrParity)
                        slaveMessage.HasError = true;

                    slaveMessage.DataWriteCount = GetWriteDataCount(command, data != null ? data.Count() : 0);
                    slaveMessage.Command = GetCommandFrame(SlaveAddress, MasterID, command, byteCount, RegAddress, data);
                }
                // Set outside the branch so that responses which skipped it still carry the
                // register address.
                slaveMessage.RegAddress = RegAddress;
                // The flag SendSlaveScript returns is ignored; Success is reported once the send
                // is queued.
                SendSlaveScript(new IScript[] { slaveMessage }, node);
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Sends a voltage setting to a node only when an external low-speed device is configured,
        /// and returns Trace_Invalid otherwise. Masters are searched first. Slaves are searched
        /// only when no master exists at all. So one internal master plus one external low-speed
        /// slave still gives Trace_Invalid, because the master list is not empty.
        /// </summary>
        public static eResponseFlag SendSlaveVoltage(double volt, byte node)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                SysCreator sysCreator = new SysCreator();
                bool hasLowSpeedDevice = false;
                var nodeList = GetDeviceList(eNodeType.Master);
                if (nodeList.Count() > 0)
                {
                    foreach (var data in nodeList)
                    {
                        if (data.DeviceType == eDeviceType.External && data.VoltLevel == eVoltageLevel.low_speed)
                        {
                            hasLowSpeedDevice = true;
                            break;
                        }
                    }
                }
                else
                {
                    var nodeList1 = GetDeviceList(eNodeType.SPMI_Slave);
                    if (nodeList1.Count() != 0)
                    {
                        foreach (var data in nodeList1)
                        {
                            if (data.DeviceType == eDeviceType.External && data.VoltLevel == eVoltageLevel.low_speed)
                            {
                                hasLowSpeedDevice = true;
                                break;
                            }
                        }
                    }
                }

                if (hasLowSpeedDevice)
                {
                    sysCreator.Volt = volt;
                    SendSlaveScript(new IScript[] { sysCreator }, node);
                    return eResponseFlag.Success;
                }
                return eResponseFlag.Trace_Invalid;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Conversion and sending run on a background task. Success is returned before either
        /// happens, and errors inside the task are not reported.
        /// </summary>
        public static eResponseFlag SendSlaveScript(IScript[] scriptList, byte nodeID)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                Task.Factory.StartNew(() =>
                {
                    List<byte[]> buffer = HardwareFactoryConverter.GetSlaveScriptBytes(scriptList, nodeID);
                    if (buffer.Count > 0)
                        liveModule.SendExerciserPacket(buffer);
                });
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Has no connection check. The -1 defaults for startIndex and stopIndex are passed to the
        /// report generator unchanged, along with a fixed false flag.
        /// </summary>
        public static eResponseFlag GenerateReport(string path, int startIndex = -1, int stopIndex = -1)
        {
            return report.GenerateReport(path, false, startIndex, stopIndex);
        }

        /// <summary>
        /// Packs the command word: the slave or master ID goes in bits 8 and up, and the low byte
        /// is the protocol command ID ORed with a count, address or data field. For EXT_REG_WRITE
        /// with slave 0x15 and byteCount 3, the slave is masked to 5, giving 0x500 | cmdId | 3.
        /// </summary>
        private static int GetCommandFrame(int SlaveAddress, byte MID, eCMDTYPE command, byte bytecount,
            int RegAddress, byte[] Data)
        {
            var commandMask = 0;
            var theCommand = command;
            var iCommand = ProtocolInfoRepository.GetCmdId((int)theCommand);

            switch (theCommand)
            {
                case eCMDTYPE.EXT_REG_WRITE:
                case eCMDTYPE.EXT_REG_READ:
                    // The byte count is kept to 4 bits here, so 0x13 contributes 3. The long forms
                    // below keep only 3 bits.
                    commandMask = ((SlaveAddress & 0xF) << 8) | ((iCommand | (Convert.ToByte(bytecount) & 0xF)));
                    break;
                case eCMDTYPE.EXT_REG_WRITE_LONG:
                case eCMDTYPE.EXT_REG_READ_LONG:
                    commandMask = ((SlaveAddress & 0xF) << 8) | ((iCommand | (Convert.ToByte(bytecount) & 0x7)));
                    break;
                case eCMDTYPE.REG_READ:
                case eCMDTYPE.REG_WRITE:
                    // The register address is kept to 5 bits, 0–31, so 0x25 contributes 0x05.
                    commandMask = ((((SlaveAddress & 0xF) << 8) | (iCommand) | (RegAddress & 31))) ;
                    break;
                case eCMDTYPE.REG_ZERO_WRITE:
                    int data = 0;
                    if (Data != null && Data.Count() > 0)
                        data = Data[0];
                    // The value written is the first data byte cut to 7 bits (0 when data is null
                    // or empty), so 0xC5 contributes 0x45. The slave address is not masked here,
                    // so 0x15 lands as 0x1500.
                    commandMask = ((SlaveAddress << 8) | (iCommand) | (data & 0x7F));
                    break;
                case eCMDTYPE.MASTER_READ:
                case eCMDTYPE.MASTER_WRITE:
                case eCMDTYPE.DDB_MA_R:
                    // Only the two low bits of the master ID survive: MID 6 gives 2, placed as
                    // 0x200. The command ID is kept to 8 bits.
                    commandMask = (((((0 | MID) & 0x3) & 0xF) << 8) | (iCommand & 0xFF));
                    break;

                case eCMDTYPE.TRFR_BUS_OWNERSHIP:
                    // The bus ownership transfer carries no address field, only the command ID.
                    commandMask = iCommand;
                    break;

                default:
                    // Other commands combine the unmasked slave address with the command ID.
                    commandMask = ((SlaveAddress << 8) | (iCommand));
                    break;
            }

            return commandMask;
        }
        #endregion

        #region Reset

        /// <summary>
        /// Refuses with Task_Busy while a decode is active. After the module reset, the connection
        /// flag is cleared. Every gated command then returns Connection_Fail until something sets
        /// the flag true again, such as the module check in EstablishConnection.
        /// </summary>
        public static eResponseFlag ResetAll()
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                if (!SessionConfiguration.IsDecodeActive)
                {
                    liveModule.ExecuteReset();
                    SessionConfiguration.currentState = eCurrentState.Reset_All;
                    SessionConfiguration.ConnectionStatus = false;
                    return eResponseFlag.Success;
                }
                else
                    return eResponseFlag.Task_Busy;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        #endregion

        /// <summary>
        /// Has no connection or busy check. It empties the result holder and clears the waveform
        /// first-dump flag, so the next dump is treated as the first.
        /// </summary>
        public static eResponseFlag ClearResult()
        {
            resultHolder.Reset();
            SessionConfiguration.currentState = eCurrentState.Clear_All_Results;
            WaveformManager.isfirstDump = false;
            return eResponseFlag.Success;
        }

        #region Register_Access

        /// <summary>
        /// Forwards the write to the module and returns the module's own response flag.
        /// </summary>
        public static eResponseFlag BufferWrite(byte nodeID, byte[] data)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                return liveModule.BufferWrite(nodeID, data);
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Requests a buffer read, then polls ReadBufferEnable every 500 ms for up to 10 s. The
        /// flag is checked again after the wait: TimeOut_Error if it is still false, No_Result for
        /// a null or empty buffer. Otherwise the bytes are written as decimal values joined by
        /// dashes, so {1, 16, 255} becomes "1-16-255".
        /// </summary>
        public static eResponseFlag BufferViewExport(byte nodeID, int dataLength, eTransferType transfer, string filename)
        {
            if (SessionConfiguration.ConnectionStatus)
            {
                eResponseFlag response = liveModule.BufferRead(nodeID, dataLength, transfer);
                if (response == eResponseFlag.Success)
                {
                    Task.Factory.StartNew(() =>
                    {
                        while (!resultHolder.ReadBufferEnable)
                            Thread.Sleep(500);
                    }).Wait(10000);
                    if (resultHolder.ReadBufferEnable)
                    {
                        var array = resultHolder.ReadBufferData;
                        if (array == null || array.Count() == 0)
                            return eResponseFlag.No_Result;
                        try
                        {
                            // create file in given path and write result
                            StreamWriter sw = new StreamWriter(filename);
                            sw.Write(String.Join("-", array));
                            sw.Close();
                        }
                        catch
                        {
                            return eResponseFlag.File_Write_Fail;
                        }
                        return eResponseFlag.Success;
                    }
                    return eResponseFlag.TimeOut_Error;
                }
                else
                    return response;
            }
            else
                return eResponseFlag.Connection_Fail;
        }

        /// <summary>
        /// Same request-and-poll sequence as BufferViewExport. data stays null on every failure
        /// path. Unlike the export, an empty or null buffer still returns Success.
        /// </summary>
        public static eResponseFlag BufferRead(byte nodeID, int dataLength, eTransferType transfer, out byte[] data)
        {
            data = null;
            if (SessionConfiguration.ConnectionStatus)
            {
                eResponseFlag response = liveModule.BufferRead(nodeID, dataLength, transfer);
                if (response == eResponseFlag.Success)
                {
                    Task.Factory.StartNew(() =>
                    {
                        while (!resultHolder.ReadBufferEnable)
                            Thread.Sleep(500);
                    }).Wait(10000);
                    // The flag is checked again because Wait(10000) only stops waiting at the
                    // deadline; it does not say whether the flag was seen.
                    if (resultHolder.ReadBufferEnable)
                    {
                        data = resultHolder.ReadBufferData;
                        return eResponseFlag.Success;
                    }
                    return eResponseFlag.TimeOut_Error;
                }
                else
                    return response;
            }
            else
                return eResponseFlag.Connection_Fail;
        }
        #endregion

        /// <summary>
        /// Returns true without consulting any session state.
        /// </summary>
        public static bool IsAppInIdleState()
        {
            return true;
        }

        #region TraceAccess

        /// <summary>
        /// Switches the session to offline replay. It refuses with Task_Busy during a decode, and
        /// unlike the live commands it does not need a connection. The module is reset before the
        /// path and source type are stored, and the dump read's own flag is returned.
        /// </summary>
        public static eResponseFlag ReadTraceFile(string traceFilePath)
        {
            if (!SessionConfiguration.IsDecodeActive)
            {
                liveModule.ExecuteReset();
                SessionConfiguration.TraceFilePath = traceFilePath;
                SessionConfiguration.SourceType = eSourceType.Offline;
                return liveModule.StartReadFromDump();
            }
            else
                return eResponseFlag.Task_Busy;
        }

        #endregion
        
        /// <summary>
        /// Looks up the enum member by name through reflection and returns its Description text, or
        /// else the member name. A value with no matching member, such as (eResponseFlag)999, makes
        /// GetField return null and comes back as "999".
        /// </summary>
        public static string GetResponseDescription(eResponseFlag response)
        {
            var fi = response.GetType().GetField(response.ToString());
            if (null != fi)
            {
                var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attributes != null && attributes.Length > 0)
                    return attributes[0].Description;
                else
                    return response.ToString();
            }
            else
                return response.ToString();
        }

        #region ECR_Coverage_Repeat

        /// <summary>
        /// Forwards to the decoder's waveform manager with no connection check. The ref buffer and
        /// the same-dump flag are filled by ReadFile.
        /// </summary>
        public static bool RequestWaveformEdges(double startTimeStamp, double stopTimeStamp, bool Panleft, ref DiscreteWaveForm[] returnBuffer, ref bool isSameDump)
        {
            return liveModule.decoder.WfmManager.ReadFile(startTimeStamp, stopTimeStamp, Panleft, ref returnBuffer, ref isSameDump);
        }

        #endregion

        #region ScriptAPIs
        /// <summary>
        /// Builds a system settings message and queues it in masterMsgList; it is sent only by
        /// SendMessage. The voltage is applied only when an external low-speed device is found,
        /// searching masters first and slaves only when no master exists, as in SendSlaveVoltage.
        /// The -1 timing defaults are passed through unchanged.
        /// </summary>
        public static eResponseFlag ConfigureDutyCycle(int freq = 0, double volt = 1.8, int tCO = -1, int tDC = -1, int tIMG = -1, eImgRes imgRes = eImgRes.us)
        {
            try
            {
                if (SessionConfiguration.ConnectionStatus)
                {
                    Task.Factory.StartNew(() =>
                    {
                        SysCreator sysCreator = new SysCreator();
                        sysCreator.Freq = freq;

                        bool hasLowSpeedDevice = false;
                        var nodeList = SPMIHostInterface.GetDeviceList(eNodeType.Master);
                        if (nodeList.Count() > 0)
                        {
                            foreach (var data in nodeList)
                            {
                                if (data.DeviceType == eDeviceType.External && data.VoltLevel == eVoltageLevel.low_speed)
                                {
                                    hasLowSpeedDevice = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            var nodeList1 = SPMIHostInterface.GetDeviceList(eNodeType.SPMI_Slave);
                            if (nodeList1.Count() != 0)
                            {
                                foreach (var data in nodeList1)
                                {
                                    if (data.DeviceType == eDeviceType.External && data.VoltLevel == eVoltageLevel.low_speed)
                                    {
                                        hasLowSpeedDevice = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (hasLowSpeedDevice)
                            sysCreator.Volt = volt;

                        sysCreator.TCO = tCO;
                        sysCreator.tDC = tDC;
                        sysCreator.tIMG = tIMG;
                        sysCreator.ResImg = imgRes;

                        masterMsgList.Add(sysCreator);
                    }).Wait();
                    return eResponseFlag.Success;
                }
                else
                    return eResponseFlag.Connection_Fail;
            }
            catch
            {
                return eResponseFlag.Application_Exception;
            }
        }

        /// <param name="Primary">Determines whether the current master is configured to be primary (true) or secondary (false).</param>
        /// <param name="EnableMasterArb">Set to false to disable SPMI 2.1 master arbitration. Possible values: true, false.</param>
        /// <param name="MasterArbitration">Master Arbitration Method configured by the host. Possible values: Method1, Method2, Method3.</param>
        /// <param name="NonBOMReqTime">Time taken by the system to detect a non-BOM time between a secondary master requested bus idle and SCLK low.(Set to 0 if not applicable)</param>
        /// <param name="SClkReleaseTime">Time taken by the system to release the SCLK from when the primary master requested bus idle. (Set to 0 if not applicable)</param>
        /// <param name="ReadLatency">Time taken by the system to readback TRFR_BUS_OWNERSHIP from when the secondary master requests bus idle. (Set to 0 if not applicable)</param>
        /// <param name="ArbReqTime">Time for which TRFR_BUS_OWNERSHIP is held SDATA low by non-owner master. (Set to 0 if not applicable)</param>
        public static eResponseFlag ConfigureMasterArbitration(ePriority Primary = ePriority.Primary, bool EnableMasterArb = true,
                                        eMasterArbitration MasterArbitration = eMasterArbitration.Method1, int NonBOMReqTime = 0,
                                        int SClkReleaseTime = 0, int ArbReqTime = 0, int ReadLatency = 0)
        {
            // Queues an arbitration settings message for the next SendMessage. Method2 carries
            // only NonBOMReqTime and Method3 only SClkReleaseTime, so the other timing value is
            // dropped. When EnableMasterArb is false, no method flag is set, but the priority,
            // ArbReqTime and ReadLatency are still queued with HasMasterArbitration true.
            try
            {
                if (SessionConfiguration.ConnectionStatus)
                {
                    Task.Factory.StartNew(() =>
                    {
                        SysCreator sysCreator = new SysCreator();
                        sysCreator.HasMasterArbitration = true;
                        // Any priority other than Primary counts as secondary.
                        sysCreator.IsPrimary = Primary == ePriority.Primary ? true : false;
                        if (EnableMasterArb)
                        {
                            switch (MasterArbitration)
                            {
                                case eMasterArbitration.Method1:
                                    sysCreator.IsMethod1 = true;
                                    break;
                                case eMasterArbitration.Method2:
                                    sysCreator.IsMethod2 = true;
                                    sysCreator.NonBOMReqTime = NonBOMReqTime;
                                    break;
                                case eMasterArbitration.Method3:
                                    sysCreator.IsMethod3 = true;
                                    sysCreator.SClkReleaseTime = SClkReleaseTime;
                                    break;
                            }
                        }
                        sysCreator.ArbReqTime = ArbReqTime;
                        sysCreator.ReadLatency = ReadLatency;

                        masterMsgList.Add(sysCreator);
                    }).Wait();
                    return eResponseFlag.Success;
                }
                else
                    return eResponseFlag.Connection_Fail;
            }
            catch
            {
                return eResponseFlag.Application_Exception;
            }
        }
        #endregion

        /// <summary>
        /// Sends the license bytes only while connected. Otherwise it returns without any signal,
        /// since the method has no result.
        /// </summary>
        public static void GetLicensePacket(byte[] bytes)
        {
            if (SessionConfiguration.ConnectionStatus)
                liveModule.SendLicensePacket(bytes);
        }

        /// <summary>
        /// Closes the capture application through the shared static module, so it affects every
        /// user of the static methods, not only this instance.
        /// </summary>
        public void Dispose()
        {
            if (captureDataContext != null)
                captureDataContext.Capture.Dispose();
            liveModule.CloseCaptureApp();
        }

        /// <summary>
        /// Runs the same Dispose steps when the instance is collected.
        /// </summary>
        ~SPMIHostInterface()
        {
            Dispose();
        }

    }
}
