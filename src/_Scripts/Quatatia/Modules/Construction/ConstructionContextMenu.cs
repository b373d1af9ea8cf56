/*
 * Context menu for an entity under construction. On Init it looks up the construction plan for the
 * entity's park object template, shows that product's translated name and image, and then
 * refreshes the remaining construction time every second. It closes itself once the time reaches
 * zero.
 */
namespace GalsaNia.Quatatia.Modules.Construction {
    using Helper;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Construction.Entities;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Park;
    using UnityEngine.UI;

    public class ConstructionContextMenu : ContextMenuBase {
        public Text Name;
        public Image Icon;

        public Text Time;
        private EntityConstructionModule _constructionModule;
        private IConstructionManager _constructions;

        protected override void OnAwake() {
            base.OnAwake();
            this._constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        public override void Init() {
            base.Init();
            var parkObject = this._entity.GetModule<ParkObjectDataProvider>();
            // The plan is keyed by the park object's template id, and the menu shows the product
            // template attached to it.
            var product = this._constructions.GetPlanForObject(parkObject.Template.Id).ProductTemplate;
            this.Name.text = ProductUtils.GetTranslation(product.Id);
            this.Icon.sprite = ProductUtils.GetProductImageSprite(product);
            this._constructionModule = this._entity.GetModule<EntityConstructionModule>();
            this.InvokeRepeating("UpdateTime", 0f, 1f);
        }

        protected override void DeInit() {
            base.DeInit();
            // CancelInvoke stops the repeating UpdateTime, so a menu that has been de-initialized
            // no longer touches its labels.
            this.CancelInvoke();
        }

        private void UpdateTime() {
            long seconds = this._constructionModule.CompletionTime.GetRemainingSeconds();
            this.Time.text = DateUtils.timeSpanString(seconds, false);
            // The label is updated before the check, so the final zero or negative value is shown
            // for one frame before Close.
            if (seconds <= 0) {
                this.Close();
            }
        }
    }
}
