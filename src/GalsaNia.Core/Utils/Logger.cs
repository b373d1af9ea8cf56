using System;
using System.Diagnostics;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// The framework's log: messages and profiling samples go to whoever listens (the UnityLogger in debug builds),
    /// each message stamped with the seconds since the last <see cref="ResetTime"/>.
    /// </summary>
    public static class Logger
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static event EventHandler<LogEventArgs> LoggingMessage;

        public static event EventHandler<LogEventArgs> BeginSampleHandler;

        public static event EventHandler<LogEventArgs> EndSampleHandler;

        /// <summary>
        /// Starts the time the messages are stamped with anew.
        /// </summary>
        public static void ResetTime()
        {
            _clock.Restart();
        }

        public static void Log(LogLevel level, string message)
        {
            Raise(LoggingMessage, level, string.Format("[{0:0.000}] {1}", _clock.Elapsed.TotalSeconds, message));
        }

        public static void BeginSample(string name)
        {
            Raise(BeginSampleHandler, LogLevel.Debug, name);
        }

        public static void EndSample(string name)
        {
            Raise(EndSampleHandler, LogLevel.Debug, name);
        }

        private static void Raise(EventHandler<LogEventArgs> handler, LogLevel level, string message)
        {
            if (handler != null)
            {
                handler(null, new LogEventArgs(level, message));
            }
        }
    }
}
