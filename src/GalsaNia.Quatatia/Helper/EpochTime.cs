using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A point in time as seconds since 1970-01-01 UTC on the client's clock.
    /// Server times are shifted by DateUtils.ClientServerTimeDiff when read (CompletionTimeConverter).
    /// </summary>
    [JsonConverter(typeof(CompletionTimeConverter))]
    public class EpochTime : IComparable<EpochTime>
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static long _now = -1;

        private long _seconds;

        public EpochTime(long seconds)
        {
            _seconds = seconds;
        }

        public EpochTime(DateTime date)
        {
            _seconds = (long)(date.ToUniversalTime() - _epoch).TotalSeconds;
        }

        public DateTime DateTime
        {
            get { return _epoch.AddSeconds(_seconds); }
        }

        /// <summary>
        /// The current time; kept once a second by UpdateNow (Bootstrap.Update), read from the clock before that.
        /// </summary>
        public static EpochTime NOW()
        {
            return new EpochTime(_now < 0 ? CurrentSeconds() : _now);
        }

        public static void UpdateNow()
        {
            _now = CurrentSeconds();
        }

        /// <summary>
        /// The time the given number of seconds from now.
        /// </summary>
        public static EpochTime FromDelta(long seconds)
        {
            return new EpochTime(NOW()._seconds + seconds);
        }

        public long ToLong()
        {
            return _seconds;
        }

        /// <summary>
        /// Seconds left until this time, negative when it has passed.
        /// </summary>
        public long GetRemainingSeconds()
        {
            return _seconds - NOW()._seconds;
        }

        /// <summary>
        /// True once this time has come.
        /// </summary>
        public bool isPast()
        {
            return GetRemainingSeconds() <= 0;
        }

        /// <summary>
        /// Moves this time the given number of seconds later.
        /// </summary>
        public void Add(long seconds)
        {
            _seconds += seconds;
        }

        /// <summary>
        /// Moves this time the given span earlier.
        /// </summary>
        public void Subtract(TimeSpan span)
        {
            _seconds -= (long)span.TotalSeconds;
        }

        public int CompareTo(EpochTime other)
        {
            return ReferenceEquals(other, null) ? 1 : _seconds.CompareTo(other._seconds);
        }

        public override bool Equals(object obj)
        {
            var other = obj as EpochTime;
            return !ReferenceEquals(other, null) && other._seconds == _seconds;
        }

        public override int GetHashCode()
        {
            return _seconds.GetHashCode();
        }

        public override string ToString()
        {
            return _seconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool operator <(EpochTime a, EpochTime b)
        {
            return a._seconds < b._seconds;
        }

        public static bool operator >(EpochTime a, EpochTime b)
        {
            return a._seconds > b._seconds;
        }

        public static bool operator <=(EpochTime a, EpochTime b)
        {
            return a._seconds <= b._seconds;
        }

        public static bool operator >=(EpochTime a, EpochTime b)
        {
            return a._seconds >= b._seconds;
        }

        private static long CurrentSeconds()
        {
            return (long)(DateTime.UtcNow - _epoch).TotalSeconds;
        }
    }
}
