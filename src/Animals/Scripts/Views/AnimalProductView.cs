/*
 * Extends the base product view with animal template details after a successful base refresh. It
 * fills the needed space, enclosure type, popularity and breeding chance, each only if its widget
 * is assigned.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public class AnimalProductView : BaseProductView
    {
        public ImageText Popularity;
        public ImageText Space;
        public ImageText Breeding;
        public EnclosureTypeView EnclosureType;

        protected override bool Refresh()
        {
            bool res = base.Refresh();

            // If the base refresh fails, the animal fields are left as they were.
            if (!res)
            {
                return false;
            }

            // The template is looked up from the view's plan and cast to an animal template.
            VOAnimalTemplate vo = _factoryManager.GetTemplateByPlan(_plan) as VOAnimalTemplate;
                
            if (Space != null)
            {
                Space.Text.text = vo.NeededSpace + string.Empty;
            }

            if (EnclosureType != null)
            {
                EnclosureType.EnclosureType = vo.AllowedEnclosureType;
            }

            if (Popularity != null)
            {
                Popularity.Text.text = vo.Popularity + string.Empty;
            }

            if (Breeding != null)
            {
                // The breeding chance is shown with a percent sign, while space and popularity are
                // plain numbers.
                Breeding.Text.text = vo.BreedingChance + "%";
            }

            return true;

        }

        protected override ConstructionCategory GetConstructionCategory()
        {
            return ConstructionCategory.Animal;
        }
    }
}
