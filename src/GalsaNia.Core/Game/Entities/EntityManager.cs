/*
 * Keeps the park's entities twice: in a list for insertion order and in a dictionary by Id for
 * lookups and duplicate checks, and the two are always changed together. Adds and removes work in
 * batches and publish one message per batch, and only when something changed. Cell queries scan
 * every entity and test its spatial module, then filter by renderer layer and placement state.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The entities of the player's park. Adding and removing publish EntitiesAddedMessage and
    /// EntitiesRemovedMessage; a removed entity is disposed.
    /// </summary>
    public class EntityManager : IEntityManager
    {
        /// <summary>
        /// The layer name that GetNonGroundEntitiesAt filters out.
        /// </summary>
        public const string GROUND_LAYER = "Ground";

        private readonly IMessageBus _bus;
        private readonly List<GameEntity> _entities = new List<GameEntity>();
        private readonly Dictionary<long, GameEntity> _byId = new Dictionary<long, GameEntity>();

        public EntityManager(IMessageBus bus)
        {
            _bus = bus;
        }

        public void AddEntity(GameEntity entity)
        {
            AddEntities(new[] { entity });
        }

        /// <summary>Adds the entities; the layer is given to the ones whose renderer has none.</summary>
        public void AddEntities(IEnumerable<GameEntity> entities, string layer = null)
        {
            var added = new List<GameEntity>();
            // An entity whose Id is already known is skipped, including a repeat within the same
            // batch, since _byId is updated as the loop goes.
            foreach (var entity in entities.ToList())
            {
                if (entity == null || _byId.ContainsKey(entity.Id))
                {
                    continue;
                }
                // An existing layer is kept; only a renderer with no layer takes the given one.
                if (layer != null && entity.Renderer != null && entity.Renderer.Layer == null)
                {
                    entity.Renderer.Layer = layer;
                }
                _entities.Add(entity);
                _byId[entity.Id] = entity;
                // The back-reference is set before the message is published, so listeners can
                // reach this manager through the entity.
                entity.EntityManager = this;
                added.Add(entity);
            }
            if (added.Count > 0)
            {
                Publish(new EntitiesAddedMessage(this, added));
            }
        }

        public void RemoveEntity(GameEntity entity)
        {
            RemoveEntities(new[] { entity });
        }

        public void RemoveEntities(IEnumerable<GameEntity> entities)
        {
            var removed = new List<GameEntity>();
            foreach (var entity in entities.ToList())
            {
                // Dictionary.Remove both checks membership and removes, so unknown or already
                // removed entities are skipped.
                if (entity == null || !_byId.Remove(entity.Id))
                {
                    continue;
                }
                _entities.Remove(entity);
                removed.Add(entity);
            }
            if (removed.Count == 0)
            {
                return;
            }
            // Listeners get the message before the entities are disposed, while their modules are
            // not yet disposed.
            Publish(new EntitiesRemovedMessage(this, removed));
            foreach (var entity in removed)
            {
                entity.Dispose();
            }
        }

        public GameEntity GetEntity(long id)
        {
            GameEntity entity;
            return _byId.TryGetValue(id, out entity) ? entity : null;
        }

        public IEnumerable<GameEntity> GetEntities()
        {
            // Returns a copy, so callers may add or remove entities while iterating it.
            return _entities.ToList();
        }

        public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type)
        {
            return _entities.Where(each => GetGameEntityType(each) == type).ToList();
        }

        public GameEntityType GetGameEntityType(GameEntity entity)
        {
            // The result is never null for a non-null entity, because GameEntity.Type falls back
            // to unknown.
            return entity == null ? null : entity.Type;
        }

        /// <summary>The entities that occupy the cell (any height).</summary>
        public IEnumerable<GameEntity> GetEntitiesAt(Cell cell)
        {
            if (cell == null)
            {
                return Enumerable.Empty<GameEntity>();
            }
            // A linear scan over all entities.
            return _entities.Where(each => Occupies(each, cell)).ToList();
        }

        /// <summary>The entities of the layer at the cell, without the ones being placed (a ground being placed is not
        /// its own obstacle).</summary>
        public IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layer)
        {
            // A null layer matches entities with no renderer or no layer; entities in the
            // Placement state are always left out.
            return GetEntitiesAt(cell)
                .Where(each => LayerOf(each) == layer)
                .Where(each => each.CurrentState != GameEntityState.Placement)
                .ToList();
        }

        /// <summary>The entities at the cell that are not ground; without the ones being placed unless asked for.</summary>
        public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includePlacing = true)
        {
            // Entities without a renderer have no layer and so count as non-ground.
            return GetEntitiesAt(cell)
                .Where(each => LayerOf(each) != GROUND_LAYER)
                .Where(each => includePlacing || each.CurrentState != GameEntityState.Placement)
                .ToList();
        }

        public void Dispose()
        {
            // Removes everything as one batch: one EntitiesRemovedMessage, then each entity is
            // disposed.
            RemoveEntities(_entities.ToList());
        }

        protected virtual void Publish(MessageBase message)
        {
            _bus.Publish(message);
        }

        private static string LayerOf(GameEntity entity)
        {
            return entity.Renderer == null ? null : entity.Renderer.Layer;
        }

        private static bool Occupies(GameEntity entity, Cell cell)
        {
            // Entities without a spatial module occupy no cell.
            if (entity.Spatial == null)
            {
                return false;
            }
            var occupied = entity.Spatial.OccupiedCells;
            // Besides an exact match, the query cell is moved to the entity's own height, so
            // asking at (3, 4, 0) finds an entity at height 2 that covers (3, 4, 2).
            return occupied.Contains(cell) || occupied.Contains(Cell.GetCell(cell.X, cell.Y, entity.Spatial.Cell.Z));
        }
    }
}
