using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Scripts.Utils
{
    /// <summary>
    /// The sprites of the game's item cards by skin name, loaded from the resources once (Sprites/Icons/UI,
    /// where the product images lie); null when there is no such sprite.
    /// </summary>
    public class AtlasLoader
    {
        private const string SPRITE_PATH = "Sprites/Icons/UI/";

        private static AtlasLoader _instance;

        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public static AtlasLoader Instance
        {
            get { return _instance ?? (_instance = new AtlasLoader()); }
        }

        public Sprite GetSprite(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            Sprite sprite;
            if (!_sprites.TryGetValue(name, out sprite))
            {
                sprite = Resources.Load<Sprite>(SPRITE_PATH + name);
                _sprites[name] = sprite;
            }

            return sprite;
        }
    }
}
