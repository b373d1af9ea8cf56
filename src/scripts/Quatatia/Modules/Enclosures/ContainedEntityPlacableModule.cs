/*
 * Decides whether an entity may be placed inside an enclosure and plays the visual feedback around
 * placement. GetInvalidCells first checks the product's level and buy limits, then finds the
 * enclosure under the entity through GetValidContainer and checks the path connection, other
 * objects on the spot, active needs and whether the enclosure accepts the entity, collecting
 * reasons and invalid cells. Subclasses supply the required enclosure type and the acceptance
 * rule, and may narrow which containers count. The invalid cells from the latest GetInvalidCells
 * call are kept in a field that ShowPlacementEffect reads, so GetInvalidCells must run before any
 * placement effect is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public abstract class ContainedEntityPlacableModule : IPlacableModule
    {
        public bool AdjustZoomToBounds { get; private set; }

        protected readonly GameEntity _entity;
        /// <summary>
        /// Cleared at the start of each GetInvalidCells call and handed out as its out parameter,
        /// so the caller gets this same list object and later calls refill it.
        /// </summary>
        protected List<NotPlacableReason> _reasons;

        protected IMessageBus _messageBus;
        private IBalanceProvider _balanceProvider;

        /// <summary>
        /// Invalid cells from the latest GetInvalidCells call; ShowPlacementEffect plays its effect
        /// only while this is empty.
        /// </summary>
        private List<Cell> result;

        public ContainedEntityPlacableModule(GameEntity entity, IMessageBus messageBus, bool adjustZoomToBounds, IBalanceProvider balanceProvider)
        {           
            _entity = entity;
            _reasons = new List<NotPlacableReason>();
            this._messageBus = messageBus;
            AdjustZoomToBounds = adjustZoomToBounds;
            this._balanceProvider = balanceProvider;
        }

        public IProductTemplate Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
            }
        }

        public IUserProduct UserProduct { get; set; }

        private IProductTemplate _product;

        /// <summary>
        /// Product limits are checked first and end the call early if they fail; otherwise the
        /// enclosure checks run, and the cells of overlapping objects are added whenever a
        /// container was found. The returned cells have no duplicates.
        /// </summary>
        public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
        {
            result = new List<Cell>();
            _reasons.Clear();

            if (_product != null)
            {
                IUserLevelProvider levelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
                // Uses the count on UserProduct when one is set; otherwise it uses the warehouse
                // count for the product id.
                int productsCount = UserProduct == null ? ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProductCount(_product.Id) : UserProduct.Count;

                int buyAmount = ServiceLocator.Instance.GetService<IShopManager>().GetBuyAmount(_product.GetExtensionData<IShopItem>());

                IUserProduct userProduct = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProduct(_product.Id);

                // Blocks on level only when the user owns none, the shop item's MinLevel is above
                // the current level and the product was not manually unlocked; e.g. count 0,
                // MinLevel 10, level 8 gives LevelNotSufficient.
                if (productsCount <= 0 && _product.GetExtensionData<IShopItem>().MinLevel > levelProvider.Level.Level && (userProduct == null || !userProduct.ManuallyUnlocked))
                {
                    _reasons.Add(NotPlacableReason.LevelNotSufficient);
                    result.AddRange(_entity.Spatial.OccupiedCells);
                }
                else if (productsCount <= 0 && buyAmount >= _product.GetExtensionData<IShopItem>().GetCurrentBuyLimit(levelProvider.Level.Level))
                {
                    // Reached when the user owns none and has already bought at least the current
                    // limit; e.g. 3 bought with a limit of 3 blocks placement.
                    _reasons.Add(NotPlacableReason.CountLimitReached);
                    result.AddRange(_entity.Spatial.OccupiedCells);
                }

                // Returning here skips every enclosure check, so a product reason is then the only
                // reason reported.
                if (_reasons.Count > 0)
                {
                    result = result.Distinct().ToList();
                    reasons = _reasons;
                    return result;
                }
            }

            GameEntity container = GetValidContainer();
            // Finds the first other enclosure object standing on any cell of this entity's
            // footprint.
            GameEntity entity = _entity.Spatial.OccupiedCells.SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each)).FirstOrDefault(each => each.HasModule<EnclosureObjectDataProvider>() && each != this._entity);


            // Only the first failing check adds a reason; the acceptance and inner-cell check runs
            // only when the earlier checks all pass, and it adds cells but no reason.
            if (container == null)
            {
                _reasons.Add(NotPlacableReason.GetNoEnclosureReason(RequiredEnclosureType));
                result.AddRange(_entity.Spatial.OccupiedCells);
            }
            else if (container.HasModule<PathNetworkConnectionModule>() && !container.GetModule<PathNetworkConnectionModule>().IsConnected)             {
                _reasons.Add(NotPlacableReason.NotConnectedToEntrance);
                result.AddRange(_entity.Spatial.OccupiedCells);
            }
            else if (entity != null)
            {
                _reasons.Add(NotPlacableReason.PlaceOccupied);
                result.AddRange(_entity.Spatial.OccupiedCells);
            }
            else if (container.GetModule<EnclosureDataProvider>().HasActiveNeed)
            {
                _reasons.Add(NotPlacableReason.EnclosureHasNeed);
                result.AddRange(_entity.Spatial.OccupiedCells);
            }
            else
            {
                result.AddRange(GetEnclosureInvalidCells(container.GetModule<EnclosureContainerModule>()));
            }

            // Runs for any found container, even after an earlier branch already marked the whole
            // footprint.
            if (container != null)
            {
                result.AddRange(FindInvalidCells(container));
            }

            // Distinct is needed because a cell can be added both by a branch above and by
            // FindInvalidCells.
            result = result.Distinct().ToList();
            reasons = _reasons;
            return result;
        }

        protected abstract EnclosureType RequiredEnclosureType { get; }

        /// <summary>
        /// Returns true for every cell when there is no container. Otherwise a cell is blocked only
        /// if another contained object that is not an animal occupies it, so animals never block a
        /// cell.
        /// </summary>
        public bool IsCellBlocked(Cell cell)
        {
            GameEntity container = GetValidContainer();
            if (container == null)
            {
                return true;
            }

            IEnumerable<GameEntity> containedEntities = container.GetModule<EnclosureContainerModule>().GetContainedObjects();
            foreach (GameEntity entity in containedEntities)
            {
                if (entity != _entity && !entity.HasModule<AnimalDataProvider>() && entity.Spatial.OccupiedCells.Contains(cell))
                {
                    return true;
                }
            }

            return false;
        }

        protected abstract bool EnclosureAcceptsEntity(EnclosureContainerModule targetEnclosure);

        public virtual bool MayStartPlacement()
        {
            return true;
        }

        /// <summary>
        /// Adds the whole footprint of each contained non-animal object that overlaps this entity,
        /// not just the shared cells.
        /// </summary>
        protected virtual IEnumerable<Cell> FindInvalidCells(GameEntity container)
        {
            IEnumerable<GameEntity> containedEntities = container.GetModule<EnclosureContainerModule>().GetContainedObjects();
            List<Cell> invalidCells = new List<Cell>();
            foreach (GameEntity entity in containedEntities)
            {
                if (entity != _entity && !entity.HasModule<AnimalDataProvider>() && entity.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells))
                    invalidCells.AddRange(entity.Spatial.OccupiedCells);
            }

            return invalidCells;
        }
                
        /// <summary>
        /// Gathers the non-ground entities on each occupied cell, applies the subclass filter, and
        /// returns the first one with an EnclosureContainerModule, or null when there is none.
        /// </summary>
        public GameEntity GetValidContainer()
        {

            IEnumerable<GameEntity> containers = _entity.Spatial.OccupiedCells.SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each));
            containers = GetFilteredContainers(containers);
            return containers.FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());
        }

        protected virtual IEnumerable<GameEntity> GetFilteredContainers(IEnumerable<GameEntity> containers)
        {
            return containers;
        }

        /// <summary>
        /// When the enclosure rejects the entity, the whole footprint is invalid. Otherwise each
        /// footprint cell not found in the border's InnerCells is invalid; e.g. a 2x2 footprint
        /// with one cell on the fence returns that one cell.
        /// </summary>
        private IEnumerable<Cell> GetEnclosureInvalidCells(EnclosureContainerModule targetEnclosure)
        {
            List<Cell> invalidCells = new List<Cell>();

            if (!EnclosureAcceptsEntity(targetEnclosure))
            {
                invalidCells.AddRange(_entity.Spatial.OccupiedCells);
            }
            else
            {
                CellSet innerCells = targetEnclosure.Owner.GetModule<BorderModule>().InnerCells;
                foreach (Cell cell in _entity.Spatial.OccupiedCells)
                {
                    bool innerCell = false;
                    foreach (Cell innerCell1 in innerCells)
                    {
                        if (cell == innerCell1)
                        {
                            innerCell = true;
                            break;
                        }
                    }
                    if (!innerCell)
                    {
                        invalidCells.Add(cell);
                    }

                }
            }

            return invalidCells.Distinct();
        }

        public IEnumerable<Cell> GetOccupiedCells()
        {
            return _entity.Spatial.OccupiedCells;
        }

        public virtual bool PlacementCanceled()
        {
            return false;
        }

        /// <summary>
        /// Needs a container under the entity. While the enclosure is under construction, confirmed
        /// is never invoked: with time left it offers to buy finishing the construction, and once
        /// the time is up it shows the finish popup. Otherwise it confirms and plays the placed
        /// effect.
        /// </summary>
        public virtual void GetUserConfirmation(PlacementConfirmed confirmed)
        {
            EntityConstructionModule construction = GetValidContainer().GetModule<EntityConstructionModule>();

            if (construction.UnderConstruction)
            {
                if (construction.CompletionTime.GetRemainingSeconds() > 0)
                {
                    construction.BuyFinishConstruction();
                } else
                {
                    construction.ShowFinishPopup();
                }
              
            }
            else
            {
                confirmed.Invoke(true);
                ShowPlacementEffect(true);
            }
        }

        public virtual void PlacementCommit()
        {

        }

        public virtual void HighlightEntities()
        {
            // Destinations are finished enclosures that accept the entity, after the subclass
            // filter; every other enclosure becomes a source.
            IEnumerable<GameEntity> entitiesDestination = _entity.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Where(each => !each.GetModule<EntityConstructionModule>().UnderConstruction)
                                                                .Where(each => EnclosureAcceptsEntity(each.GetModule<EnclosureContainerModule>()));
            entitiesDestination = GetFilteredContainers(entitiesDestination);

            IEnumerable<GameEntity> entitiesSource = _entity.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Except(entitiesDestination);

            // The Vector3(0, 120) is passed along as the arrows' offset.
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, entitiesDestination, null, entitiesSource, new Vector3(0, 120)));
        }

        public virtual void PlacementStarted()
        {
            ShowPlacementEffect(false);
        }

        /// <summary>
        /// Does nothing for animals, for entities without a mesh renderer, or when the last check
        /// found invalid cells. It resets the parent's height to 0 and punches its scale unless an
        /// iTween is already on it.
        /// </summary>
        public void ShowPlacementEffect(bool isPlaced)
        {
            if (_entity.GetModule<AnimalDataProvider>() == null)
            {
                MeshRenderModule renderModule = _entity.Renderer as MeshRenderModule;
                if (renderModule != null && renderModule.PrefabInstance != null && !result.Any())
                {
                    Transform parentTransform = renderModule.PrefabInstance.transform.parent;

                    if (parentTransform != null && parentTransform.GetComponent<iTween>() == null)
                    {
                        parentTransform.transform.localPosition = new Vector3(parentTransform.transform.localPosition.x, 0, parentTransform.transform.localPosition.z);

                        iTween.PunchScale(parentTransform.gameObject, new Vector3(0f, 2, 0), 1f);
                    }

                    if (isPlaced)
                    {
                        // The dust burst width is the largest horizontal size of any child mesh
                        // bound; e.g. meshes 2x3 and 4x1 give a width of 4.
                        float maxDustBurstWidth = 0;

                        MeshRenderer[] meshes = parentTransform.GetComponentsInChildren<MeshRenderer>();
                        foreach (MeshRenderer mesh in meshes)
                        {
                            maxDustBurstWidth = (float)Math.Max(Math.Max(mesh.bounds.size.x, mesh.bounds.size.z), maxDustBurstWidth);
                        }

                        EntityPlacementEffect placementEffect = new EntityPlacementEffect(_entity.Spatial.CenterCell.CenterWorldPos(), maxDustBurstWidth, "DustBurst");
                        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, placementEffect));
                    }
                }
            }
        }

        /// <summary>
        /// Kept so OnRotationComplete can set the exact final rotation after the tween.
        /// </summary>
        private float _targetRotation;
        /// <summary>
        /// Cancels any running rotation, snaps the offset child's world yaw to 90 degrees short of
        /// the target, then tweens its local rotation to zero over 0.25 s; e.g. a target of 180
        /// starts from 90. OnRotationComplete then sets the world yaw to the target.
        /// </summary>
        public void ShowRotationEfect(float targetRotation)
        {
            MeshRenderModule renderModule = _entity.Renderer as MeshRenderModule;
            if (renderModule != null && renderModule.PrefabInstance != null)
            {
                Transform parentTransform = renderModule.PrefabInstance.transform.parent;

                if (parentTransform != null)
                {
                    parentTransform.localPosition = new Vector3(parentTransform.localPosition.x, 0, parentTransform.localPosition.z);

                    //rotation
                    GameObjectOffset offset = parentTransform.GetComponentInChildren<GameObjectOffset>();
                    if (LeanTween.isTweening(offset.gameObject))
                    {
                        LeanTween.cancel(offset.gameObject);
                    }

                    _targetRotation = targetRotation;

                    offset.gameObject.transform.rotation = Quaternion.Euler(0, (targetRotation - 90), 0);
                    LeanTween.rotateLocal(offset.gameObject, new Vector3(0, 0, 0), .25f).setEase(LeanTweenType.easeOutSine).onComplete = OnRotationComplete;


                    //punch
                    if (LeanTween.isTweening(parentTransform.gameObject))
                    {
                        LeanTween.cancel(parentTransform.gameObject);
                    }

                    // A one-second vertical punch of the parent's scale.
                    LeanTween.scale(parentTransform.gameObject, new Vector3(0, 1f, 0), 1f).setEase(LeanTweenType.punch);
                }
            }
        }

        /// <summary>
        /// Sets the offset child's world yaw to the stored target once the rotation tween ends.
        /// </summary>
        void OnRotationComplete()
        {
            MeshRenderModule renderModule = _entity.Renderer as MeshRenderModule;
            if (renderModule != null && renderModule.PrefabInstance != null)
            {
                Transform parentTransform = renderModule.PrefabInstance.transform.parent;

                if (parentTransform != null)
                {
                    GameObjectOffset offset = parentTransform.GetComponentInChildren<GameObjectOffset>();
                    offset.gameObject.transform.rotation = Quaternion.Euler(0, _targetRotation, 0);
                }
            }
        }
    }
}
