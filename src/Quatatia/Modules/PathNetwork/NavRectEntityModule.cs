/*
 * Registers a navigation rectangle covering its owner's footprint with the path manager while the
 * module lives, and removes it on Dispose. The rectangle's width and height are read once, in the
 * constructor. After that only its position changes: when the owner goes from Shape to Live, the
 * rectangle moves to the owner's current cell and the path manager is told the network changed.
 */
using GalsaNia.Core.Game.Entities;
using System;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class NavRectEntityModule : IDisposable, IGameEntityStateListener
    {
        private GameEntity _owner;
        private NavRect _rect;
        private PathManager _pathManager;
        public NavRectEntityModule(PathManager pathManager, GameEntity owner)
        {
            _pathManager = pathManager;
            _owner = owner;

            _rect = new NavRect(_owner.Spatial.Cell.X, _owner.Spatial.Cell.Y, _owner.Spatial.OccupiedCells.Bounds.Width, _owner.Spatial.OccupiedCells.Bounds.Height, true);
            _pathManager.AddNavRect(_rect);
        }

        public void Dispose()
        {
            _pathManager.RemoveNavRect(_rect);
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            if (newState == GameEntityState.Live)
            {
                if (oldState == GameEntityState.Shape)
                {
                    _rect.MoveTo(_owner.Spatial.Cell.X, _owner.Spatial.Cell.Y);
                    _pathManager.NotifyOfPathNetworkChange();
                }
            }
        }
    }
}
