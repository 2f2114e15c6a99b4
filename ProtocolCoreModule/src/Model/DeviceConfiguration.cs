/*
 * Keeps the configured master and slave nodes in two shared static observable lists and turns each
 * change into hardware command packets. addDeviceMethod validates a node, assigns its id, stores
 * it and, for internal masters and all slaves, raises PublishModifiedDeviceConfig with an add
 * packet from HardwareFactoryConverter. The remove, remove-all, reset and voltage methods raise
 * the same event with their own packets. After each list change, except when an external master is
 * added, the new master and slave counts go to SessionConfiguration.GetMSCount. nodeCount carries
 * the id being assigned between steps of a call.
 */
using ProdigyFramework.Collections;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ProtocolCoreModule.Model
{
    /// <summary>
    /// App-wide static device state. Every hardware command is sent by invoking
    /// PublishModifiedDeviceConfig without a null check, so a handler must be subscribed before any
    /// add, remove, reset or voltage call; LiveModule.Connect subscribes the one that sends them.
    /// </summary>
    public static class DeviceConfiguration
    {
        #region Fields
        /// <summary>
        /// Holds masters only: id 0 for the single internal master and 17 upward for external ones.
        /// </summary>
        public static CustomObservableCollection<NodeStructure> masterNodeList = new CustomObservableCollection<NodeStructure>();
        /// <summary>
        /// Holds both SPMI and I2C slaves, with internal slaves at ids 1 to 2 and external slaves
        /// at 9 to 23.
        /// </summary>
        public static CustomObservableCollection<NodeStructure> slaveNodeList = new CustomObservableCollection<NodeStructure>();


        /// <summary>
        /// Working value for the id being assigned; internal master adds and removeAllDeviceMethod
        /// set it back to 0.
        /// </summary>
        static byte nodeCount = 0;
        static byte CurrentMaster = 255;
        public delegate void OnCommandSendEventHandler(List<byte[]> byteCollection);
        /// <summary>
        /// Every call in this class passes a list holding exactly one packet.
        /// </summary>
        public static event OnCommandSendEventHandler PublishModifiedDeviceConfig;

        /// <summary>
        /// Contains counter of added master devices 
        /// </summary>
        static int mastercount = 0;
        /// <summary>
        /// Contains counter of added slave devices 
        /// </summary>
        static int SlaveCount = 0;

        #endregion
        #region Device configurations

        /// <summary>
        /// Adds device details and return success/fail message
        /// </summary>
        /// <param name="NodeDetail"></param>
        /// <returns></returns>
        public static eResponseFlag addDeviceMethod(NodeStructure NodeDetail, out byte nodeID)
        {
            // nodeID stays 0 on every failure, and 0 is also the internal master's id, so callers
            // must check the returned flag.
            nodeID = 0;
            // The type test is on the incoming node, so only non-masters are checked against slave
            // UsIds, and a master may reuse a slave's UsId.
            if(slaveNodeList.Where(obj => obj.UsId == NodeDetail.UsId && NodeDetail.NodeType != eNodeType.Master).Count() > 0)
            {
                return eResponseFlag.Device_Err_Conflict;
            }

            // UsId is read as hex and must be 0 to F: "F" gives 15 and passes, "10" gives 16 and
            // fails. Masters are checked too, and text that is not hex makes Parse throw instead
            // of returning a flag.
            if (Int32.Parse(NodeDetail.UsId, NumberStyles.HexNumber, CultureInfo.CurrentCulture) > 15)
            {
                return eResponseFlag.Usid_Error;
            }
            
            // Two masters with the same MID conflict whatever their device types.
            if (masterNodeList.Where(obj => obj.MID == NodeDetail.MID && NodeDetail.NodeType == eNodeType.Master ).Count() > 0)
            {
                return eResponseFlag.Device_Err_Conflict;
            }
            switch (NodeDetail.NodeType)
            {
                case eNodeType.Master:
                    // The first master is always accepted; later ones only in Multiple mode while
                    // fewer than four are listed. With one master listed, a second Multiple master
                    // passes, but any other mode gets Device_Err_Max.
                    if (masterNodeList.Count == 0 || ((NodeDetail.MasterMode == eMasterMode.Multiple) && masterNodeList.Count < 4))
                    {

                        if (NodeDetail.DeviceType == eDeviceType.Internal)
                        {
                            // Only one internal master may exist, and it always takes id 0.
                            if (masterNodeList.Where(obj => obj.DeviceType == eDeviceType.Internal).Count() >= 1)
                            {
                                return eResponseFlag.Device_Err_Max;
                            }
                            nodeCount = 0;
                            NodeDetail.NodeId = nodeCount;
                        }
                        else
                        {
                            if (masterNodeList.Count() >= 4)
                            {
                                return eResponseFlag.Device_Err_Max;
                            }
                            // External masters get the lowest id from 17 upward that no listed
                            // master uses. For example, the first gets 17 and the second 18.
                            nodeCount = 17;
                            while (masterNodeList.Any(obj => obj.NodeId == nodeCount))
                            {
                                nodeCount++;
                            }
                            NodeDetail.NodeId = nodeCount;
                        }
                        CurrentMaster = 0;
                        nodeID = nodeCount;
                        // NodeId is set on NodeDetail first, so the node built from it carries the
                        // assigned id.
                        masterNodeList.Add(new NodeStructure(NodeDetail));
                        if (NodeDetail.DeviceType == eDeviceType.Internal)
                        {
                            // External masters are listed but never sent to the hardware.
                            PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetAddNodeBytes(NodeDetail) });
                        }
                        mastercount = masterNodeList.Count;
                        SlaveCount = slaveNodeList.Count;
                        if (NodeDetail.DeviceType == eDeviceType.Internal)
                        {
                            SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);
                        }
                        return eResponseFlag.Success;
                    }
                    else
                    {
                        return eResponseFlag.Device_Err_Max;
                    }
                // Both slave types share one list and one numbering scheme.
                case eNodeType.SPMI_Slave:
                case eNodeType.I2C_Slave:
                    if (NodeDetail.DeviceType == eDeviceType.Internal)
                    {
                        if (slaveNodeList.Where(obj => obj.DeviceType == eDeviceType.Internal).Count() >= 2)
                        {
                            return eResponseFlag.Device_Err_Max;
                        }
                        // Internal slave ids are the internal count plus one, so the first gets 1
                        // and the second 2. This relies on removeDeviceMethod renumbering to keep
                        // the ids dense.
                        nodeCount = Convert.ToByte(slaveNodeList.Where(obj => obj.DeviceType == eDeviceType.Internal).Count() + 1);
                    }
                    else
                    {
                        if (slaveNodeList.Where(obj => obj.DeviceType == eDeviceType.External).Count() < 15)
                        {
                            // External slave ids are the external count plus 9: the first gets 9
                            // and the fifteenth 23.
                            nodeCount = Convert.ToByte(slaveNodeList.Where(obj => obj.DeviceType == eDeviceType.External).Count() + 9);
                        }
                        else
                        {
                            return eResponseFlag.Device_Err_Max;
                        }
                    }
                    NodeDetail.NodeId = nodeCount;
                    nodeID = nodeCount;
                    slaveNodeList.Add(new NodeStructure(NodeDetail));	
                    PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetAddNodeBytes(NodeDetail) });
                    mastercount = masterNodeList.Count;
                    SlaveCount = slaveNodeList.Count;
                    SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);
                    return eResponseFlag.Success;
            }
            // Any NodeType other than Master, SPMI_Slave or I2C_Slave ends here with nothing
            // stored or sent.
            return eResponseFlag.Invalid_Data;
        }
        #endregion

        /// <summary>
        /// Clears both lists without per-node remove packets, then sends one reset packet.
        /// </summary>
        internal static eResponseFlag HardwareReset()
        {
            ClearAllDevices();           
            PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetHardwareResetPacket(true) });
            return eResponseFlag.Success;
        }


        /// <summary>
        /// Removes device from the specified list based on the nodeID passed 
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        internal static eResponseFlag removeDeviceMethod(byte nodeID)
        {
            // External master ids from 17 can equal external slave ids up to 23, and masters are
            // searched first, so for such an id the master is removed.
            if (masterNodeList.Any(obj => obj.NodeId == nodeID))
            {
                NodeStructure data = masterNodeList.Where(obj => obj.NodeId == nodeID).First();
                // The remove packet is sent before the node leaves the list. Masters are not
                // renumbered afterwards.
                PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetRemoveNodeBytes(data) });
                masterNodeList.Remove(data);
                mastercount = masterNodeList.Count;
                SlaveCount = slaveNodeList.Count;
                SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);
                return eResponseFlag.Success;
            }
            else if (slaveNodeList.Any(obj => obj.NodeId == nodeID))
            {
                NodeStructure data = slaveNodeList.Where(obj => obj.NodeId == nodeID).First();
                PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetRemoveNodeBytes(data) });
                slaveNodeList.Remove(data);
                mastercount = masterNodeList.Count;
                SlaveCount = slaveNodeList.Count;
                SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);
                // The remaining slaves are renumbered in list order, internal ones from 1 and
                // external ones from 9, and each changed node is removed and re-added on the
                // hardware. For example, slaves 1, 2 and 9 with 1 removed become 1 and 9.
                int nCount = 1;
                int eCount = 9;
                foreach (var slave in slaveNodeList)
                {
                    // Postfix increments hand out the next internal or external id in list order.
                    byte newId = Convert.ToByte(slave.DeviceType == eDeviceType.Internal ? nCount++ : eCount++);
                    if (slave.NodeId != newId)
                    {
                        // The remove packet is built before NodeId changes, so it names the old id
                        // and the add packet names the new one.
                        PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetRemoveNodeBytes(slave) });
                        slave.NodeId = newId;
                        PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetAddNodeBytes(slave) });
                    }
                }
                return eResponseFlag.Success;
            }
            else
                return eResponseFlag.Device_Not_Found;
        }

        /// <summary>
        /// Removes all devices from both master and slave list
        /// </summary>
        /// <returns></returns>
        public static eResponseFlag removeAllDeviceMethod()
        {
            nodeCount = 0;

            foreach (var master in masterNodeList)
            {
                // Sends one remove packet per node, masters before slaves.
                PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetRemoveNodeBytes(master) });
            }

            // The lists are cleared only after their loops, because changing a collection inside
            // foreach over it throws.
            masterNodeList.Clear();

            foreach (var slave in slaveNodeList)
            {
                PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetRemoveNodeBytes(slave) });
            }

            slaveNodeList.Clear();
            mastercount = masterNodeList.Count;
            SlaveCount = slaveNodeList.Count;
            SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);
            return eResponseFlag.Success;
        }

        /// <summary>
        /// Empties both lists and reports zero counts without sending any packet; HardwareReset
        /// sends its own reset packet afterwards.
        /// </summary>
        internal static void ClearAllDevices()
        {
            masterNodeList.Clear();
            slaveNodeList.Clear();
            mastercount = masterNodeList.Count;
            SlaveCount = slaveNodeList.Count;
            SessionConfiguration.GetMSCount(ref mastercount, ref SlaveCount);

        }

        /// <summary>
        /// Sends a reset packet for every listed slave, I2C as well as SPMI, and leaves both lists
        /// unchanged.
        /// </summary>
        public static eResponseFlag reSetSPMISlave()
        {
            foreach (var slave in slaveNodeList)
            {
                PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetResetNodeBytes(slave) });
            }

            return eResponseFlag.Success;
        }

        /// <summary>
        /// Gets the nodes based on the node type specified
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static NodeStructure[] GetNodeList(eNodeType node)
        {
            // Every non-Master type returns the slave list, because SPMI_Slave and I2C_Slave
            // nodes are all stored there. The array is a snapshot of the list, but its
            // NodeStructure objects are the same ones the list holds.
            if (node == eNodeType.Master)
            {
                return masterNodeList.ToArray();
            }
            else
            {
                return slaveNodeList.ToArray();
            }
        }
        /// <summary>
        /// To change the voltage of the hardware
        /// </summary>
        /// <param name="volt"></param>
        /// <returns></returns>
        public static eResponseFlag ChangeVoltageMethod(eVoltageLevel volt)
        {
            // Sends the voltage packet unconditionally and reports success without any reply from
            // the hardware.
            PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetVoltageBytes(volt) });
            return eResponseFlag.Success;
        }
        public static eResponseFlag ChangeVoltageAnalyzerMethod(string volt)
        {
            // The analyzer voltage text goes to the converter as is, with no parsing here.
            PublishModifiedDeviceConfig(new List<byte[]> { HardwareFactoryConverter.GetVoltageBytesForAnalyzer(volt) });
            return eResponseFlag.Success;
        }
    }
}
