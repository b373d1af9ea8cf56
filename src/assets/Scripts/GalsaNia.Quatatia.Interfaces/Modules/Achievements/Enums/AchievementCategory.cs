/*
 * Serializable achievement categories with fixed values 0 to 2.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
	using System;

	[Serializable]
	public enum AchievementCategory
	{
		Products = 0,
		Quest = 1,
		Misc = 2
	}
}
