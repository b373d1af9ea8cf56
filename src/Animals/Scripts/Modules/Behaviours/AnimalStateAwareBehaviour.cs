/*
 * Keeps the animation state in line with the animal's mood. It queues a switch to "sad" when the
 * mood is Sad, and back to "default" when the mood is Default while the state is still "sad". Any
 * other combination queues nothing.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public class AnimalStateAwareBehaviour :  IAgentBehaviour
    {
        AnimalDataProvider _animalData;
        AnimationModule _animationModule;

        public AnimalStateAwareBehaviour(AnimalDataProvider animalData, AnimationModule animationModule)
        {
            _animalData = animalData;
            _animationModule = animationModule;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            // The current-state comparison stops the same state change from being queued again on
            // every call.
            if (_animalData.AnimalMood == AnimalDataProvider.MoodState.Sad && _animationModule.Controller.CurrentStateName != "sad")
            {
                AnimationJobs.Enqueue(new ChangeStateJob("sad"));
            }
            else if (_animalData.AnimalMood == AnimalDataProvider.MoodState.Default && _animationModule.Controller.CurrentStateName == "sad")
            {
                AnimationJobs.Enqueue(new ChangeStateJob("default"));
            }
        }

        public void ResetTime()
        {
        }
    }
}
