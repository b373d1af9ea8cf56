/*
 * Watches backend simulation messages and, when support rewards are pending, executes a
 * FetchSupportReward command for the first one. At most one reward is handled per message.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Support
{
	public class SupportManager : InitializableService, ISupportManager
	{
		public SupportManager(IMessageBus messageBus) : base(messageBus)
		{
		}

		protected override void DeInitializeSelf()
		{
		}

		protected override void InitializeSelf()
		{
			// Registered for cleanup, so the subscription is removed when the service
			// deinitializes.
			AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnSimTick));

			IsInitializedSelf = true;
		}

		private void OnSimTick(ParkBackendSimulationMessage msg)
		{
			if(msg.Simulation.PendingSupportRewards.Count > 0)
			{	
				foreach(VOSupportReward reward in msg.Simulation.PendingSupportRewards)
				{
					var command = new FetchSupportReward(reward);
					command.Execute();

					// Leaves after the first reward, so any further pending rewards are not
					// handled by this message.
					break;
				}
			}
		}
	}
}
