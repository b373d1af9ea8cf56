namespace GalsaNia.Quatatia.Modules.Achievements
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Modules.Triggers;

    /// <summary>
    /// Public interface of an achievement.
    /// </summary>
	public interface IAchievement
	{
        /// <summary>
        /// Gets or sets the identifier of the achievement.
        /// </summary>
		MongoId Id {get; set;}

        /// <summary>
        /// Gets the list of achievement levels
        /// </summary>
		VOAchievementLevel[] AchievementLevels { get; }
    }
}
