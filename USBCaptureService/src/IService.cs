using System.Collections.Generic;
using System.ServiceModel;

namespace USBCaptureService
{
    /// <summary>
    /// Service that will implement what the Host will use
    /// </summary>
    [ServiceContract(
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(ICallbackService))]
    public interface ICaptureService
    {
        /// <summary>
        /// SessionMode.Required needs a binding that supports sessions. CallbackContract lets the
        /// host call ICallbackService on the client over the same channel.
        /// </summary>
        [OperationContract]
        void Connect();

        [OperationContract]
        void GetTrigger(byte[] b,string type);

        [OperationContract]
        void ExerciserPacket(List<byte[]> exerciserPacket);

        [OperationContract]
        void SetFilePath(string filename);

        /// <summary>
        /// This is the one operation here that returns a value. The client gets false when the host
        /// has no link handler attached.
        /// </summary>
        [OperationContract]
        bool EstablishLink(byte[] b,string connectiontype);
    }

    /// <summary>
    /// Service that will implement that the gui will use
    /// </summary>

    public interface ICallbackService
    {
        /// <summary>
        /// This is called when data acquisition ends 
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendCallbackMessage(int message);

        /// <summary>
        /// This is called when data is ready to be read,active when read back is true. This will be triggered
        /// to be sent to the client when the client sends a request
        /// (JALLALIXSendDataBytes)
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendCallbackDataBytes(byte[] data);

        /// <summary>
        /// This is used to monitor that is acquiring data
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AcquisitionState(bool acq);

        /// <summary>
        /// This is called with each new trigger
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendStatus(bool trigger,byte[] triggerbytes);

        /// <summary>
        /// This is called when Hardware identification has been called
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendHardwareData(string hdata);

        /// <summary>
        /// This is called when the PICs's license has been sent / checked
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendPICSLicenseData(bool deviceprog,bool PICSenable);
    }
}
