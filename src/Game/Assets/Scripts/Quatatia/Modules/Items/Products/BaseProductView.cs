/*
 * Base for views that show a product only when it carries a construction plan of the category the
 * subclass names. Setting Product immediately runs Refresh, which hides or shows the GameObject
 * and returns whether the view is visible. Convertible products are first swapped for their result
 * template, so the plan is read from what they turn into.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;
using UnityEngine.Serialization;

namespace GalsaNia.Quatatia.Modules.Items.Products {
    public abstract class BaseProductView : ViewModelBehavior {
        protected IProductTemplate _product;
        protected IFactoryManager _factoryManager;
        protected IConstructionPlan _plan;

        /// <summary>
        /// The setter replaces the stored product and refreshes at once, so a view is never left
        /// showing the previous product.
        /// </summary>
        public IProductTemplate Product {
            get {
                return _product;
            }
            set {
                _product = value;
                Refresh();
            }
        }

        protected abstract ConstructionCategory GetConstructionCategory();

        /// <summary>
        /// Returns true only when the view ended up active; subclasses overriding this can use that
        /// result to skip their own drawing.
        /// </summary>
        protected virtual bool Refresh() {
            if (_factoryManager == null) {
                _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            }

            if (Product != null && Product.HasExtensionData<ConvertibleProductExtension>()) {
                // Overwrites _product itself, so after a refresh the Product getter returns the
                // result template, not the convertible that was assigned.
                _product = Product.GetExtensionData<ConvertibleProductExtension>().ResultTemplate;
            }

            // A null product or one without a construction plan hides the view.
            if (Product == null || !Product.HasExtensionData<IConstructionPlan>()) {
                gameObject.SetActive(false);
                return false;
            }
            _plan = Product.GetExtensionData<IConstructionPlan>();
            // A plan of another category also hides the view, e.g. a plan whose category differs
            // from GetConstructionCategory.
            if (_plan.Category != GetConstructionCategory()) {
                gameObject.SetActive(false);
                return false;
            }

            gameObject.SetActive(true);

            return true;
        }
    }
}
