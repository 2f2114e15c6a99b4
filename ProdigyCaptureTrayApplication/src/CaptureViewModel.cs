/*
 * Drives a USB or Ethernet capture device and relays its events to one connected client.
 * CaptureService events (connect, link, trigger commands, exerciser packets, file path) arrive
 * through handlers wired in the constructor and become writes on a device stored per type in
 * devicelist. EstablishLink must run first, because it creates the device that every other method
 * looks up by deviceType. Incoming USB blocks go through OnDataReceived, which forwards data
 * toward the file writer and reads status bits in byte 62 for trigger, acquisition done and
 * hardware stop. Results reach the client through the callback set on connect, and reach the UI
 * through change-notifying properties and a balloon notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Windows.Threading;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Linq.Expressions;
using USBCaptureService;
using ProdigyFramework.ComponentModel;
using ProdigyFramework.Enums;
using ProdigyFramework;
using ProdigyCaptureTrayApplication.Interfaces;
using ProdigyCaptureTrayApplication.Model;

namespace ProdigyCaptureTrayApplication.ViewModel
{
    /// <summary>
    /// Marked for WCF single-instance hosting, so one object and all of its fields serve every
    /// incoming call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CaptureViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// When true, file-counter changes are not forwarded to the client; being static, the flag
        /// is shared by every instance.
        /// </summary>
        static bool suspendState = false;

        CaptureService captureService;
        eAcqMode captureMode = eAcqMode.FastMode;
        ICaptureDevice device;
        ProdigyBlackBoxConfiguration blackBoxConfiguration;
        Model.CaptureDataToFile captureToFile;

        SettingsViewModel settings;
        BalloonNotificationViewModel notification;

        TypeOfDevice deviceType = TypeOfDevice.USB;
        bool isCapturing = false;
        bool isLinkEstablised = false;
        string message;
        double averageSpeed =0;
        double speed = 0;
        bool isOverflow = false;
        bool isHardwareStop = false;
        bool isStopping = false;
        int totalBytesTransfered = 0;
        bool isAcquisitionDone = false;
        bool isTiggerFound = false;

        /// <summary>
        /// Prefix bytes copied in front of every exerciser packet; filled once in the constructor.
        /// </summary>
        List<byte> headerPacket = new List<byte>();
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Six bytes copied from a status block at offset 53 when the trigger bit is first seen,
        /// then sent to the client with the trigger status.
        /// </summary>
        byte[] triggerbytes;

        /// <summary>
        /// Holds at most one device per connection type; EstablishLink adds entries and clears them
        /// all on failure, so a later call creates a fresh device.
        /// </summary>
        Dictionary<TypeOfDevice, ICaptureDevice> devicelist;

        /// <summary>
        /// Stays null until the Connect handler runs; FileCounterChanged, DatabytesChanged,
        /// SendPICSLiceseData and SendVersion skip sending while it is null.
        /// </summary>
        ICallbackService callback = null;
        double previousTime;
        /// <summary>
        /// NaN marks that UpdateSpeed has not yet seen its first sample, which then becomes the
        /// start time for the average.
        /// </summary>
        double startTime = double.NaN;

        double totalBytesTransferedIn1Sec = 0;
        public CaptureViewModel(SettingsViewModel settings)
        {
            this.settings = settings;
            this.blackBoxConfiguration = new ProdigyCaptureTrayApplication.Model.ProdigyBlackBoxConfiguration();
            this.captureToFile = new Model.CaptureDataToFile();
             dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new System.EventHandler(dispatcherTimer_Tick);
            // Polls every 50 ms for the trigger flag that the data path sets, so the client is
            // told of the trigger from the dispatcher thread.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);       
            triggerbytes = new byte[6];
            isStopping = false;

            this.notification = new BalloonNotificationViewModel();
            devicelist = new Dictionary<TypeOfDevice, ICaptureDevice>();

           string header = "00FEB59C8F60D4BED971E2FA080045000424010040000188F093C0A80132C0A8013C09010900000869AF00180000000000000000000000000000000000000000";
           // Only the first 84 hex characters are kept; the loop turns each pair into one byte,
           // giving 42 header bytes.
           header = header.Substring(0, 84);
           int index = 0;
           for (int i = 0; i < header.Length/2; i++)
           {
               headerPacket.Add(Convert.ToByte(header.Substring(index, 2),16));
               index += 2;
           }

            captureService = CaptureService.Instance;

            captureService.OnConnect += Connect;
            captureService.OnEstablishLink += EstablishLink;
            captureService.OnGetTrigger += GetTrigger;
            captureService.OnExerciserPacket += ExerciserPacket;
            captureService.OnSetFilePath += SetFilePath;

            // captureToFile reports file-number changes and data blocks back through these two
            // handlers, which pass them on to the client.
            captureToFile.OnFileChanged += FileCounterChanged;
            captureToFile.OnDatabytesReceived += DatabytesChanged;
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {

             // Once the trigger is seen, the timer stops so the status is sent only once per
             // capture; StartCapture clears the flag and restarts the timer.
             if(isTiggerFound == true)
            {
              dispatcherTimer.Stop();
                  SendStatus(isTiggerFound);
            }
            
        }

        void FileCounterChanged(int filenumber) 
        {
            try
            {
                if (suspendState == false)
                {
                    // Any failure from the client call is rethrown as "Pipe ended" with the
                    // original exception kept as the inner exception.
                    callback?.SendCallbackMessage(filenumber);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Pipe ended", ex);
            }
        }

        void DatabytesChanged(byte[] _bytes)
        {
            try
            {
                // Reached when OnDataReceived invokes captureToFile.OnDatabytesReceived, which
                // this handler was subscribed to in the constructor.
                callback?.SendCallbackDataBytes(_bytes);
            }
            catch(Exception ex)
            { 
                throw new Exception("Pipe ended", ex);
            }
        }

        void SendPICSLiceseData(bool deviceprog,bool PICSenable)
        {
            if (callback != null)
            {
              callback.SendPICSLicenseData(deviceprog, PICSenable);
            }
        }

        void Connect()
        {            
            callback = CallbackService.Instance;
        }

        void AcquisitonState(bool acq)
        {
            // Called only from CheckHardwareParameters, to tell the client that acquisition
            // finished.
            callback.AcquisitionState(acq);
        }

        void SendStatus(bool triggerstate)
        {           
            callback.SendStatus(triggerstate, triggerbytes);            
        }

        void SetFilePath(string filename)
        {
            // Any existing directory at the path is deleted with its contents, so each capture
            // starts with an empty folder.
            captureToFile.FilePath = filename;
            if (Directory.Exists(captureToFile.FilePath) == true)
            {
                Directory.Delete(captureToFile.FilePath, true);
            }
            Directory.CreateDirectory(captureToFile.FilePath);
        }

        void SendVersion(string ver)
        {
            if (callback != null)
            {
                callback.SendHardwareData(ver);
            }
        }
        void CheckHardwareStopStatus(byte[] b)
        {
            
        }
        /// <summary>
        /// Handler for the link request: it stores the link packet, picks the device type and
        /// reports whether the link came up.
        /// </summary>
        bool EstablishLink(byte[] b,string connectiontype)
        {
            settings.LinkPacket = b;

            // The match ignores case and surrounding spaces; any value other than "ETH" selects
            // USB.
            if (connectiontype.Trim().ToUpper() == "ETH")
                deviceType = TypeOfDevice.ETH;
            else
                deviceType = TypeOfDevice.USB;

            EstablishLink();

            if (IsLinkEstablised == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The command word in type is trimmed and compared without regard to case; an unknown word
        /// does nothing.
        /// </summary>
        void GetTrigger(byte[] b,string type)
        {
            if (type.Trim().ToUpper() == "START")
            {
                captureMode = eAcqMode.NormalMode;
                // TriggerPacket gets a copy of b, while StopPacket keeps the caller's array
                // itself.
                byte[] tempbuffer = new byte[b.Length];
                Buffer.BlockCopy(b, 0, tempbuffer, 0, b.Length);
                settings.TriggerPacket = tempbuffer;
                settings.StopPacket = b;
                StartCapture();
            }
            if (type.Trim().ToUpper() == "STOP")
            {
               settings.StopPacket = b;
                StopCapture();
            }
            if (type.Trim().ToUpper() == "TUNING")
            {
                // For Ethernet, the listener is reopened on its connected adaptor if it has been
                // closed, before the tuning block is sent.
                if (DeviceType == Model.TypeOfDevice.ETH)
                {
                    if ((!(devicelist[deviceType] as EthernetListen).IsOpen))
                    {
                        (devicelist[deviceType] as EthernetListen).Open((devicelist[deviceType] as EthernetListen).ConnectedAdaptor, 65536, 1, 2000);
                         (devicelist[deviceType] as EthernetListen).SetMinToCopy(100);
                         (devicelist[deviceType] as EthernetListen).SetKernelBuffer(131072000);
                    }
                }
               
                    // Reads the device status first, so a capture that has already finished or
                    // stopped is shut down before tuning data is written.
                    CheckCurrentState();
                 // As with every devicelist lookup here, this throws KeyNotFoundException if no
                 // device of the current type has been created.
                 if (devicelist[deviceType].Write(b) == false)
                  { 
                    throw new AppException("Send failed", new Exception("Unknown Error While Sending Tuning block"));
                   }             
            }
        }

        void ExerciserPacket(List<byte[]> exerciserPacket)
        {
            foreach (byte[] packet in exerciserPacket)
            {
               // Each packet is sent as the 42-byte header followed by its own bytes; the first
               // failed write throws, and later packets are not sent.
               List<byte> sendPacket = new List<byte>(headerPacket);
               sendPacket.AddRange(packet);

               if (devicelist[deviceType].Write(sendPacket.ToArray()) == false)
               {
                   throw new AppException("Send failed", new Exception("Unknown Error While Sending Tuning block"));
               }
            }
        }

        void CheckCurrentState()
        {
            // Byte 62 of a status read carries the flags: bit value 4 leads to the
            // acquisition-done stop, and bit value 8 to the hardware-done stop.
            byte[] packet = devicelist[deviceType].Read();
            if ((packet[62] & 4) == 4)
            {
                StopCapture(CaptureState.ACQDONE);
            }
            else if ((packet[62] & 8) == 8)
            {
                StopCapture(CaptureState.HWDONE);
            }                      
        }


        public int TotalBytesTransfered
        {
            get
            {
                return totalBytesTransfered;
            }
            set
            {
                totalBytesTransfered = value;
                NotifyPropertyChanged(() => this.TotalBytesTransfered);
            }
        }

        /// <summary>
        /// Only the device for the current type is disposed before the dictionary is cleared; the
        /// shared logger is then closed.
        /// </summary>
        public void Dispose()
        {
            if (devicelist.ContainsKey(deviceType) == true)
            {
                if (devicelist[deviceType] != null)
                {
                    devicelist[deviceType].Dispose();  
                }
            }
            devicelist.Clear();
            Logger.Instance.Close();
        }
        
        public BalloonNotificationViewModel Notification
        {
            get
            {
                return this.notification;
            }
            set
            {
                this.notification = value;
                NotifyPropertyChanged(()=> this.Notification);
            }
        }
        
        public bool IsOverflow
        {
            get
            {
                return this.isOverflow;
            }
            set
            {
                this.isOverflow = value;
                NotifyPropertyChanged(() => this.IsOverflow);
            }
        }

        public bool IsHardwareStop
        {
            get
            {
                return this.isHardwareStop;
            }
            set
            {
                this.isHardwareStop = value;
                NotifyPropertyChanged(() => this.IsHardwareStop);
            }
        }

        public TypeOfDevice DeviceType
        {
            get
            {
                return this.deviceType;
            }
            set
            {
                this.deviceType = value;
                NotifyPropertyChanged(()=> this.DeviceType);
            }
        }

        public bool IsCapturing
        {
            get
            {
                return this.isCapturing;
            }
            set
            {
                this.isCapturing = value;
                NotifyPropertyChanged(()=> this.IsCapturing);
            }
        }

        public bool IsLinkEstablised
        {
            get
            {
                return this.isLinkEstablised;
            }
            private set
            {
                this.isLinkEstablised = value;
                NotifyPropertyChanged(()=> this.IsLinkEstablised);
            }
        }        

        public double Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
                NotifyPropertyChanged(()=> this.Speed);
            }            
        }

        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                NotifyPropertyChanged(()=> this.Message);
            }
        }

        public double AverageSpeed
        {
            get
            {
                return this.averageSpeed;
            }
            set
            {
                this.averageSpeed = value;
                NotifyPropertyChanged(()=> this.AverageSpeed);
            }
        }


        /// <summary>
        /// Adds bytes to the total and to a window count, and updates Speed once more than 0.1 time
        /// units have passed since previousTime. Example: previousTime 1.0, currentTime 1.2 and
        /// 20000 bytes in the window give Speed 100000 bytes per unit; AverageSpeed divides the
        /// running total by the time since the first sample.
        /// </summary>
        public void UpdateSpeed(int bytesTransfer, double currentTime)
        {
            if (double.IsNaN(startTime))
            {
                startTime = currentTime;
            }

            totalBytesTransfered += bytesTransfer;

            totalBytesTransferedIn1Sec += bytesTransfer;
            if (currentTime - previousTime > 0.1)
            {
                Speed = totalBytesTransferedIn1Sec / (currentTime - previousTime);
                AverageSpeed = totalBytesTransfered / (currentTime - startTime);
                totalBytesTransferedIn1Sec = 0;
                previousTime = 0;
                previousTime = currentTime;
            }
        }

        void OnDataReceived(byte[] buffer, int transferLength)
        {
             // Only USB blocks are handled here; the block is cut to its first 32768 bytes, so a
             // shorter buffer makes BlockCopy throw.
             if (deviceType == ProdigyCaptureTrayApplication.Model.TypeOfDevice.USB)
                {
                    byte[] packet = new byte[32768];
                    Buffer.BlockCopy(buffer, 0, packet, 0, 32768);

                    // A block whose byte 64 is 255 is not passed on as data, but its status bits
                    // are still checked.
                    if (packet[64] != 255)
                    {
                        captureToFile.OnDatabytesReceived(packet);
                    }
                    CheckHardwareParameters(packet, transferLength);
                }
        }

        /// <summary>
        /// Checks the flags in byte 62 of each incoming block. If bits 4 and 8 arrive together, the
        /// acquisition-done branch clears IsCapturing first, so the hardware-stop branch is
        /// skipped.
        /// </summary>
        void CheckHardwareParameters(byte[] packet, int totalBytesReceived)
        {
            if ((packet[62] & 2) == 2 && isTiggerFound == false)
            {
                 isTiggerFound = true;
                // The trigger bytes are taken only from the first block that shows the trigger bit
                // during a capture.
                Buffer.BlockCopy(packet, 53, triggerbytes, 0, 6);
            }

            if ((packet[62] & 4) == 4 && isAcquisitionDone == false && IsCapturing == true)
            {
                AcquisitonState(true);
                 isAcquisitionDone = true;
                StopCapture();
            }

            if ((packet[62] & 8) == 8 && IsCapturing == true)
            {
                IsHardwareStop = true;
                StopFinal();
            }
        }
        
        internal void EstablishLink()
        {
            // Reuses the device already stored for this type; otherwise it creates one, subscribes
            // to its data and error events, and stores it.
            if(devicelist.TryGetValue(deviceType, out device) == false)
            {
                if (deviceType == TypeOfDevice.USB)
                {
                    device = new UsbCaptureDevice();
                    device.DataReceiveHandler += OnDataReceived;
                    device.OnError += device_OnError;
                    devicelist.Add(TypeOfDevice.USB, device);
                }
                else
                {
                    device = new EthernetListen();
                    device.DataReceiveHandler += OnDataReceived;
                    device.OnError += device_OnError;
                    devicelist.Add(TypeOfDevice.ETH, device);
                }             
            }
                        
            bool linkestablished = false;
            try
            {
                if (devicelist[deviceType].InitialiseConnection(settings.LinkPacket) == false)
                {
                    throw new AppException("Device Disconnected", new Exception("Device Initialization Failed"));
                }

                // The earlier link state is saved so that the license message below appears only
                // when the link changes from down to up.
                linkestablished = IsLinkEstablised;                
                IsLinkEstablised = blackBoxConfiguration.LinkEstablishedCheck(devicelist[deviceType], deviceType);
                // The finally block still runs after this return, so the license data, status
                // balloon and hardware version are sent on success.
                return;
            }
            catch (Exception ex)
            {
                // On any failure, the link is marked down, the error is shown, and every stored
                // device is dropped.
                device = null;
                IsLinkEstablised = false;
                NotifyMessage(ex);
                devicelist.Clear();
            }
            finally
            {
                if (IsLinkEstablised == true)
                {
                    SendPICSLiceseData(blackBoxConfiguration.DeviceProgBoard(), blackBoxConfiguration.PICSEnableBoard());
                    if(linkestablished == false)
                    {
                       if((blackBoxConfiguration.PICSEnableBoard() == true) && (blackBoxConfiguration.DeviceProgBoard() == true))
                          NotifyMessage("PICS License Activated", "");
                    }
                    System.Threading.Thread.Sleep(1000);
                    if ((deviceType == ProdigyCaptureTrayApplication.Model.TypeOfDevice.USB))
                    {
                        NotifyMessage("Connection Status", "Device Connected");
                    }
                    else
                    {
                        NotifyMessage("Connection Status", "Device Connected");
                    }
                   

                    SendVersion(blackBoxConfiguration.HardwareVersion());
                }
            }
        }

        /// <summary>
        /// A device error ends capture and clears the link, acquisition and trigger flags, so the
        /// next start begins from a clean state.
        /// </summary>
        void device_OnError(object sender, Exception e)
        {
            IsCapturing = false;
            IsLinkEstablised = false;
            isAcquisitionDone = false;
            isTiggerFound = false;
            NotifyMessage(e);
        }

        /// <summary>
        /// Resets the stop flags, starts the trigger timer and the device, then sends the trigger
        /// packet. Any exception stops the device again and resets the flags.
        /// </summary>
        internal void StartCapture()
        {
            try
            {
                InitializeParameters();

                IsCapturing = true;
                isAcquisitionDone = false;
                isTiggerFound = false;
                dispatcherTimer.Start();
                devicelist[deviceType].StartCapture();

                if (devicelist[deviceType].Write(settings.TriggerPacket) == false)
                {
                    throw new AppException("Send failed", new Exception("Unknown Error While Sending Trigger"));
                }

                NotifyMessage("Capture Started", "");
            }
            
            catch (Exception ex)
            {
                devicelist[deviceType].StopCapture();
                IsCapturing = false;
                isAcquisitionDone = false;
                isTiggerFound = false;
                NotifyMessage(ex);
            }
        }

        void NotifyMessage(string title, string message)
        {
            Message = message;
            this.Notification.Title = title;
            this.Notification.Message = message;
            this.Notification.MessageType = TypeOfMessage.Success;
            this.Notification.IsBalloonVisible = true;
        }

        /// <summary>
        /// The exception message becomes the title and the inner message becomes the body; an
        /// AppException supplies its own level in place of Error.
        /// </summary>
        void NotifyMessage(Exception e)
        {
            this.Notification.Title = e.Message;
            this.Notification.Message = (e.InnerException != null )?e.InnerException.Message:"";
            this.Notification.MessageType = TypeOfMessage.Error;
            Message = Notification.Title;

            if (e is AppException)
            {
                Notification.MessageType = (e as AppException).ExceptionLevel;
            }
            this.Notification.IsBalloonVisible = true;
        }

        void InitializeParameters()
        {
            IsHardwareStop = false;
            IsOverflow = false;            
        }

        /// <summary>
        /// Clears IsCapturing before StopFinal so the data path's capture checks stop firing.
        /// </summary>
        internal void StopCapture()
        {
            IsCapturing = false;
            StopFinal();
        }
        /// <summary>
        /// For ACQDONE, the stop packet is sent and status is polled for bit value 8. The counter
        /// breaks once it passes 20, so at most 21 sleeps of 100 ms occur, about 2.1 seconds. The
        /// stop packet is then written again in every case. The device's own StopCapture is not
        /// called here, only the file writer is stopped.
        /// </summary>
        internal void StopCapture(CaptureState state)
        {
            NotifyMessage("Stopping Previous Capture", "");

            if (state == CaptureState.ACQDONE)
            {
                devicelist[deviceType].Write(settings.StopPacket);
                int counter = 0;

                while ((devicelist[deviceType].Read()[62] & 8) != 8)
                {
                    if (counter > 20)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                    counter++;
                }                
            }
            devicelist[deviceType].Write(settings.StopPacket);

            IsCapturing = false;
            captureToFile.Stop();            
        }

        /// <summary>
        /// Sends the stop packet, then stops the device and the file writer, in that order, and
        /// announces the stop.
        /// </summary>
        void StopFinal()
        {
            devicelist[deviceType].Write(settings.StopPacket);

            IsCapturing = false;
            devicelist[deviceType].StopCapture();
            captureToFile.Stop();
            NotifyMessage("Capture Stopped", "");
        }
       
    }
}
