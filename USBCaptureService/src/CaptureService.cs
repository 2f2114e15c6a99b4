/*
 * Acts as a single process-wide instance that receives host calls and passes each one unchanged to
 * a delegate assigned by the hosting code. Calls with no handler attached are ignored.
 * EstablishLink is the only call that returns a value, and SetSuspendState is not declared in
 * ICaptureService, so clients of the contract cannot reach it.
 */
using System;
using System.Collections.Generic;

namespace USBCaptureService
{
    /// <summary>
    /// Service that will implement what the Host will use
    /// </summary>
    public sealed class CaptureService : ICaptureService
    {

        #region Singleton instance
        private static readonly Lazy<CaptureService> lazy = new Lazy<CaptureService>(() => new CaptureService());

        public static CaptureService Instance { get { return lazy.Value; } }
        #endregion
        public Action OnConnect;
        public Action<byte[],string> OnGetTrigger;
        public Func<byte[], string,bool> OnEstablishLink;
        /// <summary>
        /// The handler gets the caller's list object itself, so any changes it makes are seen by
        /// the caller.
        /// </summary>
        public Action<List<byte[]>> OnExerciserPacket;
        public Action<bool> OnSetSuspendState;
        public Action<string> OnSetFilePath;

        public void Connect()
        {
            OnConnect?.Invoke();
        }

        public void GetTrigger(byte[] b,string type)
        {
            OnGetTrigger?.Invoke(b,type);
        }

        public void ExerciserPacket(List<byte[]> exerciserPacket)
        {
            OnExerciserPacket?.Invoke(exerciserPacket);
        }

        public void SetSuspendState(bool state)
        {
            OnSetSuspendState?.Invoke(state);
        }

        public void SetFilePath(string filename)
        {
            OnSetFilePath?.Invoke(filename);
        }

        public bool EstablishLink(byte[] b,string connectiontype)
        {
            // The null check comes first and short-circuits, so with no handler the result is
            // false instead of an exception.
            return OnEstablishLink != null && OnEstablishLink(b,connectiontype);
        }
    }

}
