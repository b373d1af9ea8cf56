/*
 * Keeps a set of action spots on the cells bordering its owner's occupied cells, and keeps the
 * path manager's registry matched to that set. Each time the owner enters the Live state, and on
 * Refresh, every spot is unregistered and dropped. Then the subclass makes one new spot per
 * bordering cell, and each is registered and stored. Dispose only unregisters and clears. Owner
 * must be set before the first Live change or Refresh, because building reads its spatial data.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public abstract class ActionSpotProviderModule : IGameEntityModule, IGameEntityStateListener, IDisposable, IActionSpotProviderModule
    {
        private List<IActionSpot> _actionSpots = new List<IActionSpot>();
        private PathManager _pathManager;

        public ActionSpotProviderModule(PathManager pathManager)
        {
            _pathManager = pathManager;
        }
        public GameEntity Owner
        {
            get; set;
        }

        public IEnumerable<IActionSpot> ActionSpots
        {
            get
            {
                return _actionSpots;
            }
        }

        /// <summary>
        /// Called once per bordering cell; each result is registered with the path manager and kept
        /// until the next rebuild or Dispose.
        /// </summary>
        internal abstract IActionSpot CreateActionSpot(Cell cell);

        private void CreateActionSpots()
        {
            foreach (var cell in Owner.Spatial.OccupiedCells.GetBorderingCells(false))
            {
                var spot = CreateActionSpot(cell);
                _pathManager.RegisterActionSpot(spot);
                _actionSpots.Add(spot);
            }
        }

        private void RemoveActionSpots()
        {
            foreach (var spot in _actionSpots)
            {
                _pathManager.UnRegisterActionSpot(spot);
            }
            _actionSpots.Clear();
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            // Removing first keeps a repeated change to Live from registering the old spots a
            // second time, and the new set follows the owner's current footprint.
            if (newState == GameEntityState.Live)
            {
                RemoveActionSpots();
                CreateActionSpots();
            }
        }

        public void Dispose()
        {
            RemoveActionSpots();
        }

        /// <summary>
        /// Affects only the spots present now; a later rebuild replaces them with new instances.
        /// </summary>
        public void OccupyAllActionSpots(bool enabled)
        {
            foreach (var spot in _actionSpots)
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

        public void Refresh()
        {
            RemoveActionSpots();
            CreateActionSpots();
        }
    }
}
