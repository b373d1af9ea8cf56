/*
 * Message published when a statistic is set, carrying its name, its value before and after the
 * change, and the statistics service as sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
	public class StatisticChangedMessage : IMessage
	{
		public float NewValue { get; private set; }
		public float OldValue { get; private set; }
		public string Stat { get; private set; }

		private IStatistics _statistics;
		public StatisticChangedMessage(IStatistics statistics, string stat, float newValue, float oldValue)
		{
			_statistics = statistics;
			Stat = stat;
			NewValue = newValue;
			OldValue = oldValue;
		}



		public object Sender
		{
			get { return _statistics; }
		}
	}
}
