/*
 * A popularity level snapshot: the level number, the total popularity, and the values for this
 * level and the next.
 */
namespace GalsaNia.Quatatia.Modules.Popularity
{
    public interface IPopularityLevel
    {
        int CurrentLevel { get; }
        long Popularity { get; }
        long CurrentLevelPopularity { get; }
        long NextLevelPopularity { get; }
    }
}
