/*
 * Collects messages produced while data is loaded, at four severity levels. Every message passes
 * through AppendLine, which formats it and forwards it to LogCenter under the DATA_LOAD category.
 * AppendLine also keeps a copy in an in-memory list in insertion order. That copy lets callers
 * count errors and warnings and pull formatted lines by severity afterwards; Clear empties only
 * this list. The stopwatch helpers add DEBUG entries carrying elapsed milliseconds.
 */
using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace TelneVo.Setup
{
    public enum DataLoadLogType : uint
    {
        ERROR = 0,
        WARN = 1,
        INFO = 2,
        DEBUG = 3,
    };

    public class DataLoadLog
    {
        /// <summary>
        /// Each entry pairs the severity with the already formatted text, in insertion order.
        /// </summary>
        private List<Tuple<DataLoadLogType, string>> m_Logs = new List<Tuple<DataLoadLogType, string>>();

        /// <summary>
        /// Counts by scanning the whole list on each read.
        /// </summary>
        public int ErrorCount => m_Logs.Count((_log) => (_log.Item1 == DataLoadLogType.ERROR));

        public int WarningCount => m_Logs.Count((_log) => (_log.Item1 == DataLoadLogType.WARN));

        public void Clear()
        {
            m_Logs.Clear();
        }

        public void InfoLine(string format, params object[] args)
        {
            AppendLine(DataLoadLogType.INFO, format, args);
        }

        public void WarningLine(string format, params object[] args)
        {
            AppendLine(DataLoadLogType.WARN, format, args);
        }

        public void ErrorLine(string format, params object[] args)
        {
            AppendLine(DataLoadLogType.ERROR, format, args);
        }

        /// <summary>
        /// Builds one entry: the optional formatted context on its own line, then "+ Exception: "
        /// with the exception message. Only Message is recorded, not the stack trace or inner
        /// exceptions.
        /// </summary>
        public void ErrorLine(Exception ex, string format, params object[] args)
        {
            var sb = new StringBuilder();

            if (format != null)
            {
                sb.AppendFormat(format, args);
                sb.AppendLine();
            }

            sb.AppendFormat("+ Exception: {0}", ex.Message);

            AppendLine(DataLoadLogType.ERROR, sb.ToString());
        }

        public void ErrorLine(Exception ex)
        {
            // A null format skips the context line, leaving just the exception line.
            ErrorLine(ex, null);
        }

        public void ErrorLine(IEnumerable<Exception> exs, string format, params object[] args)
        {
            // The context is logged as its own entry, then one entry per exception, so ErrorCount
            // grows by one plus the number of exceptions, e.g. by 3 for two exceptions.
            ErrorLine(format, args);

            foreach (var ex in exs)
            {
                ErrorLine(ex);
            }
        }

        public void ErrorLine(IEnumerable<Exception> exs)
        {
            ErrorLine(exs, null);
        }

        public void DebugLine(string format, params object[] args)
        {
            AppendLine(DataLoadLogType.DEBUG, format, args);
        }

        public void Timestamp(Stopwatch stopwatch, string format, params object[] args)
        {
            // Reports the running total without resetting the stopwatch, so successive calls show
            // growing values.
            DebugLine("{0} @ {1}ms", MyString.Format(format, args), stopwatch.ElapsedMilliseconds);
        }

        public void ElapsedTime(Stopwatch stopwatch, string format, params object[] args)
        {
            DebugLine("{0} (elapsed time: {1}ms)", MyString.Format(format, args), stopwatch.ElapsedMilliseconds);
            // Restarting after the read makes the next call measure only the following step. For
            // example, readings of 120ms and then 45ms mean the second step took 45ms.
            stopwatch.Restart();
        }

        public string[] Lines(params DataLoadLogType[] types)
        {
            // Keeps entries whose type is among the arguments and prefixes each with the enum name
            // and a tab, e.g. "<WARN>\tmessage". Calling it with no types returns an empty array.
            return m_Logs.Where((_log) => (types.Contains(_log.Item1))).Select((_log) => ("<" + _log.Item1 + ">\t" + _log.Item2)).ToArray();
        }

        private void AppendLine(DataLoadLogType logType, string format, params object[] args)
        {
            var str = MyString.Format(format, args);

            // DEBUG and any value outside the four named ones fall to the default branch and are
            // stored as DEBUG.
            switch (logType)
            {
                case DataLoadLogType.INFO:
                    {
                        LogCenter.InfoLine("DATA_LOAD", str);
                        m_Logs.Add(new Tuple<DataLoadLogType, string>(DataLoadLogType.INFO, str));
                        break;
                    }
                case DataLoadLogType.WARN:
                    {
                        LogCenter.WarnLine("DATA_LOAD", str);
                        m_Logs.Add(new Tuple<DataLoadLogType, string>(DataLoadLogType.WARN, str));
                        break;
                    }
                case DataLoadLogType.ERROR:
                    {
                        LogCenter.ErrorLine("DATA_LOAD", str);
                        m_Logs.Add(new Tuple<DataLoadLogType, string>(DataLoadLogType.ERROR, str));
                        break;
                    }
                default:
                    {
                        LogCenter.DebugLine("DATA_LOAD", str);
                        m_Logs.Add(new Tuple<DataLoadLogType, string>(DataLoadLogType.DEBUG, str));
                        break;
                    }
            }
        }
    }
}
