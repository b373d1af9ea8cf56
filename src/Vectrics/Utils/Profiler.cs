/*
 * Times named entries into one table shared by all threads and guarded by a single lock. Push and
 * Pop time nested sections, where each thread keeps its own stack of open paths with their start
 * ticks. StartUse and StopUse time a use through one table for all threads, and StopUse records
 * the time only if the name is watched at that moment. Every timing reads one stopwatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Vectrics.Utils
{
    /// <summary>
    /// A small hierarchical profiler: Push/Pop measure named sections (nested names joined by '/'),
    /// StartUse/StopUse sum the time of a named use while it is watched (between Watch and Unwatch).
    /// Only the thread given as Filter is measured (all threads while Filter is null).
    /// </summary>
    public static class Profiler
    {
        public class Sample
        {
            public string Name;
            public int Calls;
            public TimeSpan Total;
        }

        private static readonly object _lock = new object();
        /// <summary>
        /// trackAllValues is true so that ResetAll can clear the stack of every thread through
        /// Values.
        /// </summary>
        private static readonly ThreadLocal<Stack<KeyValuePair<string, long>>> _sections = new ThreadLocal<Stack<KeyValuePair<string, long>>>(() => new Stack<KeyValuePair<string, long>>(), true);
        private static readonly Dictionary<string, Sample> _samples = new Dictionary<string, Sample>();
        /// <summary>
        /// Holds one entry per name, so a second StartUse before StopUse restarts the timing, even
        /// from another thread.
        /// </summary>
        private static readonly Dictionary<string, long> _uses = new Dictionary<string, long>();
        private static readonly HashSet<string> _watched = new HashSet<string>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static Thread Filter;

        private static bool Measured
        {
            get { return Filter == null || Filter == Thread.CurrentThread; }
        }

        public static IEnumerable<Sample> Samples
        {
            get
            {
                lock (_lock)
                {
                    // The list is new, but its entries are the same Sample objects that later Add
                    // calls keep updating.
                    return new List<Sample>(_samples.Values);
                }
            }
        }

        public static void Push(string name)
        {
            if (!Measured)
                return;
            lock (_lock)
            {
                // Example: Push("a") then Push("b") stores "a/b", and the two Pops then record
                // "a/b" and "a", so a parent's total includes its children.
                string path = _sections.Value.Count > 0 ? _sections.Value.Peek().Key + "/" + name : name;
                _sections.Value.Push(new KeyValuePair<string, long>(path, _clock.ElapsedTicks));
            }
        }

        public static void Pop()
        {
            if (!Measured)
                return;
            lock (_lock)
            {
                // A Pop without a matching Push, or one after ResetAll, is ignored.
                if (_sections.Value.Count == 0)
                    return;
                var section = _sections.Value.Pop();
                Add(section.Key, _clock.ElapsedTicks - section.Value);
            }
        }

        public static void StartUse(string name)
        {
            if (!Measured)
                return;
            lock (_lock)
            {
                _uses[name] = _clock.ElapsedTicks;
            }
        }

        public static void StopUse(string name)
        {
            if (!Measured)
                return;
            lock (_lock)
            {
                long start;
                if (_uses.TryGetValue(name, out start))
                {
                    // The entry is removed even when the name is unwatched, so the next StartUse
                    // starts afresh.
                    _uses.Remove(name);
                    if (_watched.Contains(name))
                        Add(name, _clock.ElapsedTicks - start);
                }
            }
        }

        public static void Watch(string name)
        {
            lock (_lock)
            {
                _watched.Add(name);
            }
        }

        public static void Unwatch(string name)
        {
            lock (_lock)
            {
                _watched.Remove(name);
            }
        }

        public static void ResetAll()
        {
            lock (_lock)
            {
                foreach (var sections in _sections.Values)
                    sections.Clear();
                _samples.Clear();
                _uses.Clear();
                _watched.Clear();
            }
        }

        /// <summary>
        /// Callers must hold _lock. Dividing by Stopwatch.Frequency, the ticks per second, turns
        /// ticks into time.
        /// </summary>
        private static void Add(string name, long ticks)
        {
            Sample sample;
            if (!_samples.TryGetValue(name, out sample))
            {
                sample = new Sample { Name = name };
                _samples[name] = sample;
            }
            sample.Calls++;
            sample.Total += TimeSpan.FromSeconds((double)ticks / Stopwatch.Frequency);
        }
    }
}
