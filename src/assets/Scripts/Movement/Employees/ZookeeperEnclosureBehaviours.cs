/*
 * Agent behaviour that, at random intervals of 50 to 90 seconds, sends a zookeeper to interact
 * with an object in its enclosure. It collects enclosure objects that offer at least one action
 * spot the owner may interact with and skips recently visited ones. For the first remaining
 * object, it queues a horde interaction job for the nearest allowed spot. Visited objects are kept
 * in a list that is cleared once it is as long as the candidate set, so each candidate gets a turn
 * before any repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.PathNetwork;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Employees.Movement
{
    public class ZookeeperEnlcosureBehaviour : IAgentBehaviour
    {
        private float _timePast;
        private float _nextTime;
        /// <summary>
        /// Enclosure objects visited since the list was last cleared.
        /// </summary>
        private readonly List<GameEntity> _lastActionSpotEntities = new List<GameEntity>();

        public ZookeeperEnlcosureBehaviour()
        {
            // Draws the first interval, so the first interaction waits 50 to 90 seconds.
            ResetTime();
        }

        #region Implementation of IAgentBehaviour

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> animationJobs, GameEntity owner,
            float timePassed, IAgentController ctrl)
        {
            _timePast += timePassed;

            if(_timePast > _nextTime)
            {
                var enclosureEntity = owner.GetModule<IEnclosureObjectModule>().EnclosureEntity;
                // The query is lazy, so each Count() and the loop below re-run it against the
                // current enclosure contents.
                var actionSpotEntites = enclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<IActionSpotProviderModule>()
                    .Where(actionSpotEntity => actionSpotEntity.GetModule<IActionSpotProviderModule>().ActionSpots.Any(spot => spot.MayInteract(owner)));

                //remove last visited actionspot entities when there is only those to interact with
                if(_lastActionSpotEntities.Count >= actionSpotEntites.Count())
                {
                    _lastActionSpotEntities.Clear();
                }

                foreach(var actionSpotEntity in actionSpotEntites)
                {
                    // Visited objects are skipped only while unvisited candidates remain.
                    if(_lastActionSpotEntities.Contains(actionSpotEntity) && _lastActionSpotEntities.Count < actionSpotEntites.Count())
                    {
                        continue;
                    }
                    // Orders the spots by squared distance from the agent's transform and takes
                    // the nearest one the owner may interact with.
                    var actionSpot = actionSpotEntity.GetModule<IActionSpotProviderModule>().ActionSpots.OrderBy(spot =>
                                {
                                    return Vector3.SqrMagnitude(spot.WorldPos - ctrl.AAC.transform.position);
                                })
                                .FirstOrDefault(spot => spot.MayInteract(owner));

                    if(actionSpot != null)
                    {
                        animationJobs.Enqueue(new HordeInteractWithActionSpotJob(owner.GetModule<AbstractMotionModule>(), enclosureEntity.GetModule<EnclosureStageModule>().Stage, actionSpot, null, null));
                        _lastActionSpotEntities.Add(actionSpotEntity);
                        // The timer restarts only after a job is queued. If nothing was found, the
                        // next call tries again because the elapsed time still exceeds the
                        // threshold.
                        ResetTime();
                        break;
                    }
                }
            }
        }

        public void ResetTime()
        {
            _timePast = 0;
            _nextTime = Random.Range(50f, 90f);
        }

        #endregion
    }
}
