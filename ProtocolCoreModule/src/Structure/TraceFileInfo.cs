/*
 * Groups plain public timing, counter, file-number and offset fields for a trace file, with no
 * validation.
 */
using System;

namespace ProtocolCoreModule.Structure
{
    public class TraceFileInfo
    {
        public double TimeStamp;
        public double StopTime;
        public int StartMsb;
        public UInt64 MsbTimeStamp;
        public int fileNumber;
        public int MSBCounter;
        public int startoffset;
        public int stopoffset;
    }
}
