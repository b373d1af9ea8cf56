/*
 * A path-network spot next to an enclosure that visitors may stop at to watch its animals. The
 * chance of stopping depends on the enclosure's tracker data. Executing the spot sets the
 * visitor's mood from the enclosure's needs and queues a WatchEnclosureJob that later frees the
 * spot.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using System.Linq;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Visitors.Mood;

namespace GalsaNia.Quatatia.Modules.Enclosures.ActionSpots
{
    public class EnclosureActionSpot : AbstractActionSpot
    {
        EnclosureContainerModule _enclosure;
        AnimalsInEnclosureTrackerModule _enclosureData;

        public EnclosureActionSpot(Cell cell, EnclosureContainerModule enclosure, AnimalsInEnclosureTrackerModule data) : base(cell)
        {
            Cell = cell;
            this._enclosure = enclosure;
            this._enclosureData = data;
        }

        public override float Chance
        {
            get
            {
                // Example: with a newly added animal every passing visitor stops (1), otherwise
                // about one in twenty does (0.05).
                return _enclosureData.HasNewAnimal ? 1f : 0.05f;
            }
        }

        public override bool MayInteract(GameEntity entity)
        {
            // An enclosure with no animals cannot be watched, so the spot is refused.
            return _enclosure.GetContainedObjectsByModule<AnimalDataProvider>().Any();
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            // The enclosure counts as sad if any of its need modules reports an unmet need. That
            // one flag drives both the mood change and the job's happy or angry animation.
            var isSad = _enclosure.Owner.GetModules<EnclosureNeedModule>().Any(m => m.HasNeed());

            var visitorMood = entity.GetModule<VisitorMoodModule>();
            if (visitorMood != null)
            {
                visitorMood.ChangeMood(isSad ? MoodType.Unhappy : MoodType.Happy, MoodReason.Animal);
            }

            // Assumes the visitor has an AgentModule, unlike the mood module above, which is
            // null-checked.
            entity.GetModule<GalsaNia.Quatatia.Modules.Agents.AgentModule>().AddBehaviourJob(new WatchEnclosureJob(_enclosure, this, !isSad));
        }
    }
}
