/*
 * Static fields give each area of the program its own TraceChannel, and all six public methods of
 * a channel pass through Write, which adds a local timestamp, the channel name and a level word
 * before handing one line to System.Diagnostics.Trace.
 */
using System;
using System.Globalization;

namespace Lanrora.Logger
{
    /// <summary>
    /// The program's trace sources. Each writes one line a call to System.Diagnostics.Trace.
    /// </summary>
    public static class Tracer
    {
        public static readonly TraceChannel Launch = new TraceChannel("Launch");
        public static readonly TraceChannel BaseClassLibrary = new TraceChannel("BaseClassLibrary");
        public static readonly TraceChannel Web = new TraceChannel("Web");
        public static readonly TraceChannel Controller = new TraceChannel("Controller");
        public static readonly TraceChannel Misc = new TraceChannel("Misc");
    }

    /// <summary>
    /// One named trace source. A message is formatted only when arguments are given, since many
    /// callers pass finished text that holds braces.
    /// </summary>
    public class TraceChannel
    {
        private readonly string name;

        public TraceChannel(string name)
        {
            this.name = name;
        }

        public void Trace(string format, params object[] args)
        {
            Write("Trace", format, args);
        }

        public void Trace(TraceKind kind, string format, params object[] args)
        {
            // The level word is the enum member's name, so TraceKind.Debug is written as "Debug".
            Write(kind.ToString(), format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            Write("Error", format, args, exception);
        }

        public void AOLogUserActivityError(string message)
        {
            Write("UserActivityError", message, null);
        }

        public void AOLogUserActivityInfo(string message)
        {
            Write("UserActivityInfo", message, null);
        }

        private void Write(string level, string format, object[] args, Exception exception = null)
        {
            // Example: Trace("{0} ms", 12) writes "12 ms", formatted with the invariant culture,
            // while Trace("{x}") with no arguments writes "{x}" unchanged; with arguments,
            // unmatched braces make string.Format throw FormatException.
            string message = (args == null || args.Length == 0) ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            if (exception != null)
            {
                // The exception's ToString, with its type, message and stack trace, follows the
                // message after one space.
                message += " " + exception;
            }
            // A line reads as the local time to the millisecond, then the channel name in
            // brackets, the level word, a colon and the message.
            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{name}] {level}: {message}");
        }
    }
}
