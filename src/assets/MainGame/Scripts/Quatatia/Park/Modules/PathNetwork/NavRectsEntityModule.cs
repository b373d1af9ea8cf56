/*
 * Keeps an entity's walkable footprint registered with the path manager as one-by-one navigation
 * rectangles. Construction and entity-state callbacks both lead into UpdateNavRects, which
 * rebuilds the rectangles only once the entity is Running and its construction is finished.
 * Construction start and Dispose withdraw them. Before each rebuild, the definition's walkable
 * cells are rotated and then moved to the entity's cell.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class NavRectsEntityModule : System.IDisposable, IConstructionStateListener, IGameEntityStateListener
    {
        private GameEntity _owner;
        private List<NavRect> _rects;
        private PathManager _pathManager;
        private GameObjectDefinition _def;
        private GameEntityState _currentState;
        private bool _constructionFinished;

        public NavRectsEntityModule(PathManager pathManager, GameEntity owner)
        {
            _pathManager = pathManager;
            _owner = owner;
            _rects = new List<NavRect>();
            _def = owner.GetModule<GameObjectDefinition>();
            // Starts as constructing and unfinished, so nothing is registered until both a Running
            // state and a finished construction have been reported.
            _currentState = GameEntityState.Constructing;
            _constructionFinished = false;
        }

        private void RegisterNavRects()
        {
            foreach (Cell cell in GetWalkableCells())
            {
                // One 1x1 rect is made per walkable cell, never marked as strolling area, and the
                // full list is handed to the path manager in one call.
                NavRect rect = new NavRect(cell.X, cell.Y, 1, 1, false);
                _rects.Add(rect);
            }

            _pathManager.AddNavRects(_rects);
        }

        private IEnumerable<Cell> GetWalkableCells()
        {
            // Works on a clone so that rotating and translating never change the definition's own
            // cell set.
            CellSet walkableCells = _def.WalkableCells.Clone();
            if (_owner.Spatial.Rotation != 0)
            {
                // Rotation is in degrees and converted to radians, so 90 gives π/2. The footprint
                // is rotated about the origin, then shifted by the rotated local cells' top-left
                // cell so that it starts at the origin again.
                walkableCells.RotateAround(0, 0, ((_owner.Spatial.Rotation * System.Math.PI) / 180));
                Cell topLeftCell = _owner.Spatial.LocalCells.RotatedAround(0, 0,((_owner.Spatial.Rotation * System.Math.PI) / 180)).GetTopLeftCell();
                walkableCells.Translate(-topLeftCell.X, -topLeftCell.Y);
            }
            walkableCells.Translate(_owner.Spatial.Cell.X, _owner.Spatial.Cell.Y);
            return walkableCells;
        }

        #region IGameEntityStateListener implementation

        public void Dispose()
        {
            _pathManager.RemoveNavRects(_rects);
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            _currentState = newState;
            if (newState == GameEntityState.Running)
            {
                UpdateNavRects();
            }
        }

        #endregion

        #region IConstructionStateListener implementation

        public void OnConstructionStarted()
        {
            _constructionFinished = false;
            _pathManager.RemoveNavRects(_rects);
            _rects.Clear();
        }

        public void OnConstructionFinished()
        {
            _constructionFinished = true;
            UpdateNavRects();
        }

        private void UpdateNavRects()
        {
            // Entities without a construction module get no construction callbacks, so they count
            // as finished as soon as they run.
            if (!_owner.HasModule<EntityConstructionModule>())
            {
                _constructionFinished = true;
            }

            if (_currentState == GameEntityState.Running && _constructionFinished)
            {
                // Removing the old rects first keeps a repeated Running notification from
                // registering the same cells twice.
                _pathManager.RemoveNavRects(_rects);
                _rects.Clear();
                RegisterNavRects();
            }
        }

        #endregion
    }
}
