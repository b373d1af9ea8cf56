/*
 * Generator input marked as producing AddProductAction for one fixed product_id. The min_amount
 * and max_amount fields bound how many units the generated action grants.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using GalsaNia.WonderlandEditor;
using System.ComponentModel;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [ActionGenerator(typeof(AddProductAction))]
    public class AddSpecificProductAction : VOGeneratableAction
    {
        [ExcelField("items", "identifier", false)]
        [TypeConverter(typeof(ExcelFieldConverter))]
        public string product_id { get; set; }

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
