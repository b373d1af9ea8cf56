/*
 * Queries finished achievement progress entries, active achievement tasks by category or all
 * together, and the achievement templates.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
	using System.Collections.Generic;

    /// <summary>
    /// Public interface of the achievement manager.
    /// </summary>
	public interface IAchievementManager
	{
		List<IUserAchievementProgress> GetFinishedAchievements ();

		/// <summary>
		/// Filtered counterpart of AllActiveAchievements.
		/// </summary>
		List<AchievementTask> GetActiveAchievements (AchievementCategory category);

		List<AchievementTask> AllActiveAchievements { get; }

		List<VOAchievement> AchievementTemplates{ get; }
    }
}
