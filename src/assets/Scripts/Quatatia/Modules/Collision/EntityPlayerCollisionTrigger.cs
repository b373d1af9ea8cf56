/*
 * Forwards trigger enter and exit events from this collider to the nearest IPlayerTriggerHandler
 * on it or its parents. The handler is looked up lazily and cached until ClearEntity resets it.
 * Awake moves the object to the PlayerCollision layer, which determines what the trigger reacts
 * to.
 */
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Collision
{
    public class EntityPlayerCollisionTrigger : MonoBehaviour
    {
        IPlayerTriggerHandler _entityComponent;

        IPlayerTriggerHandler EntityComponent
        {
            get
            {
                // A null result isn't cached as a miss, so without a handler the parent search
                // repeats on every trigger event.
                if (_entityComponent == null)
                {
                    _entityComponent = transform.GetComponentInParent<IPlayerTriggerHandler>();
                }
                return _entityComponent;
            }
        }

        /// <summary>
        /// Forces the next event to search the parents again, e.g. after the handling entity has
        /// changed.
        /// </summary>
        public void ClearEntity()
        {
            _entityComponent = null;
        }

        void Awake() {
            gameObject.layer = LayerMask.NameToLayer("PlayerCollision");
        }

        /// <summary>
        /// The colliding object is not inspected; any collider reaching this trigger counts as the
        /// player.
        /// </summary>
        public void OnTriggerExit(Collider other) {
            if (EntityComponent == null)
            {
                return;
            }

            EntityComponent.OnPlayerExitTrigger();
        }

        public void OnTriggerEnter(Collider other){
            if (EntityComponent == null)
            {
                return;
            }

            EntityComponent.OnPlayerEnterTrigger();
        }
    }
}
