/*
 * Fills the header of a building's context menu. After the base initialization it looks up the
 * entity's BuildingDataProvider, finds the construction plan for that building's template id and
 * shows the plan's product name and image.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Park.Buildings {
    
    public class BuildingContextMenu:ContextMenuBase {

        public Text Name;
        public Image Icon;

        protected BuildingDataProvider _dataProvider;
        private IConstructionManager _constructions;

        public override bool UseOverlay
        {
            get { return false; }
        }

        protected override void OnAwake() {
            base.OnAwake();

            // Init uses this manager, so OnAwake must have run before Init.
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        public override void Init()
        {
            base.Init();

            _dataProvider = _entity.GetModule<BuildingDataProvider>();

            IProductTemplate productTemplate = _constructions.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;

            Name.text = ProductUtils.GetTranslation(productTemplate.Id);
            Icon.sprite = ProductUtils.GetProductImageSprite(productTemplate);
        }

    }
}
