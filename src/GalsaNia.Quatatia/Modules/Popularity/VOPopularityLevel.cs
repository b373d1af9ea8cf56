namespace GalsaNia.Quatatia.Modules.Popularity
{
    /// <summary>
    /// A park's popularity and the level it reaches; the level is the number of visitors the park draws.
    /// </summary>
    public class VOPopularityLevel : IPopularityLevel
    {
        public VOPopularityLevel(long popularity, int currentLevel, long currentLevelPopularity, long nextLevelPopularity)
        {
            Popularity = popularity;
            CurrentLevel = currentLevel;
            CurrentLevelPopularity = currentLevelPopularity;
            NextLevelPopularity = nextLevelPopularity;
        }

        public int CurrentLevel { get; private set; }

        public long Popularity { get; private set; }

        public long CurrentLevelPopularity { get; private set; }

        public long NextLevelPopularity { get; private set; }
    }
}
