/*
 * Base for conditions counting built park objects. The statistic it watches is
 * "<GetFieldName()>_built", and the constructor turns on CalcStartCount. GetWarehouseProduct
 * searches the warehouse for the first in-stock product whose construction plan matches a
 * category. The factory template for that plan must also pass a caller-supplied check.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
    [Serializable]
    public abstract class BaseBuiltCondition : StatisticChangedCondition {
        
        [NonSerialized]
        private IConstructionPlan _plan;

        [NonSerialized]
        private string _statisticField;

        protected abstract string GetFieldName();

        public BaseBuiltCondition() : base() {
            CalcStartCount = true;
        }

        protected override void Init()
        {
            // Assigned before base.Init so StatisticField already holds the name during base
            // initialization. For example, a field name "animal" yields "animal_built".
            _statisticField = GetFieldName() + "_built";
            base.Init();
        }

        protected override string StatisticField
        {
            get { return _statisticField; }
        }

        protected delegate bool CheckTemplate<T>(T template) where T : VOParkObjectTemplate;

        protected IUserProduct GetWarehouseProduct<T>( ConstructionCategory constructionCategory, CheckTemplate<T> templateCheck) where T : VOParkObjectTemplate {
            IFactoryManager factory = ServiceLocator.Instance.GetService<IFactoryManager>();
            var products = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProducts();

            IUserProduct retVal = null;
            foreach( var product in products ) {
                // Products with no remaining stock are ignored; the loop returns the first
                // qualifying product in warehouse order, or null.
                if( product.Count <= 0 ) {
                    continue;
                }
                if( !product.ProductTemplate.HasExtensionData<IConstructionPlan>() ) {
                    continue;
                }
                var plan = product.ProductTemplate.GetExtensionData<IConstructionPlan>();
                if( plan.Category != constructionCategory ) {
                    continue;
                }
                // The factory template is cast to T through object, so a template of another
                // non-null type throws InvalidCastException before the check runs.
                if( !templateCheck( (T)(object) factory.GetTemplateByPlan( plan ) ) ) {
                    continue;
                }

                retVal = product;
                break;

            }
            
            return retVal;
        }

        
    }
}
