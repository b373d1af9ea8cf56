using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>Entities were added to an entity manager.</summary>
    public class EntitiesAddedMessage : MessageBase
    {
        public EntitiesAddedMessage(object sender, IEnumerable<GameEntity> entities) : base(sender)
        {
            Entities = entities.ToList();
        }

        public IEnumerable<GameEntity> Entities { get; private set; }
    }

    /// <summary>Entities were removed from an entity manager.</summary>
    public class EntitiesRemovedMessage : MessageBase
    {
        public EntitiesRemovedMessage(object sender, IEnumerable<GameEntity> entities) : base(sender)
        {
            Entities = entities.ToList();
        }

        public IEnumerable<GameEntity> Entities { get; private set; }
    }

    /// <summary>An entity moved from the cell Old to the cell New.</summary>
    public class EntityMovedMessage : MessageBase
    {
        public EntityMovedMessage(object sender, GameEntity entity, Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            Old = old;
            New = @new;
            OldOccupiedCells = oldOccupiedCells ?? Enumerable.Empty<Cell>();
        }

        public GameEntity Entity { get; private set; }

        public Cell Old { get; private set; }

        public Cell New { get; private set; }

        public IEnumerable<Cell> OldOccupiedCells { get; private set; }
    }

    /// <summary>An entity turned; OldOccupiedCells are the cells it covered before.</summary>
    public class EntityRotatedMessage : MessageBase
    {
        public EntityRotatedMessage(object sender, GameEntity entity, IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            OldOccupiedCells = oldOccupiedCells ?? Enumerable.Empty<Cell>();
        }

        public GameEntity Entity { get; private set; }

        public IEnumerable<Cell> OldOccupiedCells { get; private set; }
    }

    /// <summary>An entity changed its shape; OldOccupiedCells are the cells it covered before.</summary>
    public class EntityDeformedMessage : MessageBase
    {
        public EntityDeformedMessage(object sender, GameEntity entity, IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            OldOccupiedCells = oldOccupiedCells ?? Enumerable.Empty<Cell>();
        }

        public GameEntity Entity { get; private set; }

        public IEnumerable<Cell> OldOccupiedCells { get; private set; }
    }

    /// <summary>The render state of an entity changed.</summary>
    public class EntityStateChangedMessage : MessageBase
    {
        public EntityStateChangedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
