/*
 * Bus message with no payload beyond its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding.Messages
{
	public class MissingLairUpgradeMessage : MessageBase
	{
		public MissingLairUpgradeMessage (object sender) : base (sender)
		{
		}
	}
}
