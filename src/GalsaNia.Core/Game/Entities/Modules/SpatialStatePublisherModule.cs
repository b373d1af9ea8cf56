/*
 * Relays the spatial module's listener calls to the message bus as moved, rotated and deformed
 * messages. Each message names this module as sender and Owner as the entity, and carries the
 * occupied cells from before the change.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>Publishes the entity's moves, turns and changes of shape on the message bus.</summary>
    public class SpatialStatePublisherModule : IGameEntityModule, ISpatialStateListener
    {
        private readonly IMessageBus _bus;

        public SpatialStatePublisherModule(IMessageBus bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// Set by the entity when the module is added; until then the messages carry a null entity.
        /// </summary>
        public GameEntity Owner { get; set; }

        public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
            _bus.Publish(new EntityMovedMessage(this, Owner, old, @new, oldOccupiedCells));
        }

        public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
        {
            // The degrees turned are not put into the message; only the old cells are.
            _bus.Publish(new EntityRotatedMessage(this, Owner, oldOccupiedCells));
        }

        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            _bus.Publish(new EntityDeformedMessage(this, Owner, oldOccupiedCells));
        }
    }
}
