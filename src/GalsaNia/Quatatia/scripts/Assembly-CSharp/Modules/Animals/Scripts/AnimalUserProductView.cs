/*
 * Shows an animal's product info. The baby icon is toggled by IsBaby, and the name text is changed
 * only for babies, so an adult keeps whatever name text it already has. Name and Level may be
 * unassigned and are skipped if null; BabyIcon is not checked.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
    using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnimalUserProductView : BaseUserProductView<AnimalUserProductInfo>
    {
        public Image BabyIcon;
        public Text Name;
        public Text Level;

        protected override void RefreshView(AnimalUserProductInfo productInfo)
        {
            if (productInfo.IsBaby)
            {
                this.BabyIcon.gameObject.SetActive(true);
                if (this.Name != null)
                {
                    this.Name.text = Loca.Get("generic_baby_animal_name", new string[0]);
                }
            }
            else
            {
                this.BabyIcon.gameObject.SetActive(false);
            }
            if (this.Level != null)
            {
                // A level of zero or below is shown as "1".
                this.Level.text = (productInfo.Level <= 0) ? "1" : productInfo.Level.ToString();
            }
        }
    }
}
