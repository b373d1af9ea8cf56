/*
 * Exposes the action spot components found under an entity's rendered prefab and keeps them
 * registered with the path manager while the entity is Running. Renderer init collects the spots,
 * and state changes and disposal register or withdraw them. A flag makes withdrawal do nothing
 * when nothing is registered.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class WorldActionSpotProviderModule : IGameEntityModule, IRenderListenerModule, IDisposable, IGameEntityStateListener, IActionSpotProviderModule
    {
        private PathManager _pathManager;
        /// <summary>
        /// True only between RegisterActionSpots and the next UnRegisterActionSpots, so spots are
        /// never withdrawn twice.
        /// </summary>
        private bool _registered;

        public WorldActionSpotProviderModule(PathManager manager)
        {
            _pathManager = manager;
        }

        #region IGameEntityModule implementation
        public GameEntity Owner { get; set; }
        #endregion

        #region IActionSpotProviderModule implementation

        public IEnumerable<IActionSpot> ActionSpots { get; private set; }

        #endregion

        #region IRenderListenerModule implementation

        public virtual void OnRendererInit()
        {
            // Spots from a previous renderer are withdrawn before the list is replaced. If the
            // entity is not running yet, registration waits for the Running state.
            UnRegisterActionSpots();
            // Expects the renderer to be a MeshRenderModule and collects spots from every child of
            // its prefab instance.
            ActionSpots = (Owner.Renderer as MeshRenderModule).PrefabInstance.GetComponentsInChildren<IActionSpot>();
            if (Owner.CurrentState == GameEntityState.Running)
            {
                RegisterActionSpots();
            }
        }

        public virtual void OnRendererDeInit()
        {
            UnRegisterActionSpots();
        }

        #endregion

        void UnRegisterActionSpots()
        {
            if (ActionSpots != null && _registered)
            {
                foreach (var actionSpot in ActionSpots)
                {
                    _pathManager.UnRegisterActionSpot(actionSpot);
                }

                // Queued spots have all their jobs cancelled only after every spot has left the
                // manager.
                foreach (var actionSpot in ActionSpots)
                {
                    if (actionSpot is QueuedActionSpot)
                    {
                        (actionSpot as QueuedActionSpot).CancelAllJobs();
                    }
                }

                _registered = false;
            }
        }

        void RegisterActionSpots()
        {
            if (ActionSpots != null)
            {
                foreach (var actionSpot in ActionSpots)
                {
                    _pathManager.RegisterActionSpot(actionSpot);
                }

                _registered = true;
            }
        }

        #region IGameEntityStateListener implementation

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            if(newState == GameEntityState.Running)
            {
                // Withdrawing first keeps a repeated Running notification from registering the
                // spots twice.
                UnRegisterActionSpots();
                RegisterActionSpots();
            }
            else
            {
                UnRegisterActionSpots();
            }
        }

        #endregion

        #region IGameEntityModule implementation

        public void Dispose()
        {
            UnRegisterActionSpots();
            _registered = false;
            ActionSpots = null;
        }

        #endregion

        /// <summary>
        /// Relies on ActionSpots having been set by OnRendererInit. True occupies every spot and
        /// false frees them all.
        /// </summary>
        public void OccupyAllActionSpots(bool enabled)
        {
            foreach (var spot in ActionSpots) 
            {
                if (enabled)
                {
                    spot.Occupy();
                }
                else
                {
                    spot.UnOccupy();
                }
            }
        }
    }
}
