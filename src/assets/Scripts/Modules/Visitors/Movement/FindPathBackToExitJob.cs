/*
 * Walks a visitor to a fixed point and then removes the visitor's entity from its manager. The
 * removal happens both when the point is reached and when the move is cancelled.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Park.EntityModules;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Movement
{
    public class LeaveParkJob : FindPathJob
    {
        /// <summary>
        /// The exit target is a fixed world position, walked at normal speed.
        /// </summary>
        public LeaveParkJob() : base(new Vector3(0, 0, 2), MoveSpeed.Walk)
        {
        }

        protected override void OnTargetReached(IAgentController animator)
        {
            base.OnTargetReached(animator);
            animator.Entity.EntityManager.RemoveEntity(animator.Entity);
        }

        protected override void OnMoveCanceled(IAgentController animator)
        {
            base.OnMoveCanceled(animator);
            animator.Entity.EntityManager.RemoveEntity(animator.Entity);
        }
    }
}
