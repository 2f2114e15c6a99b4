/*
 * Process-wide static session state: source and trigger settings, capture and decode flags,
 * channel indexes and hardware info. Three static events let other code publish the decode status,
 * supply master and slave counts and receive notifications.
 */
using System;
namespace ProtocolCoreModule.Structure
{
    public sealed class SessionConfiguration
    {
        public delegate void OnDecodeStatusEventHandler(Boolean isDecodeActive);
        public delegate void OnMasterSlaveEventHandler(ref int Master, ref int Slave);
        public delegate void OnNotificationtHandler(String messge);

        public static event OnDecodeStatusEventHandler PublishDecodeStatus;
        public static event OnMasterSlaveEventHandler GetMasterSlaveCount;
        public static event OnNotificationtHandler OnNotification;

        public static eSourceType SourceType;
        public static bool ConnectionStatus;
        /// <summary>
        /// Used as bit indexes for DiscreteWaveForm.GetChannelState, 11 reads bit 11 of
        /// ChannelValue and 10 reads bit 10.
        /// </summary>
        public static readonly int Clk_ChannelIndex = 11;
        public static readonly int Data_ChannelIndex = 10;

        public static bool isAPIEnabled = true;
        public static eTriggerType triggerType = eTriggerType.Auto;
        public static bool PICSEnable = false;

        public static eCurrentState currentState = eCurrentState.NA;
        public static String TraceFilePath;

        public static bool StopCapture;
        public static bool StopDecode;
        public static string HWVersion;
        public static bool Deviceprog;

        private static bool _IsDecocdeActive;
        public static bool IsDecodeActive
        {
            get { return _IsDecocdeActive; }
            // Raises PublishDecodeStatus on every assignment, even when the value is unchanged.
            set
            {
                _IsDecocdeActive = value;
                if (PublishDecodeStatus != null)
                {
                    PublishDecodeStatus(value);
                }
            }
        }



        /// <summary>
        /// Passes both ref arguments through to the handlers. With no subscriber they come back
        /// unchanged; with several subscribers, each handler sees what the earlier ones wrote.
        /// </summary>
        public static void GetMSCount(ref int Master, ref int Slave)
        {
            if (GetMasterSlaveCount != null)
            {
                GetMasterSlaveCount(ref Master, ref Slave);
            }
        }
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public static void Notify(String msg)
        {
            if (OnNotification != null)
            {
                OnNotification(msg);
            }
        }
    }
}
