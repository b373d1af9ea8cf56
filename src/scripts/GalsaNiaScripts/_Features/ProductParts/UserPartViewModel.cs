/*
 * A list cell for one part: assigning Part refreshes it at once, switching between the empty and
 * occupied states, showing the product image and the count against the required amount, and
 * choosing rarity sprites for the progress bar. A click sends PartSelected up the hierarchy, where
 * ProductPartsWindow handles it.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts
{
    public class UserPartViewModel : MonoBehaviour
    {
        public ProgressBar CollectionProgress;
        public ProductImage ProductImage;
        public GameObject OccupiedState;
        public GameObject EmptyState;
        /// <summary>
        /// A rarity with no entry here leaves the progress sprites as they were.
        /// </summary>
        public RarityProgressBarDefinition[] RaritySprites;
        public Image ProgressBg;
        public Image ProgressFg;
        /// <summary>
        /// The setter calls Refresh, so the swipe list's bind and reset delegates update the view
        /// just by assigning.
        /// </summary>
        public IUserProduct Part
        {
            set
            {
                _part = value;
                Refresh();
            }
            get
            {
                return _part;
            }
        }
        private IUserProduct _part;

        public void OnClick()
        {
            if(Part != null)
            {
                // SendMessageUpwards finds the receiver by method name, so the target must be
                // called PartSelected and take an IUserProduct.
                SendMessageUpwards("PartSelected", Part);
            }
        }

        private void Refresh()
        {
            if (Part == null)
            {
                OccupiedState.SetActive(false);
                EmptyState.SetActive(true);
            }
            else
            {
                OccupiedState.SetActive(true);
                EmptyState.SetActive(false);

                ProductImage.Product = Part.ProductTemplate;
                // Requires the ConvertibleProductExtension, which the window's filter ensures.
                CollectionProgress.MaxAmount = Part.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount;
                CollectionProgress.CurrentAmount = Part.Count;

                // The first definition for this rarity wins if there are several.
                RarityProgressBarDefinition definition = RaritySprites.FirstOrDefault(e => e.Rarity == Part.ProductTemplate.Rarity);
                if (definition != null)
                {
                    ProgressBg.sprite = definition.Background;
                    ProgressFg.sprite = definition.Foreground;
                }
            }
        }
    }
}
