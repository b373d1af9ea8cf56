/*
 * Exposes a single AchievementLevelInfo value to code in the tooltip namespace.
 */
namespace GalsaNia.Quatatia.Modules.Achievements.Tooltip
{
	using GalsaNia.Quatatia.Modules.Achievements.ViewModels;

	public interface IAchievementLevelProvider
	{
		AchievementLevelInfo AchievementLevelInfo{ get; }
	}
}
