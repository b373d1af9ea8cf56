/*
 * Feeds an animal when a feeding bucket from its own enclosure is dragged over it. The drag
 * handler requires three things: the animal's food need is active, the bucket's enclosure owner is
 * this animal's enclosure entity, and that enclosure contains no feeding trough. When all three
 * hold, it switches the food need off, publishes an AnimalFeededMessage and sets
 * OverrideNeedBehaviour on the animal.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
	public class AnimalFeedingModule : IGameEntityModule, IEntityDragOverHandler {

		private AnimalDataProvider _animal;
		private IMessageBus _messageBus;

		public AnimalFeedingModule(AnimalDataProvider animal, IMessageBus messageBus) {
			_animal = animal;
			_messageBus = messageBus;
		}

		#region IEntityDragOverHandler implementation

		public void HandleDragOver(object draggedObject) {
			if(!_animal.Data.ActiveNeeds[NeedType.Food]) {
				//just to be sure feeding is disabled!
				return; //prevent exploit
			}

			if(draggedObject != null && draggedObject is FeedingBucket && (draggedObject as FeedingBucket).Enclosure.Owner == _animal.EnclosureEntity) {
				// Any trough contained in the enclosure blocks bucket feeding by drag, even when
				// the bucket belongs to the right enclosure.
				if((draggedObject as FeedingBucket).Enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<FeedingTroughModule>().FirstOrDefault() != null) {
					return;
				}
				_animal.ToggleNeed(NeedType.Food, false, true, true);
				_messageBus.Publish(new AnimalFeededMessage(this, _animal));
				_animal.OverrideNeedBehaviour = true; //some animals will reset the need instantly, so we need to override
			}
		}

		#endregion


		#region IModule implementation

		public GameEntity Owner { get; set; }

		#endregion
	}
}
