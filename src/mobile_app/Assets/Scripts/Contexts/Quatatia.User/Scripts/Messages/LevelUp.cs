/*
 * Bus message for a level-up, carrying the new level object and the previous level as a plain
 * number.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.User.Level;

	public class LevelUp : MessageBase
	{
		public LevelUp(object sender, ILevel newLevel, int oldLevel) : base(sender)
		{
			OldLevel = oldLevel;
			NewLevel = newLevel;
		}	

		public ILevel NewLevel { get; private set; }
		public int OldLevel { get; private set; }
	}
}
