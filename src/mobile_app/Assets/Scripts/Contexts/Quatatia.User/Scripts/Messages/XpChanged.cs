/*
 * Bus message for an XP change, carrying the old and new XP totals and the level info; LevelBar
 * redraws from LevelInfo.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.User.Level;

	public class XpChanged : MessageBase
	{
		public XpChanged(object sender, long oldXp, long newXp, ILevel levelInfo) : base(sender)
		{
			OldXp = oldXp;
			NewXp = newXp;
			LevelInfo = levelInfo;
		}

		public long OldXp { get; set; }
		public long NewXp { get; set; }
		public ILevel LevelInfo { get; set; }
	}
}
