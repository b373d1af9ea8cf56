/*
 * Message with no payload beyond its sender.
 */
using GalsaNia.Core.Messages;

public class AchievementsInitializedMessage : MessageBase {

	public AchievementsInitializedMessage(object sender) : base(sender)
	{
	}
}
