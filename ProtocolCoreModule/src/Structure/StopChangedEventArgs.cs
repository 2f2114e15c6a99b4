/*
 * Event data carrying an index and a stop flag; both are set only by the constructor.
 */
using System;

namespace ProtocolCoreModule.Structure
{
    public class StopChangedEventArgs : EventArgs
    {
        public StopChangedEventArgs(int index, bool stop)
        {
            this.Index = index;
            this.Stop = stop;
        }
        public int Index { get; private set; }
        public bool Stop { get; private set; }

    }
}
