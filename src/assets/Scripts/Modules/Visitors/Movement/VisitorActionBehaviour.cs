/*
 * Agent behaviour that, after a random delay of 20 to 39 time units and only when no job is
 * queued, picks a free action spot in the visitor's current navigation rectangle. It queues a walk
 * to that spot which runs the spot's action on arrival.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Movement
{
    public class VisitorActionBehaviour : IAgentBehaviour
    {
        const int MIN_ACTION_DELAY = 20;
        const int MAX_ACTION_DELAY = 40;
        PathManager _pathManager;

        int _nextIdle;
        float _passedTime;


        public VisitorActionBehaviour(PathManager pathManager)
        {
            _pathManager = pathManager;
            // Unity's integer Random.Range excludes its maximum, so the delay is 20 to 39.
            _nextIdle = Random.Range(MIN_ACTION_DELAY, MAX_ACTION_DELAY);
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            _passedTime += dtime;

            // Time keeps accumulating while jobs are queued, so a long job can use up the whole
            // delay.
            if (AnimationJobs.Count > 0) {
                return;
            }

            if (_passedTime < _nextIdle) {
                return;
            }

            var navRect = _pathManager.GetNavRectContainingCell(Owner.Spatial.Cell);
            if (navRect != null) {
                foreach (var spot in _pathManager.GetActionSpotsInNavRect(navRect)) {
                    // Spots are tried in order, and each free spot is rolled against its Chance;
                    // with Chance 0.3, only rolls up to 0.3 pass. The first spot that passes and
                    // allows this visitor wins.
                    if (!spot.Occupied && Random.Range(0f, 1.0f) <= spot.Chance && spot.MayInteract(Owner)) {
                        // The spot is occupied at once, so it counts as taken for this FillQueue
                        // and every later check while the visitor walks there.
                        spot.Occupy();
                        // The walk target is the spot's world position shifted half a unit on x
                        // and z.
                        var moveJob = new MoveToJob(spot.WorldPos + new Vector3(0.5f, 0f, 0.5f), MoveSpeed.Walk,
                            () => {
                                spot.ExecuteAction(Owner, null);
                            }, spot.OwnerPos);
                        AnimationJobs.Enqueue(moveJob);
                        break;
                    }
                }
            }

            // The timer resets even when no spot was chosen, so the next attempt waits a full new
            // delay.
            _passedTime = 0;
            _nextIdle = Random.Range(MIN_ACTION_DELAY, MAX_ACTION_DELAY);
        }

        public void ResetTime()
        {
        }
    }
}
