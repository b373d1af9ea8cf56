using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.CatchAnimals
{
	/// <summary>
	/// Catches an animal when the AnimalCatcher is dragged over it, then removes the animal.
	/// </summary>
	public class AnimalCatchModule : IGameEntityModule, IRenderListenerModule, IEntityDragOverHandler
	{
		private IMessageBus _bus;
		private string _sound;

		public AnimalCatchModule(IMessageBus bus, string sound)
		{
			_bus = bus;
			_sound = sound;
		}

		public GameEntity Owner { get; set; }

		/// <summary>
		/// The collider gives the drag-over ray something to hit.
		/// </summary>
		public void OnRendererInit()
		{
			((MeshRenderModule)Owner.Renderer).PrefabInstance.AddComponent<BoxCollider>();
		}

		public void OnRendererDeInit()
		{

		}

		public void HandleDragOver(object draggedObject)
		{
			// Only the AnimalCatcher catches. Other dragged objects pass over the animal without
			// effect.
			if (draggedObject is AnimalCatcher)
				Catch();
		}

		public void Catch()
		{
			// Send message first so that the listeners can retrieve entity data
			_bus.Publish( new AnimalCatchedMessage(this, Owner.Spatial.Cell.ToWorldPos(), Owner));

			var effect = new ParticleVisualEffect(Owner.Spatial.CenterCell.CenterWorldPos(), Vector3.zero, "CleanDust");
			_bus.Publish(new EffectMessage(this, effect));

			ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(_sound, null);

			// There is no "active"-state per entity right now.
			// Instead simply remove the animal till we have a better way to control interaction.
			_bus.Publish( new EntitiesRemovedMessage(this, Enumerable.Repeat<GameEntity>(Owner, 1)));
			// Runs last, after every read of Owner's position.
			Owner.EntityManager.RemoveEntity(Owner);
		}
	}
}
