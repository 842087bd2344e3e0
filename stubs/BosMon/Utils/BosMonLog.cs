// Stand-in for the host program's API (the host's log): only the members the plug-in calls.
using System;

namespace BosMon.Utils
{
    public enum LogSeverity
    {
        Debug,
        Info,
        Warning,
        Error,
        EXCEPTION,
        WARN = Warning,
        WARNING = Warning
    }

    /// <summary>The host's log: every line goes to the Written event (the example host prints it).</summary>
    public static class BosMonLog
    {
        public static event Action<LogSeverity, string> Written;

        public static void WriteLine(LogSeverity severity, string source, string context, string message)
        {
            Written?.Invoke(severity, source + " / " + context + ": " + message);
        }

        public static void WriteException(LogSeverity severity, string source, string context, Exception ex)
        {
            WriteLine(severity, source, context, ex.ToString());
        }

        public static void WriteException(LogSeverity severity, string source, string context, string method, Exception ex)
        {
            WriteLine(severity, source, context + "." + method, ex.ToString());
        }
    }
}
