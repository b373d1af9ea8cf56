/*
 * AdvisorData carries no fields and serves only as the factory's data type. AdvisorFactory places
 * the advisor entity on the "Agent" layer and gives it modules for pinning, movement, animation,
 * interaction, its context menu, photo sharing and path-following agent behaviour. It then sets
 * the entity's state to Passive.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class AdvisorData
	{
	}

	public class AdvisorFactory : DataEntityFactory<AdvisorData>
	{
		private RewardCalendar.IRewardCalendarManager _rewardCalendar;
		private Dialogues.IDialogueManager _dialogueManager;
		private Unlocking.IUnlockManager _unlockManager;
		private Core.Game.Input.IInputManager _inputManager;

		public AdvisorFactory(Park.IInstanceManager instanceManager, Core.Messages.IMessageBus messageBus,
			RewardCalendar.IRewardCalendarManager rewardCalendar, Dialogues.IDialogueManager dialogueManager,
			Unlocking.IUnlockManager unlockManager)
			: base(instanceManager, messageBus)
		{
			_layerName = "Agent";
			_rewardCalendar = rewardCalendar;
			_dialogueManager = dialogueManager;
			_unlockManager = unlockManager;
		}

		protected override void AddModules(Core.Game.Entities.GameEntity entity, AdvisorData data)
		{
			base.AddModules(entity, data);
			var pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Transform);
			entity.AddModule(pinModule);
			entity.AddModule(new VisitorMotionModule());
			entity.AddModule(new AnimationModule());
			entity.AddModule(new Interaction.EntityInteractionModule(entity, _messageBus, _instanceManager, _unlockManager));
			entity.AddModule(new AdvisorModule(_messageBus, _rewardCalendar));
			entity.AddModule(new PhotoShare.PhotoShareModule(_messageBus, _unlockManager));
			// Both behaviours share the path manager of the park that is current when the modules
			// are added.
			var pathManager = _instanceManager.Current.PathManager;
			entity.AddModule(new AgentModule(new IAgentBehaviour[]
			{
				new StayOnPathBehaviour(pathManager, false),
				new Agents.Behaviours.StrollBehaviour(pathManager)
			}));
		}

		protected override void ModifyEntity(Core.Game.Entities.GameEntity entity, AdvisorData data)
		{
			base.ModifyEntity(entity, data);
			entity.CurrentState = Core.Game.Entities.GameEntityState.Passive;
		}
	}
}
