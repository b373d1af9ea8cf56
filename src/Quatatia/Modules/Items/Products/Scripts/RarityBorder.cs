/*
 * Swaps the border sprite to match a rarity by comparing the enum name with the configured keys.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Booster;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class RarityBorder : MonoBehaviour
    {
        public List<KeySpritePair> RarityBorders;

        public Image BorderImage;
        private ProductRarity _rarity;

        public ProductRarity Rarity
        {
            get { return _rarity; }
            set
            {
                _rarity = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (BorderImage != null)
            {
                // Takes the first pair whose key equals the enum name, so rare matches the key
                // "rare" and the match is case-sensitive. With no match, the previous sprite
                // stays. RarityBorders must be non-null whenever BorderImage is set.
                var rarityBorder = RarityBorders.FirstOrDefault(each => each.Key == _rarity.ToString());
                if (rarityBorder != null)
                {
                    BorderImage.sprite = rarityBorder.Sprite;
                }
            }
        }
    }
}
