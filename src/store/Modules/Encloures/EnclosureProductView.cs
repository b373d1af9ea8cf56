/*
 * Product view for an enclosure, adding the enclosure's space and type to the base product
 * display.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Encloures
{
    public class EnclosureProductView : BaseProductView
    {
        public ImageText Space;
        public EnclosureTypeView EnclosureType;

        #region implemented abstract members of BaseProductView

        protected override bool Refresh()
        {
            // Stops when the base refresh reports failure, leaving these fields untouched.
            var refreshed = base.Refresh();

            if (!refreshed)
            {
                return false;
            }

            // Looks up the enclosure template for the current plan; both UI fields are optional
            // and are skipped when unassigned.
            var template = _factoryManager.GetTemplateByPlan(_plan) as VOEnclosureTemplate;

            if (Space != null)
            {
                // Concatenating with an empty string turns the numeric space into text.
                Space.Text.text = template.Space + string.Empty;
            }

            if (EnclosureType != null)
            {
                EnclosureType.EnclosureType = template.Type;
            }

            return true;
        }

        protected override ConstructionCategory GetConstructionCategory()
        {
            return ConstructionCategory.Enclosure;
        }

        #endregion
    }
}
