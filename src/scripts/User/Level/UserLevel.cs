/*
 * Holds the user's total XP and current level template, and keeps the next template at hand so
 * callers can read both level thresholds. The provider supplies the next template and decides
 * whether the maximum level is reached.
 */
namespace GalsaNia.Quatatia.User.Level
{
	public class UserLevel : ILevel
	{
		private IUserLevelProvider _levelProvider;

		private VOLevelTemplate _currentLevel;
		private VOLevelTemplate _nextLevel;

		private bool _maxLevelReached;

		private long _xp;
		public long Xp
		{
			get { return _xp; }
			set { _xp = value; }
		}

		public int Level { get { return _currentLevel.Level; } }
		public long CurrentLevelXp { get { return _currentLevel.NeededXp; } }
		public long NextLevelXp { get { return _nextLevel.NeededXp; } }

		public VOLevelTemplate CurrentLevelTemplate { get { return _currentLevel; } }

		public bool MaxLevelReached { get { return _maxLevelReached; } }

		public UserLevel(VOLevelTemplate level, long xp, IUserLevelProvider levelProvider)
		{
			// Must be assigned before SetCurrentLevel, which uses the provider to look up the next
			// template.
			_levelProvider = levelProvider;
			SetCurrentLevel(level);
			Xp = xp;
		}

		public void SetCurrentLevel(VOLevelTemplate level)
		{
			_currentLevel = level;
			// No template for level + 1 means the current level is the highest defined one.
			_nextLevel = _levelProvider.GetLevelTemplateByLevel(_currentLevel.Level + 1);

			if (_nextLevel == null)
			{
				_maxLevelReached = true;
			}
			else
			{
				_maxLevelReached = false;
			}
		}
		
		
	}
}
