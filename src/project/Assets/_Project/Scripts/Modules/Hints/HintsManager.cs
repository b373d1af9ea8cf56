/*
 * Service that spawns the advisor entity in the player's own park once a
 * CompleteParkHandledMessage arrives, and removes it on de-initialization. Spawning picks a random
 * nav rect from the park's paths and places the advisor inside it, one unit in from the rect's
 * edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class HintsManager : InitializableService, IHintsManager
	{
		private IFactoryManager _factoryManager;
		private Park.IInstanceManager _instanceManager;

		private GameEntity _advisorEntity;

		public HintsManager(IMessageBus messageBus, Park.IInstanceManager instanceManager) :
			base(messageBus)
		{
			_instanceManager = instanceManager;
		}

		public GameEntity Advisor3D
		{
			get { return _advisorEntity; }
		}

		protected override void DeInitializeSelf()
		{
			if (_advisorEntity != null)
			{
				_instanceManager.Current.EntityManager.RemoveEntity(_advisorEntity);
			}
			IsInitializedSelf = false;
		}

		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;

			// The subscription is registered for cleanup, so it is released together with the
			// service.
			AddSubscribtionForCleanup(_bus.Subscribe<CompleteParkHandledMessage>(OnParkHandled));
			_factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
		}

		private void OnParkHandled(CompleteParkHandledMessage obj)
		{
			// A park that is not the player's own gets no advisor.
			if (_instanceManager.Current.IsOwn)
			{
				SpawnAdvisor();
			}
		}

		private void SpawnAdvisor()
		{
			var factory = _factoryManager.GetFactory<AdvisorFactory>();
			_advisorEntity = factory.CreateEntity("advisor", new AdvisorData());
			IEnumerable<PathNetwork.NavRect> pathRects = _instanceManager.Current.PathManager.GetNavRectsInPark(true);
			var numberOfPathRects = pathRects.Count();
			if (numberOfPathRects == 0)
			{
				return;
			}
			// Random.Range with int arguments excludes the upper bound, so the index always falls
			// within the list; with three rects it is 0, 1 or 2.
			var selectedNavRect = pathRects.ElementAt(UnityEngine.Random.Range(0, numberOfPathRects));

			// The offsets of 1 keep the advisor off the rect's edges. Example: with X=4 and X2=10,
			// x is drawn from Random.Range(5, 9).
			_advisorEntity.Spatial.MoveTo(UnityEngine.Random.Range(selectedNavRect.Area.X + 1, selectedNavRect.Area.X2 - 1), UnityEngine.Random.Range(selectedNavRect.Area.Y + 1, selectedNavRect.Area.Y2 - 1), 0);
			_instanceManager.Current.EntityManager.AddEntity(_advisorEntity);
		}
	}
}
