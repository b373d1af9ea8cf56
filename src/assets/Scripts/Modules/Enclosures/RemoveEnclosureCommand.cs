/*
 * Removes an enclosure together with everything inside it. Each contained object goes back to the
 * warehouse as one unit of the product its construction plan points to. Removal messages are
 * published around it. After that the base command removes the enclosure itself, so the contents
 * are gone before their container.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class RemoveEnclosureCommand : RemoveEntityCommand
    {
        private EnclosureDataProvider _enclosure;

        public RemoveEnclosureCommand(string name, EnclosureDataProvider dataProvider) : base(name, dataProvider)
        {
            _enclosure = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            var containedObjects = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjects();
            foreach (var obj in containedObjects)
            {
                var dataProvider = obj.GetModule<ParkObjectDataProvider>();
                // Each object is mapped back to its shop product through its construction plan,
                // not through its template id.
                var product = _constructions.GetPlanForObject(dataProvider.Template.Id).ProductTemplate;
                
                // Exactly one unit is returned per contained object.
                _productManager
                    .GetWarehouse()
                    .AddProduct(product.Id, 1, false, null, null);


                // The removing message goes out before the entity is removed and the removed
                // message after, so listeners see both states.
                _messageBus.Publish(new EntityRemovingMessage(this, obj));
                obj.EntityManager.RemoveEntity(obj);
                _messageBus.Publish(new GameEntityRemovedMessage(this, obj, dataProvider.Template, null));                
            }

            // The base command handles the enclosure entity itself only after all its contents are
            // cleared.
            base.ExecuteCommand();
        }
    }
}
