/*
 * Service that reads construction plans out of product template JSON and answers which plan builds
 * a given object. It registers itself with the product manager as a template extender, so
 * GetExtensionData turns each construction-category template's construction_info into a
 * VOConstructionPlan. On the first lookup it collects these plans from all product templates and
 * then scans them in a linear search by object id.
 */
namespace GalsaNia.Quatatia.Modules.Construction {
    using Core.Application;
    using Core.Messages;
    using Core.Service;
    using UnityEngine;
    using Quatatia.Modules.Construction.Entities;
    using Quatatia.Modules.Items.Products;
    using Quatatia.Park;
    using Quatatia.ValueObjects.ExtensionData;

    public class ConstructionManager : InitializableService, IConstructionManager, IProductTemplateExtender {
        private IFactoryManager _factoryManager;
        private IProductManager _productManager;
        private System.Collections.Generic.List<IConstructionPlan> _plans;

        public ConstructionManager(IMessageBus bus, IMessageBus messageBus, IProductManager productManager) : base(bus) {
            _productManager = productManager;
            // Registration happens in the constructor, so templates parsed afterwards can receive
            // construction plans from this extender.
            _productManager.RegisterProductInfoHandler(this);
        }

        public override int PriorityNum { get { return 7; } }
        protected override void DeInitializeSelf() {
            // Clearing the list forces it to be rebuilt from the product templates on the next
            // lookup.
            this._plans = null;
        }

        protected override void InitializeSelf() {
            this._factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            IsInitializedSelf = true;
        }

        public IConstructionPlan GetPlanForObject(string objectId) {
            if (this._plans == null) {
                this.CacheConstructionPlans();
            }
            // i holds the count, read once before the loop, and j walks from 0 to i - 1.
            for (int i = this._plans.Count, j = 0; j < i; j++) {
                
                var plan = this._plans[j];
                // The comparison is ordinal and case-sensitive. The first plan that matches wins,
                // and null is returned when none match.
                if (string.Equals(plan.ObjectId, objectId)) {
                    return plan;
                }
            }

            return null;
        }
        private void CacheConstructionPlans() {
            this._plans = new System.Collections.Generic.List<IConstructionPlan>();
            var products = this._productManager.GetTemplates();
            foreach (var product in products)
            {
                IConstructionPlan plan;
                // Only templates whose extension data is a construction plan end up in the list.
                if (product.HasExtensionData(out plan)) {
                    this._plans.Add(plan);
                }
            }
        }

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, Newtonsoft.Json.Linq.JToken data) {
            if (template.Categories.Contains(ProductCategory.construction)) {
                var construction = data["construction_info"];
                VOConstructionPlan plan = new VOConstructionPlan
                {
                    ObjectId = construction.Value<string>("object_id"),
                    Category = (ConstructionCategory)System.Enum.Parse(typeof(ConstructionCategory), construction.Value<string>("construction_type"), true),
                    
                    PlacementXp = construction.Value<int>("placement_xp")
                };
                
                return plan;
            }

            return null;
        }

        /// <summary>
        /// User products get no construction data from this extender.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, Newtonsoft.Json.Linq.JToken data) {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template) {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount) {}
    }
}
