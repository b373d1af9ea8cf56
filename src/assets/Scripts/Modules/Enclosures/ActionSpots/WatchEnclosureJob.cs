/*
 * A behaviour job that makes a visitor watch an enclosure for a random short time. The visitor
 * keeps turning toward the nearest animal and playing random reaction animations one after
 * another. Update adds up elapsed time and starts a new animation only after the previous one has
 * called back. IsDone ends the job once the time passes the chosen duration or the job is forced.
 * Stop frees the action spot.
 */
using GalsaNia.Core.Game.Entities;
using System;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;
using GalsaNia.Unity.AnimationSystem;

namespace GalsaNia.Quatatia.Modules.Enclosures.ActionSpots
{
    public class WatchEnclosureJob : IBehaviourJob
    {
        private EnclosureContainerModule _enclosure;
        private EnclosureActionSpot _actionSpot;
        private float _passedTime = 0;
        private bool _actionRunning = false;
        private int _watchTime;
        private bool _happy;
        public WatchEnclosureJob(EnclosureContainerModule enclosure, EnclosureActionSpot actionSpot, bool happy)
        {
            _enclosure = enclosure;
            _actionSpot = actionSpot;
            _happy = happy;
            // Unity's integer Range excludes the upper bound, so the watch time is 2, 3, 4 or 5.
            _watchTime = UnityEngine.Random.Range(2, 6);
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public bool IsDone(GameEntity entity, IAgentController controller)
        {
            // Uses a strict comparison. With a watch time of 3, the job ends on the first update
            // where the total passes 3, not when it equals 3.
            return DoneForced || _passedTime > _watchTime;
        }

        public void Start(GameEntity entity, IAgentController controller)
        {
            UpdateLookAtPosition(controller);
        }

        /// <summary>
        /// Searches linearly for the animal cell nearest to the spot. With no animals, the visitor
        /// faces the spot's own cell.
        /// </summary>
        private void UpdateLookAtPosition(IAgentController controller)
        {
            var animals = _enclosure.GetContainedObjectsByModule<GalsaNia.Quatatia.Modules.Animals.Park.AnimalDataProvider>();
            var closestPosition = _actionSpot.Cell;
            var closestDistance = float.MaxValue;
            foreach (var animal in animals)
            {
                var distance = _actionSpot.Cell.Distance(animal.Spatial.Cell);
                if (distance < closestDistance)
                {
                    closestDistance = (float)distance;
                    closestPosition = animal.Spatial.Cell;
                }
            }

            var worldPos = closestPosition.ToWorldPos();
            controller.AAC.transform.LookAt(worldPos);
        }

        public void Stop(GameEntity entity, IAgentController controller)
        {
            // Freeing the spot here lets another visitor take it once this job ends, whether it
            // ended by timeout or by force.
            _actionSpot.UnOccupy();
            _actionRunning = false;
        }

        public void Update(GameEntity entity, IAgentController controller, float dtime)
        {
            _passedTime += dtime;
            // A new reaction starts only after OnAnimationComplete has cleared the flag, so
            // animations never overlap.
            if (!_actionRunning)
            {
                UpdateLookAtPosition(controller);

                _actionRunning = true;
                // The value is in 0 to 1. Above 0.8 gives a show animation (about 20%), 0.6 to 0.8
                // happy or angry (20%), 0.4 to 0.6 wonder (20%), and the rest idle (40%).
                var random = UnityEngine.Random.Range(0f, 1f);
                if (random > 0.8f)
                {
                    controller.AAC.PlayAnimation("default_show", OnAnimationComplete, false, false);
                }
                else if (random > 0.6f)
                {
                    // The happy flag fixed at construction picks the mood animation, so a sad
                    // enclosure makes the visitor look angry.
                    controller.PlaySpecialAnimation(_happy ? "default_happy" : "default_angry", OnAnimationComplete, false, false);
                }
                else if (random > 0.4f)
                {
                    controller.AAC.PlayAnimation("default_wonder", OnAnimationComplete, false, false);
                }
                else
                {
                    controller.AAC.PlayAnimation("default_idleVar02", OnAnimationComplete, false, false);
                }
            }
        }

        private void OnAnimationComplete(AnimationResult result)
        {
            _actionRunning = false;
        }
    }
}
