/*
 * Agent behaviour that queues a sweep visual-state job whenever the accumulated time passes a
 * random 10 to 20 second threshold, then draws a new threshold.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Employees.Movement
{
    public class ZookeeperEnclosureSweepBehaviour : IAgentBehaviour
    {
        private float _timePast;
        private float _nextTime;

        /// <summary>
        /// ResetTime is not called here, so the threshold starts at 0 and the first call with
        /// positive elapsed time queues a sweep at once.
        /// </summary>
        public ZookeeperEnclosureSweepBehaviour()
        {
        }

        #region Implementation of IAgentBehaviour

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> animationJobs, GameEntity owner, float timePassed, IAgentController ctrl)
        {
            _timePast += timePassed;

            if(_timePast > _nextTime)
            {
                animationJobs.Enqueue(new ChangeVisualStateJob("sweep"));
                ResetTime();
            }
        }

        public void ResetTime()
        {
            _timePast = 0;
            _nextTime = Random.Range(10f, 20f);
        }

        #endregion
    }
}
