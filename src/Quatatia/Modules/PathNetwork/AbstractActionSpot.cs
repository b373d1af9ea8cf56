/*
 * Base for action spots, the cells beside an entity where another entity can interact; subclasses
 * decide who may interact and what the action does. WorldPos is recomputed from Cell on every
 * read, so reassigning Cell moves the spot. Occupancy is a plain flag that other code switches
 * through Occupy and UnOccupy.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public abstract class AbstractActionSpot : IActionSpot
    {
        public AbstractActionSpot(Cell cell)
        {
            Cell = cell;
        }
        public abstract bool MayInteract(GameEntity entity);
        public abstract void ExecuteAction(GameEntity entity, System.Action onDone = null);
        public Vector3 WorldPos
        {
            get
            {
                return Cell.ToWorldPos();
            }
        }
        /// <summary>
        /// Left at Vector3.zero unless a subclass assigns it.
        /// </summary>
        public Vector3 OwnerPos
        {
            get;
            protected set;
        }
        public Cell Cell
        {
            get;
            set;
        }

        public bool Occupied
        {
            get;
            private set;
        }

        public virtual Vector3 CalcInteractionPos(IAgentController controller, GameEntity entity)
        {
            return WorldPos;
        }

        /// <summary>
        /// Every spot that does not override this uses 0.2.
        /// </summary>
        public virtual float Chance
        {
            get
            {
                return 0.2f;

            }
        }

        public void Occupy()
        {
            Occupied = true;
        }

        public void UnOccupy()
        {
            Occupied = false;
        }
    }
}
