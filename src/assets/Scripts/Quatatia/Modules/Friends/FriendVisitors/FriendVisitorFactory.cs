/*
 * Builds friend visitor entities. It adds visitor modules for mood, purchase, waste, desires and
 * agent behaviour, plus the friend data provider and the friend's avatar. Each new entity is then
 * placed at a random spot on the park's nav rects. One PinModule per entity is shared by every
 * module that shows pins.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Modules.Visitors.Purchase;
using GalsaNia.Quatatia.Modules.Waste;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.FriendVisitors
{
	public class FriendVisitorFactory : DataEntityFactory<FriendVisitorData>
	{
		private IAvatarManager _avatarManager;

		private IVisitorDesireManager _desireManager;

		private IFriendsManager _friendsManager;

		private IVisitorPurchaseManager _purchaseManager;

		private IUnlockManager _unlockManager;

		private IWasteManager _wasteManager;

		public FriendVisitorFactory(IInstanceManager instanceManager, IMessageBus messageBus, IWasteManager wasteManager, IVisitorDesireManager desireManager, IVisitorPurchaseManager purchaseManager, IFriendsManager friendsManager, IAvatarManager avatarManager, IUnlockManager unlockManager)
            : base(instanceManager, messageBus)
		{
			_desireManager = desireManager;
			_purchaseManager = purchaseManager;
			_wasteManager = wasteManager;
			_layerName = "Agent";
			_friendsManager = friendsManager;
			_avatarManager = avatarManager;
			_unlockManager = unlockManager;
		}

		protected override void AddModules(GameEntity entity, FriendVisitorData data)
		{
			base.AddModules(entity, data);
			// Created first because the data provider and the mood, purchase, waste and desire
			// modules all take this one instance.
			PinModule pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Transform);
			entity.AddModule(pinModule);
			entity.AddModule(new EntityInteractionModule(entity, _messageBus, _instanceManager, _unlockManager));
			entity.AddModule(new FriendVisitorDataProvider(data, _friendsManager, _messageBus, pinModule));
			entity.AddModule(new VisitorMotionModule());
			AnimationModule animationModule = new AnimationModule();
			entity.AddModule(animationModule);
			// Appearance comes from the friend's avatar, so data.Friend must be set before the
			// entity is built.
			entity.AddModule(new AvatarModule(data.Friend.Avatar, _avatarManager));
			PathManager pathManager = _instanceManager.Current.PathManager;
			// The mood module must exist before the purchase module, which takes it, even though
			// purchase is added to the entity first.
			VisitorMoodModule moodModule = new VisitorMoodModule(data, pinModule, animationModule);
			VisitorPurchaseModule purchaseModule = new VisitorPurchaseModule(data, pinModule, _purchaseManager, _messageBus, moodModule);
			entity.AddModule(purchaseModule);
			entity.AddModule(moodModule);
			VisitorWasteModule wasteModule = new VisitorWasteModule(_wasteManager, pinModule);
			entity.AddModule(wasteModule);
			// The five behaviours all share the current instance's path manager. The purchase and
			// waste behaviours wrap the modules built above.
			AgentModule agentModule = new AgentModule(new StayOnPathBehaviour(pathManager, false), new PurchaseBehaviour(purchaseModule, _messageBus, pathManager), new DropWasteBehaviour(wasteModule, _messageBus, pathManager), new VisitorActionBehaviour(pathManager), new StrollBehaviour(pathManager));
			entity.AddModule(agentModule);
			// Added last because it needs the mood and agent modules already built.
			entity.AddModule(new VisitorDesireModule(data, pinModule, _desireManager, _messageBus, moodModule, agentModule));
		}

		protected override void ModifyEntity(GameEntity entity, FriendVisitorData data)
		{
			base.ModifyEntity(entity, data);
			// Friend visitors start visible.
			entity.CurrentState = GameEntityState.Visible;
			System.Collections.Generic.IEnumerable<NavRect> navRectsInPark = _instanceManager.Current.PathManager.GetNavRectsInPark(true);
			int navRectCount = navRectsInPark.Count();
			// When the park has no nav rects, the position is left as it is.
			if (navRectCount != 0)
			{
				// Unity's integer Random.Range excludes its upper bound, so the index runs from 0
				// to navRectCount - 1.
				NavRect navRect = navRectsInPark.ElementAt(Random.Range(0, navRectCount));
				// Coordinates are drawn between Area.X + 1 and Area.X2 - 1, and likewise for Y,
				// which keeps a one-unit margin inside the rect. For example, X 10 and X2 20 draw
				// between 11 and 19.
				entity.Spatial.MoveTo(Random.Range(navRect.Area.X + 1, navRect.Area.X2 - 1), Random.Range(navRect.Area.Y + 1, navRect.Area.Y2 - 1), 0f);
			}
		}
	}
}
