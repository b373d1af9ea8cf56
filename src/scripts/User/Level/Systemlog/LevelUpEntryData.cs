/*
 * Holds the reached level for one level-up system log entry.
 */
using GalsaNia.Quatatia.Modules.Systemlog;

namespace GalsaNia.Quatatia.User.Level.Systemlog
{
	public class LevelUpEntryData : IEntryData
	{
		public int Level { get; private set; }

		public LevelUpEntryData(int level)
		{
			Level = level;
		}
	}
}
