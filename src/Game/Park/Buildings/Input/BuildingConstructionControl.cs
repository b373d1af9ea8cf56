/*
 * Controls building placement. The constructor resolves the building template behind the product's
 * construction plan and sets _mayContinuePlacement only for waste bins. Construct commits a placed
 * entity by running a CreateBuildingCommand with the entity's BuildingDataProvider.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.Buildings.Commands;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Buildings.Input {

    public class BuildingConstructionControl : EntityConstructionControl
    {
        public BuildingConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null) 
            : base(product, buyItem, info, false) {

            IConstructionPlan plan = Product.GetExtensionData<IConstructionPlan>();
            // The plan must map to a VOBuildingTemplate, since the result is read without a null
            // check.
            var template = ServiceLocator.Instance.GetService<IFactoryManager>().GetTemplateByPlan(plan) as VOBuildingTemplate;
            _mayContinuePlacement = template.building_type == BuildingType.WASTE_BIN;
        }

        public override void Construct(GameEntity entity) {
            var command = new CreateBuildingCommand(Product, entity.GetModule<BuildingDataProvider>(), _userProduct);
            command.Execute();
        }
    }
}
