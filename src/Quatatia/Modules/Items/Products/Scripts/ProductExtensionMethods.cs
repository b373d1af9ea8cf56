/*
 * Maps a product rarity to the UI color used to tint it.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public static class ProductExtensionMethods
    {
        public static Color GetColor(this ProductRarity rarity)
        {
            switch (rarity)
            {
                case ProductRarity.common:
                    return Color.green;
                case ProductRarity.rare:
                    return Color.blue;
                case ProductRarity.epic:
                    return Color.magenta;
                case ProductRarity.legendary:
                    return Color.yellow;
                // Any other value, including an undefined enum value, falls back to yellow, the
                // same as legendary.
                default:
                    return Color.yellow;
            }
        }
    }
}
