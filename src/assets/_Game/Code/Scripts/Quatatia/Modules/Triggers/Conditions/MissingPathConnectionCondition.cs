/*
 * A condition that adds one to Progress for each EntranceConnectionChangedMessage whose connector
 * is not connected to the entrance. Messages reporting a connection are ignored, so Progress never
 * goes down. The task text is empty and CalcProgress returns 0.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	using System;
	using System.ComponentModel;
	using JetBrains.Annotations;
	using PathNetwork;

    [UsedImplicitly]
	[Serializable]
	[Description("Triggers when a building or enclosure isn't connected with the entrance.")]
	public class MissingPathConnectionCondition : VOCondition
	{
		#region VOCondition implementation

		public override string GetTaskText()
		{
			return string.Empty;
		}

		protected override int CalcProgress()
		{
			return 0;
		}

		#endregion

		#region AbstractCondition implementation

		protected override void Init()
		{
			// Registered through the base class's Subscribe.
			Subscribe(_bus.Subscribe<EntranceConnectionChangedMessage>(OnConnectionChanged));
		}

		private void OnConnectionChanged(EntranceConnectionChangedMessage obj)
		{
			if (!obj.Connector.ConnectedToEntrance)
			{
				++Progress;
			}
		}
		#endregion
	}
}
