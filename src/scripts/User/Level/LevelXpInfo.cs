/*
 * Level number paired with its needed XP, read from JSON.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.Level
{
	public class LevelXpInfo
	{
		public int Level { get; set; }
		[JsonProperty("xp_needed")]
		public long XpNeeded { get; set; }
	}
}
