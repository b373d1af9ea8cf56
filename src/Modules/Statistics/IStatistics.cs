using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics {
    public interface IStatistics {
        float GetStatValue(string statName);
        void IncrementStat(string statName, float amount);
        void SetStat(string stat, float value);
        Dictionary<string, float> Stats { get; }
    }
}
