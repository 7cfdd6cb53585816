/*
 * Holds the shared Serilog logger, plus two helpers that write Verbose enter and leave lines
 * around a method.
 */
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Core;

namespace FDSetup
{
    public static class Global
    {
        // Set by App before the main window is built; silent until then.
        public static ILogger log = Logger.None;

        /// <summary>
        /// Logs every level to a single file with millisecond timestamps; the :l format prints
        /// string arguments without quotes.
        /// </summary>
        public static ILogger CreateLog(string logFile)
        {
            return new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(logFile, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:l}{NewLine}")
                .CreateLogger();
        }

        /// <summary>
        /// method is filled in with the calling member's name, so a bare TraceIn() inside
        /// CheckRequirements logs "Enter CheckRequirements".
        /// </summary>
        public static void TraceIn(this ILogger log, [CallerMemberName] string method = "")
        {
            log.Verbose("Enter " + method);
        }

        /// <summary>
        /// format becomes part of the message template, so placeholders such as {0} in it take
        /// their values from args.
        /// </summary>
        public static void TraceOut(this ILogger log, string format = "", params object[] args)
        {
            log.Verbose("Leave " + format, args);
        }
    }
}
