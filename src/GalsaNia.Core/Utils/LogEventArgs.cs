using System;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// One message of the framework's <see cref="Logger"/>.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public readonly LogLevel level;

        public readonly string message;

        public LogEventArgs(LogLevel level, string message)
        {
            this.level = level;
            this.message = message;
        }
    }
}
