/*
 * Declares what a park's entity store offers: adding and removing entities one at a time or in
 * bulk, looking one up by id, listing all of them or those of one type, and finding what stands on
 * a cell, across all layers, in one named layer, or off the ground.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>Holds the entities of one park and answers where they are and of which type.</summary>
    public interface IEntityManager : IDisposable
    {
        void AddEntity(GameEntity entity);

        void AddEntities(IEnumerable<GameEntity> entities, string layer = null);

        void RemoveEntity(GameEntity entity);

        void RemoveEntities(IEnumerable<GameEntity> entities);

        GameEntity GetEntity(long id);

        IEnumerable<GameEntity> GetEntities();

        IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type);

        GameEntityType GetGameEntityType(GameEntity entity);

        IEnumerable<GameEntity> GetEntitiesAt(Cell cell);

        /// <summary>
        /// The layer is matched by name; the park input asks for "GameObject" and
        /// EntityManager.GROUND_LAYER.
        /// </summary>
        IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layer);

        IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includePlacing = true);
    }
}
