/*
 * Gives the current popularity level, maps a popularity total to a level, and scores a park
 * instance, optionally ignoring need.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Popularity
{
    public interface IPopularityManager
    {
        IPopularityLevel PopularityLevel { get; }

        VOPopularityLevel CalcLevel(long popularity);

        int GetPopularityForInstance(Instance instance, bool ignoreNeed = false);
    }
}
