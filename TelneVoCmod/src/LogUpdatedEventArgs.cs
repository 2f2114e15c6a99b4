/*
 * Carries log lines for LogUpdated, wrapping a single line in a one-element array.
 */
using System;

namespace TelneVo.Cmod
{
    public class LogUpdatedEventArgs : EventArgs
    {
        public String[] Log { get; private set; }

        public LogUpdatedEventArgs(String[] log)
        {
            Log = log;
        }

        public LogUpdatedEventArgs(String log) : this(new string[] { log })
        {
        }
    }
}
