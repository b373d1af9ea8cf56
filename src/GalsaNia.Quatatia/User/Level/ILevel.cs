/*
 * Contract for the user's level state: experience can be set, while the level, its experience
 * bounds, its template and the max-level flag are read-only.
 */
namespace GalsaNia.Quatatia.User.Level
{
    /// <summary>
    /// The user's level and experience (UserLevel).
    /// </summary>
    public interface ILevel
    {
        long Xp { get; set; }
        int Level { get; }
        long CurrentLevelXp { get; }
        long NextLevelXp { get; }
        VOLevelTemplate CurrentLevelTemplate { get; }
        bool MaxLevelReached { get; }

        void SetCurrentLevel(VOLevelTemplate level);
    }
}
