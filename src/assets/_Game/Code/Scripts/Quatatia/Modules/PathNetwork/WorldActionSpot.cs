/*
 * A scene component that marks a point where an entity can carry out an action. It gives its world
 * position and grid cell, an occupancy flag, and a check on whether it may be used. When executed,
 * it queues a visual-state job and an animation job on the entity's AgentModule. The onDone
 * callback goes to the animation job, or runs at once when there is no animation.
 */
namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    using System;
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Modules.Agents;
    using GalsaNia.Quatatia.Modules.Agents.Jobs;
    using UnityEngine;

    public class WorldActionSpot : MonoBehaviour, IActionSpot
    {
        [Tooltip("Leave empty to play no Animation after Job is completed.")]
        public string Animation;
        /// <summary>
        /// An empty State queues no visual-state change.
        /// </summary>
        public string State;
        public Transform ParentPosition;

        public Vector3 WorldPos
        {
            get { return transform.position; }
        }

        public Cell Cell
        {
            get
            {
                // Recomputed from the transform on every read, so moving the object changes the
                // cell that PathManager uses as the index key.
                return CellExtensions.FromWorldToCell(transform.position);
            }
        }

        /// <summary>
        /// Changed only through Occupy and UnOccupy; PathManager.GetActionSpot skips occupied
        /// spots.
        /// </summary>
        public bool Occupied { get; private set; }

        public virtual float Chance
        {
            get { return 1; }
        }

        public virtual UnityEngine.Vector3 CalcInteractionPos(IAgentController controller, GameEntity entity)
        {
            return WorldPos;
        }

        public UnityEngine.Vector3 OwnerPos
        {
            get
            {
                // ParentPosition must be assigned. The position is the bounds centre of the first
                // collider found on it or its children, or else its transform position, with y
                // flattened to 0.
                var collider = ParentPosition.GetComponentInChildren<Collider>();
                var inPos = collider != null ? collider.bounds.center : ParentPosition.position;
                inPos.y = 0;
                return inPos;
            }
        }

        public virtual void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            if (!string.IsNullOrEmpty(State))
            {
                // The state job is queued before the animation job.
                entity.GetModule<AgentModule>().AddBehaviourJob(new ChangeVisualStateJob(State));
            }
            if (!string.IsNullOrEmpty(Animation))
            {
                entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob(Animation, onDone));
            }
            else // no animation, call onDone listener still.
            {
                if (onDone != null)
                {
                    onDone();
                }
            }
        }

        public void Occupy() { Occupied = true; }

        public void UnOccupy() { Occupied = false; }

        public virtual bool MayInteract(GameEntity entity)
        {
            // Inactive objects refuse every entity, so PathManager's nearest-spot search passes
            // over them.
            return gameObject.activeInHierarchy;
        }
    }
}
