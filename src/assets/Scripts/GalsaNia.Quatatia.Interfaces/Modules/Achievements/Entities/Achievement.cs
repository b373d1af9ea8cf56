namespace GalsaNia.Quatatia.Modules.Achievements
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Modules.Triggers;
	using GalsaNia.Quatatia.Modules.Triggers.Conditions;
    
    /// <summary>
    /// Delegate for achievement progress, when progress is reached on a condition.
    /// </summary>
    /// <param name="achievement"></param>
    /// <param name="condition"></param>
    public delegate void AchievementConditionProgressChange(AchievementTask achievement, ICondition condition);

    /// <summary>
    /// Delegate for fulfilled achievement.
    /// </summary>
    /// <param name="achievement"></param>
    public delegate void AchievementFulfilled(AchievementTask achievement);

    /// <summary>
    /// Delegate for achievement progress, when progress is reached on a achievement.
    /// </summary>
    /// <param name="achievement"></param>
    /// <param name="condition"></param>
    public delegate void AchievementProgressChange(AchievementTask achievement, ICondition condition);
}
