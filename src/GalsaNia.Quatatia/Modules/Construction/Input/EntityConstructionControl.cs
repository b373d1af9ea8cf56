/*
 * Holds the product being placed and decides how it is paid for. CreateConstructionInputMode sets
 * BuyProduct when the warehouse holds none of the product, clears "new" flags, picks a grid step
 * from the construction category and builds the input mode. CreateEntity makes the entity from the
 * product's construction plan with its rotation adjusted toward the camera, and Construct builds
 * it through CreateEntityFromInventoryCommand. ContinuePlacing tells the input mode whether to
 * chain another placement. Virtual members let subclasses change entity creation, construction and
 * whether chaining may start.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Construction.Input
{
    public class EntityConstructionControl
    {
        /// <summary>
        /// Constructor flag used only by ContinuePlacing; it is separate from BuyProduct.
        /// </summary>
        private bool _buyItems;
        protected bool _mayContinuePlacement;

        protected IUserProduct _userProduct;

        public EntityConstructionControl(IProductTemplate product, bool buyItem, IUserProduct userProduct = null, bool mayContinuePlacement = false)
        {
            Product = product;
            _buyItems = buyItem;
            _mayContinuePlacement = mayContinuePlacement;
            _userProduct = userProduct;
        }

        public IProductTemplate Product { get; private set; }

        public IUserProduct UserProduct
        {
            get
            {
                return _userProduct;
            }
        }

        /// <summary>
        /// Set only in CreateConstructionInputMode; until then, and whenever it is false, Price and
        /// ShopItem return null.
        /// </summary>
        public bool BuyProduct { get; protected set; }

        public IBasePrice Price
        {
            get
            {
                if(BuyProduct)
                {
                    return Product.GetExtensionData<IShopItem>().Price;
                }

                return null;
            }
        }

        public IShopItem ShopItem
        {
            get
            {
                if(BuyProduct)
                {
                    return Product.GetExtensionData<IShopItem>();
                }

                return null;
            }
        }

        /// <summary>
        /// For example, with continuation allowed, buying enabled, 3 bought and a limit of 5,
        /// placing continues. Without buying, it continues while the warehouse, or the given user
        /// product, still has stock.
        /// </summary>
        public bool ContinuePlacing
        {
            get
            {
                int buyLimit = Product.GetExtensionData<IShopItem>().GetCurrentBuyLimit(ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level);
                return _mayContinuePlacement &&
                  ((_buyItems && ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetBuyCount(Product.Id) < buyLimit) ||
                   (UserProduct == null && ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProductCount(Product.Id) > 0) ||
                   (UserProduct != null && UserProduct.Count > 0));
            }
        }

        public virtual bool MayStartInputMode()
        {
            return true;
        }

        public CreateEntityInputMode CreateConstructionInputMode(IMessageBus messageBus, Cell cell, bool checkFreeCellOnStart = false, bool shouldZoom = true, bool shouldRevert = true, bool drag = true, float rotation = 0, bool validatePrice = true)
        {
            IWarehouseManager warehouse = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse();
            // Recomputed on every call, so a chain that uses up the warehouse stock switches to
            // buying on the next placement.
            BuyProduct = warehouse.GetProductCount(Product.Id) == 0;

            ConstructionCategory category = Product.GetExtensionData<IConstructionPlan>().Category;
            // Ground items move in steps of 4 cells; every other category moves in steps of 1.
            int stepSize = category != ConstructionCategory.Ground ? 1 : 4;

            if(ShopItem != null)
            {
                ServiceLocator.Instance.GetService<IShopManager>().ToggleNew(ShopItem, false);
            }

            // When using owned stock, the first "new" warehouse entry for this product loses its
            // new flag.
            if(!BuyProduct)
            {
                IUserProduct userProduct = warehouse.GetProducts().FirstOrDefault(each => each.IsNew && each.ProductId == Product.Id);

                if(userProduct != null)
                {
                    warehouse.ToggleNew(userProduct, false);
                }
            }

            return new CreateEntityInputMode(messageBus, this, cell, stepSize, checkFreeCellOnStart, shouldZoom, shouldRevert, drag, rotation, validatePrice);
        }

        public virtual void Construct(GameEntity entity)
        {
            Park.Commands.CreateEntityFromInventoryCommand command = new Park.Commands.CreateEntityFromInventoryCommand(Product, entity.GetModule<ParkObjectDataProvider>(), _userProduct);
            command.Execute();
        }

        public virtual GameEntity CreateEntity()
        {
            IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            IConstructionPlan plan = Product.GetExtensionData<IConstructionPlan>();
            GameEntity entity = factoryManager.CreateNewEntityFromPlan(plan, null);
            // Adds the camera's rotation offset, snapped to a multiple of 90, to the entity's
            // initial rotation.
            entity.Spatial.Rotation += GetNearestNinetyRotation(Camera.main.GetComponent<CameraComponent>().CameraRotationOffset);

            return entity;
        }

        /// <summary>
        /// Snaps to a multiple of 90. For example, 50 has remainder 50 &gt; 45 and becomes 90, 30
        /// becomes 0, and 45 rounds down to 0.
        /// </summary>
        private float GetNearestNinetyRotation(float rotation)
        {
            float mod = rotation % 90;

            if(mod > 45)
            {
                return rotation + (90 - mod);
            }
            else
            {
                return rotation - mod;
            }
        }
    }
}
