/*
 * Takes a park object out of the park and puts it back into the warehouse. ExecuteCommand looks up
 * the construction plan for the template, adds one unit of its product with the entity's user
 * product info, and announces the removal. It then cancels the push notifications of every
 * provider module, removes the entity, and publishes GameEntityRemovedMessage with the new user
 * product.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Park.Messages;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class RemoveEntityCommand : AbstractCommand
    {
        private string _name;
        private ParkObjectDataProvider _dataProvider;

        protected IConstructionManager _constructions;

        private IUserProduct _userProduct;

        public RemoveEntityCommand(string name, ParkObjectDataProvider dataProvider)
        {
            _name = name;
            _dataProvider = dataProvider;
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        protected override void ExecuteCommand()
        {
            IProductTemplate productTemplate = _constructions.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;
            // Recreates the item before removal, so the removed message and the transfer data can
            // refer to the new warehouse entry.
            _userProduct = _productManager.GetWarehouse().AddProduct(productTemplate.Id, 1, false, _dataProvider.GetUserProductInfo());

            GameEntity gameEntity = _dataProvider.Owner;

            // Published while the entity still exists, so listeners can react before it is removed
            // from the entity manager.
            _messageBus.Publish(new EntityRemovingMessage(this, gameEntity));

            foreach (IPushNotificationProvider provider in _dataProvider.Owner.GetModules<IPushNotificationProvider>())
            {
                provider.CancelNotifications();
            }

            _dataProvider.Owner.EntityManager.RemoveEntity(gameEntity);

            _messageBus.Publish(new GameEntityRemovedMessage(this, gameEntity, _dataProvider.Template, _userProduct));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            // _userProduct is only set in ExecuteCommand, so this step relies on it having run
            // first.
            data.Add("user_product_id", _userProduct.Id);
        }

        public override string CommandName
        {
            get { return _name; }
        }
    }
}
