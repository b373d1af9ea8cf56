/*
 * Keeps an agent consistent inside its enclosure's stage. While the motion module has an enclosure
 * entity, FillQueue repositions the agent when body and root position drift apart, and queues a
 * collision-resolving job when barricades overlap it. Without an enclosure it does nothing.
 */
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using System.Collections.Generic;
using System.Linq;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
	public class StayOnStageBehaviour : IAgentBehaviour
    {
        private AbstractMotionModule _motion;

        public StayOnStageBehaviour(AbstractMotionModule motion) 
		{
            _motion = motion;
        }

        public void FillQueue(Queue<IBehaviourJob> animationJobs, GameEntity owner, float timePassed, IAgentController ctrl) 
		{
            if (_motion.EnclosureEntity != null)
            {
                Vector2D rootPosition = _motion.Body.Position;
                // More than 5 units between the physics body and the root position counts as
                // desynced, and Reposition realigns them.
                if (rootPosition.Distance(_motion.RootPosition) > 5f)
                {
                    _motion.Reposition();
                }

                Stage enclosureStage = _motion.EnclosureEntity.GetModule<EnclosureStageModule>().Stage;
                // Barricades are queried in a circle of the body's inner radius around the root
                // position; any hit queues a ResolveHordeCollisionJob on the enclosure stage.
                if (enclosureStage.Scene.QueryBarricades(_motion.RootPosition, _motion.Body.InnerRadius).Any())
                {
                    animationJobs.Enqueue(new ResolveHordeCollisionJob(_motion, enclosureStage));
                }
            }
        }

		public void ResetTime() { }
    }
}
