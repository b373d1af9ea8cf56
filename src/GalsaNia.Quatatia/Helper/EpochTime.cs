using System;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A point of the game's clock in seconds since 1970 (UTC). Server times are brought onto the client's clock
    /// when they are read (see CompletionTimeConverter), so they compare with <see cref="NOW"/>, the game's current
    /// time, which <see cref="UpdateNow"/> moves on (the bootstrap calls it every second).
    /// Add and Subtract move this point in time.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(CompletionTimeConverter))]
    public class EpochTime : IComparable<EpochTime>
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static long _now = CurrentSeconds();

        private long _time;

        public EpochTime(long time)
        {
            _time = time;
        }

        /// <summary>
        /// The game's current time.
        /// </summary>
        public static EpochTime NOW()
        {
            return new EpochTime(_now);
        }

        /// <summary>
        /// The time the given number of seconds from now.
        /// </summary>
        public static EpochTime FromDelta(long seconds)
        {
            return new EpochTime(_now + seconds);
        }

        /// <summary>
        /// Moves the game's current time on to the clock's.
        /// </summary>
        public static void UpdateNow()
        {
            _now = CurrentSeconds();
        }

        private static long CurrentSeconds()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalSeconds;
        }

        public DateTime DateTime
        {
            get { return Epoch.AddSeconds(_time); }
        }

        public long ToLong()
        {
            return _time;
        }

        /// <summary>
        /// Seconds from now until this time (negative once it is past).
        /// </summary>
        public long GetRemainingSeconds()
        {
            return _time - _now;
        }

        public bool isPast()
        {
            return _time <= _now;
        }

        public void Add(long seconds)
        {
            _time += seconds;
        }

        public void Subtract(TimeSpan span)
        {
            _time -= (long)span.TotalSeconds;
        }

        public int CompareTo(EpochTime other)
        {
            return other == null ? 1 : _time.CompareTo(other._time);
        }

        public static bool operator <(EpochTime a, EpochTime b)
        {
            return a != null && b != null && a._time < b._time;
        }

        public static bool operator >(EpochTime a, EpochTime b)
        {
            return a != null && b != null && a._time > b._time;
        }

        public static bool operator <=(EpochTime a, EpochTime b)
        {
            return a != null && b != null && a._time <= b._time;
        }

        public static bool operator >=(EpochTime a, EpochTime b)
        {
            return a != null && b != null && a._time >= b._time;
        }

        public override string ToString()
        {
            return _time.ToString();
        }
    }
}
