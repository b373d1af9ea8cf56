/*
 * Keeps one stage per entity in a dictionary and, once SetUpdater has added it to an updater,
 * steps every active stage in TimedUpdate; registering also sets the stage's Owner.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Scripts.Motion
{
    /// <summary>
    /// Keeps the stage of each enclosure entity and steps the active ones every frame.
    /// </summary>
    public class StageManager : IStageManager, IUpdatable
    {
        private readonly Dictionary<GameEntity, Stage> _stages = new Dictionary<GameEntity, Stage>();

        public void RegisterStage(GameEntity entity, Stage stage)
        {
            stage.Owner = entity;
            // A later registration for the same entity replaces the earlier stage here, though
            // that stage keeps its Owner.
            _stages[entity] = stage;
        }

        public void RemoveStage(GameEntity entity, Stage stage)
        {
            Stage registered;
            // Removes only when the given stage is still the registered one, so a replaced stage
            // cannot remove its successor.
            if (_stages.TryGetValue(entity, out registered) && registered == stage)
                _stages.Remove(entity);
        }

        public Stage GetStageByEntity(GameEntity entity)
        {
            Stage stage;
            // A null entity gives null instead of reaching the dictionary lookup, which would
            // throw.
            if (entity != null && _stages.TryGetValue(entity, out stage))
                return stage;
            return null;
        }

        public IEnumerable<Stage> GetStagesOfCurrentInstance()
        {
            return _stages.Values.ToList();
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            // Iterating a copy lets a stage's update register or remove stages without breaking
            // the enumeration.
            foreach (var stage in _stages.Values.ToList())
            {
                if (stage.Active)
                    stage.Update(dtime);
            }
            return true;
        }

        public bool OnFixedUpdate(float dtime)
        {
            return true;
        }
    }
}
