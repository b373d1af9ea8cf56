/*
 * Places a newly created entity on the grid. The constructor gets the entity from the
 * EntityConstructionControl, moves it to the start cell, can jump to a free neighbour cell and
 * applies a start rotation; the first mode in a chain also closes the open window and remembers
 * it. On commit, invalid cells cancel the placement. Otherwise the item is first bought through
 * the shop when the control says so, then Construct commits the placement and hands the entity to
 * the control. If placing may continue, Construct starts a fresh instance at a cell chosen from
 * the last two placements, continuing a straight line where possible. Otherwise it reopens the
 * remembered window and reverts the zoom. The placement history and the remembered window are
 * static, so they are shared across the chained instances.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Warehouse;

namespace GalsaNia.Quatatia.Modules.Construction.Input
{
    public class CreateEntityInputMode : RotateAndPlaceInputMode
    {
        protected EntityConstructionControl _control;
        /// <summary>
        /// Static two-slot history of placed cells, older in [0] and newer in [1], kept across
        /// chained instances so a line of placements can be continued.
        /// </summary>
        private static Cell[] _prevCells = new Cell[2];

        private GameEntityType _entityType;

        /// <summary>
        /// Static so only the first mode of a chain records the window; later modes find it
        /// non-null and leave it alone.
        /// </summary>
        private static Navigate _lastNavigate;

        private bool _validatePrice;

        /// <summary>
        /// The base class receives the entity the control creates; _entity and _placableModule are
        /// provided by the base.
        /// </summary>
        public CreateEntityInputMode(IMessageBus messageBus, EntityConstructionControl controle, Cell cell, int stepSize = 1, bool checkFreeCellOnStart = false, bool shouldZoom = true, bool shouldRevert = true, bool drag = true, float rotation = 0, bool validatePrice = true)
            : base(controle.CreateEntity(), drag, true, stepSize, shouldZoom, shouldRevert)
        {
            _control = controle;
            _placableModule.Product = controle.Product;
            _placableModule.UserProduct = controle.UserProduct;

            _entityType = _entity.GetModule<ITemplateNameProviderModule>().GameEntityType;
            _entity.Spatial.MoveTo(cell);
            _validatePrice = validatePrice;

            // Only the first mode in a chain closes and remembers the current window.
            if(_lastNavigate == null)
            {
                RememberWindow();
            }

            if(checkFreeCellOnStart)
            {
                // Moves the entity to the best-scoring neighbour of the start cell, using the same
                // rules as after a placement.
                _entity.Spatial.MoveTo(DetermineNextFreeCell());
            }

            if(rotation != 0)
            {
                Rotate(rotation, false);
            }
        }

        public override bool ShouldScrollAtBorder
        {
            get { return true; }
        }

        public override IBasePrice Price
        {
            get
            {
                return _control.Price;
            }
        }

        public Modules.Shop.IShopItem ShopItem
        {
            get
            {
                return _control.ShopItem;
            }
        }

        public override bool ShowRotateButton
        {
            get
            {
                return _entity.GetModule<EntityPlacementModule>().Rotatable;
            }
        }

        /// <summary>
        /// Publishing the navigation with the Close action closes the current window; when no
        /// window is open nothing is remembered.
        /// </summary>
        private void RememberWindow()
        {
            _lastNavigate = ServiceLocator.Instance.GetService<INavigator>().CurrentNavigate;

            if(_lastNavigate != null)
            {
                _lastNavigate.Action = NavigateAction.Close;
                _bus.Publish(_lastNavigate);
            }
        }

        /// <summary>
        /// Reopens the remembered window. It is skipped when another window is already open, or
        /// when the window is the warehouse and no construction products remain. Every path past
        /// the first check clears _lastNavigate, so the next chain records a window anew.
        /// </summary>
        private void RestoreWindow()
        {
            if(_lastNavigate == null)
            {
                return;
            }

            if(ServiceLocator.Instance.GetService<INavigator>().CurrentNavigate != null)
            {
                _lastNavigate = null;
                return;
            }

            if(_lastNavigate.WindowAction is global::Assets.Quatatia.Modules.Windows.IItemQueryAction)
            {
                (_lastNavigate.WindowAction as global::Assets.Quatatia.Modules.Windows.IItemQueryAction).SearchId = _control.Product.Id;
            }

            IWarehouseManager warehouse = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse();

            if(_lastNavigate.ScreenType == typeof(Items.Warehouse.Scripts.WarehouseWindow))
            {
                // Sums counts of construction-category products; for example, if every such
                // product has a count of 0 the total is 0 and the empty warehouse is not reopened.
                if(warehouse.GetProducts().Where(e => e.Count > 0 && e.ProductTemplate.Categories.Contains(ProductCategory.construction)).Sum(each => each.Count) <= 0)
                {
                    _lastNavigate = null;
                    return;
                }
            }

            if(_lastNavigate.ScreenType == typeof(ShopWindow))
            {
                (_lastNavigate.WindowInstance as ShopWindow).AllowShowNextHint = false;
            }

            _lastNavigate.Action = NavigateAction.Show;
            _bus.Publish(_lastNavigate);
            _lastNavigate = null;
        }

        protected override void CancelInternal()
        {
            // Removes the uncommitted preview entity from the world; this also runs when a
            // purchase fails.
            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(_entity);
            _placableModule.Product = null;
            ResetPrevCells();

            RestoreWindow();
            if(_zoomEnabled)
            {
                _bus.Publish(new ZoomCameraMessage(this, ZoomType.REVERT, 0.7f, true));
            }
        }

        protected override void CommitInternal()
        {
            // The base field _invalidReasons receives why cells are invalid; any invalid cell
            // blocks the whole placement.
            IEnumerable<Cell> invalidCells = _placableModule.GetInvalidCells(out _invalidReasons);
            bool blocked = invalidCells.Any();

            // Cleared before branching, so both the blocked and the successful paths leave the
            // placable module without a product.
            _placableModule.Product = null;

            if(blocked)
            {
                _placableModule.PlacementCanceled();
                ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(_entity);
                RestoreWindow();
            }
            else
            {
                if(_control.BuyProduct)
                {
                    // The purchase completes in a callback. Only a successful buy shows a red
                    // "-amount" floating text and constructs; a failed buy removes the entity
                    // through CancelInternal.
                    ServiceLocator.Instance.GetService<IShopManager>().BuyItem(_control.Product.GetExtensionData<IShopItem>(), 1, null, delegate(bool bought)
                    {
                        if(bought)
                        {
                            _bus.Publish(new ShowScrollingMessageMessage(this, "-" + Price.Amount, Color.red, _entity.Spatial.CenterCell, Vector2.zero, Price.GetIcon()));
                            Construct();
                        }
                        else
                        {
                            CancelInternal();
                        }
                    }, _validatePrice, GalsaNia.Quatatia.Services.Loca.Get("placement_premium_item_warning", "item", _control.Product.Translation, "amount", Price.Amount.ToString()));
                }
                else
                {
                    Construct();
                }
            }
        }

        private void Construct()
        {
            _placableModule.PlacementCommit();

            // The entity is marked Ready before the control builds it from inventory.
            _entity.CurrentState = GameEntityState.Ready;
            _control.Construct(_entity);

            // A chained mode gets the next cell and the current rotation, with start-cell search,
            // zoom, revert, drag and price validation all turned off.
            if(_control.ContinuePlacing && _control.MayStartInputMode())
            {
                EnqueueLastCell();
                Cell next = DetermineNextCell();
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(_control.CreateConstructionInputMode(_bus, next, false, false, false, false, _entity.Spatial.Rotation, false));
                _bus.Publish(new FocusMessage(next, this));
            }
            else
            {
                RestoreWindow();
                if(_zoomEnabled)
                {
                    _bus.Publish(new ZoomCameraMessage(this, ZoomType.REVERT, 0.7f, true));
                }
            }
        }

        private void ResetPrevCells()
        {
            _prevCells[0] = null;
            _prevCells[1] = null;
        }

        /// <summary>
        /// Sliding window over the last two placed cells: it fills [0], then [1], then shifts [1]
        /// into [0] and stores the newest in [1].
        /// </summary>
        private void EnqueueLastCell()
        {
            if(_prevCells[0] == null)
            {
                _prevCells[0] = _entity.Spatial.Cell;
            }
            else if(_prevCells[1] == null)
            {
                _prevCells[1] = _entity.Spatial.Cell;
            }
            else
            {
                _prevCells[0] = _prevCells[1];
                _prevCells[1] = _entity.Spatial.Cell;
            }
        }

        /// <summary>
        /// Continues the direction of the last two placements, with each axis reduced to its sign
        /// and scaled by the footprint. For example, cells (2,5) then (4,5) for a 2×2 entity now at
        /// (4,5) give diffX 2 → 1·2 = 2 and diffY 0, so (6,5) is chosen. Diagonal steps or an
        /// occupied target clear the history and fall back to the neighbour search.
        /// </summary>
        private Cell DetermineNextCell()
        {
            if(_prevCells[0] != null && _prevCells[1] != null)
            {
                int diffX = _prevCells[1].X - _prevCells[0].X;
                int diffY = _prevCells[1].Y - _prevCells[0].Y;

                if(diffX != 0)
                {
                    diffX = diffX / Math.Abs(diffX) * _entity.Spatial.OccupiedCells.Bounds.Width;
                }

                if(diffY != 0)
                {
                    diffY = diffY / Math.Abs(diffY) * _entity.Spatial.OccupiedCells.Bounds.Height;
                }

                Cell continueCell = Cell.GetCell(_entity.Spatial.Cell.X + diffX, _entity.Spatial.Cell.Y + diffY);

                if(diffX == 0 ||
                   diffY == 0)
                {
                    if(IsFree(continueCell))
                    {
                        return continueCell;
                    }
                }

                ResetPrevCells();
                return DetermineNextFreeCell();
            }

            return DetermineNextFreeCell();
        }

        /// <summary>
        /// Checks the four neighbours one footprint away. Top, right and left replace the best only
        /// with a strictly higher score, but bottom wins with an equal one. So bottom wins ties
        /// with the maximum and is also chosen when every candidate scores 0; for example, top 2
        /// and bottom 2 yield bottom.
        /// </summary>
        private Cell DetermineNextFreeCell()
        {
            Cell top = Cell.GetCell(_entity.Spatial.Cell.X, _entity.Spatial.Cell.Y + _entity.Spatial.OccupiedCells.Bounds.Height);
            Cell right = Cell.GetCell(_entity.Spatial.Cell.X + _entity.Spatial.OccupiedCells.Bounds.Width, _entity.Spatial.Cell.Y);
            Cell bottom = Cell.GetCell(_entity.Spatial.Cell.X, _entity.Spatial.Cell.Y - _entity.Spatial.OccupiedCells.Bounds.Height);
            Cell left = Cell.GetCell(_entity.Spatial.Cell.X - _entity.Spatial.OccupiedCells.Bounds.Width, _entity.Spatial.Cell.Y);

            int score = 0;
            int maxScore = 0;
            Cell result = bottom;

            score = GetCellScore(top);
            if(score > maxScore)
            {
                maxScore = score;
                result = top;
            }

            score = GetCellScore(right);
            if(score > maxScore)
            {
                maxScore = score;
                result = right;
            }

            score = GetCellScore(left);
            if(score > maxScore)
            {
                maxScore = score;
                result = left;
            }

            score = GetCellScore(bottom);
            if(score >= maxScore)
            {
                maxScore = score;
                result = bottom;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 for an occupied cell, otherwise 1 plus the number of same-type neighbours,
        /// giving 1 to 5.
        /// </summary>
        private int GetCellScore(Cell cell)
        {
            int score = 0;
            // check if the location is free!
            if(IsFree(cell))
            {
                score = 1;
                score += GetNeighbourCount(cell);
            }
            return score;
        }

        /// <summary>
        /// Looks at the four cells directly adjacent to the candidate (one cell away, not one
        /// footprint) and counts those holding an entity of the same type as the one being placed.
        /// </summary>
        private int GetNeighbourCount(Cell cell)
        {
            GameEntityType entityType = _entityManager.GetGameEntityType(_entity);
            int count = 0;

            // look in all directions
            if(_entityManager.GetEntitiesAt(Cell.GetCell(cell.X + 1, cell.Y)).Any(item => _entityManager.GetGameEntityType(item).Equals(entityType)))
                count++;

            if(_entityManager.GetEntitiesAt(Cell.GetCell(cell.X - 1, cell.Y)).Any(item => _entityManager.GetGameEntityType(item).Equals(entityType)))
                count++;

            if(_entityManager.GetEntitiesAt(Cell.GetCell(cell.X, cell.Y + 1)).Any(item => _entityManager.GetGameEntityType(item).Equals(entityType)))
                count++;

            if(_entityManager.GetEntitiesAt(Cell.GetCell(cell.X, cell.Y - 1)).Any(item => _entityManager.GetGameEntityType(item).Equals(entityType)))
                count++;

            return count;
        }
    }
}
