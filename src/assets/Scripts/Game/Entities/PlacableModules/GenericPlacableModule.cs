/*
 * Base placement logic for entities the player positions in the park. As a spatial listener it
 * rebuilds two lists after each move, rotation or deformation: the invalid cells and the
 * NotPlacableReason values, which GetInvalidCells hands out. MayPlaceEntity runs first; if it
 * refuses, every occupied cell is invalid, otherwise FindInvalidCells decides cell by cell.
 * Subclasses override these two hooks. It also plays LeanTween drop, dust and rotation effects,
 * and turns entities that have action spots until each spot sits on a nav rect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Park.Scripts;

class GenericEntityPlacableModule : IPlacableModule, GalsaNia.Core.Game.Entities.Modules.ISpatialStateListener
{
    protected readonly GalsaNia.Core.Game.Entities.GameEntity _entity;
    /// <summary>
    /// Filled only by RenewInvalidCellsAndReasons. GetInvalidCells returns this same instance, so
    /// holders of it see later refreshes.
    /// </summary>
    private readonly List<Cell> _invalidCells;
    /// <summary>
    /// Subclasses add to this list inside MayPlaceEntity. It is cleared at the start of each
    /// refresh.
    /// </summary>
    protected readonly List<NotPlacableReason> _reasons;
    protected readonly GalsaNia.Quatatia.Park.IInstanceManager _instanceManager;
    private GalsaNia.Quatatia.Modules.Items.Products.IProductTemplate _product;
    protected GalsaNia.Quatatia.Payment.IBalanceProvider _balanceProvider;
    /// <summary>
    /// Rotation passed to the last ShowRotationEfect call, reapplied exactly by OnRotationComplete.
    /// </summary>
    private float _targetRotation;
    protected GalsaNia.Quatatia.Modules.Extension.IExtensionManager _extensionManager;

    public GenericEntityPlacableModule(GalsaNia.Core.Game.Entities.GameEntity entity, GalsaNia.Quatatia.Park.IInstanceManager instanceManager, bool adjustZoomToBounds, GalsaNia.Quatatia.Payment.IBalanceProvider balanceProvider, GalsaNia.Quatatia.Modules.Extension.IExtensionManager extensionManager)
    {
        _instanceManager = instanceManager;
        _balanceProvider = balanceProvider;
        _extensionManager = extensionManager;
        _entity = entity;
        _invalidCells = new List<Cell>();
        _reasons = new List<NotPlacableReason>();
        AdjustZoomToBounds = adjustZoomToBounds;
    }

    #region IPlacableModule implementation

    public bool AdjustZoomToBounds { get; private set; }

    public IProductTemplate Product { 
        get { return _product; } 
        set { _product = value; } 
    }

    public IUserProduct UserProduct 
    {
        get;
        set;
    }

    /// <summary>
    /// Order matters: reasons are cleared before MayPlaceEntity adds to them. When MayPlaceEntity
    /// refuses, FindInvalidCells is not run and PlaceOccupied is not added. Otherwise PlaceOccupied
    /// is added once if at least one cell is invalid.
    /// </summary>
    protected virtual void RenewInvalidCellsAndReasons() {
        _reasons.Clear();
        _invalidCells.Clear();
        if (!MayPlaceEntity()) {
            _invalidCells.AddRange(_entity.Spatial.OccupiedCells);
        }
        else 
        {
            _invalidCells.AddRange(FindInvalidCells());
            if (_invalidCells.Any()) _reasons.Add(NotPlacableReason.PlaceOccupied);
        }
    }

    /// <summary>
    /// Returns the live lists, not copies. Both are empty until the first spatial event.
    /// </summary>
    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
    {
        reasons = _reasons;
        return _invalidCells;
    }

    /// <summary>
    /// Single-cell form of the base FindInvalidCells test. A cell is blocked when it is locked, or
    /// when any entity other than this one sits on it in the Ground or GameObject layer.
    /// </summary>
    public virtual bool IsCellBlocked(Cell cell)
    {
        return 
            !_extensionManager.IsPositionUnlocked(cell.X, cell.Y) ||
            _entity.EntityManager
            .GetLayerEntitiesAt(cell, "Ground")
            .Except(Enumerable.Repeat(_entity, 1))
            .Any() ||
            _entity.EntityManager
            .GetLayerEntitiesAt(cell, "GameObject")
            .Except(Enumerable.Repeat(_entity, 1))
            .Any();
    }

    protected virtual bool MayPlaceEntity()
    {
        // Without a product template there is nothing to check, so placement is allowed.
        if (_product != null)
        {
            IUserLevelProvider levelProvider = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.Level.IUserLevelProvider>();
            // Stock comes from UserProduct when it is set, otherwise from the warehouse count for
            // the product id.
            int warehouseCount = (UserProduct == null) ? ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProductCount(_product.Id) : UserProduct.Count;
            int boughtCount = ServiceLocator.Instance.GetService<IShopManager>().GetBuyAmount(_product.GetExtensionData<IShopItem>());
            var userProduct = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProduct(_product.Id, null, false);

            // The level gate applies only when nothing is in stock. Example: MinLevel 10, player
            // level 8 and 0 in stock fails, unless the warehouse product was manually unlocked.
            if (warehouseCount <= 0 && _product.GetExtensionData<IShopItem>().MinLevel > levelProvider.Level.Level)
            {
                if (userProduct == null || !userProduct.ManuallyUnlocked)
                {
                    _reasons.Add(NotPlacableReason.LevelNotSufficient);
                    return false;
                }
            }
            // The buy limit also applies only with empty stock. This branch does not return, so
            // the reason count check below turns it into a refusal.
            if (warehouseCount <= 0 && boughtCount >= _product.GetExtensionData<IShopItem>().GetCurrentBuyLimit(levelProvider.Level.Level))
            {
                _reasons.Add(NotPlacableReason.CountLimitReached);
            }

            // The caller cleared _reasons beforehand, so any reason present here means placement
            // is refused.
            if (_reasons.Count > 0) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns a lazy query. RenewInvalidCellsAndReasons evaluates it once through AddRange.
    /// </summary>
    protected virtual IEnumerable<Cell> FindInvalidCells()
    {
        // Cells with other entities on "Ground", other entities or outside the park are invalid
        return _entity.Spatial.OccupiedCells.Where(each =>
            !_extensionManager.IsPositionUnlocked(each.X, each.Y) ||
            _entity.EntityManager
            .GetLayerEntitiesAt(each, "Ground")
            .Except(Enumerable.Repeat(_entity, 1))
            .Any() ||
            _entity.EntityManager
            .GetLayerEntitiesAt(each, "GameObject")
            .Except(Enumerable.Repeat(_entity, 1))
            .Any()
        );
    }

    /// <summary>
    /// Drop animation. It cancels running tweens on the prefab's parent. It then tweens height from
    /// 1 to 0 over 0.15 s, squashes y-scale to 0.5 over 0.15 s, and springs back to full scale over
    /// 0.3 s. When isPlaced is true it also publishes a DustBurst effect at the centre cell.
    /// </summary>
    public void ShowPlacementEffect(bool isPlaced)
    {
        MeshRenderModule renderer = _entity.Renderer as MeshRenderModule;
        if (renderer != null && renderer.PrefabInstance != null)
        {
            //reset up and down animation
            var instanceParent = renderer.PrefabInstance.transform.parent;
            if (instanceParent != null)
            {
                if (LeanTween.isTweening(instanceParent.gameObject)) { LeanTween.cancel(instanceParent.gameObject); }

                // The value y drives both height and y-scale: at y = 1 the scale is 1.25, at y = 0
                // it is 1.
                var tween = LeanTween.value(instanceParent.gameObject, 1f, 0f, 0.15f);
                tween.tweenType = LeanTweenType.easeInCubic;
                tween.setOnUpdate((float y) =>
                {
                    instanceParent.transform.position = new Vector3(instanceParent.transform.position.x, y, instanceParent.transform.position.z);
                    instanceParent.transform.localScale = new Vector3(1f, 1f + (y / 4f), 1f);
                });
                tween.onComplete = () =>
                {
                    // Snaps height and scale to their end values before the squash, in case the
                    // last update stopped short of 0.
                    instanceParent.transform.position = new Vector3(instanceParent.transform.position.x, 0f, instanceParent.transform.position.z);
                    instanceParent.transform.localScale = Vector3.one;
                    var tween2 = LeanTween.scale(instanceParent.gameObject, new Vector3(1f, 0.5f, 1f), 0.15f);
                    tween2.tweenType = LeanTweenType.easeInOutCubic;
                    tween2.onComplete = () =>
                    {
                        var tween3 = LeanTween.scale(instanceParent.gameObject, Vector3.one, 0.3f);
                        tween3.tweenType = LeanTweenType.easeOutCubic;
                        tween3.onComplete = () => { instanceParent.transform.localScale = Vector3.one; };
                    };
                };
            }
            if (isPlaced)
            {
                // Radius for the dust effect. For enclosures it is the farthest local position
                // among the direct children of the first Transform found. For other entities it is
                // the largest world-space bounds.max magnitude of any MeshRenderer.
                float maxDistanceToCenter = 0.0f;
                if (_entity.GetModule<GalsaNia.Quatatia.Modules.Enclosures.EnclosureDataProvider>() != null)
                {
                    foreach (Transform child in renderer.PrefabInstance.GetComponentInChildren<Transform>())
                    {
                        Vector3 tmp = child.transform.localPosition;
                        maxDistanceToCenter = Math.Max(tmp.magnitude, maxDistanceToCenter);
                    }
                }
                else
                {
                    foreach (MeshRenderer child in instanceParent.GetComponentsInChildren<MeshRenderer>())
                    {
                        maxDistanceToCenter = Math.Max(child.bounds.max.magnitude, maxDistanceToCenter);
                    }
                }
                var effect = new EntityPlacementEffect(_entity.Spatial.CenterCell.CenterWorldPos(), maxDistanceToCenter, "DustBurst");
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));
            }
        }
    }
    
    public virtual bool PlacementCanceled()
    {
        return false;
    }

    public virtual void PlacementCommit()
    {
    }

    /// <summary>
    /// Confirms with true at once, then plays the drop animation with dust.
    /// </summary>
    public virtual void GetUserConfirmation(PlacementConfirmed confirmed)
    {
        confirmed(true);
        ShowPlacementEffect(true);
    }

    public virtual void HighlightEntities()
    {
    }

    #endregion IPlacableModule implementation

    #region ISpatialListener implementation

    /// <summary>
    /// The rotation is corrected before the refresh, so the invalid cells are computed for the
    /// corrected orientation.
    /// </summary>
    public void OnSpatialMoved(GalsaNia.Core.Game.Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
    {
        ValidateRotation();
        RenewInvalidCellsAndReasons();
    }

    /// <summary>
    /// Acts only on entities that have action spots and lack a NavRectsEntityModule. For each spot
    /// it adds 90 degrees, at most four times, while the spot's cell is in no nav rect. The modulo
    /// wraps the angle, so 270 becomes 0.
    /// </summary>
    private void ValidateRotation()
    {
        if (!_entity.HasModule<WorldActionSpotProviderModule>() || _entity.HasModule<NavRectsEntityModule>()) 
        {
            return;
        }

        IEnumerable<IActionSpot> actionSpots = _entity.GetModule<WorldActionSpotProviderModule>().ActionSpots;
        PathManager pathManager = _instanceManager.Current.PathManager;
        if (actionSpots != null) 
        {
            foreach (IActionSpot actionSpot in actionSpots) 
            {
                int validAttempts = 0;
                while (pathManager.GetNavRectContainingCell (actionSpot.Cell) == null && validAttempts < 4) {
                    float rotation = _entity.Spatial.Rotation + 90f;
                    rotation %= 360;
                    _entity.Spatial.Rotation = rotation;
                    validAttempts += 1;
                }
            }
        }
    }

    public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
    {
        RenewInvalidCellsAndReasons();
    }

    public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    #endregion ISpatialListener implementation

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }

    /// <summary>
    /// Plays the drop animation without dust and corrects the rotation before any move event
    /// arrives.
    /// </summary>
    public void PlacementStarted() 
    {
        ShowPlacementEffect(false);
        ValidateRotation();
    }

    /// <summary>
    /// Resets the parent's height to 0. It then sets the offset child's world rotation to
    /// targetRotation minus 90 and tweens its local rotation to zero over 0.25 s, calling
    /// OnRotationComplete at the end. The parent also gets a 1 s punch scale.
    /// </summary>
    public virtual void ShowRotationEfect(float targetRotation)
    {
        MeshRenderModule renderer = _entity.Renderer as MeshRenderModule;
        if (renderer != null && renderer.PrefabInstance != null)
        {
            var instanceParent = renderer.PrefabInstance.transform.parent;
            if (instanceParent != null)
            {
                // fixing y-position in case the entity wasn't placed correctly before
                instanceParent.transform.localPosition = new Vector3(instanceParent.transform.localPosition.x, 0, instanceParent.transform.localPosition.z);

                GameObjectOffset offset = instanceParent.GetComponentInChildren<GameObjectOffset>();
                if (offset != null)
                {
                    GameObject obj = offset.gameObject;
                    if (LeanTween.isTweening(obj)) { LeanTween.cancel(obj); }
                    
                    // Stored for OnRotationComplete, which runs after this call has returned.
                    _targetRotation = targetRotation;
                    obj.transform.rotation = Quaternion.Euler(0f, targetRotation - 90f, 0);
                    LeanTween.rotateLocal(obj, new Vector3(0f, 0f, 0f), 0.25f).setEase(LeanTweenType.easeOutSine).onComplete = OnRotationComplete;
                }

                if (LeanTween.isTweening(instanceParent.gameObject)) { LeanTween.cancel(instanceParent.gameObject); }
                LeanTween.scale(instanceParent.gameObject, new Vector3(0f, 1f, 0f), 1f).setEase(LeanTweenType.punch);
            }
        }
    }

    /// <summary>
    /// Runs when the rotate tween ends and sets the offset child's world rotation to the stored
    /// _targetRotation.
    /// </summary>
    private void OnRotationComplete()
    {
        MeshRenderModule renderer = _entity.Renderer as MeshRenderModule;
        if (renderer != null && renderer.PrefabInstance != null)
        {
            var instanceParent = renderer.PrefabInstance.transform.parent;
            if (instanceParent != null)
            {

                // assures that rotation is exactly on 90 degree intervals
                GameObjectOffset offset = instanceParent.GetComponentInChildren<GameObjectOffset>();
                offset.gameObject.transform.rotation = Quaternion.Euler(0, _targetRotation, 0);
            }
        }
    }

	/// <summary>
	/// Generic entities may always start placement; the refusals come later through the invalid
	/// cells.
	/// </summary>
	public bool MayStartPlacement ()
	{
		return true;
	}
}
