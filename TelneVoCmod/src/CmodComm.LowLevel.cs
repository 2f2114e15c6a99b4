using TelneVo.Library;

namespace TelneVo.Cmod
{
    /// <summary>
    /// Contains helper routine for Dips low level wrapper library interation.
    /// </summary>
    public partial class CmodComm
    {
        /// <summary>
        /// Executes the specified low level command.
        /// </summary>
        /// <param name="commandBuffer">The command buffer.</param>
        /// <param name="bytecount_rx">The number of bytes to receive.</param>
        /// <param name="respBuffer">The response buffer.</param>
        /// <param name="comment">The comment.</param>
        /// <returns></returns>
        public bool LowLevelCommand(byte[] commandBuffer, int bytecount_rx, out byte[] respBuffer, string comment = "")
        {
            // Raw commands take the same lock as bus transfers, so they cannot interleave with
            // them. Without a library this returns false and an empty response.
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    respBuffer = new byte[0];
                    return false;
                }

                return CmodCommLib.SendCommand(commandBuffer, bytecount_rx, out respBuffer, comment);
            }
        }
    }
}
