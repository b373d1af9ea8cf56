/*
 * EnclosureObjectCollectionData describes one product in an enclosure collection: whether it may
 * be placed, whether it is placed, and the user's level. The view model shows it as a slot.
 * Refresh sets the image, shows either the collected info or the button according to Placed, and
 * unlocks the button and the level lock when the user's level reaches the product's MinLevel.
 * OnClick asks a parent to place the product by id when MayPlace is set, and otherwise to open the
 * enclosure shop.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Scripts.UI;

using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
	public class EnclosureObjectCollectionData
	{
		public IProductTemplate Product{get;set;}
		public bool MayPlace{get;set;}
		public bool Placed{ get; set; }
        public int UserLevel{ get; set; }
	}

	

    public class EnclosureObjectCollectionViewModel : MonoBehaviour
    {
        public ProductImage ProductImage;
        public GameObject CollectedInfo;
        public Button NotCollectedButton;
        public LevelLockComponent LevelLock;

        private EnclosureObjectCollectionData _data;
        public EnclosureObjectCollectionData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        /// <summary>
        /// Hides the slot for null data; a non-null Data must carry a non-null Product, which is
        /// read without a check.
        /// </summary>
        private void Refresh()
        {
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }

            ProductImage.Product = _data.Product;

	            CollectedInfo.SetActive(_data.Placed);
	            NotCollectedButton.gameObject.SetActive(! _data.Placed);

                // Example: UserLevel 4 with MinLevel 5 gives a disabled button and Locked; at
                // level 5 both switch to unlocked.
                NotCollectedButton.interactable = _data.UserLevel >= _data.Product.MinLevel;
                LevelLockState state = _data.UserLevel < _data.Product.MinLevel ? LevelLockState.Locked : LevelLockState.Unlocked;
                LevelLock.Refresh(_data.Product.MinLevel, state);

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Expects Data to have been set; the method reads _data without a null check.
        /// </summary>
        public void OnClick()
        {
            if (_data.MayPlace)
            {
            this.SendMessageUpwards("Place", _data.Product.Id);
            }
            else
            {
                this.SendMessageUpwards("GoToShopEnclosure");
            }
        }
    }

}
