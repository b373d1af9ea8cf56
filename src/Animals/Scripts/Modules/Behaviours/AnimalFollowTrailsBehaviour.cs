/*
 * Queues a trail-following job for an animal that is in an enclosure and is either overriding its
 * needs or has none active. The job is queued only if the enclosure's stage provides a
 * TrailsTracker.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using Horde.Game.Tracking;
using Horde;
using Assets.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Animals.Modules;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public class AnimalFollowTrailsBehaviour :  IAgentBehaviour
    {
        AnimalDataProvider _animalData;
        AnimalMotionModule _animalMotion;

        public AnimalFollowTrailsBehaviour(AnimalDataProvider animalData, AnimalMotionModule animalMotion)
        {
            _animalData = animalData;
            _animalMotion = animalMotion;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            // An animal with no enclosure gets no job at all.
            if (_animalData.EnclosureEntity != null)
            {
                if (_animalData.OverrideNeedBehaviour || !_animalData.Data.AnyNeedActive())
                {
                    EnclosureStageModule stageModule = _animalData.EnclosureEntity.GetModule<EnclosureStageModule>();
                    TrailsTracker tracker = stageModule.Stage.GetTrackerOfType<TrailsTracker>();
                    // Stages without a trails tracker leave the queue untouched.
                    if (tracker != null)
                    {
                        AnimationJobs.Enqueue(new FollowTrailsJob(tracker, _animalMotion));
                    }
                }
            }
        }

        public void ResetTime()
        {
        }
    }
}
