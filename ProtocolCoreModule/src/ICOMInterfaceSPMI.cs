using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System;
using System.Runtime.InteropServices;

namespace ProtocolCoreModule
{
    /// <summary>
    /// The interface is dual, so COM clients can call it late-bound by name through IDispatch (as a
    /// Python client does) or early-bound through the vtable. Early-bound calls depend on member
    /// order, so add new members after Dispose rather than inserting or reordering them. Most
    /// operations return eResponseFlag, where 0 (Success) is the only success value and every other
    /// code is a failure. A client that treats the result as a boolean therefore reads success as
    /// false. The optional-parameter defaults on AddNode, SendMessageMaster, SendMessageSlave and
    /// ConfigureDutyCycle are part of the contract. For example, AddNode uses UsId 5, GsId 3 and 2,
    /// and the Extended address space, and ConfigureDutyCycle uses 1.8 for volt and -1 for tCO, tDC
    /// and tIMG. Changing a default silently changes the behaviour of every caller that leaves that
    /// argument out.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///This Interface act as an interface between Tool and Other programs.
    ///It provides a various common methods to the tool to access. 
    ///Recommended to trigger it from another thread not from main.
    /// </summary>
    public interface ICOMInterfaceSPMI
    {
        /// <summary>
        /// Start a COM interface to interact with Python
        /// </summary>
        /// <returns>The <see cref="eResponseFlag"/>.</returns>
        eResponseFlag EstablishConnection();

        /// <summary>
        /// Reads the trace file.
        /// </summary>
        /// <param name="path">Directory path in which <br/> Cross checking data files already included</param>
        /// <returns>1 success, 0 fail</returns>
        eResponseFlag ReadTraceFile(string path);

        /// <summary>
        /// Generates the report.
        /// </summary>
        /// <param name="rPath">The report name as Directory path</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag GenerateReport(string rPath);

        /// <summary>
        /// Adds the node to support for two modes.
        /// </summary>
        /// <param name="nodeType">Type of the node.<see cref="eNodeType"/></param>
        /// <param name="termination">The termination - default OFF.<see cref="eTerminationType"/></param>
        /// <param name="masterMode">Master mode: If only one master exist in the bus then use Sole else for more than one Multiple.<see cref="Structure.eMasterMode"/></param>
        /// <param name="MID">If Advanced Arbitration  - Method 2, ID to be included</param>
        /// <param name="UsId">The us identifier. &lt;&lt;- Arbitration</param>
        /// <param name="GsId_0">The gs identifier.MSB 8bits &lt;&lt;- Arbitration</param>
        /// <param name="GsId_1">The gs identifier. LSB 8bits &lt;&lt;- Arbitration</param>
        /// <param name="pid">The pid  </param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag AddNode(
            eNodeType nodeType,
            eDeviceType deviceType = eDeviceType.Internal,
            eTerminationType termination = eTerminationType.OFF,
            eMasterMode masterMode = eMasterMode.Sole,
            int MID = 0,
            byte UsId = 5, byte GsId_0 = 3, byte GsId_1 = 2,
            eAdressSpace addressSpace = eAdressSpace.Extended,
            byte pid = 0,
            int MfgID = 0);

        /// <summary>
        /// Configures the device.
        /// </summary>
        /// <param name="freq">The frequency in MHz</param>
        /// <param name="volt">The volt- 1200, 1800, 0(2.5V - Low Speed).<see cref="eVoltageLevel"/></param>
        /// <param name="tCO">other parameters</param>
        /// <param name="tDC">The t dc.</param>
        /// <param name="tIMG">The t image.</param>
        /// <param name="imgRes">time resolution</param>
        /// <returns> <c>true</c> on success; <c>false</c> otherwise.</returns>
        eResponseFlag ConfigureDutyCycle(
            int freq = 0,
            double volt = 1.8,
            int tCO = -1,
            int tDC = -1,
            int tIMG = -1,
            eImgRes imgRes = eImgRes.us);

        /// <summary>
        /// To initiate the message from Master to Slave.
        /// </summary>
        /// <param name="command">Type of command to be acknowledged.<see cref="eCMDTYPE"/></param>
        /// <param name="SlaveAddress">7bit Slave Address.</param>
        /// <param name="MasterID">4bit Master ID - ID.</param>
        /// <param name="byteCount">atleast 1 to 256</param>
        /// <param name="RegAddress">WitingRegister Address.</param>
        /// <param name="data">Set Data for the WritingRegister</param>
        /// <param name="cmdPar">Even Command Parity or Odd  Command Parity.</param>
        /// <param name="dataPar">Even Data Parity or Data Command Parity.</param>
        /// <param name="addrParity">The address parity.</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag SendMessageMaster(
            eCMDTYPE command,
            int SlaveAddress,
            byte MasterID,
            byte byteCount,
            int RegAddress,
            byte[] data,
            bool cmdPar = false,
            bool dataPar = false,
            bool addrParity = false);

        /// <summary>
        /// To initiate the message from Slave to Master.
        /// </summary>
        /// <param name="response">The response.<see cref="eSlaveType"/></param>
        /// <param name="command">command to trigger hand over.<see cref="eCMDTYPE"/></param>
        /// <param name="SlaveAddress">7bit Slave Address.Reserved for hand over if no hand over provide the Slave address of the current initiator</param>
        /// <param name="MasterID">4bit Master ID - ID.Reserved for hand over</param>
        /// <param name="node">The node in which the response is triggered</param>
        /// <param name="byteCount">Reading the number bytes.</param>
        /// <param name="RegAddress">Reading Register Address.(Address + Data - 10bits).Reserved for hand over</param>
        /// <param name="data">Extra Data that provide to the Master.(append with address - 10 bit)</param>
        /// <param name="cmdPar">Command Parity - reserved for hand over.</param>
        /// <param name="dataPar">Even Data Parity or Data Command Parity.</param>
        /// <param name="addrParity">The address parity.</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag SendMessageSlave(
            eSlaveType response,
            eCMDTYPE command,
            int SlaveAddress,
            byte MasterID,
            byte node,            
            byte byteCount,
             int RegAddress,
            byte[] data,           
            bool cmdPar = false,           
            bool dataPar = false,            
            bool addrParity = false,
            bool hasDataParity = false);

        /// <summary>
        /// Changes the voltage.
        /// </summary>
        /// <param name="volt">The volt.<see cref="eVoltageLevel"/></param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag ChangeVoltage(eVoltageLevel volt);

        /// <summary>
        /// [Advanced] Version - 1.2 or 1.3 
        /// </summary>
        /// <param name="version">The version.<see cref="eVersion"/></param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag VersionSwitch(eVersion version);

        /// <summary>
        /// Removes the device.
        /// </summary>
        /// <param name="nodeID">The node identifier.</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag RemoveDevice(byte nodeID);

        /// <summary>
        /// Gets the list of added devices
        /// </summary>
        /// <param name="nodeType">Type of the node.<see cref="eNodeType"/></param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        NodeStructure[] GetDeviceList(eNodeType nodeType);

        /// <summary>
        /// Removes all device.
        /// </summary>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag RemoveAllDevice();

        /// <summary>
        /// Starts the capture.
        /// </summary>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag StartCapture(bool isSavetrace);

        /// <summary>
        /// Stops the capture.
        /// </summary>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag StopCapture();

        /// <summary>
        /// Loads the script from the given path<br/>Include supported ASPEED scripts.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag LoadMasterScript(string filePath);

        /// <summary>
        /// Loads the script from the given path<br/>Include supported ASPEED scripts.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag LoadSlaveScript(string filePath, byte nodeID);

        /// <summary>
        /// Sends the script.
        /// </summary>
        /// <param name="scriptList">The script from a file of from a string<see cref="ScriptTranslator.GetPacketsFromText(string, bool)"/> - Class:ScriptTranslator
        /// </param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag SendMasterScript(IScript[] scriptList);

        /// <summary>
        /// Sends the script.
        /// </summary>
        /// <param name="scriptList">The script from a file of from a string<see cref="ScriptTranslator.GetPacketsFromText(string, bool)"/> - Class:ScriptTranslator
        /// </param>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag SendSlaveScript(IScript[] scriptList, byte nodeID);


        /// <summary>
        /// Resets all - Entire VELLELIN hardware will be reset.
        /// </summary>
        /// <returns></returns>
        eResponseFlag ResetAll();

        /// <summary>
        /// Resets all slaves - devices that configures as SPMIDevice type
        /// </summary>
        /// <returns></returns>
        eResponseFlag ResetSlave();
        /// <summary>
        /// Clears the result.
        /// </summary>
        /// <returns>
        ///   <c>true</c> on success; <c>false</c> otherwise.
        /// </returns>
        eResponseFlag ClearResult();

        /// <summary>
        /// Gets the response description.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        string GetResponseDescription(eResponseFlag response);

        /// <summary>
        /// Declared here so COM clients can release the tool explicitly. This interface does not
        /// derive from IDisposable, so a C# using statement on an ICOMInterfaceSPMI variable does
        /// not compile. Keep this as the last member so new members can be appended after it.
        /// </summary>
        void Dispose();
        
    }
}
