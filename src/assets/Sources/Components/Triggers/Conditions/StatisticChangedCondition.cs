/*
 * Task condition whose progress is the value of one statistic, truncated to an int. After Init, it
 * refreshes progress whenever a change message for that statistic arrives; other statistics are
 * ignored.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public abstract class StatisticChangedCondition : VOTaskCondition
	{
		protected abstract string StatisticField { get;  }
		[NonSerialized]
		protected IStatistics _statistics;

		[NonSerialized]
		private string _statisticField;

		public StatisticChangedCondition() : base()
		{
			CalcStartCount = true;
		}
		
		protected override void Init()
		{
			_statistics = ServiceLocator.Instance.GetService<IStatistics>(); 
			// The key is read once here and cached; it is not serialized, so Init must run before
			// progress is used.
			_statisticField = StatisticField;
			Subscribe(_bus.Subscribe<StatisticChangedMessage>(OnStatisticChanged));
		}
		
		protected virtual void OnStatisticChanged(StatisticChangedMessage msg)
		{
			if (msg.Stat == _statisticField) 
			{
				RefreshProgress();
			}
		}

		protected override int CalcProgress()
		{
			// The cast truncates: a value of 2.9 gives progress 2.
			return (int)_statistics.GetStatValue (_statisticField);
		}		
	}
}
