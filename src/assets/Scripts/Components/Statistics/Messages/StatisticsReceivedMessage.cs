/*
 * Payload-free message published after statistics are replaced.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
	public class StatisticsReceivedMessage : MessageBase
	{
		public StatisticsReceivedMessage(object sender) : base(sender)
		{
		}
	}
}
