/*
 * Static helpers that build localization keys for products and load product sprites. Sprites are
 * cached by template id in a static dictionary that is never cleared. When the atlas has no sprite
 * for a skin, the "card_dummy" sprite is used instead.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Utils;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public static class ProductUtils
    {
        private static Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public static string GetTranslation(string productId)
        {
            // For productId "abc", the key is "product_abc_name".
            return Loca.Get("product_" + productId + "_name");
        }

        public static string GetDescriptionTranslation(string productId)
        {
            return Loca.Get("product_" + productId + "_info_text");
        }

        public static string GetProductImageName(string productId)
        {
            // The id must resolve to a template, because Skin is read from the lookup result
            // without a null check.
            return ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(productId).Skin;
        }

        public static Sprite GetProductImageSprite(this IProductTemplate product)
        {
            return GetSprite(product);
        }

        public static Sprite GetProductImageSprite(string productId)
        {
            return GetSprite(ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(productId));
        }

        private static Sprite GetSprite(IProductTemplate product)
        {
            Sprite sprite;
            // The cache is checked first. Fallback sprites are cached too, so a skin that later
            // appears in the atlas is not reloaded for that id.
            if (_sprites.TryGetValue(product.Id, out sprite))
            {
                return sprite;
            }

            // A missing sprite falls back to "card_dummy"; the result is then cached under the
            // product id.
            sprite = AtlasLoader.Instance.GetSprite(product.Skin);
            if (sprite == null)
                sprite = AtlasLoader.Instance.GetSprite("card_dummy");
            _sprites.Add(product.Id, sprite);

            return sprite;
        }
    }
}
