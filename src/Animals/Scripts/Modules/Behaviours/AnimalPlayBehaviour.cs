/*
 * Periodically sends an adult animal that is in its default animation state to the nearest free
 * action spot offered by objects in its enclosure. Elapsed time builds up in _dtime until it
 * passes a random delay. Each spot is skipped if the animal may not interact with it or if another
 * body occupies it. The queued job is given two callbacks: one queues a path-following job on the
 * same queue, and the other shows a need bubble for the chosen spot's need type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using Horde;
using Assets.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public class AnimalPlayBehaviour : IAgentBehaviour
    {
        AnimalDataProvider _animalData;
        AnimalMotionModule _animalMotion;
        AnimalGrowthModule _growthModule;

        /// <summary>
        /// Collects elapsed time across calls; only ResetTime sets it back to zero.
        /// </summary>
        float _dtime;

        /// <summary>
        /// The integer form of UnityEngine.Random.Range excludes the upper bound, so the delay is
        /// 20 to 39 inclusive.
        /// </summary>
        int _nextActionTime;
        const int MIN_DELAY = 20;
        const int MAX_DELAY = 40;

        /// <summary>
        /// A single pin config is shared by all bubbles of this behaviour; its IconName is
        /// overwritten just before each ShowPin call.
        /// </summary>
        readonly PinConfig BUBBLE = new PinConfig("animal_need_bubble", PinBaseType.RaisingPin)
        {
            OffsetY = 150
        };

        public AnimalPlayBehaviour(AnimalDataProvider animalData, AnimalMotionModule animalMotion)
        {
            _animalData = animalData;
            _animalMotion = animalMotion;
            _growthModule = animalData.Owner.GetModule<AnimalGrowthModule>();

            _nextActionTime = UnityEngine.Random.Range(MIN_DELAY, MAX_DELAY);
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            _dtime += dtime;
            // Firing at most needs all four conditions: the delay has passed, the animal is not a
            // baby, it is in an enclosure, and its animator state is "default". FillQueue does not
            // reset _dtime, so once the delay has passed this keeps firing until ResetTime is
            // called.
            if (_dtime > _nextActionTime && !_growthModule.IsBaby && _animalData.EnclosureEntity != null && ctrl.AAC.CurrentStateName == "default")
            {
                IActionSpot actionSpot = null;
                NeedType? needType = null;
                float shortestDistance = float.MaxValue;

                foreach (GameEntity containedObject in _animalData.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<INeedActionSpotProviderModule>())
                {
                    Stage stage = _animalData.EnclosureEntity.GetModule<EnclosureStageModule>().Stage;
                    foreach (IActionSpot action in containedObject.GetModule<INeedActionSpotProviderModule>().ActionSpots)
                    {
                        if (!action.MayInteract(Owner))
                        {
                            continue;
                        }
                        IEnumerable<Body> localBodies = stage.Scene.Query<Body>(action.WorldPos.V2(), _animalMotion.Body.InnerRadius, 2);
                        // A spot counts as taken if any body other than this animal's own lies
                        // within its inner radius of the spot.
                        bool usedByOtherAnimal = localBodies.Any(e => e != _animalMotion.Body);
                        if (!usedByOtherAnimal)
                        {
                            // Distance is measured from the animator's transform, and the strictly
                            // smaller comparison keeps the first spot found when distances are
                            // equal.
                            float distance = Vector3.Distance(action.WorldPos, ctrl.AAC.transform.position);
                            if (distance < shortestDistance)
                            {
                                actionSpot = action;
                                shortestDistance = distance;
                                // The need type comes from the provider that owns the chosen spot,
                                // so it always belongs to that spot.
                                needType = containedObject.GetModule<INeedActionSpotProviderModule>().NeedType;
                            }
                        }
                    }
                }

                if (actionSpot != null)
                {
                    EnclosureStageModule stageModule = _animalData.EnclosureEntity.GetModule<EnclosureStageModule>();
                    AnimationJobs.Enqueue(new HordeInteractWithActionSpotJob(_animalMotion, stageModule.Stage, actionSpot, () => AnimationJobs.Enqueue(new FollowPathJob(_animalMotion, stageModule.Stage)), () =>
                    {
                        if (needType != null)
                        {
                            BUBBLE.IconName = VOAnimalNeed.GetIcon((NeedType)needType);
                            _animalData.Owner.GetModule<PinModule>().ShowPin(BUBBLE);
                        }
                    }));
                }
            }
        }

        public void ForcePlay()
        {
            // With the threshold at zero, any call that has built up a positive _dtime passes the
            // time check.
            _nextActionTime = 0;
        }

        public void ResetTime()
        {
            _dtime = 0f;
            _nextActionTime = UnityEngine.Random.Range(MIN_DELAY, MAX_DELAY);
        }
    }
}
