/*
 * Acts as a single process-wide relay that passes capture events to the handlers attached to its
 * public delegate fields. Each Send method forwards its arguments unchanged to the matching
 * delegate and does nothing when no handler is attached. Nothing is queued, so events raised
 * before a handler is assigned are lost.
 */
using System;

namespace USBCaptureService
{
    /// <summary>
    /// Service that will send information to the subscribed clients
    /// </summary>
    public sealed class CallbackService : ICallbackService
    {

        #region "Singleton instance"
        /// <summary>
        /// Lazy builds the instance on the first read of Instance, and its default mode lets only
        /// one thread run the factory.
        /// </summary>
        private static readonly Lazy<CallbackService> lazy = new Lazy<CallbackService>(() => new CallbackService());

        public static CallbackService Instance { get { return lazy.Value; } }
        #endregion
        /// <summary>
        /// These are plain public fields, so "=" replaces an earlier handler while "+=" chains
        /// several.
        /// </summary>
        public Action<int> OnCallbackMessage;
        public Action<byte[]> OnCallbackDatabytes;
        public Action<bool> OnAcquisitionDone;
        public Action<bool, byte[]> OnCaptureStatusChange;
        public Action<string> OnHardwareDataReceived;
        public Action<bool, bool> OnPICSLicenseDataReceived;

        public void SendCallbackMessage(int filenumber)
        {
            // The null-conditional call reads the field once, so a handler removed at the same
            // moment cannot cause a NullReferenceException here.
            OnCallbackMessage?.Invoke(filenumber);
        }

        public void SendCallbackDataBytes(byte[] data)
        {
            OnCallbackDatabytes?.Invoke(data);
        }

        public void AcquisitionState(bool acq)
        {
            OnAcquisitionDone?.Invoke(acq);
        }

        public void SendStatus(bool triggerstate, byte[] triggerbytes)
        {
            OnCaptureStatusChange?.Invoke(triggerstate, triggerbytes);
        }

        public void SendHardwareData(string hdata)
        {
            OnHardwareDataReceived?.Invoke(hdata);
        }

        public void SendPICSLicenseData(bool deviceprog, bool PICSenable)
        {
            OnPICSLicenseDataReceived?.Invoke(deviceprog, PICSenable);
        }
    }
}
