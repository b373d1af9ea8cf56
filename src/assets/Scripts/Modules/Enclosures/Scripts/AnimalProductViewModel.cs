/*
 * A list row for one animal entry in the enclosure screen. Assigning Data refreshes the row: null
 * hides it; otherwise the row shows the shop, extend or place button according to Data.Type, fills
 * popularity and level when both the label and its source exist, and passes the product to the
 * nested ProductViewModel. Button handlers send messages up the hierarchy with SendMessageUpwards,
 * leaving the reaction to a parent component.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    public class AnimalProductViewModel : MonoBehaviour
    {
        public ProductViewModel Product;
        public Text PopularityText;
        public Text LevelText;
        public GameObject ExtendButton;
        public GameObject ShopButton;
		public GameObject PlaceButton;
		public GameObject AnimalState;

        private EnclosureAnimalListData _data;
        /// <summary>
        /// The setter refreshes on every assignment, even when the same value is set again.
        /// </summary>
        public EnclosureAnimalListData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        public void GotoShopClicked()
        {
            this.SendMessageUpwards("GoToShopAnimals");
        }

        public void ExtendEnclosureClicked()
        {
            this.SendMessageUpwards("GoToEnclosureExtension");
        }

		public void PlaceAnimalClicked(){
			this.SendMessageUpwards ("PlaceAnimal");
		}

        protected void Refresh()
        {
            if (Data == null)
            {
                gameObject.SetActiveWithCheck(false);
                return;
            }

            // Each of these types shows exactly one of the three buttons; any other type shows
            // none.
            ShopButton.SetActiveWithCheck(Data.Type == EnclosureAnimalListType.Shop);
            ExtendButton.SetActiveWithCheck(Data.Type == EnclosureAnimalListType.Extend);
            PlaceButton.SetActiveWithCheck(Data.Type == EnclosureAnimalListType.Place);

            if (PopularityText != null && Data.Template != null)
            {
                PopularityText.text = Data.Template.Popularity.ToString();
            }

            // Product and the three button fields are used without null checks, unlike the two
            // text labels.
            Product.Template = Data.Product;

            if(LevelText != null && Data.AnimalData != null)
            {
                LevelText.text = Data.AnimalData.Level.ToString();
            }

            gameObject.SetActiveWithCheck(true);
        }
    }
}
