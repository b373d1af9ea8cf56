/*
 * Fills the context menu of an enclosure decoration with its name, icon and popularity. Init reads
 * the entity's EnclosureDecoDataProvider and looks up the construction plan for the provider's
 * template id through the service locator. It then copies the values into the three UI widgets.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using UnityEngine.UI;

    #endregion

    public class EnclosureDecoContextMenu : ContextMenuBase
    {
        #region Fields

        public Text                       Name;
        public Text                       Popularity;
        public Image                      Icon;
        protected EnclosureDecoDataProvider _dataProvider;

        #endregion

        #region Public Methods and Operators

        public override void Init()
        {
            base.Init();

            _dataProvider = _entity.GetModule<EnclosureDecoDataProvider>();
            IConstructionManager constMgr = ServiceLocator.Instance.GetService<IConstructionManager>();
            // The plan's product template supplies the translated name and the sprite, while the
            // popularity comes from the decoration's own template.
            IConstructionPlan    constPlan = constMgr.GetPlanForObject((string)_dataProvider.Template.Id);

            Name.text = constPlan.ProductTemplate.Translation;
            Icon.sprite = ProductUtils.GetProductImageSprite(constPlan.ProductTemplate);
            Popularity.text = _dataProvider.Template.Popularity.ToString();
        }

        #endregion
    }
}
