/*
 * Keeps named float statistics that can be read one at a time or as a whole dictionary, and
 * changed by increment or by overwrite.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics {
    public interface IStatistics {
        float GetStatValue(string statName);
        /// <summary>
        /// amount defaults to 1, so a bare call adds one.
        /// </summary>
        void IncrementStat(string statName, float amount = 1);
        void SetStat(string stat, float value);
        Dictionary<string, float> Stats { get; }
    }
}
