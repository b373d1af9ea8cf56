/*
 * Picks what an enclosed animal with no active needs does when nothing else is queued, and only
 * while it is in the "default" animation state. A random roll against MoveChance, or the need
 * override, sends it along a path; otherwise it plays the "idle" animation. With moving disabled
 * it always idles.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    /// <summary>
    /// Determines how the animal should behave when he has no needs.
    /// </summary>
    public class AnimalStrollBehaviour :  IAgentBehaviour
    {
        AnimalDataProvider _animalData;
        Modules.AnimalMotionModule _animalMotion;

        private bool _moveEnabled;

        public AnimalStrollBehaviour(AnimalDataProvider animalData, Modules.AnimalMotionModule animalMotion, bool moveEnabled = true)
        {
            _animalData = animalData;
            _animalMotion = animalMotion;
            _moveEnabled = moveEnabled;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            // Leaves any jobs already queued untouched, so strolling never interrupts other
            // behaviours' jobs.
            if (AnimationJobs.Count > 0)
            {
                return;
            }

            if (_animalData.EnclosureEntity != null)
            {
                if (!_animalData.Data.AnyNeedActive() && ctrl.AAC.CurrentStateName == "default")
                {
                    // Example: with MoveChance 0.3, a roll of 0.25 moves the animal and a roll of
                    // 0.5 plays idle; OverrideNeedBehaviour forces a move whatever the roll.
                    float randValue = UnityEngine.Random.Range(0f, 1f);
                    if (_moveEnabled && (randValue <= _animalMotion.MoveChance || _animalData.OverrideNeedBehaviour))
                    {
                        EnclosureStageModule stageModule = _animalData.EnclosureEntity.GetModule<EnclosureStageModule>();
                        AnimationJobs.Enqueue(new FollowPathJob(_animalMotion, stageModule.Stage));
                    }
                    else
                    {
                        AnimationJobs.Enqueue(new PlayIdleJob("idle"));
                    }
                }
            }
        }

        public void ResetTime()
        {
        }
    }
}
