/*
 * Keeps statistic values by key and replaces the whole table when user data arrives, then
 * announces that. Every change goes through SetStat, which publishes old and new values. Until
 * user data has arrived, the table is null, and reading or changing a stat throws.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics
{
	public class Statistics : InitializableService, IStatistics
	{
		public Statistics(IMessageBus bus) : base(bus)
		{
			// Subscribed in the constructor, so user data is taken even before InitializeSelf
			// runs.
			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
		}

		public override int PriorityNum
		{
			get { return 6; }
		}

		public Dictionary<string, float> Stats
		{
			get { return _stats; }
		}

		/// <summary>
		/// Null until the first UserDataReceivedMessage; Stats returns this same reference.
		/// </summary>
		private Dictionary<string, float> _stats;

		protected override void DeInitializeSelf()
		{
		}

		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;
		}


		/// <summary>
		/// With "x" at 3, incrementing by 2 sets 5 and publishes new 5, old 3; a missing stat is
		/// set to the amount itself.
		/// </summary>
		public void IncrementStat(string statName, float amount)
		{
			if (_stats.ContainsKey(statName))
			{
				SetStat(statName, _stats[statName] + amount);
			}
			else
			{
				SetStat(statName, amount);
			}
		}

		/// <summary>
		/// A missing stat reads as 0, so the first change of a stat reports an old value of 0.
		/// </summary>
		public float GetStatValue(string statName)
		{
			if (_stats.ContainsKey(statName))
			{
				return _stats[statName];
			}

			return 0;
		}

		public void SetStat(string stat,float value)
		{
			var oldVal = GetStatValue(stat);
			_stats[stat] = value;
			_bus.Publish(new StatisticChangedMessage(this, stat, value, oldVal));
		}

		void OnUserReceived(UserDataReceivedMessage response)
		{
			// The incoming table replaces all current values; nothing is merged.
			_stats = response.UserData.Statistics;
			_bus.Publish(new StatisticsReceivedMessage(this));
		}
	}
}
