/*
 * Fills the context menu of a breeding lair with its translated name, icon and upgrade progress.
 * The construction manager is fetched once in OnAwake. Init then uses it to find the product
 * template for the lair's template id.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding
{
    #region

    using System.Linq;

    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Upgrades;
    using GalsaNia.Quatatia.Services;

    using UnityEngine.UI;

    #endregion

    public class LairContextMenu : ContextMenuBase
    {
        #region Fields

        public Text                       Name, UpgradeStage;
        public Image                      Icon;
        protected EnclosureObjectDataProvider _dataProvider;
        private IConstructionManager constructions;

        #endregion

        #region Public Methods and Operators
        protected override void OnAwake()
        {
            base.OnAwake();
            constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        public override void Init()
        {
            base.Init();

            _dataProvider = _entity.GetModule<EnclosureObjectDataProvider>();
            var productTemplate = constructions.GetPlanForObject((string)_dataProvider.Template.Id).ProductTemplate;

            Name.text = ProductUtils.GetTranslation((string)productTemplate.Id);
            // The max stage is the highest Stage across the upgrade templates: with stages 1 to 3
            // and current stage 2, the text receives current 2 and max 3. Max throws on an empty
            // template list.
            var hatcheryMaxStage = _entity.GetModule<UpgradeModule>().Templates.Max(e=>e.Stage);
            UpgradeStage.text = Loca.Get("current_lair_upgrade_stage", "current",_entity.GetModule<UpgradeModule>().CurrentStage.ToString(), "max", hatcheryMaxStage.ToString());
            Icon.sprite = ProductUtils.GetProductImageSprite(productTemplate);
        }

        #endregion
    }
}
