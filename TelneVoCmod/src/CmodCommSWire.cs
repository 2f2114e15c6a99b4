/*
 * Drives a single-wire line from a GPIO pin. SWireInit, SWireShutdown and SWireReset set one level
 * and then wait. SWirePulse builds one list of pin-set steps per phase, records them into the
 * module's script buffer with recordPulseScript, and runs that script count times with
 * executePulseScript. Both stages go through LowLevelCommand and try up to three times, checking
 * the acknowledge bytes of each reply.
 */
using TelneVo.Library;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    public partial class CmodComm
    {
        public void SWireInit(PinInfo pinInfo, double usec, bool high = true)
        {
            // changeDir lets the write succeed whatever direction the pin had, and leaves the pin
            // an output.
            pinInfo.Write(this, high ? PinState.High : PinState.Low, changeDir: true);
            Delay.Microseconds(usec);
        }

        public void SWireShutdown(PinInfo pinInfo, double usec, bool low = true)
        {
            pinInfo.Write(this, low ? PinState.Low : PinState.High, changeDir: true);
            Delay.Microseconds(usec);
        }

        public void SWireReset(PinInfo pinInfo, double usec, bool high = true)
        {
            pinInfo.Write(this, high ? PinState.High : PinState.Low, changeDir: true);
            Delay.Microseconds(usec);
        }

        public void SWirePulse(PinInfo pinInfo, byte count, double low_usec, double high_usec, bool falling = true)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;

            // count is a byte, so this only stops a count of 0.
            if (count <= 0)
                return;

            // With falling set, the low phase comes first. For example, low_usec 25 and high_usec
            // 10 give three low steps followed by one high step.
            var first_usec = falling ? low_usec : high_usec;
            var first_high = falling ? false : true;
            var _1stPulses = generatePulseScript(pinInfo, first_usec, first_high);

            var second_usec = falling ? high_usec : low_usec;
            var second_high = falling ? true : false;
            var _2ndPulses = generatePulseScript(pinInfo, second_usec, second_high);

            // A failure in either stage is only logged; the caller gets no error.
            if (!recordPulseScript(_1stPulses, _2ndPulses))
            {
                LogCenter.ErrorLine(methodName, "failed to record a script for the SWire with {0}", pinInfo.Name);
                return;
            }

            if (!executePulseScript(count))
            {
                LogCenter.ErrorLine(methodName, "failed to execute a script for the SWire with {0}", pinInfo.Name);
                return;
            }

            LogCenter.VerboseLine(methodName, "generated {0} pulse for the SWire with {1}", count, pinInfo.Name);
        }

        /// <summary>
        /// Generates the pulse script.
        /// </summary>
        /// <param name="pinInfo">The pin information.</param>
        /// <param name="usec">The microsecond.</param>
        /// <param name="high">if set to <c>true</c> [high].</param>
        /// <returns></returns>
        private IEnumerable<byte[]> generatePulseScript(PinInfo pinInfo, double usec, bool high)
        {
            // The pin number sits in the low four bits, so pin 3 gives 0xF3. One step is produced
            // for each started 10 µs: usec 25 gives three steps and usec 0 gives none.
            var cmd = (byte)(0xF0 | pinInfo.Pin);
            var arg = (byte)(high ? 1 : 0);

            for (double i = 0; i < usec; i += 10)
            {
                yield return new byte[] { cmd, arg };
            }
        }

        private bool recordPulseScript(IEnumerable<byte[]> assertion, IEnumerable<byte[]> deassertion)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;

            var pSeq = new List<byte>();
            byte p = 0;
            for (int j = 0; j < 3; j++)
            {
                pSeq.Clear();
                p = 0;
                foreach (var _pulse in assertion.Concat(deassertion))
                {
                    // Each step becomes four bytes: the record command, its offset p in the
                    // script, then the pin command and level. p grows by 2 per step and, being a
                    // byte, wraps to 0 after 128 steps.
                    pSeq.AddRange(new byte[] { (byte)Command.ScriptRecord, p });
                    pSeq.AddRange(_pulse);
                    p += (byte)_pulse.Length;
                }

                byte[] scriptResp;
                // The expected reply is half the packet length, two bytes per step. For example,
                // three steps give a 12-byte packet and a 6-byte reply, whose odd-index bytes must
                // all equal ACK.ScriptRecord.
                if (!LowLevelCommand(pSeq.ToArray(), pSeq.Count / 2, out scriptResp, "CmodScriptRecord"))
                {
                    LogCenter.ErrorLine(methodName, "[{0}] failed to record a script for the SWire communication", j);
                    continue;
                }

                if (!scriptResp.ElementsAtOddIndices().All(_resp => _resp == (int)ACK.ScriptRecord))
                {
                    LogCenter.ErrorLine(methodName, "[{0}] received NACK on recording a script for the SWire communication: {1}",
                        j, scriptResp.ByteArrayToStrings());
                    continue;
                }

                LogCenter.VerboseLine(methodName, "[{0}] successfully recorded a script for the SWire communication", j);
                return true;
            }

            return false;
        }

        private bool executePulseScript(byte count)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;

            // The third byte carries the repeat count. The reply is as long as the command, and
            // its fourth byte must equal ACK.ScriptExec.
            var e_cmd = new byte[] { (byte)Command.ScriptExec, 0, count, 0 };

            byte[] resp;

            /// executing pulse script
            for (int j = 0; j < 3; j++)
            {
                /// set the runtime count as 0
                if (!LowLevelCommand(e_cmd.ToArray(), e_cmd.Length, out resp, "CmodScriptExec"))
                {
                    LogCenter.ErrorLine(methodName, "[{0}] failed to execute a script for the SWire communication", j);
                    continue;
                }

                if (resp[3] != (int)ACK.ScriptExec)
                {
                    LogCenter.ErrorLine(methodName, "[{0}] received NACK on executing a script for the SWire communication: {1}",
                        j, resp.ByteArrayToStrings());
                    continue;
                }

                LogCenter.VerboseLine(methodName, "[{0}] successfully executed a script for the SWire communication", j);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called from each ConnOpen after the hardware description is picked; disconnectSWireIF is
        /// called from ConnClose right after Disconnecting is raised.
        /// </summary>
        private void connectSWireIF()
        {
            /// not implemented in C# yet, no need for now.
        }

        private void disconnectSWireIF()
        {
            /// not implemented in C# yet, no need for now.
        }
    }
}
