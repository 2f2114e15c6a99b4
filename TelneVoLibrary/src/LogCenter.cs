using System;
using System.Diagnostics;

namespace TelneVo.Library;

/// <summary>
/// The program's diagnostic log: one line per call, "LEVEL source: text", written to the trace
/// listeners.
/// </summary>
public static class LogCenter
{
    public static void ErrorLine(string source, string format, params object[] args)
        => writeLine("ERROR", source, MyString.Format(format, args));

    public static void WarnLine(string source, string format, params object[] args)
        => writeLine("WARN", source, MyString.Format(format, args));

    public static void InfoLine(string source, string format, params object[] args)
        => writeLine("INFO", source, MyString.Format(format, args));

    public static void DebugLine(string source, string format, params object[] args)
        => writeLine("DEBUG", source, MyString.Format(format, args));

    public static void VerboseLine(string source, string format, params object[] args)
        => writeLine("VERBOSE", source, MyString.Format(format, args));

    /// <summary>
    /// Logs a value, e.g. the messages of a transfer; a sequence shows its items.
    /// </summary>
    public static void VerboseLine(string source, object value)
        => writeLine("VERBOSE", source, MyString.Format("{0}", value));

    static void writeLine(string level, string source, string text)
    {
        Trace.WriteLine(MyString.Format("{0:HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, level, source, text));
    }
}
