/*
 * Runs the balloon minigame, in which each crying visitor child handed a balloon counts as a
 * finished job. SpawnChildren places the children on walkable park rectangles, gives them
 * interaction, balloon and animation modules, and queues a waiting job on each. A
 * VisitorBalloonModule that receives a drop publishes BalloonReceivedMessage, and
 * OnBalloonReceived turns it into progress and a collect effect. _children holds every spawned
 * child for acceleration, while ToFind shrinks as balloons arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon
{
	public class BalloonGame : AbstractMinigame
	{
		private IFactoryManager _factoryManager;
		private IInstanceManager _instanceManager;
		private IUnlockManager _unlockManager;

		private List<GameEntity> _children = new List<GameEntity>();

		public BalloonGame(IMessageBus messageBus, IFactoryManager factoryManager, IInstanceManager instanceManager, IUnlockManager unlockManager, ICoroutineStarter coroutineStarter)
			: base(messageBus, coroutineStarter)
		{
			_factoryManager = factoryManager;
			_instanceManager = instanceManager;
			_unlockManager = unlockManager;
		}

		public override MinigameType Type
		{
			get
			{
				return MinigameType.Balloons;
			}
		}

		public override bool ValidateConditions()
		{
			// Uses the same rectangle query as SpawnChildren, so the game is offered only when at
			// least one child can be placed.
			List<NavRect> rects = _instanceManager.Current.PathManager.GetNavRectsInPark(true).ToList();

			if (rects.Count == 0)
			{
				// Try it again but use the border as well.
				rects = _instanceManager.Current.PathManager.GetNavRects().Where(e => e.Area.Y >= 16 && e.StrollingArea).ToList();
			}

			return rects.Count > 0;
		}

		protected override void OnStart()
		{
			SpawnChildren();
			AddSubscriptionForCleanup(_bus.Subscribe<BalloonReceivedMessage>(OnBalloonReceived));
		}

		private void OnBalloonReceived(BalloonReceivedMessage obj)
		{
			// Each received balloon advances progress by one job and drops that child from the
			// list still waiting.
			JobsDone++;

			ToFind.Remove(obj.Child);

			// The collect effect starts at the child's screen position on the UI_Ingame canvas and
			// flies to the progress target.
			var uiPos = WorldGUIUtils.World2UIPosition(obj.WorldPos, "UI_Ingame");

			MoveSpriteVisualEffect effect = new CollectEffect(IconUtils.GetIcon("icon_level"), uiPos, ProgressEffectTarget, 1, true, "FriendPointCollectEffect");

			_bus.Publish(new EffectMessage(this, effect));
		}

		private void SpawnChildren()
		{
			var visitorFactory = _factoryManager.GetFactory<VisitorFactory>();
			List<NavRect> rects = _instanceManager.Current.PathManager.GetNavRectsInPark(true).ToList();

			if (rects.Count == 0)
			{
				// Try it again but use the border as well.
				rects = _instanceManager.Current.PathManager.GetNavRects().Where(e => e.Area.Y >= 16 && e.StrollingArea).ToList();
			}

			// The job count is the smaller of 5 and the number of available rectangles; with 3
			// rectangles, 3 children spawn.
			TotalJobs = 5;

			if (rects.Count < 5)
			{
				TotalJobs = rects.Count;
			}

			for (int i = 0; i < TotalJobs; i++)
			{
				// Next(2) returns 0 or 1, so boy and girl prefabs are equally likely.
				string prefabID = _random.Next(2) >= 1 ? "visitor_boy" : "visitor_girl";
				var child = visitorFactory.CreateEntity(prefabID, new VisitorData());

				var randomRect = UnityEngine.Random.Range(0, rects.Count - 1);
				var navRect = rects.ElementAt(randomRect);

				// Removing the chosen rectangle keeps each child in a rectangle of its own.
				rects.RemoveAt(randomRect);

				// The position is inset by one unit from each edge of the rectangle.
				child.Spatial.MoveTo(UnityEngine.Random.Range(navRect.Area.X + 1, navRect.Area.X2 - 1), UnityEngine.Random.Range(navRect.Area.Y + 1, navRect.Area.Y2 - 1), 0f);

				child.AddModule(new EntityInteractionModule(child, _bus, _instanceManager, _unlockManager));

				var balloonModule = new VisitorBalloonModule(_bus);
				child.AddModule(balloonModule);

				// The child waits in this job until its balloon module reports a balloon.
				child.GetModule<AgentModule>().AddBehaviourJob(new WaitForBalloonJob(balloonModule), false);
				child.AddModule(new AnimationModule());

				_children.Add(child);
				ToFind.Add(child);
			}

			_instanceManager.Current.EntityManager.AddEntities(_children, "GameObject");
		}

		protected override void OnAccelerateConfirmed()
		{
			// Passing null runs each child's drop handler directly, as if a balloon had been
			// dropped on it.
			foreach (var item in _children)
				item.GetModule<VisitorBalloonModule>().HandleDrop(null);
		}

		protected override void OnCleanup()
		{
			_children.Clear();
		}
		
		private static Random _random = new Random();
	}
}
