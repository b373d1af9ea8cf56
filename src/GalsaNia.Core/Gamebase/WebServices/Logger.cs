using System;

namespace GalsaNia.Core.Gamebase.WebServices
{
    /// <summary>
    /// Times the handling of web service answers: ResetTime marks the start of the one being handled.
    /// </summary>
    public static class Logger
    {
        private static DateTime _start = DateTime.UtcNow;

        public static TimeSpan Elapsed
        {
            get { return DateTime.UtcNow - _start; }
        }

        public static void ResetTime()
        {
            _start = DateTime.UtcNow;
        }
    }
}
