/*
 * Generator input marked as producing AddProductAction. It picks by product category with a
 * min/max amount range; choosing the product and amount happens in generation code that reads
 * these values.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [ActionGenerator(typeof(AddProductAction))]
    public class AddProductByCategoryAction : VOGeneratableAction
    {
        [Description("Picks a product that has this category set (and is within the users level range).")]
        public ProductCategory category 
        {
            get;
            set;
        }
        public int min_amount
        {
            get;
            set;
        }

        public int max_amount
        {
            get;
            set;
        }
    }
}
