/*
 * Places a park object taken from the warehouse. It extends CreateEntityCommand with the product
 * bookkeeping. After the base placement it updates the entity's position, starts a coroutine that
 * grants placement XP, increments a per-template _built statistic, and removes the used product
 * from the warehouse. Both the XP and the statistic apply only when the user product has a
 * positive XpCount. The user product id is added to the transfer data.
 */
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.User.Level;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class CreateEntityFromInventoryCommand : CreateEntityCommand
    {
        protected IProductTemplate _product;
        protected IWarehouseManager _warehouse;
        private IFactoryManager _factoryManager;
        protected IUserProduct _userProduct;

        public CreateEntityFromInventoryCommand(IProductTemplate product, ParkObjectDataProvider entity, IUserProduct userProduct) : base(entity)
        {
            _product = product;
            _warehouse = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse();
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            // When no user product is passed in, the warehouse entry for the product's id is used.
            _userProduct = userProduct == null ? _warehouse.GetProduct(product.Id) : userProduct;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            _entity.UpdatePosition();
            _coroutineStarter.StartCoroutine(GrantRewardsCoroutine());

            // Counts the build only when the product still grants XP. A template Id value of x
            // increments x_built.
            if (_userProduct.XpCount > 0)
            {
                _statistics.IncrementStat(_entity.Template.Id.Value + "_built");
            }

            // Consumes the exact warehouse entry that was placed, by its user product id.
            _warehouse.RemoveProductById(_userProduct.Id);
        }

        private IEnumerator GrantRewardsCoroutine()
        {
            GrantXp();
            yield return null;
        }

        /// <summary>
        /// Gives the construction plan's PlacementXp at the world position of the entity's cell,
        /// under the same XpCount rule as the statistic.
        /// </summary>
        private void GrantXp()
        {
            if (_userProduct.XpCount > 0)
            {
                int xp = _product.GetExtensionData<IConstructionPlan>().PlacementXp;
                ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xp, _entity.Owner.Spatial.Cell.ToWorldPos());
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("user_product_id", _userProduct.Id);
        }
    }
}
